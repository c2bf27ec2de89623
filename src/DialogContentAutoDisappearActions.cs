/*
 * Shows a sprite as dialog content, sized by the sprite plus padding, and lets the caller close
 * it. Each frame autoDisappearCheck is polled, and when it returns true
 * autoDisappearCheckAction(false) runs. Losing focus or pausing calls the action with true.
 */
using System;
using ixreLia.Internal;
using UnityEngine;

public class DialogContentAutoDisappearActions : DialogContentActionsBase
{
	public SpriteRenderer contentImagePlace;
	
	private float _width;
	private float _height;
	private Func<bool> _autoDisappearCheck;
	private Action<bool> _autoDisappearCheckAction;
	
	public override void SetContentParams(object contentParameters)
	{
		base.SetContentParams(contentParameters);
		_autoDisappearCheck = GetParameter<Func<bool>>(contentParameters, "autoDisappearCheck");
		_autoDisappearCheckAction = GetParameter<Action<bool>>(contentParameters, "autoDisappearCheckAction");
		
		contentImagePlace.sprite = GetParameter<Sprite>(contentParameters, "contentImage");
		ChangeImagePosition();
	}
	
	public override float GetContentWidth()
	{
		// Width in units plus 2.25 of padding; e.g. a 200-pixel sprite at 100 pixels per unit
		// gives 4.25.
		return contentImagePlace.sprite.textureRect.width / contentImagePlace.sprite.pixelsPerUnit + 2.25f;
	}
	
	public override float GetContentHeight(float maxContentWidth)
	{
		return contentImagePlace.sprite.textureRect.height / contentImagePlace.sprite.pixelsPerUnit + 0.3f;
	}
	
	public void ChangeImagePosition()
	{
		// Centres the image in the content area, with a negative y because content extends
		// downward.
		contentImagePlace.transform.localPosition = new Vector3(GetContentWidth() / 2, -1f * GetContentHeight(GetContentWidth()) / 2, contentImagePlace.transform.localPosition.z);
	}
	
	private void Start()
	{
		evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause += OnApplicationFocusOrUnpause;
	}

	private void OnDestroy()
	{
		evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= OnApplicationFocusOrUnpause;
	}

	private void OnApplicationFocusOrUnpause(bool activated)
	{
		if(!activated)
		{
			if(_autoDisappearCheckAction != null)
			{
				_autoDisappearCheckAction(true);	// force hide
			}
		}
	}

	private void Update()
	{
		// Both delegates must be set for the check to run.
		if(_autoDisappearCheck != null && _autoDisappearCheckAction != null && _autoDisappearCheck())
		{
			_autoDisappearCheckAction(false);
		}
	}
}

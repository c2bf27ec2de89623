/*
 * Fills and sizes one row of the challenges list from the active challenge at idInList.
 * UpdateItemContent builds the caption, tints the background by challenge kind, and shows the
 * close button and attention marker. UpdateItemHeight sizes the row from the measured description.
 * InitializeItem records a creation time that UpdateItemContent later hands to the appear tween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ixreLia.UI;
using UnityEngine;

using PersistentDataStructures;

public class ChallengesListItemInfo : ListItemInfo
{	
	#region UI variables
	
	[SerializeField] protected Text2D captionText;
	[SerializeField] protected Text2D descriptionText;
	[SerializeField] protected SpriteRenderer icon;
	[SerializeField] public SpriteRenderer attn;
	
	[SerializeField] private GUIButton2D closeButton;

	[SerializeField] private SpriteRenderer background;
	[SerializeField] private SpriteRenderer background_bottom;

	[SerializeField] private Color spriteColorForSingle;
	[SerializeField] private Color spriteColorForContinuous;
	#endregion

	#region data sources
	public static IList<ChallengeBase> challenges
	{
		get { return ChallengesManager.instance.activeChallenges; }
	}
	
	/// <summary>
	/// Counts entries from the start up to the first dismissed one, so later entries are not
	/// counted; with [open, open, dismissed, open] it returns 2.
	/// </summary>
	public static int GetChallengesCount()
	{
		int i = 0;
		while (i < challenges.Count && ! challenges[i].dismissed) i++;
		return i;
	}
	#endregion
	
	[SerializeField] protected float _maximumItemHeight = 1.0f;
	[NonSerialized] protected float _itemHeight = 1.85f;
	
	/// <summary>
	/// Stays -1 until InitializeItem stores Time.unscaledTime.
	/// </summary>
	private float _listItemCreationTime = -1f;
	
	public override void UpdateItemContent()
	{
		ChallengeBase challengeBase = challenges[idInList];
		// Progress counts, description and icon come from this single challenge; a continuous
		// challenge also adds its own caption and percentage.
		ChallengeSingle challenge = challengeBase.GetChallengeSingle();
		ChallengeContinuous challengeContinuous = challengeBase as ChallengeContinuous;

		if (challengeContinuous != null) {
			background.color = spriteColorForContinuous;
			background_bottom.color = spriteColorForContinuous;
			
			// Example: 40 percent, parent caption Run, child caption Sprint, 2 of 5 gives "40%
			// Run: Sprint (2/5)"; an empty child caption drops the ": Sprint" part.
			if(String.IsNullOrEmpty(challenge.caption))
			{
				captionText.text = challengeContinuous.GetProgressInPercent() + "% " + challengeContinuous.caption + " (" + challenge.progressCount +"/" + challenge.targetCount + ")";
			}else{
				captionText.text = challengeContinuous.GetProgressInPercent() + "% " + challengeContinuous.caption + ": " + challenge.caption + " (" + challenge.progressCount +"/" + challenge.targetCount + ")";
			}
		}else{
			background.color = spriteColorForSingle;
			background_bottom.color = spriteColorForSingle;
			
			captionText.text = challenge.caption + " (" + challenge.progressCount +"/" + challenge.targetCount + ")";
		}
		closeButton.gameObject.SetActive(challengeBase.canCancel);
		icon.sprite = VisualItemsLoader.LoadChallengeIcon(challenge.icon);
		descriptionText.text = challenge.description;
		// The marker shows for completed challenges and for newly added ones.
		attn.gameObject.SetActive(challenge.IsCompleted() || challengeBase.newlyAdded);
		
		UIAppearTweener tw = gameObject.GetComponent<UIAppearTweener>();
		if (tw != null)
		{
			tw.onlyStartTweenIfTime = _listItemCreationTime;
			tw.EnableTweens();
		}
	}
	
	public void CloseButtonClick(ITouchable sender, TouchAndMouse touch)
	{
		// Passes the row index, which is also the index into the manager's activeChallenges
		// because rows are built from that list.
		ChallengesManager.instance.ShowChallengeCancelDialog(idInList);
	}
	
	public override void UpdateItemHeight() 
	{
		ChallengeBase challengeBase = challenges[idInList];
		ChallengeSingle challenge = challengeBase.GetChallengeSingle();
		
		// Measures the raw description through the font instead of setting the text, so the height
		// does not depend on UpdateItemContent having run.
		float descriptionHeight = descriptionText.textureFont.MeasureStringHeight(challenge.description, (float)descriptionText.frame.width, 
			descriptionText.scaleFactor, descriptionText.isFixedCharWidth, descriptionText.charWidth);
		
		float generatedHeight = descriptionHeight + 0.96f;
		
		// Same clamp as the ability rows: the maximum first, then the inherited minimum.
		_itemHeight = Mathf.Max(Mathf.Min(generatedHeight, _maximumItemHeight), _minimumItemHeight);

		//enlarge the background
		SpriteCut itemBackground = background.GetComponent<SpriteCut>();
		itemBackground.fullnessVert = (_itemHeight - 0.515625f) / 3.617188f;
		background_bottom.transform.localPosition = new Vector3(background_bottom.transform.localPosition.x, -(_itemHeight - 0.515625f), background_bottom.transform.localPosition.z);

		//and add collider
		BoxCollider touchCollider = background.GetComponent<BoxCollider>();
		touchCollider.size = new Vector3(touchCollider.size.x, _itemHeight, touchCollider.size.z);
		touchCollider.center = new Vector3(touchCollider.center.x, -_itemHeight / 2.0f, touchCollider.center.z);
	}
	
	public override void InitializeItem()
	{
		base.InitializeItem();
		_listItemCreationTime = Time.unscaledTime;

		UIAppearTweener tw = gameObject.GetComponent<UIAppearTweener>();
		if (tw != null)
		{
			// Delay is row index / 30 seconds, so row 6 waits 0.2 s.
			tw.initialDelay = idInList / 30f;
		}
	}
		
	public override float ItemHeight()
	{
		return _itemHeight;
	}
}

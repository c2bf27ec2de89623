/*
 * Builds and lays out a dialog from named parameters read through DialogHelper. SetDialogParams
 * instantiates the requested content prefab and asks its DialogContentActionsBase for a size. It
 * makes the dialog as wide as the widest of header, button row and content, places the buttons,
 * content holder and visuals, then hands the final size to the subclass's FormatHeader. Button
 * clicks run the onAction callbacks and hide the dialog through DialogsManager only when they
 * return true. The dialog's y follows Camera2DPositioner.deltaY through OnReposition.
 */
using System;
using UnityEngine;
using ixreLia.UI;

public abstract class DialogActionsBase : MonoBehaviour, IDialogActions, IDialog
{
	public GameObject contentVisuals;
	
	public GameObject cancelButton;
	public GameObject actionButton;
	
	public GameObject contentHolder;
	
	protected const float CancelButton_width = 2.6851563f;
	protected const float ActionButton_width = 4.71875f;
	protected const float ButtonsSpacing_width = 0.25f;
	
	
	public bool isImportant {get; set;}
	
	public Func<bool> onCancel {get; set;}
	public Func<bool> onAction1 {get; set;}
	public Func<bool> onAction2 {get; set;}

	
	public Vector3 localPosition
	{
		get
		{
			return transform.localPosition;
		}
		set
		{
			transform.localPosition = value;
		}
	}

	
	void OnCancelClick(ITouchable sender, TouchAndMouse touch)
	{
		// Runs onAction1 for the cancel button; a null callback or a false result keeps the dialog
		// open.
		bool canHideDialog = false;
		
		if(onAction1 != null)
		{
			canHideDialog = onAction1();
		}
		
		if (canHideDialog)
		{
			DialogsManager.instance.HideDialog(this);
		}
	}
	
	void OnActionClick(ITouchable sender, TouchAndMouse touch)
	{
		bool canHideDialog = false;
		
		if(onAction2 != null)
		{
			canHideDialog = onAction2();
		}
		
		if (canHideDialog)
		{
			DialogsManager.instance.HideDialog(this);
		}		
	}
	
	public virtual void SetDialogParams(object dialogParameters = null)
	{
		DialogContentActionsBase contentActions = null;
		string contentPrefabStr = DialogHelper.GetParameter<string>(dialogParameters, "contentPrefabStr");
		if(!string.IsNullOrEmpty(contentPrefabStr))
		{
			object contentParameters = DialogHelper.GetParameter<object>(dialogParameters, "contentParameters");
			GameObject contentPrefab = DialogHelper.GetDialogPrefab(contentPrefabStr);
			GameObject contentObj = (GameObject)Instantiate(contentPrefab);
			contentActions = contentObj.GetComponent<DialogContentActionsBase>();
			// Content parameters are applied before any size is asked for, so the later
			// GetContentWidth and GetContentHeight calls see the configured content.
			contentActions.SetContentParams(contentParameters);
		}
		
		isImportant = DialogHelper.GetParameter<bool>(dialogParameters, "isImportant");
		string cancelButtonText = DialogHelper.GetParameter<string>(dialogParameters, "cancelButtonText");
		string actionButtonText = DialogHelper.GetParameter<string>(dialogParameters, "actionButtonText");
		
		cancelButton.GetComponent<TouchableGameObject>().onClick = OnCancelClick;
		actionButton.GetComponent<TouchableGameObject>().onClick = OnActionClick;
		
		contentActions.transform.parent = contentHolder.transform;
		contentActions.transform.localPosition = Vector3.zero;

		// Button row width is the spacing and margin on both sides, plus each shown button, plus
		// one gap when both show. With zero margins and both buttons: 0.5 + 2.685 + 4.719 + 0.25 =
		// 8.154.
		float buttonsWidth_ = ButtonsSpacing_width * 2 + ContentBoxMarginToHeader_width * 2;
		if(!string.IsNullOrEmpty(cancelButtonText))
		{
			buttonsWidth_ += CancelButton_width;
		}
		if(!string.IsNullOrEmpty(actionButtonText))
		{
			buttonsWidth_ += ActionButton_width;
		}
		if(!string.IsNullOrEmpty(cancelButtonText) && !string.IsNullOrEmpty(actionButtonText))
		{
			buttonsWidth_ += ButtonsSpacing_width;
		}
		
		float headerMinWidth_ = GetHeaderMinWidth(dialogParameters);
		float contentContainerWidth_ = ContentBoxMarginToHeader_width * 2 + ContentMarginToContentBox_width * 2 + contentActions.GetContentWidth();

		float dialogWidth_ = Mathf.Max(Mathf.Max(headerMinWidth_, buttonsWidth_), contentContainerWidth_);
		
		// Header height is measured against the inner width, which is the dialog width less both
		// margin pairs, the same width later given to the content.
		float headerHeight_ = GetHeaderHeight(dialogWidth_ - (ContentBoxMarginToHeader_width * 2 + ContentMarginToContentBox_width * 2), dialogParameters);
			
		
		
		// Half the spare width goes left of the button row, centring it; e.g. a width of 10 with a
		// row of 8.154 gives 0.923.
		float buttonsOffset_ = (dialogWidth_ - buttonsWidth_) / 2;
		
		if(!string.IsNullOrEmpty(cancelButtonText))
		{
			cancelButton.GetComponent<GUIButton2D_Text>().topTextLayer.text = cancelButtonText;
			
			// Cancel x = offset + margin + spacing + half its width; with the numbers above and
			// zero margin that is 0.923 + 0.25 + 1.343 = 2.516.
			cancelButton.transform.localPosition = new Vector3(buttonsOffset_ + ContentBoxMarginToHeader_width + ButtonsSpacing_width + CancelButton_width / 2, cancelButton.transform.localPosition.y, cancelButton.transform.localPosition.z);
		}
		else
		{
			cancelButton.SetActive(false);
		}
		
		if(!string.IsNullOrEmpty(actionButtonText))
		{
			actionButton.GetComponent<GUIButton2D_Text>().topTextLayer.text = actionButtonText;
			
			actionButton.transform.localPosition = new Vector3(buttonsOffset_ + ContentBoxMarginToHeader_width + ButtonsSpacing_width + ActionButton_width / 2, actionButton.transform.localPosition.y, actionButton.transform.localPosition.z);
			if(!string.IsNullOrEmpty(cancelButtonText))
			{
				// With both buttons shown, the action button moves right past the cancel button
				// and the gap between them.
				actionButton.transform.localPosition = new Vector3(actionButton.transform.localPosition.x + CancelButton_width + ButtonsSpacing_width, actionButton.transform.localPosition.y, actionButton.transform.localPosition.z);
			}
		}
		else
		{
			actionButton.SetActive(false);
		}
		
		
		
		float contentWidthWithoutSideMargins_ = dialogWidth_ - ContentBoxMarginToHeader_width * 2 - ContentMarginToContentBox_width * 2;
		float contentHeight_ = contentActions.GetContentHeight(contentWidthWithoutSideMargins_);
		
		// The bottom margin under the content depends on whether any button is shown.
		if(!string.IsNullOrEmpty(cancelButtonText) || !string.IsNullOrEmpty(actionButtonText))
		{
			contentHeight_ += ContentBottomMarginToContentBox_whenWithButtons_height;
		}
		else
		{
			contentHeight_ += ContentBottomMarginToContentBox_whenNoButtons_height;
		}
		
		float dialogHeight_ = headerHeight_ + contentHeight_;
		

		
		// Y runs downward from the dialog's top edge: content begins just below the header and the
		// visuals sit at minus the full height.
		contentHolder.transform.localPosition = new Vector3(contentHolder.transform.localPosition.x, -headerHeight_, contentHolder.transform.localPosition.z);
		contentVisuals.transform.localPosition = new Vector3(contentVisuals.transform.localPosition.x, -dialogHeight_, contentVisuals.transform.localPosition.z);

		
		// Offsetting the origin by half the size centres the dialog. defaultPosY is reset to that
		// centred y before OnReposition applies the camera shift.
		defaultPosY = dialogHeight_ / 2;
		transform.localPosition = new Vector3(-dialogWidth_ / 2, dialogHeight_ / 2, transform.localPosition.z);
		
		//Adjust dialog actions' position to the current localPosition.y
		OnReposition();
		
		FormatHeader(dialogWidth_, headerHeight_, dialogParameters);
	}
	
	/// <summary>
	/// These margins default to 0; subclasses override them to pad the layout.
	/// </summary>
	protected virtual float ContentBoxMarginToHeader_width
	{
		get
		{
			return 0;
		}
	}
	protected virtual float ContentMarginToContentBox_width
	{
		get
		{
			return 0;
		}
	}
	protected virtual float ContentBottomMarginToContentBox_whenNoButtons_height
	{
		get
		{
			return 0;
		}
	}
	protected virtual float ContentBottomMarginToContentBox_whenWithButtons_height
	{
		get
		{
			return 0;
		}
	}

	public abstract float GetHeaderMinWidth(object headerParameters);
	
	public abstract float GetHeaderHeight(float headerWidth, object headerParameters);
	
	public abstract void FormatHeader(float dialogWidth, float headerHeight, object headerParameters);
	
	
	
	
		
	/// <summary>
	/// Holds the unshifted y. Awake records the scene value, and SetDialogParams later replaces it
	/// with the centred y.
	/// </summary>
	protected float defaultPosY;
	
	public void Awake()
	{
		defaultPosY = transform.localPosition.y;
		// Subscribing calls OnReposition immediately, so the dialog starts at the current shift.
		Camera2DPositioner.onReposition += OnReposition;
	}
	
	public void OnDestroy()
	{
		Camera2DPositioner.onReposition -= OnReposition;
	}

	/// <summary>
	/// Places the dialog deltaY below defaultPosY, matching the camera's downward move.
	/// </summary>
	protected void OnReposition()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, defaultPosY-Camera2DPositioner.deltaY, transform.localPosition.z);
	}
}

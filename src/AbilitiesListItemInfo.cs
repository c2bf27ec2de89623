/*
 * Fills and sizes one row of the monster-abilities list from the ability at idInList in the
 * abilities screen's list. UpdateItemContent sets the caption, icon and input forwarding, while
 * UpdateItemHeight fills the description and cooldown texts and derives the row height from their
 * measured heights. It then stretches the background, bottom sprite and touch colliders to that
 * height and picks one of three states: already used, locked, or selectable with either a change
 * or an add button. ItemHeight reports the height UpdateItemHeight last computed, and
 * InitializeItem staggers the appear tween by row index.
 */
using System;
using System.Collections.Generic;
using ixreLia.UI;
using UnityEngine;

using PersistentDataStructures;

public class AbilitiesListItemInfo : ListItemInfo
{	
	#region UI variables
	
	[SerializeField] private GUIButton2D changeAbilityButton;
	[SerializeField] private GUIButton2D addAbilityButton;
	[SerializeField] private GameObject alreadyUsed;
	[SerializeField] private GameObject locked;
	[SerializeField] private Text2D captionText;
	[SerializeField] private Text2D descriptionText;
	[SerializeField] private Text2D cooldownText;
	
	[SerializeField] private SpriteRenderer iconImage;
	[SerializeField] private SpriteRenderer background;
	[SerializeField] private SpriteRenderer background_bottom;
	
	[SerializeField] private Text2D lockedTextFirstPart;
	[SerializeField] private Text2D lockedTextSecondPart;
	[SerializeField] private Text2D lockedTextCentered;
	
	/// <summary>
	/// Background tints: the unavailable one for used or locked rows, the available one otherwise;
	/// ToggleItemVisuals applies them to both background sprites.
	/// </summary>
	[SerializeField] private Color available_SpriteColor;
	[SerializeField] private Color unavailable_SpriteColor;
	
	#endregion

	#region data sources
	/// <summary>
	/// Read on each access from the abilities screen's component, so rows index whatever list the
	/// screen currently holds; idInList must stay below its Count.
	/// </summary>
	public static List<Ability> itemList
	{
		get { return MenuScreenToGameObjectLinker.instance.screenManageMonsterAbilities.GetComponent<ManageMonsterAbilitiesScreenActions>().abilityTypeList; }
	}
	#endregion
	
	public static int GetItemCount()
	{
		return itemList.Count;
	}
		
	private Ability ability;
	
	/// <summary>
	/// ToggleItemVisuals picks one colour from each default/locked pair; the Text2 pair colours the
	/// cooldown text.
	/// </summary>
	[SerializeField] private Color defaultCaptionColor;
	[SerializeField] private Color lockedCaptionColor;
	[SerializeField] private Color defaultIconColor;
	[SerializeField] private Color lockedIconColor;
	[SerializeField] private Color defaultTextColor;
	[SerializeField] private Color lockedTextColor;
	[SerializeField] private Color defaultText2Color;
	[SerializeField] private Color lockedText2Color;	
	
	/// <summary>
	/// Upper clamp for the computed height; the inherited _minimumItemHeight is applied after it,
	/// so the minimum wins if the two cross.
	/// </summary>
	[SerializeField] protected float _maximumItemHeight = 1.0f;
	/// <summary>
	/// Value returned by ItemHeight until UpdateItemHeight first replaces it.
	/// </summary>
	[NonSerialized] protected float _itemHeight = 1.85f;
	
	/// <summary>
	/// Copies the click and drag handlers as well as the drag flag, so a press or drag landing on a
	/// button reaches the same handlers as one on the row itself.
	/// </summary>
	private void AssignInputEvents(TouchableGameObject fromTGO, TouchableGameObject toTGO)
	{
		toTGO.onClick = fromTGO.onClick;
		
		toTGO.sendDragEvents = fromTGO.sendDragEvents;
		toTGO.onDragStart = fromTGO.onDragStart;
		toTGO.onDragMove = fromTGO.onDragMove;
		toTGO.onDragEnd = fromTGO.onDragEnd;
	}
	
	public override void UpdateItemContent()
	{
		base.UpdateItemContent();
		// The ability is looked up again here and in UpdateItemHeight, so neither method depends
		// on the other having run first.
		ability = itemList[idInList];
		
		captionText.text = ability.name;
		iconImage.sprite = VisualItemsLoader.LoadAbilityIcon(ability.icon);

		TouchableGameObject parentTGO = GetComponent<TouchableGameObject>();
		TouchableGameObject childTGO = changeAbilityButton.GetComponent<TouchableGameObject>();
		// Both buttons receive the row's handlers regardless of which one UpdateItemHeight later
		// shows.
		AssignInputEvents(parentTGO, childTGO);
		
		childTGO = addAbilityButton.GetComponent<TouchableGameObject>(); 
		AssignInputEvents(parentTGO, childTGO);
		
		UIAppearTweener tw = gameObject.GetComponent<UIAppearTweener>();
		if (tw != null)
		{
			tw.EnableTweens();
		}
	}
	
	public override void UpdateItemHeight()
	{
		base.UpdateItemHeight();
		
		ability = itemList[idInList];
		descriptionText.text = ability.description;
		float descriptionHeight = descriptionText.MeasureStringHeight(descriptionText.frame.width);
		
		// Tries both cooldowns on one line separated by two spaces; a zero value drops its phrase
		// and the separator, so CD 3 with initCD 0 gives only the cooldown phrase.
		string cdTextAttempt = 
			(ability.CD > 0 ? TranslationManager.instance.GetTranslationStringFormated("DIALOG_ABILITY_COOLDOWN", ability.CD): string.Empty) 
			+ (ability.CD > 0 && ability.initCD > 0 ? "  " : string.Empty) 
			+ (ability.initCD > 0 ? TranslationManager.instance.GetTranslationStringFormated("DIALOG_ABILITY_INITCOOLDOWN", ability.initCD) : string.Empty);
		// The width check measures at 90% of the cooldown text's scale but with the description's
		// fixed-width settings; if the line does not fit, the same parts are joined by a line
		// break instead.
		if (cooldownText.frame.width > cooldownText.textureFont.MeasureStringWidth(cdTextAttempt,
			cooldownText.scaleFactor * 0.9f, descriptionText.isFixedCharWidth, descriptionText.charWidth))
		{
			cooldownText.text = cdTextAttempt;
		}
		else
		{
			cooldownText.text = 
				(ability.CD > 0 ? TranslationManager.instance.GetTranslationStringFormated("DIALOG_ABILITY_COOLDOWN", ability.CD): string.Empty) 
				+ (ability.CD > 0 && ability.initCD > 0 ? "\n" : string.Empty) 
				+ (ability.initCD > 0 ? TranslationManager.instance.GetTranslationStringFormated("DIALOG_ABILITY_INITCOOLDOWN", ability.initCD) : string.Empty);
		}
		// Measured after the text is set, so the two-line fallback yields a taller value.
		float cooldownHeight = cooldownText.MeasureStringHeight();
		
		float generatedHeight = descriptionHeight + cooldownHeight + 0.96f;
		
		// Example: description 2.0 and cooldown 0.5 give 3.46; with a maximum of 5 and a minimum
		// of 1.85 the row is 3.46, while the default maximum of 1.0 would cap it and the minimum
		// would lift it back to 1.85.
		_itemHeight = Mathf.Max(Mathf.Min(generatedHeight, _maximumItemHeight), _minimumItemHeight);
		
		//place the cooldown text right below the description
		cooldownText.transform.localPosition = new Vector3(cooldownText.transform.localPosition.x, descriptionText.transform.localPosition.y - descriptionHeight, cooldownText.transform.localPosition.z);
		
		//enlarge the background
		SpriteCut itemBackground = background.GetComponent<SpriteCut>();
		// For a height of 3.46 the vertical fill is (3.46 - 0.515625) / 3.617188, about 0.81, and
		// the bottom sprite moves to y -2.944 to sit at the end of the stretched part.
		itemBackground.fullnessVert = (_itemHeight - 0.515625f) / 3.617188f;
		background_bottom.transform.localPosition = new Vector3(background_bottom.transform.localPosition.x, -(_itemHeight - 0.515625f), background_bottom.transform.localPosition.z);
		
		//and add collider
		BoxCollider touchCollider = background.GetComponent<BoxCollider>();
		touchCollider.size = new Vector3(touchCollider.size.x, _itemHeight, touchCollider.size.z);
		// Centering at -height/2 makes the collider span from the row's origin down to -height.
		touchCollider.center = new Vector3(touchCollider.center.x, -_itemHeight / 2.0f, touchCollider.center.z);
		
		//enlarge the buttons space for picking up action
		touchCollider = changeAbilityButton.GetComponent<BoxCollider>();
		touchCollider.size = new Vector3(touchCollider.size.x, _itemHeight, touchCollider.size.z);
		// The button colliders get the full height, but their top edge stays at 0.92 for any
		// height because -(h - 1.84)/2 + h/2 = 0.92, so extra height extends only downward.
		touchCollider.center = new Vector3(touchCollider.center.x, -(_itemHeight - 1.84f) / 2.0f, touchCollider.center.z);
		
		touchCollider = addAbilityButton.GetComponent<BoxCollider>();
		touchCollider.size = new Vector3(touchCollider.size.x, _itemHeight, touchCollider.size.z);
		touchCollider.center = new Vector3(touchCollider.center.x, -(_itemHeight - 1.84f) / 2.0f, touchCollider.center.z);
		
		// Already-used is tested before locked, so an ability that is both shows the used marker.
		if (ManageMonsterAbilitiesScreenActions.IsAbilityAlreadyInUse(ability))
		{
			locked.SetActive(false);
			alreadyUsed.SetActive(true);

			changeAbilityButton.gameObject.SetActive(false);			
			addAbilityButton.gameObject.SetActive(false);
			ToggleItemVisuals(true);
		}
		else if (ManageMonsterAbilitiesScreenActions.IsAbilityLocked(ability))
		{
			locked.SetActive(true);
			alreadyUsed.SetActive(false);

			changeAbilityButton.gameObject.SetActive(false);			
			addAbilityButton.gameObject.SetActive(false);
			
			// The unlock level depends on the type of the monster being managed, read from the
			// persistent monster at the screen's monsterId.
			var abilityAvailableFromLevel = ability.AvailableFromLevelAccordingToMonsterType((TMonsterType) AllPersistentInfo.instance.allMonsters[ManageMonsterAbilitiesScreenActions.monsterId].type);
			// Past Monster.MAX_AVAILABLE_LEVEL the two-part message is cleared and only the
			// centered unavailable text is set; otherwise the lower part shows the unlock level.
			if (abilityAvailableFromLevel > Monster.MAX_AVAILABLE_LEVEL)
			{
				lockedTextFirstPart.translationStringId = string.Empty;
				lockedTextSecondPart.text = string.Empty;
				lockedTextCentered.translationStringId = "ABILITY_MANAGE_UNAVAILABLE";
			}
			else
			{
				lockedTextFirstPart.translationStringId = "ABILITY_MANAGE_LOCKED_UPPER";
				lockedTextSecondPart.text = TranslationManager.instance.GetTranslationStringFormated("ABILITY_MANAGE_LOCKED_BOT", abilityAvailableFromLevel);
				lockedTextCentered.translationStringId = string.Empty;
			}

			ToggleItemVisuals(true);
		} 
		else
		{
			// A positive selected id shows the change button; zero or a negative id shows the add
			// button.
			if (ManageMonsterAbilitiesScreenActions.currentSelectedAbilityId > 0)
			{
				locked.SetActive(false);
				alreadyUsed.SetActive(false);

				changeAbilityButton.gameObject.SetActive(true);			
				addAbilityButton.gameObject.SetActive(false);
			}
			else
			{
				locked.SetActive(false);
				alreadyUsed.SetActive(false);

				changeAbilityButton.gameObject.SetActive(false);			
				addAbilityButton.gameObject.SetActive(true);
			}
			
			ToggleItemVisuals(false);
		}
	}
	
	/// <summary>
	/// The parameter shadows the locked field; here it only chooses between the two colour sets.
	/// </summary>
	private void ToggleItemVisuals(bool locked)
	{	
		if (locked)
		{
			background.color = unavailable_SpriteColor;
			background_bottom.color = unavailable_SpriteColor;
			
			captionText.color = lockedCaptionColor;
			descriptionText.color = lockedTextColor;
			cooldownText.color = lockedText2Color;
			
			iconImage.color = lockedIconColor;
		}
		else
		{	
			background.color = available_SpriteColor;
			background_bottom.color = available_SpriteColor;
			
			captionText.color = defaultCaptionColor;
			descriptionText.color = defaultTextColor;
			cooldownText.color = defaultText2Color;
			
			iconImage.color = defaultIconColor;
		}
	}
	
	public override void InitializeItem()
	{
		base.InitializeItem();

		UIAppearTweener tw = gameObject.GetComponent<UIAppearTweener>();
		if (tw != null)
		{
			// Staggers rows by index: row 15 starts after 0.5 seconds.
			tw.initialDelay = idInList / 30f;
			tw.onlyStartTweenIfTime = MenuScreenToGameObjectLinker.instance.screenManageMonsterAbilities.GetComponent<ManageMonsterAbilitiesScreenActions>().screenEnterTime;
		}
	}
		
	/// <summary>
	/// Returns the cached value, which reflects the content only after UpdateItemHeight has run.
	/// </summary>
	public override float ItemHeight()
	{
		return _itemHeight;
	}
}

/*
 * Fills an ability info box with an ability's icon, name, description and cooldown text, or with
 * placeholder translations when no ability is given. It then shrinks the description's scale until
 * its measured height fits the frame.
 */
using UnityEngine;
using ixreLia.UI;

public class ManageAbilitiesInfoBoxController : MonoBehaviour {
	public Text2D abilityName;
	public SpriteRenderer abilityIcon;
	public Text2D abilityDescription;
	public Text2D abilityCooldowns;
	/// <summary>
	/// Scale that the description is reset to before each fit attempt.
	/// </summary>
	public float startDescriptionScaleFactor=0.95f;

	public void ShowAbilityInfo(PersistentDataStructures.Ability ability){
		if(ability!=null){
			abilityIcon.sprite = VisualItemsLoader.LoadAbilityIcon (ability.icon);
			abilityName.text=ability.name;
			abilityDescription.text=ability.description;
			// Each cooldown line appears only when its value is positive, and the newline appears
			// only when both are positive: CD 2 with initCD 0 yields just the cooldown line.
			abilityCooldowns.text=
					(ability.CD>0?TranslationManager.instance.GetTranslationStringFormated("DIALOG_ABILITY_COOLDOWN", ability.CD):string.Empty)
							+(ability.CD>0&&ability.initCD>0?"\n":string.Empty)
							+(ability.initCD>0?TranslationManager.instance.GetTranslationStringFormated("DIALOG_ABILITY_INITCOOLDOWN", ability.initCD):string.Empty);
		} else{
			abilityIcon.sprite=VisualItemsLoader.LoadAbilityIcon("none");
			abilityName.text=TranslationManager.instance.GetTranslationString("ABILITY_NOTSELECTED_NAME");
			abilityDescription.text=TranslationManager.instance.GetTranslationString("ABILITY_MANAGE_INFOBOX_CAPTION");
			abilityCooldowns.text=TranslationManager.instance.GetTranslationString("ABILITY_MANAGE_INFOBOX_DESCRIPTION");
		}
		//reset scale factor
		abilityDescription.scaleFactor=startDescriptionScaleFactor;
		float measuredStringHeight=abilityDescription.textureFont.MeasureStringHeight(
							abilityDescription.text,abilityDescription.frame.width,abilityDescription.scaleFactor,
							abilityDescription.isFixedCharWidth,abilityDescription.charWidth);
		// Lowers the scale by 0.05 on each pass and re-measures at the frame width, going 0.95,
		// 0.90, 0.85 and so on, until the height fits.
		while (measuredStringHeight>abilityDescription.frame.height) {
			abilityDescription.scaleFactor-=0.05f;
			measuredStringHeight=abilityDescription.textureFont.MeasureStringHeight(
							abilityDescription.text,abilityDescription.frame.width,abilityDescription.scaleFactor,
							abilityDescription.isFixedCharWidth,abilityDescription.charWidth);
		}
	}

	public void ClearInfo(){
		// Clears the shared selected ability id to 0 before showing the placeholder.
		ManageMonsterAbilitiesScreenActions.currentSelectedAbilityId=0;
		ShowAbilityInfo(null);
	}
}

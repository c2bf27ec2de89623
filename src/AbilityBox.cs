/*
 * Fills one ability slot's UI: it stores the ability and slot index, wires the button's click
 * handler, and shows the ability's name and icon. A null ability shows a translated placeholder
 * name instead.
 */
using UnityEngine;

using ixreLia.UI;
using System;

public class AbilityBox : MonoBehaviour {
	public SpriteRenderer icon;
	public Text2D nameText;
	public GUIButton2D button;

	[NonSerialized]
	public PersistentDataStructures.Ability ability = null;
	[NonSerialized]
	public int abilitySlot;


	public void SetInfo(PersistentDataStructures.Ability ability, int abilitySlot, Action<ITouchable, TouchAndMouse> clickAction) {
		this.ability = ability;
		this.abilitySlot = abilitySlot;

		this.button.onClick = clickAction;

		if (ability != null) {
			this.nameText.text = ability.name;
			this.icon.sprite = VisualItemsLoader.LoadAbilityIcon (ability.icon);
		} else {
			this.nameText.text = TranslationManager.instance.GetTranslationString("ABILITY_NOTSELECTED_NAME");
			// The name "none" has no underscore, so if it is missing, LoadAbilityIcon retries with
			// "0" and then with "fo_0".
			this.icon.sprite = VisualItemsLoader.LoadAbilityIcon ("none");
		}
	}
}

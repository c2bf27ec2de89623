/*
 * Fills a dialog content area with ability info boxes: one centred box when ability2 is null,
 * otherwise two boxes with the swap arrow shown. SetContentParams also stores the width this
 * layout needs, for GetContentWidth; the height is fixed.
 */
using UnityEngine;

public class DialogContentAbilitySwap : DialogContentActionsBase
{
	public ManageAbilitiesInfoBoxController abilityInfoBox1;
	public ManageAbilitiesInfoBoxController abilityInfoBox2;
	
	public GameObject swapArrow;
	
	protected float contentWidth_;
	
	protected const float abilityInfoBoxWidth = 4.2f;
	protected const float abilityInfoBoxOuterSideMargin = 0.5f;
	protected const float abilityInfoBoxSpaceInBetween = 0.9f;
	
	public override void SetContentParams(object contentParameters)
	{
		base.SetContentParams(contentParameters);
		PersistentDataStructures.Ability ability1 = GetParameter<PersistentDataStructures.Ability>(contentParameters, "ability1");
		PersistentDataStructures.Ability ability2 = GetParameter<PersistentDataStructures.Ability>(contentParameters, "ability2");
		
		if(ability2 == null)
		{
			swapArrow.SetActive(false);
			abilityInfoBox1.gameObject.SetActive(true);
			abilityInfoBox2.gameObject.SetActive(false);
			
			abilityInfoBox1.ShowAbilityInfo(ability1);
			// A null ability1 still goes to ShowAbilityInfo; its description and cooldown texts
			// are then blanked.
			if(ability1 == null)
			{
				abilityInfoBox1.abilityDescription.text = string.Empty;
				abilityInfoBox1.abilityCooldowns.text = string.Empty;
			}
			
			abilityInfoBox1.transform.localPosition = new Vector3(0, abilityInfoBox1.transform.localPosition.y, abilityInfoBox1.transform.localPosition.z);
			
			// One box plus both outer margins: 4.2 + 1.0 = 5.2.
			contentWidth_ = abilityInfoBoxWidth + abilityInfoBoxOuterSideMargin * 2;
		}
		else
		{
			swapArrow.SetActive(true);
			abilityInfoBox1.gameObject.SetActive(true);
			abilityInfoBox2.gameObject.SetActive(true);
			
			abilityInfoBox1.ShowAbilityInfo(ability1);
			abilityInfoBox2.ShowAbilityInfo(ability2);
			if(ability1 == null)
			{
				abilityInfoBox1.abilityDescription.text = string.Empty;
				abilityInfoBox1.abilityCooldowns.text = string.Empty;
			}
			
			// The boxes sit at ±(4.2 + 0.9) / 2 = ±2.55, so their centres are one box width plus
			// the gap apart.
			abilityInfoBox1.transform.localPosition = new Vector3(-(abilityInfoBoxWidth + abilityInfoBoxSpaceInBetween) / 2, abilityInfoBox1.transform.localPosition.y, abilityInfoBox1.transform.localPosition.z);
			abilityInfoBox2.transform.localPosition = new Vector3((abilityInfoBoxWidth + abilityInfoBoxSpaceInBetween) / 2, abilityInfoBox2.transform.localPosition.y, abilityInfoBox2.transform.localPosition.z);
			
			// Two boxes, the outer margins and the gap: 8.4 + 1.0 + 0.9 = 10.3.
			contentWidth_ = (abilityInfoBoxWidth * 2 + abilityInfoBoxOuterSideMargin * 2 + abilityInfoBoxSpaceInBetween);
		}
	}
	
	public override float GetContentWidth()
	{
		return contentWidth_;
	}
	
	public override float GetContentHeight(float maxContentWidth)
	{
		// Returns the same height whatever width is offered.
		return 5.8f;
	}
}

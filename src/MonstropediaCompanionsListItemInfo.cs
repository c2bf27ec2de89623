/*
 * Shows the companion catalogue in the monstropedia row layout by overriding the creature count,
 * the row count and how a slot is filled.
 */
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// One row of the monstropedia's companions: owned ones in full, the others as silhouettes.
/// </summary>
public class MonstropediaCompanionsListItemInfo : MonstropediaMonsterListItemInfo
{
	/// <summary>
	/// new hides the base's static method, so the caller picks the catalogue: 9 companions give 3
	/// rows.
	/// </summary>
	public static new int ItemCount()
	{
		return Mathf.CeilToInt((float)AllPersistentInfo.instance.allCompanions_list.Count / slotsPerRow);
	}

	protected override int creatureCount {
		get { return AllPersistentInfo.instance.allCompanions_list.Count; }
	}

	protected override void FillSlot(CreatureSlotItem slot, int index)
	{
		Companion companion = AllPersistentInfo.instance.allCompanions_list[index];
		bool owned = AllPersistentInfo.instance.userOwnedCompanions.ContainsKey(companion.id);
		slot.creatureId = companion.id;
		slot.icon.sprite = VisualItemsLoader.LoadCompanionIcon(companion.id, owned);
		slot.isOwnedGO.SetActive(owned);
		// Companions show no type badge.
		slot.typeIconGO.SetActive(false);
	}
}

/*
 * Fills one inventory list row from the shared filtered and ordered item list kept by
 * InventoryPopup. The base class works out which list indices fall in this row and calls
 * AssignSlotValues for each one. This override clears the slot's overlays and copies the item's
 * handlers onto the slot. It then sets the slot's visibility, collider, icon and tint according to
 * the slot type.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryPopupItemsListItemInfo : InventoryPopupListItemInfo
{
	public static List<InventoryPopup.ItemSlotInfo> items
	{
		get
		{
			return InventoryPopup.itemsFilteredAndOrdered;
		}
	}

	protected override int allElementsCount
	{
		get
		{
			return items.Count;
		}
	}

	/// <summary>
	/// Number of rows the list needs, rounded up: 15 items over 7 slots per row gives ceil(2.14) =
	/// 3. Being static, it hides the base ItemCount rather than overriding it.
	/// </summary>
	public static int ItemCount()
	{
		return Mathf.CeilToInt((float)items.Count / (float)InventoryPopupListItemInfo._horizontalSlotCount);
	}

	protected override void AssignSlotValues(int indexInList, int indexInListItem)
	{
		slots[indexInListItem].itemSlotInfo = items[indexInList];
		// The shadow, used marker and companion icon are cleared on every assignment, so a reused
		// slot shows none of them.
		slots[indexInListItem].iconShadow.enabled = false;
		slots[indexInListItem].isUsedGO.SetActive(false);
		slots[indexInListItem].companionIcon.gameObject.SetActive(false);
		// A null handler leaves whatever handler the slot already carried.
		if (items[indexInList].clickHandler != null)
		{
			ixreLia.UI.TouchableGameObject component = slots[indexInListItem].GetComponent<ixreLia.UI.TouchableGameObject>();
			component.onClick = items[indexInList].clickHandler;
		}
		if (items[indexInList].infoClickHandler != null)
		{
			ixreLia.UI.TouchableGameObject component2 = slots[indexInListItem].infoButtonGO.GetComponent<ixreLia.UI.TouchableGameObject>();
			component2.onClick = items[indexInList].infoClickHandler;
		}
		// Available items show a white icon, while purchasable or unavailable ones use
		// lockedIconColor. Empty keeps the slot visible but disables its collider, info button and
		// icon, and Invisible hides it. Any other slot type leaves the slot as it was.
		if (items[indexInList].slotType == InventoryPopup.SlotType.Available)
		{
			slots[indexInListItem].gameObject.SetActive(true);
			slots[indexInListItem].GetComponent<Collider>().enabled = true;
			slots[indexInListItem].infoButtonGO.SetActive(true);
			slots[indexInListItem].itemIcon.gameObject.SetActive(true);
			slots[indexInListItem].itemIcon.sprite = VisualItemsLoader.LoadItemIcon(items[indexInList].item);
			slots[indexInListItem].itemIcon.color = Color.white;
			slots[indexInListItem].quantityFrame.quantity = items[indexInList].item.GetOwnedItemCount();
		}
		else if (items[indexInList].slotType == InventoryPopup.SlotType.Purchasable || items[indexInList].slotType == InventoryPopup.SlotType.Unavailable)
		{
			slots[indexInListItem].gameObject.SetActive(true);
			slots[indexInListItem].GetComponent<Collider>().enabled = true;
			slots[indexInListItem].infoButtonGO.SetActive(true);
			slots[indexInListItem].itemIcon.gameObject.SetActive(true);
			slots[indexInListItem].itemIcon.sprite = VisualItemsLoader.LoadItemIcon(items[indexInList].item);
			slots[indexInListItem].itemIcon.color = lockedIconColor;
			slots[indexInListItem].quantityFrame.quantity = items[indexInList].item.GetOwnedItemCount();
		}
		else if (items[indexInList].slotType == InventoryPopup.SlotType.Empty)
		{
			slots[indexInListItem].gameObject.SetActive(true);
			slots[indexInListItem].GetComponent<Collider>().enabled = false;
			slots[indexInListItem].infoButtonGO.SetActive(false);
			slots[indexInListItem].itemIcon.gameObject.SetActive(false);
			slots[indexInListItem].quantityFrame.quantity = 0;
		}
		else if (items[indexInList].slotType == InventoryPopup.SlotType.Invisible)
		{
			slots[indexInListItem].gameObject.SetActive(false);
		}
	}
}

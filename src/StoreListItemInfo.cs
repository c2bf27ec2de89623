/*
 * Fills one recycled list row with the store offers at its index. The first UpdateItemContent
 * builds three tiles from slotPrefab side by side, and later calls only refresh them from the
 * shared offers list. GetStoreOffersCount gives the row count for that same list, three offers to
 * a row.
 */
using System.Collections.Generic;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// One row of the store list holding up to three offer tiles of DialogStoreActions.currentStoreOffers.
/// </summary>
public class StoreListItemInfo : ListItemInfo
{
	private static readonly float _slotHorizontalStep = 4.9f;
	private static readonly int _horizontalSlotCount = 3;
	public GameObject slotPrefab;
	public float rowHeight = 4.3f;

	private StoreOfferSlotItem[] slots = null;

	public override void UpdateItemContent()
	{
		// Tiles are built once per row object and reused when the list moves the row to another
		// index.
		if (slots == null)
		{
			slots = new StoreOfferSlotItem[_horizontalSlotCount];
			TouchableGameObject parentTGO = GetComponent<TouchableGameObject>();
			for (int j = 0; j < _horizontalSlotCount; j++)
			{
				GameObject o = (GameObject)Instantiate(slotPrefab);
				o.transform.parent = transform;
				o.transform.localPosition = slotPrefab.transform.localPosition + new Vector3(_slotHorizontalStep * j, 0, 0);
				slots[j] = o.GetComponent<StoreOfferSlotItem>();
				// The store finds the tile by walking up from the clicked buy button.
				if (parentTGO != null)
				{
					slots[j].buyButton.onClick = parentTGO.onClick;
				}
			}
		}

		// Row 2 shows offers 6, 7 and 8; with 7 offers, only its first tile is shown.
		int arrayPosition = idInList * _horizontalSlotCount;
		for (int i = arrayPosition, j = 0; j < _horizontalSlotCount; i++, j++)
		{
			if (i < offers.Count)
			{
				slots[j].gameObject.SetActive(true);
				slots[j].UpdateItemContent(offers[i]);
			}
			else
			{
				// A hidden tile must not stay the tutorial's target.
				if (StoreOfferSlotItem.tutorialInstance == slots[j])
				{
					StoreOfferSlotItem.tutorialInstance = null;
				}
				slots[j].gameObject.SetActive(false);
			}
		}
	}

	public override float ItemHeight()
	{
		return rowHeight;
	}

	public static IList<StoreOffer> offers
	{
		get
		{
			if (DialogStoreActions.currentStoreOffers == null || DialogStoreActions.currentStoreOffers.items == null)
			{
				return new List<StoreOffer>();
			}
			return DialogStoreActions.currentStoreOffers.items;
		}
	}

	public static int GetStoreOffersCount()
	{
		// Example: 7 offers need ceil(7/3) = 3 rows, and no offers need 0.
		return Mathf.CeilToInt((float)offers.Count / (float)_horizontalSlotCount);
	}
}

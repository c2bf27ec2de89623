/*
 * Base for a list row that holds up to seven inventory slots laid out side by side. The first
 * UpdateItemContent call instantiates the slot prefabs, parents them to the row and copies the
 * row's touch and drag handlers onto each. Every call then maps the row's idInList to a block of
 * list indices, hands in-range ones to the subclass's AssignSlotValues and hides the rest.
 * InitializeItem records the time passed to each slot's appear tweener.
 */
using System;
using UnityEngine;

public class InventoryPopupListItemInfo : ListItemInfo
{
	protected static readonly float _slotHorizontalStep = 1.99252f;

	protected static readonly int _horizontalSlotCount = 7;

	protected InventorySlotItem[] slots;

	public GameObject slotPrefab;

	public Color lockedIconColor;

	protected float _listItemCreationTime = -1f;

	public static float slotHorizontalStep
	{
		get
		{
			return _slotHorizontalStep;
		}
	}

	public static float horizontalSlotCount
	{
		get
		{
			return _horizontalSlotCount;
		}
	}

	/// <summary>
	/// Subclasses return the length of their data; with the default 0 every slot is hidden.
	/// </summary>
	protected virtual int allElementsCount
	{
		get
		{
			return 0;
		}
	}

	public override void UpdateItemContent()
	{
		if (slots == null)
		{
			slots = new InventorySlotItem[_horizontalSlotCount];
			Vector3 vector = new Vector3(_slotHorizontalStep, 0f, 0f);
			int num = idInList * _horizontalSlotCount;
			int num2 = Mathf.Min(num + _horizontalSlotCount, allElementsCount);
			int num3 = num;
			int num4 = 0;
			while (num3 < num + _horizontalSlotCount)
			{
				// Each slot sits at the row position plus the prefab's own position as an offset,
				// shifted right by one step per slot.
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(slotPrefab, base.transform.position + slotPrefab.transform.position + vector * (float)num4, base.transform.rotation);
				gameObject.transform.parent = base.transform;
				slots[num4] = gameObject.GetComponent<InventorySlotItem>();
				ixreLia.UI.TouchableGameObject component = GetComponent<ixreLia.UI.TouchableGameObject>();
				ixreLia.UI.TouchableGameObject component2 = gameObject.GetComponent<ixreLia.UI.TouchableGameObject>();
				component2.onClick = component.onClick;
				component2.sendDragEvents = component.sendDragEvents;
				component2.onDragStart = component.onDragStart;
				component2.onDragMove = component.onDragMove;
				component2.onDragEnd = component.onDragEnd;
				UIAppearTweener component3 = gameObject.GetComponent<UIAppearTweener>();
				if (component3 != null)
				{
					// Staggers appearance by list index, so index 14 gets a delay of 0.14.
					component3.initialDelay = (float)num3 / 100f;
				}
				// Slots past the end of the data start inactive.
				gameObject.SetActive(num3 < num2);
				num3++;
				num4++;
			}
		}
		// Row idInList covers indices idInList*7 to idInList*7+6, capped by allElementsCount. Row
		// 2 of 17 elements covers 14 to 20, fills 14, 15 and 16 and hides the other four slots.
		int num5 = idInList * _horizontalSlotCount;
		int num6 = Mathf.Min(num5 + _horizontalSlotCount, allElementsCount);
		int num7 = num5;
		int num8 = 0;
		while (num7 < num5 + _horizontalSlotCount)
		{
			if (num7 < num6)
			{
				AssignSlotValues(num7, num8);
			}
			else
			{
				slots[num8].gameObject.SetActive(false);
			}
			UIAppearTweener component4 = slots[num8].gameObject.GetComponent<UIAppearTweener>();
			if (component4 != null)
			{
				// Passes the row's creation time to the tweener before re-enabling its tweens on
				// every update.
				component4.onlyStartTweenIfTime = _listItemCreationTime;
				component4.EnableTweens();
			}
			num7++;
			num8++;
		}
	}

	protected virtual void AssignSlotValues(int indexInList, int indexInListItem)
	{
	}

	public override void InitializeItem()
	{
		base.InitializeItem();
		// Unscaled time is unaffected by Time.timeScale.
		_listItemCreationTime = Time.unscaledTime;
	}

	/// <summary>
	/// Subclasses declare their own static ItemCount, which hides this one.
	/// </summary>
	public static int ItemCount()
	{
		return 0;
	}
}

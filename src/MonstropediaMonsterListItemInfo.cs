/*
 * Builds one list row: UpdateItemContent creates the slots once, maps the row's idInList to
 * catalogue indices and passes each used index to the virtual FillSlot. Subclasses show another
 * catalogue by overriding creatureCount and FillSlot, and must also give their own ItemCount.
 */
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// One row of the monstropedia: slotsPerRow creature slots of the catalogue in its order. A slot
/// takes the row's click and drag handlers, so a tap reports the slot and a drag scrolls the list.
/// </summary>
public class MonstropediaMonsterListItemInfo : ListItemInfo
{
	protected static readonly int slotsPerRow = 4;
	private static readonly float _slotHorizontalStep = 2.3f;

	public GameObject slotPrefab;

	private CreatureSlotItem[] _slots;

	public static int ItemCount()
	{
		// Rows are rounded up: 10 monsters give ceil(10 / 4) = 3 rows, and the last row has two
		// slots.
		return Mathf.CeilToInt((float)AllPersistentInfo.instance.allMonsters_list.Count / slotsPerRow);
	}

	protected virtual int creatureCount {
		get { return AllPersistentInfo.instance.allMonsters_list.Count; }
	}

	/// <summary>
	/// Undiscovered monsters show their silhouette and no type.
	/// </summary>
	protected virtual void FillSlot(CreatureSlotItem slot, int index)
	{
		Monster monster = AllPersistentInfo.instance.allMonsters_list[index];
		bool discovered = AllPersistentInfo.instance.userDiscoveredMonsters.ContainsKey(monster.id);
		slot.creatureId = monster.id;
		slot.icon.sprite = VisualItemsLoader.LoadMonsterIcon(monster.id, discovered);
		// The owned marker depends on ownership alone, separate from whether the monster is
		// discovered.
		slot.isOwnedGO.SetActive(AllPersistentInfo.instance.userOwnedMonsters.ContainsKey(monster.id));
		slot.typeIconGO.SetActive(discovered);
		if (discovered) {
			slot.typeIcon.sprite = VisualItemsLoader.LoadMonsterTypeIcon((TMonsterType)monster.type);
			slot.typeIconBackground.color = VisualItemsLoader.LoadMonsterTypeColor((TMonsterType)monster.type);
		}
	}

	public override void UpdateItemContent()
	{
		if (_slots == null) {
			CreateSlots();
		}
		// Row 2 starts at index 8; with 10 creatures its slots 0 and 1 are filled and slots 2 and
		// 3 are hidden.
		int first = idInList * slotsPerRow;
		for (int j = 0; j < slotsPerRow; j++) {
			bool used = first + j < creatureCount;
			_slots[j].gameObject.SetActive(used);
			if (used) {
				FillSlot(_slots[j], first + j);
			}
		}
	}

	void CreateSlots()
	{
		_slots = new CreatureSlotItem[slotsPerRow];
		TouchableGameObject rowTouchable = GetComponent<TouchableGameObject>();
		for (int j = 0; j < slotsPerRow; j++) {
			// Each slot sits at the prefab's own offset plus 2.3 units per column from the row's
			// position.
			GameObject slotObject = (GameObject)Instantiate(slotPrefab,
				transform.position + slotPrefab.transform.position + new Vector3(_slotHorizontalStep * j, 0, 0),
				transform.rotation);
			slotObject.transform.parent = transform;
			_slots[j] = slotObject.GetComponent<CreatureSlotItem>();

			TouchableGameObject slotTouchable = slotObject.GetComponent<TouchableGameObject>();
			if (rowTouchable != null && slotTouchable != null) {
				// Handlers are copied once when the slots are created, so handlers set on the row
				// later do not reach the slots.
				slotTouchable.onClick = rowTouchable.onClick;
				slotTouchable.sendDragEvents = rowTouchable.sendDragEvents;
				slotTouchable.onDragStart = rowTouchable.onDragStart;
				slotTouchable.onDragMove = rowTouchable.onDragMove;
				slotTouchable.onDragEnd = rowTouchable.onDragEnd;
			}
		}
	}
}

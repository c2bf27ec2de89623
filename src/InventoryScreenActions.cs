/*
 * Drives the two-tab inventory screen (cookies and drinks). It builds one button per unlocked slot
 * and one locked button per remaining two-slot column, and keeps them in sync with the shared
 * AllPersistentInfo data. UpdateInventoryScreenButtons is the central refresh. It first rewrites
 * the tab's persisted slot-order list with UpdateOwnedItemListOrder, then adds or removes slot
 * pairs, puts the unlock price on the first locked button, binds every slot to its item and
 * restarts the appear tweens. Dragging runs DragStart, then DragMove and DragEnd, which only react
 * while the shared drag collider is the active drag.
 */
using UnityEngine;
using System.Collections.Generic;
using ixreLia.UI;

public class InventoryScreenActions : MonoBehaviour {

    public TabManager tabManager;

    int _tab; //0=cookies 1=drinks
    /// <summary>
    /// Placeholder counts; UpdateInventoryScreenButtons copies the tab's persisted slot counts into
    /// these before any buttons are built.
    /// </summary>
    int _unlockedSlots = 2;
    int _maxSlots = 14;
    /// <summary>
    /// Refers to the current tab's persisted order list itself, not a copy, so the swaps in DragEnd
    /// change AllPersistentInfo directly. Each entry is an owned item id, or -1 for an empty slot.
    /// </summary>
    List<int> _itemOrder;

    public GameObject itemButtonPrefab;
    public GameObject lockedButtonPrefab;
    public Transform buttonPositioningStart;
    public Transform buttonPositioningEnd;
    public Transform inventoryTabButtons;

    /// <summary>
    /// Item buttons, one per unlocked slot, in slot-index order.
    /// </summary>
    List<GameObject> _inventoryItemButtons;
    /// <summary>
    /// Locked buttons, one per still-locked two-slot column, ordered from the leftmost locked
    /// column. Element 0 is the one that shows the unlock price.
    /// </summary>
    List<GameObject> _inventoryItemUnlockButtons;

    private Vector3 _spriteStartPosition;
    private GameObject _sprite;
    /// <summary>
    /// Slot index where the current drag began, used by DragEnd for the swap.
    /// </summary>
    private int _draggedItemIndex;
    /// <summary>
    /// Non-null while a drag is running. It holds the drag collider's button, which is the sender
    /// that DragMove and DragEnd compare against.
    /// </summary>
    private ITouchable _newDrag;

    public GameObject dragCollider;

    /// <summary>
    /// Unscaled time of the last tab change or screen entry, handed to every tweener as
    /// onlyStartTweenIfTime; it stays -1 until either happens.
    /// </summary>
    float _listDisplayTime = -1;

    /// <summary>
    /// Builds the slot buttons for the current tab. Locked buttons cover columns Count/2 up to
    /// _maxSlots/2 - 1; with 2 unlocked and 14 max slots, that gives 2 item buttons plus six locked
    /// buttons for columns 1 to 6.
    /// </summary>
    private void InitializeInventoryButtons() {
        _inventoryItemButtons = new List<GameObject>();
        for (int i = 0; i < _unlockedSlots; i++) {
            _inventoryItemButtons.Insert(i , CreateItemButton(i));
        }

        _inventoryItemUnlockButtons = new List<GameObject>();
        for (int i = _inventoryItemButtons.Count / 2; i < _maxSlots / 2; i++) {
            _inventoryItemUnlockButtons.Add(CreateLockedButton(i));
        }
    }

    /// <summary>
    /// Instantiates an item slot under inventoryTabButtons at the position
    /// InventoryItemController.ItemSlotPosition gives for this index, and routes click and drag
    /// start to this screen.
    /// </summary>
    private GameObject CreateItemButton(int index) {
        var go = Instantiate(itemButtonPrefab);
        go.transform.parent = inventoryTabButtons;
        var position = InventoryItemController.ItemSlotPosition(
            index, buttonPositioningStart, buttonPositioningEnd, inventoryTabButtons.position.z, _maxSlots);
        go.transform.position = position;
        go.name = "InventoryItemButton_" + index;
        var button = go.GetComponent<GUIButton2D_SecondLayer>();
        button.onClick = OnItemButtonClick;
        button.onDragStart = DragStart;
        return go;
    }


    /// <summary>
    /// Places the locked button for one column. Its x comes from the column's first slot (index
    /// column*2) and its y is the midpoint between the two positioning markers, so one button
    /// stands for both slots of the column.
    /// </summary>
    private GameObject CreateLockedButton(int column) {
        var go = Instantiate(lockedButtonPrefab);
        go.transform.parent = inventoryTabButtons;
        var position1= InventoryItemController.ItemSlotPosition(
            column * 2, buttonPositioningStart, buttonPositioningEnd, 0, _maxSlots);
        go.transform.position = new Vector3(position1.x, (buttonPositioningStart.position.y + buttonPositioningEnd.position.y) / 2, inventoryTabButtons.position.z);
        SetButtonLocked(go);
        return go;
    }

    /// <summary>
    /// Turns a button into a plain locked button: the second layer is shown, both price texts are
    /// hidden, and a click opens the buy-slots offer instead of unlocking.
    /// </summary>
    private void SetButtonLocked(GameObject button) {
        var buttonT = button.GetComponentInChildren<GUIButton2D_SecondLayer_Text>();
        buttonT.secondLayer.gameObject.SetActive(true);
        buttonT.topTextLayer.gameObject.SetActive(false);
        buttonT.bottomTextLayer.gameObject.SetActive(false);
        buttonT.onClick = OnLockedButtonClick;
    }

    /// <summary>
    /// Unlocks one column: the leftmost locked button is destroyed and two item buttons are
    /// appended at the next two slot indices. Nothing happens if this would exceed _maxSlots.
    /// </summary>
    private void AddTwoInventorySlots() {
        if(_inventoryItemButtons.Count + 2 <= _maxSlots) {
            Destroy (_inventoryItemUnlockButtons [0]);
            _inventoryItemUnlockButtons.RemoveAt (0);

            for(int i = 0; i < 2; i++) {
                _inventoryItemButtons.Insert (_inventoryItemButtons.Count , CreateItemButton (_inventoryItemButtons.Count));
            }
        }
    }

    /// <summary>
    /// Reverses AddTwoInventorySlots. It drops the last two item buttons, turns the current first
    /// locked button back into a plain one, since it may be showing the price, and puts a new
    /// locked button for the freed column at the front.
    /// </summary>
    private void RemoveTwoInventorySlots() {
        if(_inventoryItemButtons.Count - 2 >= 0) {
            for(int i = 0; i < 2; i++) {
                Destroy(_inventoryItemButtons[_inventoryItemButtons.Count - 1]);
                _inventoryItemButtons.RemoveAt(_inventoryItemButtons.Count - 1);
            }
            
            if (_inventoryItemUnlockButtons.Count > 0) {
                SetButtonLocked(_inventoryItemUnlockButtons[0]);
            }

            _inventoryItemUnlockButtons.Insert (0, CreateLockedButton (_inventoryItemButtons.Count / 2));
        }
    }

    /// <summary>
    /// Shows the price of the next column on the first locked button. The price list is indexed by
    /// the number of unlocked columns, so 4 unlocked slots read index 2. currency2 is shown when it
    /// is nonzero, otherwise currency1, each with its own prefix for adjustTranslationString.
    /// </summary>
    private void SetUnlockPrice() {
        if (_inventoryItemUnlockButtons != null && _inventoryItemUnlockButtons.Count > 0) {
            PersistentDataStructures.UserCurrencies cost = null;
            switch (_tab) {
                case 0:
                    cost = AllPersistentInfo.instance.cookieSlotPrices[_inventoryItemButtons.Count / 2];
                    break;
                case 1:
                    cost = AllPersistentInfo.instance.drinkSlotPrices[_inventoryItemButtons.Count / 2];
                    break;
            }

            var button = _inventoryItemUnlockButtons[0].GetComponentInChildren<GUIButton2D_SecondLayer_Text>();
            if (cost.currency2 != 0) {
                button.topTextLayer.text = TranslationManager.instance.adjustTranslationString("$h$" + cost.currency2);
            }
            else {
                button.topTextLayer.text = TranslationManager.instance.adjustTranslationString("$s$" + cost.currency1);
            }
            // Hides the locked layer, shows both price texts, and makes this button start the
            // purchase instead of the offer dialog.
            button.secondLayer.gameObject.SetActive(false);
            button.topTextLayer.gameObject.SetActive(true);
            button.bottomTextLayer.gameObject.SetActive(true);
            button.onClick = OnSlotUnlockButtonClick;
        }
    }

    /// <summary>
    /// Re-syncs all buttons with the persisted data of _tab. The order list is rewritten first so
    /// that it has one entry per unlocked slot before the loop below reads _itemOrder[i] for every
    /// item button.
    /// </summary>
    public void UpdateInventoryScreenButtons() {
        switch (_tab) {
            case 0:
                UpdateOwnedItemListOrder(PersistentDataStructures.ItemType.Cookie);
                _unlockedSlots = AllPersistentInfo.instance.userInfo.cookieSlots;
                _maxSlots = AllPersistentInfo.instance.maxCookieSlotsCount;
                _itemOrder = AllPersistentInfo.instance.userOwnedItemCookies_listOrder;
                break;
            case 1:
                UpdateOwnedItemListOrder(PersistentDataStructures.ItemType.Drink);
                _unlockedSlots = AllPersistentInfo.instance.userInfo.drinkSlots;
                _maxSlots = AllPersistentInfo.instance.maxDrinkSlotsCount;
                _itemOrder = AllPersistentInfo.instance.userOwnedItemDrinks_listOrder;
                break;
        }

        // Buttons are built only on the first refresh; later refreshes adjust them by pairs.
        if (_inventoryItemButtons == null) {
            InitializeInventoryButtons();
        }

        // Removes or adds slot pairs until the button count matches the unlocked count, within
        // zero and _maxSlots. For example, going from 4 to 8 unlocked slots calls
        // AddTwoInventorySlots twice.
        while (_unlockedSlots < _inventoryItemButtons.Count && _inventoryItemButtons.Count > 0) {
            RemoveTwoInventorySlots();
        }

        while (_unlockedSlots > _inventoryItemButtons.Count && _inventoryItemButtons.Count < _maxSlots) {
            AddTwoInventorySlots();
        }

        SetUnlockPrice();

        // i is declared outside the loop so the locked-button tweens below continue the delay
        // sequence after the last item slot.
        int i = 0;
        for (i = 0; i < _inventoryItemButtons.Count; i++) {
            var itemID = _itemOrder[i];
            var controller = _inventoryItemButtons[i].GetComponent<InventoryItemController>();
            var button = _inventoryItemButtons[i].GetComponent<GUIButton2D_SecondLayer>();
            // A valid id binds the owned item and enables click and drag; -1 leaves an empty slot
            // that ignores both.
            if (itemID > -1) {
                var itemFromServer = GetItemForButton(itemID);
                controller.InitializeItem(itemFromServer);
                button.onClick = OnItemButtonClick;
                button.sendDragEvents = true;
            }
            else {
                controller.InitializeItem(null);
                button.onClick = null;
                button.sendDragEvents = false;
            }

            var tweener = _inventoryItemButtons[i].GetComponent<UIAppearTweener>();
            if (tweener != null) {
                tweener.ForceStopTweening();
                // Staggers the appear animation by 0.01 s per slot, so slot 5 starts after 0.05 s.
                tweener.initialDelay = ((float)i) / 100;
                tweener.onlyStartTweenIfTime = _listDisplayTime;
                tweener.EnableTweens();
            }
        }

        for(int j = 0; j < _inventoryItemUnlockButtons.Count; j++) {
            var tweener = _inventoryItemUnlockButtons[j].GetComponentInChildren<UIAppearTweener>();
            if (tweener != null) {
                tweener.ForceStopTweening();
                // Locked buttons continue the stagger after the item slots: with 6 item slots, the
                // first locked button waits 0.06 s.
                tweener.initialDelay = ((float)(j + i)) / 100;
                tweener.onlyStartTweenIfTime = _listDisplayTime;
                tweener.EnableTweens();
            }
        }
    }

    /// <summary>
    /// Looks up a stored id in the current tab's owned-items dictionary; any other tab value gives
    /// null.
    /// </summary>
    private PersistentDataStructures.Item GetItemForButton(int id) {
        switch (_tab) {
            case 0:
                return AllPersistentInfo.instance.userOwnedItemCookies[id].baseItem;
            case 1:
                return AllPersistentInfo.instance.userOwnedItemDrinks[id].baseItem;
            default:
                return null;
        }
    }

    /// <summary>
    /// Maps the item type to the generic overload; other types leave every list untouched.
    /// </summary>
    public static void UpdateOwnedItemListOrder(PersistentDataStructures.ItemType type) {
        switch (type) {
            case PersistentDataStructures.ItemType.Cookie:
                UpdateOwnedItemListOrder<PersistentDataStructures.ItemCookie>();
                break;
            case PersistentDataStructures.ItemType.Drink:
                UpdateOwnedItemListOrder<PersistentDataStructures.ItemDrink>();
                break;
        }
    }

    /// <summary>
    /// Normalises a persisted slot-order list so it has one entry per unlocked slot, then fills
    /// empty slots with owned items. It trims surplus entries from the end, replaces ids that are
    /// no longer owned or have count 0 with -1, pads with -1, and finally fills the gaps column by
    /// column.
    /// </summary>
    public static void UpdateOwnedItemListOrder<T>() where T : PersistentDataStructures.Item {
        List<int> list = null;
        Dictionary<int, PersistentDataStructures.OwnedItem<T>> ownedItemNotInList = null;
        int listLength = -1;

        if(typeof(T) == typeof(PersistentDataStructures.ItemCookie)) {
            ownedItemNotInList = AllPersistentInfo.instance.userOwnedItemCookies as Dictionary<int, PersistentDataStructures.OwnedItem<T>>;
            list = AllPersistentInfo.instance.userOwnedItemCookies_listOrder;
            listLength = AllPersistentInfo.instance.userInfo.cookieSlots;
        }
        else if(typeof(T) == typeof(PersistentDataStructures.ItemDrink)) {
            ownedItemNotInList = AllPersistentInfo.instance.userOwnedItemDrinks as Dictionary<int, PersistentDataStructures.OwnedItem<T>>;
            list = AllPersistentInfo.instance.userOwnedItemDrinks_listOrder;
            listLength = AllPersistentInfo.instance.userInfo.drinkSlots;
        }

        // A type matching neither branch leaves listLength at -1, and all the work below is
        // skipped.
        if (list != null && listLength != -1) {
            while (listLength < list.Count) {
                list.RemoveAt(list.Count - 1);
            }

            for(var i = 0; i < list.Count; i++) {
                if(!(ownedItemNotInList.ContainsKey(list[i]) && ownedItemNotInList[list[i]].count > 0)) {
                    list[i] = -1;
                }
            }

            while (listLength > list.Count) {
                list.Add(-1);
            }

            // Visits the left column before the right. The first half of i maps to even positions
            // i*2, the second half to odd positions i*2 - Count + 1; with 4 slots the order is 0,
            // 2, 1, 3.
            for(var i = 0; i < list.Count; i++) {
                int position;
                if(i < list.Count / 2) {
                    position = i * 2;   //left column
                }
                else {
                    position = (i * 2) - list.Count + 1;    //begin of right column
                }

                // An empty position takes the first owned item with count above 0 that is not yet
                // in the list, in dictionary order. When no such item exists, no later position
                // can be filled either, so the loop stops.
                if(list[position] == -1) {
                    int itemFound = -1;

                    foreach(KeyValuePair<int, PersistentDataStructures.OwnedItem<T>> pair in ownedItemNotInList) {
                        if(pair.Value != null && pair.Value.count > 0 && !list.Contains(pair.Key)) {
                            itemFound = pair.Key;
                            break;
                        }
                    }

                    if(itemFound == -1) {
                        break;
                    }
                    
                    list[position] = itemFound;
                }
            }
        }
    }

    /// <summary>
    /// Records the time for the tweens, remembers the tab in persistent data for the next visit,
    /// and refreshes.
    /// </summary>
    public void OnTabChange(int newTab) {
        _listDisplayTime = Time.unscaledTime;

        _tab = newTab;
        AllPersistentInfo.instance.prevInventoryTab = newTab;
        UpdateInventoryScreenButtons();
    }

    /// <summary>
    /// Shows the shared menu parts and the inventory, marks the top-row inventory button selected,
    /// and activates the remembered tab.
    /// </summary>
    public void InventoryOnEnter(GlobalGameStateManager sender) {
        _listDisplayTime = Time.unscaledTime;

        MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().inventoryButton.selected = true;
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenInventory.SetActive(true);

        int activeTab = AllPersistentInfo.instance.prevInventoryTab;
        // Coming back from crafting with a nonzero crafting tab picks that tab minus one instead;
        // for example, crafting tab 2 opens inventory tab 1.
        if (GlobalGameStateManager.instance.stateMachine.PrevState == MenuStates.i.crafting &&
            AllPersistentInfo.instance.prevCraftingTab != 0) {
            activeTab = AllPersistentInfo.instance.prevCraftingTab -1;
        }

        tabManager.ActivateTab(activeTab);
    }

    /// <summary>
    /// Mirrors InventoryOnEnter: deactivates the tabs, clears the top-row selection, and hides the
    /// shared menu parts.
    /// </summary>
    public void InventoryOnExit(GlobalGameStateManager sender) {
        tabManager.DeactivateTabs();

        MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().inventoryButton.selected = false;
        MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenInventory.SetActive(false);
    }

    /// <summary>
    /// Shows the item's icon, name, type name and description with only an OK action; the callback
    /// simply returns true.
    /// </summary>
    public void ShowItemCookieDialog(PersistentDataStructures.Item item) {
        DialogsManager.instance.ShowDialog(
            () => {
                return true;
            }, null,
            VisualItemsLoader.LoadItemIcon(item),
            item.name,
            TranslationManager.instance.GetTranslationString("ITEM_NAME_" + item.entityType),
            string.Empty,
            item.description,
            TranslationManager.instance.GetTranslationString("OK"),
            string.Empty, 7.15f, string.Empty, true, 1.38f, DialogsManager.BackButtonAndBackgroundAction.onCancel);
    }

    /// <summary>
    /// Like the cookie dialog, but the second action consumes the drink through the backend and
    /// refreshes the slots in the call's last callback. Drinks of the Support type get an empty
    /// label for that second button.
    /// </summary>
    public void ShowItemDrinkDialog(PersistentDataStructures.Item item) {
        DialogsManager.instance.ShowDialog(
            () => {
                return true;
            },
            () => {
                BackendCalls.instance.UseConsumableItem(item.id, item.itemType, 0, null, () => {
                    UpdateInventoryScreenButtons();
                });
                return true;
            },
            VisualItemsLoader.LoadItemIcon(item),
            item.name,
            TranslationManager.instance.GetTranslationString("ITEM_NAME_" + item.entityType),
            string.Empty,
            item.description,
            TranslationManager.instance.GetTranslationString("OK"),
             ((PersistentDataStructures.ItemDrink)item).type == PersistentDataStructures.ItemDrinkTypes.Support ? string.Empty : TranslationManager.instance.GetTranslationString("USE_NOW"), 
            7.15f, string.Empty, true, 1.38f, DialogsManager.BackButtonAndBackgroundAction.onCancel);
    }

    /// <summary>
    /// Asks the backend to buy slots of the current tab's box type and refreshes the screen through
    /// the passed callback.
    /// </summary>
    private void UnlockTwoSlots() {
        switch (_tab) {
            case 0:
                BackendCalls.instance.BuyInventorySlot(PersistentDataStructures.ItemBoxType.CookieBox, null, (UpdateInventoryScreenButtons));
                break;
            case 1:
                BackendCalls.instance.BuyInventorySlot(PersistentDataStructures.ItemBoxType.DrinkBox, null, (UpdateInventoryScreenButtons));
                break;
        }
               
    }

    /// <summary>
    /// Opens the cookie or drink dialog for the tapped slot, looking up the item by the
    /// controller's id in the full item catalog. Slots with quantity 0 do nothing.
    /// </summary>
    public void OnItemButtonClick(ITouchable sender, TouchAndMouse touch) {
        var controller = ((MonoBehaviour)sender).GetComponent<InventoryItemController>();
        if (controller.quantity > 0) {
            switch (_tab) {
                case 0:
                    ShowItemCookieDialog(AllPersistentInfo.instance.allItemCookies[controller.id]);
                    break;
                case 1:
                    ShowItemDrinkDialog(AllPersistentInfo.instance.allItemDrinks[controller.id]);
                    break;
                default:
                    break;
            }
            
        }
    }

    /// <summary>
    /// The first locked button's collider is disabled while the purchase request is issued and
    /// enabled again as soon as UnlockTwoSlots returns.
    /// </summary>
    public void OnSlotUnlockButtonClick(ITouchable sender, TouchAndMouse touch) {
        var collider = _inventoryItemUnlockButtons[0].GetComponentInChildren<Collider>();
        if (collider != null) {
            collider.enabled = false;
        }

        UnlockTwoSlots();

        collider.enabled = true;
    }

    /// <summary>
    /// Locked buttons after the first open the buy-slots offer for the current tab's box type, with
    /// a refresh as its callback.
    /// </summary>
    public void OnLockedButtonClick(ITouchable sender, TouchAndMouse touch) {
        DialogsManager.instance.ShowDialogOfferBuyBoxSlots((_tab == 0 ? PersistentDataStructures.ItemBoxType.CookieBox : PersistentDataStructures.ItemBoxType.DrinkBox), null, UpdateInventoryScreenButtons);
    }

    /// <summary>
    /// Starts a drag only if none is running. It activates the shared drag collider, which becomes
    /// the drag source for DragMove and DragEnd, and remembers the slot index and the slot's
    /// second-layer sprite with its start position.
    /// </summary>
    public void DragStart(ITouchable sender, TouchAndMouse touch) {
                
        if (_newDrag == null) {
            var g2D = dragCollider.GetComponent<GUIButton2D>();
            _newDrag = g2D;
            dragCollider.SetActive(true);
            _draggedItemIndex = _inventoryItemButtons.IndexOf(((GUIButton2D_SecondLayer)sender).gameObject);

            _sprite = ((GUIButton2D_SecondLayer)sender).secondLayer.gameObject;
            _spriteStartPosition = _sprite.transform.position;
        }
        
    }

    public void DragMove(ITouchable sender , TouchAndMouse touch) {
        if (_newDrag == sender) {
            // Converts the touch to world space and places the sprite above it by three fifths of
            // its half-height, with z set 0.3 below its start z.
            var sp = InputManager.instance.cameraForInputDepth.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
            _sprite.transform.position = new Vector3(sp.x, sp.y + _sprite.GetComponent<SpriteRenderer>().bounds.extents.y * 3 / 5, _spriteStartPosition.z - 0.3f); 
        }
    }

    /// <summary>
    /// Casts a ray along +z from one unit behind the sprite. The first item slot it hits swaps its
    /// _itemOrder entry with the dragged slot's, followed by a refresh. Dropping on the original
    /// slot or outside every slot swaps nothing. In all cases the sprite returns to its start and
    /// the drag state is cleared.
    /// </summary>
    public void DragEnd(ITouchable sender , TouchAndMouse touch) {
        if (_newDrag == sender) {
            // check coll with items slot
            Ray ray = new Ray(_sprite.transform.position - new Vector3(0,0,1), Vector3.forward);
            RaycastHit objectHit;
            for (int i = 0; i < _inventoryItemButtons.Count; i++) {
                var itemSlot = _inventoryItemButtons[i].GetComponent<Collider>();
                if(itemSlot.Raycast(ray, out objectHit, Mathf.Infinity)) {
                    if(i != _draggedItemIndex) {
                        // if we have hit item slot change item on it                        
                        var itemS = _itemOrder[i];
                        _itemOrder[i] = _itemOrder[_draggedItemIndex];
                        _itemOrder[_draggedItemIndex] = itemS;
                        UpdateInventoryScreenButtons();
                    }
                    break;
                }
            }

            _sprite.transform.position = _spriteStartPosition;
            dragCollider.SetActive(false);
            _newDrag = null;
        }
    }
}

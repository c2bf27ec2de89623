using System;
using System.Collections.Generic;
using PersistentDataStructures;
using ixreLia.UI;
using ixreLia.Utilities;
using UnityEngine;


/// <summary>
/// Pop-up inventory that shows one filtered slot list at a time; only one instance is tracked as
/// active, and opening another hides the previous one.
/// </summary>
public class InventoryPopup : MonoBehaviour, IDialog
{
    public enum HorizontalAnchorPoint
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAnchorPoint
    {
        Top,
        Middle,
        Bottom
    }

    public enum SlotType
    {
        Available,
        Unavailable,
        Purchasable,
        Empty,
        Invisible
    }

    [Serializable]
    public struct ItemSlotInfo
    {
        public Item item;
        public SlotType slotType;
        public Action<ITouchable, TouchAndMouse> clickHandler;
        public Action<ITouchable, TouchAndMouse> infoClickHandler;
        public Action<int, ItemType> onSuccessfullAction;

        public ItemSlotInfo(Item item, SlotType slotType, Action<ITouchable, TouchAndMouse> clickHandler, Action<ITouchable, TouchAndMouse> infoClickHandler, Action<int, ItemType> onSuccessfullAction)
        {
            this.item = item;
            this.slotType = slotType;
            this.clickHandler = clickHandler;
            this.infoClickHandler = infoClickHandler;
            this.onSuccessfullAction = onSuccessfullAction;
        }
    }

    /// <summary>
    /// Layout constants in world units; the full list width and scrollbar width drive the
    /// horizontal anchoring offsets below.
    /// </summary>
    const float _maxListWidthInUnityUnits = 14.45f;
    const float _scrollbarWidthInUnityUnits = 0.35f;
    const float _bottomColliderOffsetFromScrollbar = 0.04f;
    const float _maxInventoryPopupDepth = 1.0f;
    public ListController inventoryList;
    public GameObject bottomMask;
    public GameObject touchCatcher;
    public Transform listHolder;
    public Transform anchor;
    public HorizontalAnchorPoint horizontalAnchorPoint;
    public VerticalAnchorPoint verticalAnchorPoint;
    public float maxInventoryHeightWithoutScrolling;
    public GameObject pullOutVisualElement;
    public GameObject additionalEnabledVisualElement;
    private bool _isVisible = false;
    private float _initialVisualBackgroundWidth = -1;
    private float _initialListItemColliderWidth = -1;
    private float _initialListItemColliderX;
    private float? _initialScollbarLocalX = null;
    private float _initialPullOutVisualElementZ;
    /// <summary>
    /// Shared between all popups and cleared on every show and hide, so it only holds the slots of
    /// the popup that is currently open.
    /// </summary>
    public static List<ItemSlotInfo> itemsFilteredAndOrdered = new List<ItemSlotInfo>();
    public static List<int> companionsFilteredAndOrdered = new List<int>();
    private static InventoryPopup _activeInventoryPopup = null;

    public bool isImportant { get { return false; } set { } } //not used

    public Func<bool> onCancel { get; set; } //not used

    public Func<bool> onAction1 { get; set; } //not used

    public Func<bool> onAction2 { get; set; } //not used

    public Vector3 localPosition { get; set; } //not used

    public void SetDialogParams(object dialogParameters = null) {} //not used

    public bool isVisible { get { return _isVisible; } }

    public static bool isAnyVisible
    {
        get { return _activeInventoryPopup != null && _activeInventoryPopup.isVisible; }
    }

    /// <summary>
    /// Rebuilds the static slot list from the owned-item order and then shows the popup. Entries of
    /// -1 in userOwnedItems_listOrder mean an empty owned slot. With useOriginalVisualStructure
    /// set, filtered-out items stay as Unavailable and empty slots take purchasable items, so slot
    /// positions are kept; without it, filtered items are dropped and purchasable items are
    /// appended at the end.
    /// </summary>
    public void ShowItems<T>(Func<T, bool> itemsVisibilityCheck, Action<int, ItemType> onSuccessfullAction,List<T> defaultPurchasableItems,bool useOriginalVisualStructure,Action<ITouchable, TouchAndMouse> clickHandler, Action<ITouchable, TouchAndMouse> infoClickHandler, Action<ITouchable, TouchAndMouse> purchasableClickHandler, List<int> userOwnedItems_listOrder, Dictionary<int, OwnedItem<T>> userOwnedItems, int itemSlots, int maxItemSlotsCount) where T : Item
    {
        // Hiding first clears the static lists and deregisters from DialogsManager before they are
        // refilled.
        if (_activeInventoryPopup != null && _activeInventoryPopup != this)
        {
            _activeInventoryPopup.HideInventory();
        }
        if (_isVisible)
        {
            HideInventory();
        }

        List<T> fillterADefaultPurchasableItems = new List<T>();
        if (defaultPurchasableItems != null)
        {
            foreach (T i in defaultPurchasableItems)
            {
                // Only items with no owned copies are offered as purchasable, since owned ones
                // already appear through the owned list.
                if (i.GetOwnedItemCount() <= 0)
                {
                    if (itemsVisibilityCheck == null || itemsVisibilityCheck(i))
                    {
                        fillterADefaultPurchasableItems.Add(i);
                    }
                }
            }
        }

        itemsFilteredAndOrdered.Clear();

        //sorting and filtering user owned items
        int userOwnedItemsCount = userOwnedItems_listOrder.Count;
        int currentPurchasableItemIndex = 0;
        for (int i = 0; i < userOwnedItemsCount; i++)
        {
            // Reads the two halves alternately. With 6 entries, i = 0,1,2 reads indices 0,2,4 and
            // i = 3,4,5 reads indices 1,3,5, so the first half shows the even slots and the second
            // half the odd ones.
            int itemId = userOwnedItems_listOrder[i < userOwnedItemsCount / 2 ? i * 2 : i * 2 - userOwnedItemsCount + 1];//sorting - in html5 they are sorted to be alternating slots instead of filling temp items after one half, then the other half. This is how the list items should be arranged
            if (itemId != -1)
            {
                var item = Item.GetItem<T>(itemId);
                if (itemsVisibilityCheck == null || itemsVisibilityCheck(item))
                {
                    itemsFilteredAndOrdered.Add(new ItemSlotInfo(item, SlotType.Available, clickHandler, infoClickHandler, onSuccessfullAction));
                }
                else if (useOriginalVisualStructure)
                {
                    itemsFilteredAndOrdered.Add(new ItemSlotInfo(item, SlotType.Unavailable, clickHandler, infoClickHandler, onSuccessfullAction));
                }
            }
            else if (useOriginalVisualStructure && itemId == -1)
            {
                // Purchasable items fill the empty slots in order; once they run out, the
                // remaining empty slots stay Empty.
                if (currentPurchasableItemIndex < fillterADefaultPurchasableItems.Count)
                {
                    itemsFilteredAndOrdered.Add(new ItemSlotInfo(fillterADefaultPurchasableItems[currentPurchasableItemIndex], SlotType.Purchasable, purchasableClickHandler, infoClickHandler, onSuccessfullAction));
                    currentPurchasableItemIndex++;
                }
                else
                {
                    itemsFilteredAndOrdered.Add(new ItemSlotInfo(null, SlotType.Empty, null, null, null));
                }
            }
        }

        //filling rest of purchasable items after user items
        if (!useOriginalVisualStructure)
        {
            foreach (T i in fillterADefaultPurchasableItems)
            {
                itemsFilteredAndOrdered.Add(new ItemSlotInfo(i, SlotType.Purchasable, purchasableClickHandler, infoClickHandler, onSuccessfullAction));
            }
        }

        //adding empty item in case there are no user owned items or filtered default items
        if (itemsFilteredAndOrdered.Count == 0)
        {
            itemsFilteredAndOrdered.Add(new ItemSlotInfo(null, SlotType.Empty, null, null, null));
        }

        //adding invisible slots to keep original visual structure when number of slots is smaller than max possible
        int slotsToAdd = 0;
        // Pads half the missing slots as Invisible at the middle of the list, one line end. For
        // example, itemSlots 6 and max 10 inserts 2 invisible slots at index 3.
        if (useOriginalVisualStructure && itemSlots < maxItemSlotsCount)
        {
            slotsToAdd = (maxItemSlotsCount - itemSlots) / 2;
            for (int i = 0; i < slotsToAdd; i++)
            {
                itemsFilteredAndOrdered.Insert(itemSlots / 2, new ItemSlotInfo(null, SlotType.Invisible, null, null, null));
            }
        }

        EnableAndPositionInventory(itemsFilteredAndOrdered.Count, InventoryPopupItemsListItemInfo.ItemCount, slotsToAdd, useOriginalVisualStructure);
        //in output there can be less visible slots than in inventory because some are filtered out and some are filled with temp items from database
    }

    /// <summary>
    /// Overload without invisible-slot padding. slotsInListCount is the count before filtering, so
    /// a few filtered-out slots do not shrink the layout.
    /// </summary>
    void EnableAndPositionInventory(int slotsInListCount, Func<int> getListItemCount) //slotsInListCount is the count before filtering from database, getListItemCount is count after filtering
    {
        EnableAndPositionInventory(slotsInListCount, getListItemCount, 0, false);
    }

    void EnableAndPositionInventory(int slotsInListCount, Func<int> getListItemCount, int invisibleSlotsInLineEnd, bool useOriginalVisualStructure)
    {
        // Visible flag is set and the list is initialised before anything is measured, because the
        // scrollbar maxValue and list height used below depend on InitializeList.
        _isVisible = true;
        gameObject.SetActive(true);
        touchCatcher.SetActive(false);
        inventoryList.gameObject.SetActive(true);

        inventoryList.scrollbar.height = maxInventoryHeightWithoutScrolling;
        inventoryList.InitializeList(getListItemCount);

        //remember original sizes of element that will be changed by line size or amount
        if (_initialVisualBackgroundWidth == -1 && inventoryList.listBackground != null)
        {
            _initialVisualBackgroundWidth = inventoryList.listBackground.GetComponent<SpriteSliced>().width;
        }
        if (_initialListItemColliderWidth == -1 && inventoryList.listItems != null && inventoryList.listItems.Count > 0)
        {
            _initialListItemColliderWidth = inventoryList.listItems[0].GetComponent<BoxCollider>().size.x;
            _initialListItemColliderX = inventoryList.listItems[0].GetComponent<BoxCollider>().center.x;
        }
        if (_initialScollbarLocalX == null)
        {
            _initialScollbarLocalX = inventoryList.scrollbar.transform.localPosition.x;
        }

        float slotCountWidthDifferenceInUnityUnits = 0;
        // Width to remove from the right side. For example, with 2 invisible slots the step is 2 *
        // slotHorizontalStep. Otherwise it comes from missing slots in a short first line.
        if (useOriginalVisualStructure && invisibleSlotsInLineEnd > 0) //modify line end as if last slots were filled with invisible
        {
            slotCountWidthDifferenceInUnityUnits = InventoryPopupListItemInfo.slotHorizontalStep * invisibleSlotsInLineEnd;
        }
        else if (slotsInListCount < InventoryPopupListItemInfo.horizontalSlotCount) // if modification of scrollbar and visual background is caused by slot changes we need to check data before filtering to prevent unnecessary resize of elements when there were a few filtered out
        {
            slotCountWidthDifferenceInUnityUnits = InventoryPopupListItemInfo.slotHorizontalStep * (InventoryPopupListItemInfo.horizontalSlotCount - slotsInListCount);
        }
        else //no scrollbar or slot caused width modifications
        {
            slotCountWidthDifferenceInUnityUnits = 0;
        }

        
        //modify scrollbar depending on list item number --> it goes off-view when there is enough space
        bool needToShowScrollbar = inventoryList.scrollbar.maxValue != 0;
        inventoryList.scrollbar.gameObject.SetActive(needToShowScrollbar);
        if (needToShowScrollbar)
        {
            inventoryList.scrollbar.transform.localPosition = new Vector3(_initialScollbarLocalX.Value - slotCountWidthDifferenceInUnityUnits, inventoryList.scrollbar.transform.localPosition.y, inventoryList.scrollbar.transform.localPosition.z);
        }

        //modify list visual background depending on list item number - it is beyond view when there is enough items
        if (inventoryList.listBackground != null && _initialVisualBackgroundWidth != -1)
        {
            inventoryList.listBackground.GetComponent<SpriteSliced>().width = _initialVisualBackgroundWidth - slotCountWidthDifferenceInUnityUnits;
        }

        //update pull out mask based on values changed above (we don't need to remember original values, it is same as ModifyInventoryAnchorPosition cause mask is a child of list holder located at (0,0,0))
        if (inventoryList.listItems != null && inventoryList.listItems.Count > 0 && _initialListItemColliderWidth != -1)
        {
            // With the scrollbar hidden, its width is also removed from the collider. The center
            // moves by half the size change so the left edge stays put.
            inventoryList.listItems[0].GetComponent<BoxCollider>().size = new Vector3(_initialListItemColliderWidth - (slotCountWidthDifferenceInUnityUnits + (needToShowScrollbar ? 0 : _scrollbarWidthInUnityUnits)), inventoryList.listItems[0].GetComponent<BoxCollider>().size.y, inventoryList.listItems[0].GetComponent<BoxCollider>().size.z); //scrollbar it not considered during width calculation so we ignore it when hiding
            inventoryList.listItems[0].GetComponent<BoxCollider>().center = new Vector3(_initialListItemColliderX - (slotCountWidthDifferenceInUnityUnits + (needToShowScrollbar ? 0 : _scrollbarWidthInUnityUnits)) * 0.5f, inventoryList.listItems[0].GetComponent<BoxCollider>().center.y, inventoryList.listItems[0].GetComponent<BoxCollider>().center.z); //collider is a child of list item holder
        }

        //resetting pull out element position - dropping tweening and moving it
        if (pullOutVisualElement != null)
        {
            // Running appear tweens would overwrite the position and z set below, so they are
            // stopped first.
            UIAppearTweener[] tweeners = pullOutVisualElement.GetComponentsInParent<UIAppearTweener>();
            if (tweeners != null)
            {
                foreach (UIAppearTweener t in tweeners)
                {
                    t.ForceStopTweening();
                }
            }
        }

        //movement of list holder according to anchor and alignment
        if (anchor != null)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, anchor.position.z);
            // Relies on listHolder having an identity rotation and scale, so that the direction
            // transform equals the anchor offset.
            var inventoryListWorldPosition = listHolder.transform.InverseTransformDirection(anchor.position); //listHolder transform is reset which should be everywhere is needed
            inventoryListWorldPosition.z = listHolder.transform.localPosition.z;
            listHolder.transform.localPosition = inventoryListWorldPosition;

            //anchoring
            if (verticalAnchorPoint == VerticalAnchorPoint.Bottom) //default anchoring inventory list is from bottom with first items at the bottom
            {
                listHolder.transform.localPosition += Vector3.up * Mathf.Min(maxInventoryHeightWithoutScrolling, inventoryList.height);
            }
            else if (verticalAnchorPoint == VerticalAnchorPoint.Middle)
            {
                listHolder.transform.localPosition += Vector3.up * Mathf.Min(maxInventoryHeightWithoutScrolling, inventoryList.height) * 0.5f;
            }

            // Right and Center shift left by the actual shown width: the full width, plus the
            // scrollbar if shown, minus the removed slot width.
            if (horizontalAnchorPoint == HorizontalAnchorPoint.Right) //default anchoring is from right side
            {
                listHolder.transform.localPosition -= Vector3.right * (_maxListWidthInUnityUnits + (needToShowScrollbar ? _scrollbarWidthInUnityUnits : 0) - slotCountWidthDifferenceInUnityUnits);
            }
            else if (horizontalAnchorPoint == HorizontalAnchorPoint.Center)
            {
                listHolder.transform.localPosition -= Vector3.right * (_maxListWidthInUnityUnits + (needToShowScrollbar ? _scrollbarWidthInUnityUnits : 0) - slotCountWidthDifferenceInUnityUnits) * 0.5f;
            }
        }

        //bottom mask
        bottomMask.transform.position = new Vector3(bottomMask.transform.position.x, inventoryList.scrollbar.transform.position.y - bottomMask.transform.localScale.y * 0.5f - maxInventoryHeightWithoutScrolling - _bottomColliderOffsetFromScrollbar, bottomMask.transform.position.z);

        //pull out mask
        if (pullOutVisualElement != null)
        {
            // Original z is saved so HideInventory can restore it.
            _initialPullOutVisualElementZ = pullOutVisualElement.transform.position.z;
            // Moves the pull-out element in front of the popup by the maximum popup depth so the
            // alpha mask ordering holds.
            pullOutVisualElement.transform.position = new Vector3(pullOutVisualElement.transform.position.x, pullOutVisualElement.transform.position.y, transform.position.z - _maxInventoryPopupDepth); //elemets on higher position in z are below in alpha mask logic ... besides the mask on inventory holder it self there is normal mask anyway which is necesary and can't be used here (stenciled mask work like supersampling which needs really high z difference)
            if (additionalEnabledVisualElement != null)
            {
                additionalEnabledVisualElement.SetActive(true);
            }
        }

        // Becomes the single active popup checked by isAnyVisible.
        _activeInventoryPopup = this;
    }

    /// <summary>
    /// Safe to call repeatedly: each step checks state first, and deregistration from
    /// DialogsManager happens only while it is marked visible.
    /// </summary>
    public void HideInventory()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }

        itemsFilteredAndOrdered.Clear();
        companionsFilteredAndOrdered.Clear();

        //resetting pull out element position - dropping tweening and moving it
        if (pullOutVisualElement != null)
        {
            UIAppearTweener[] tweeners = pullOutVisualElement.GetComponentsInParent<UIAppearTweener>();
            if (tweeners != null)
            {
                foreach (UIAppearTweener t in tweeners)
                {
                    t.ForceStopTweening();
                }
            }
            pullOutVisualElement.transform.position = new Vector3(pullOutVisualElement.transform.position.x, pullOutVisualElement.transform.position.y, _initialPullOutVisualElementZ); //moving drop down mask back into original position
            if (additionalEnabledVisualElement != null)
            {
                additionalEnabledVisualElement.SetActive(false);
            }
        }

        if (_activeInventoryPopup == this)
        {
            _activeInventoryPopup = null;
        }
        if (_isVisible)
        {
            _isVisible = false;

            DialogsManager.instance.HideDialog(this); //this doesn't hide inventory - it just removes it from DialogsManager active popup queue - this is important because inventory can be opened anywhere but it is uniqly opened for "dialog" (purchase inventory item without out of touching the rest of the dialog)
        }
    }

    /// <summary>
    /// Clears the static reference so isAnyVisible does not touch a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        if (_activeInventoryPopup == this)
        {
            _activeInventoryPopup = null;
        }
    }

    public void BackgroundClick(ITouchable sender, TouchAndMouse touch) //this is used because background is a sprite image which requiers some object with collider above it
    { 
        HideInventory();
    }

    public static bool IsDrinkHealingFilter(ItemDrink drink)
    {
        // Treats type 1 and ids 11 and 12 as healing drinks.
        return drink.type == 1 || drink.id == 11 || drink.id == 12;
    }

    public static bool IsDrinkXPFilter(ItemDrink drink)
    {
        // A drink passes only if at least one of its recipes is unlocked at the user's highest
        // monster level and it is one of ids 31 or 32.
        var drinkRecipes = Recipe.GetAvailableRecipesFor(drink);
        bool recipeAvailableByLevel = false;
        foreach (Recipe recipe in drinkRecipes)
        {
            if (AllPersistentInfo.instance.userInfo.maxMonsterLevel >= recipe.availableFromLevel)
            {
                recipeAvailableByLevel = true;
            }
        }

        return recipeAvailableByLevel && (drink.id == 31 || drink.id == 32);
    }

    public static bool IsDrinkBoostFilter(ItemDrink drink)
    {
        return drink.type == 3;
    }

    public static bool IsCookieCool(ItemCookie cookie)
    {
        return cookie.id > 1;
    }

    public static bool IsDrinkCool(ItemDrink drink) //this is a bit hacky, filter should be based on drink.type probably but I don't know the scale of the type property or where it is used so using an optional indicator instead to determine whether it is feeding or another item - there is no need to filter companions direclty out since when you have none instructions can encourage team bonus
    {
        return drink.id > 100;
    }

    //inventory button
    public void CookieInfoClick(ITouchable sender, TouchAndMouse touch)
    {
        var slotItem = ((MonoBehaviour)sender).transform.parent.GetComponent<InventorySlotItem>();
        ShowItemInfoAndUseDialog(slotItem.itemSlotInfo.item, slotItem);
    }

    //inventory button
    public void DrinkInfoClick(ITouchable sender, TouchAndMouse touch)
    {
        var slotItem = ((MonoBehaviour)sender).transform.parent.GetComponent<InventorySlotItem>();
        ShowItemInfoAndUseDialog(slotItem.itemSlotInfo.item, slotItem);
    }

    private void ShowItemInfoAndUseDialog(Item item, InventorySlotItem slotItem)
    {
        // Purchasable slots go straight to the buy-and-use dialog instead of first showing info.
        if (slotItem.itemSlotInfo.slotType == SlotType.Purchasable) //otherwise unnecesary question is shown
        {
            TryUseItem(item, slotItem);
        }
        else
        {
            // The "use now" button appears only for Available or Purchasable slots; other slots
            // show info with OK only.
            DialogsManager.instance.ShowDialog(() => { return true; }, () => { TryUseItem(item, slotItem); return true; }, VisualItemsLoader.LoadItemIcon(item), item.name, TranslationManager.instance.GetTranslationString("ITEM_NAME_" + item.entityType), string.Empty, item.description, TranslationManager.instance.GetTranslationString("OK"), (slotItem.itemSlotInfo.slotType == SlotType.Available || slotItem.itemSlotInfo.slotType == SlotType.Purchasable) ? TranslationManager.instance.GetTranslationString("USE_NOW") : string.Empty, 7.15f, null, true, 1.38f, DialogsManager.BackButtonAndBackgroundAction.onCancel);
        }
    }

    //inventory button
    public void CookieClick(ITouchable sender, TouchAndMouse touch)
    {
        var slotItem = ((MonoBehaviour)sender).GetComponent<InventorySlotItem>();
        TryUseItemIfAvailable(slotItem.itemSlotInfo.item, slotItem);
    }
    //inventory button
    public void DrinkClick(ITouchable sender, TouchAndMouse touch)
    {
        var slotItem = ((MonoBehaviour)sender).GetComponent<InventorySlotItem>();
        TryUseItemIfAvailable(slotItem.itemSlotInfo.item, slotItem);
    }

    //inventory button
    public void PurchasableCookieClick(ITouchable sender, TouchAndMouse touch)
    {
        var slotItem = ((MonoBehaviour)sender).GetComponent<InventorySlotItem>();
        TryUseItem(slotItem.itemSlotInfo.item, slotItem);
    }

    //inventory button
    public void PurchasableDrinkClick(ITouchable sender, TouchAndMouse touch)
    {
        var slotItem = ((MonoBehaviour)sender).GetComponent<InventorySlotItem>();
        TryUseItem(slotItem.itemSlotInfo.item, slotItem);
    }

    /// <summary>
    /// Unavailable and other slots show an info dialog with no confirm action, explaining that the
    /// item cannot be used now.
    /// </summary>
    private void TryUseItemIfAvailable(Item item, InventorySlotItem slotItem)
    {
        if (slotItem.itemSlotInfo.slotType == SlotType.Available || slotItem.itemSlotInfo.slotType == SlotType.Purchasable)
        {
            TryUseItem(item, slotItem);
        }
        else
        {
            DialogsManager.instance.ShowDialog(() => { return true; }, null, VisualItemsLoader.LoadItemIcon(item), item.name, TranslationManager.instance.GetTranslationString("ITEM_NAME_" + item.entityType), string.Empty, item.description + "\n\n" + TranslationManager.instance.GetTranslationString("DIALOG_USE_NOW_UNAVAILABLE_TEXT"), TranslationManager.instance.GetTranslationString("OK"), string.Empty, 7.15f, null, true, 1.38f, DialogsManager.BackButtonAndBackgroundAction.onCancel);
        }
    }

    /// <summary>
    /// Uses an owned item directly, or asks to buy and use it. The touch catcher blocks input until
    /// the backend answers or the buy dialog is cancelled.
    /// </summary>
    private void TryUseItem(Item item, InventorySlotItem slotItem)
    {
        touchCatcher.SetActive(true);

        IDialog buyNotOwnedDialog = null;

        // A null or empty result means success: the buy dialog is closed, the popup is hidden, and
        // the slot callback receives the item id and type. The two listed error texts close only
        // the buy dialog and leave the popup open.
        Action<string> onResultFromBackend = result => {
            touchCatcher.SetActive(false);
            if (string.IsNullOrEmpty(result))
            {
                if (buyNotOwnedDialog != null)
                {
                    DialogsManager.instance.HideDialog(buyNotOwnedDialog);
                }
                HideInventory();
                slotItem.itemSlotInfo.onSuccessfullAction(item.id, item.itemType);
            }
            else
            {
                if (result == "already full health")
                {
                    if (buyNotOwnedDialog != null)
                    {
                        DialogsManager.instance.HideDialog(buyNotOwnedDialog); //in this case "full health" dialog is shown in addition of the buy item dialog
                    }
                }
                else if (result == "already other drink active")
                {
                    if (buyNotOwnedDialog != null)
                    {
                        DialogsManager.instance.HideDialog(buyNotOwnedDialog);
                    }
                }
            }
        };

        //check if there is item in inventory - if not - buy and use it!
        bool hasOwnedItems = item.GetOwnedItemCount() > 0;
        int currencyForItem = 0;
        int budPrice = 0;
        if (!hasOwnedItems)
        {
            // Defaults to currency 2 and switches to currency 1 if any available recipe can be
            // bought with it.
            currencyForItem = 2;
            List<Recipe> recipes = Recipe.GetAvailableRecipesFor(item);
            for (int i = 0; i < recipes.Count; i++)
            {
                if (recipes[i].buyForCurrency == 1)
                {
                    currencyForItem = 1;
                    break;
                }
            }

            // Prices are rounded up to whole units for display.
            budPrice = Mathf.CeilToInt((float)(currencyForItem == 1 ? item.priceCurrency1 : item.priceCurrency2));
            // The confirm action returns false, so the dialog stays open until the backend result
            // hides it. Cancel releases the touch catcher.
            buyNotOwnedDialog = DialogsManager.instance.ShowDialog(() => { touchCatcher.SetActive(false); return true; }, () => { BackendCalls.instance.UseConsumableItem(item.id, item.itemType, currencyForItem, onResultFromBackend); return false; }, VisualItemsLoader.LoadItemIcon(item), item.name, TranslationManager.instance.GetTranslationString("ITEM_NAME_" + item.entityType), string.Empty, item.description + "\n\n" + TranslationManager.instance.GetTranslationString("DIALOG_NO_ITEM_TEXT"), TranslationManager.instance.GetTranslationString("CANCEL"), TranslationManager.instance.GetTranslationStringFormated("BUY_AND_USE", currencyForItem == 1 ? TranslationManager.instance.adjustTranslationString("$s$") : TranslationManager.instance.adjustTranslationString("$h$"), budPrice), 7.15f, string.Empty, true, 1.38f, DialogsManager.BackButtonAndBackgroundAction.onCancel);
        }
        else
        {
            // Currency 0 is sent when an owned copy is consumed.
            BackendCalls.instance.UseConsumableItem(item.id, item.itemType, 0, onResultFromBackend);
        }
    }
}

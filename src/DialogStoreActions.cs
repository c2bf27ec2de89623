/*
 * Runs the store dialog. On entry it builds a filtered copy of the global store offer lists, shows
 * one tab per remaining list and fills the offers list for the chosen tab. Buy clicks from list
 * items are traced to their offer slot and sent to the backend, except a first monster-slot
 * purchase during the tutorial, which is granted locally. While open, the dialog mirrors both
 * currency texts into its header and lays them out. StoreOnExit, which OnDestroy also runs, saves
 * the active tab's list type and removes the currency handlers that StoreOnEnter added.
 */
using List;
using PersistentDataStructures;
using System;
using System.Collections;
using System.Collections.Generic;
using ixreLia.Audio;
using ixreLia.UI;
using UnityEngine;

public class DialogStoreActions : MonoBehaviour, IDialogActions
{
    // <summary>
    // When screen fade-in effect ends (i.e. UI can be clicked) this becomes equals to actual time to avoid immediate clicks.
    // </summary>
    [NonSerialized]
    public static float screenEnterTime = -1;

    #region FIELDS_SETUP
    public GameObject cancelButton;
    #endregion

    #region UNITY_METHODS
    public void Awake()
    {
        defaultPosY = transform.localPosition.y;
    }

    public void OnDestroy()
    {
        // Destroying the dialog runs the exit path. A second StoreOnExit after one has already run
        // saves no tab, because the filtered list is null, and removing handlers that are already
        // gone has no effect.
        StoreOnExit();
    }
    #endregion

    #region FIELDS_IDialogActions
    public bool isImportant { get; set; }

    public Func<bool> onCancel { get; set; }

    public Func<bool> onAction1 { get; set; }

    public Func<bool> onAction2 { get; set; }

    public Vector3 localPosition
    {
        get
        {
            return transform.localPosition;
        }
        set
        {
            transform.localPosition = value;
        }
    }
    #endregion

    #region BUTTON_CLICK_CALLBACKS
    /// <summary>
    /// Closes only when onCancel is set and returns true; with no callback the button does nothing.
    /// </summary>
    void OnCancelClick(ITouchable sender, TouchAndMouse touch)
    {
        var allow = false;
        if (((IDialog)this).onCancel != null)
        {
            allow = ((IDialog)this).onCancel();
        }

        if (allow == true)
        {
            DialogsManager.instance.HideDialog(this);
        }
    }
    #endregion

    #region METHODS_REALIZING_IDialogActions_INTERFACE
    public virtual void SetDialogParams(object dialogParameters = null)
    {
        var width = 16.0f;
        // Puts a 16-wide dialog's left edge at x -8, centring it horizontally at y 0.
        transform.localPosition = new Vector3(-width / 2.0f, 0.0f, transform.localPosition.z);

        cancelButton.GetComponent<TouchableGameObject>().onClick = OnCancelClick;

        ((IDialog)this).isImportant = DialogHelper.GetParameter<bool>(dialogParameters, "isImportant");
        // selectedTab is only a request: StoreOnEnter may replace it for the tutorial and falls
        // back to tab 0 when no visible tab matches it.
        PersistentDataStructures.StoreOffersListType selectedTab = DialogHelper.GetParameter<PersistentDataStructures.StoreOffersListType>(dialogParameters, "selectedTab");
        StoreOnEnter(selectedTab);
    }

    /// <summary>
    /// newTab indexes the filtered lists, which line up one-to-one with the visible tabs because
    /// StoreOnEnter shows exactly the first Count tabs. A newTab outside that range throws.
    /// </summary>
    public void OnTabChange(int newTab)
    {
        // The static currentStoreOffers is set before InitializeList runs, so anything reading it
        // during list setup already sees the new tab's offers.
        DialogStoreActions.currentStoreOffers = allStoreOffers_list_filtered[newTab];
        offersList.InitializeList(StoreListItemInfo.GetStoreOffersCount, OnListItemButtonClick);

        if (DialogStoreActions.currentStoreOffers.items.Count == 0)
        {
            if (offersList.listBackground != null)
            {
                // An empty tab shrinks the background to a 1.5-high body plus both borders,
                // leaving room for the NO_ACTIVE_OFFERS text.
                offersList.listBackground.GetComponent<SpriteSliced>().height = 1.5f + offersList.topBorderHeight + offersList.botBorderHeight;
            }
            if (infoTextWhenEmpty != null)
            {
                infoTextWhenEmpty.text = TranslationManager.instance.GetTranslationString("NO_ACTIVE_OFFERS");
                infoTextWhenEmpty.gameObject.SetActive(true);
            }
        }
        else
        {
            if (infoTextWhenEmpty != null)
            {
                infoTextWhenEmpty.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region BUTTON_CLICK_HANDLERS
    // <summary>
    // Called when user presses some button in list item. Need to find which item's button it was and to process the click event.
    // </summary>
    public void OnListItemButtonClick(ITouchable sender, TouchAndMouse touch)
    {
        // The loop climbs from the clicked object through its parents to the first one with a
        // StoreOfferSlotItem, so a button nested at any depth finds its offer. Clicks on anything
        // other than that item's buyButton are ignored.
        TouchableGameObject touchableGameObject = sender as TouchableGameObject;
        if (touchableGameObject != null)
        {
            StoreOfferSlotItem storeOfferSlotItem = null;
            Transform tr = touchableGameObject.GetComponent<Transform>();
            while (storeOfferSlotItem == null && tr != null)
            {
                storeOfferSlotItem = tr.GetComponent<StoreOfferSlotItem>();
                tr = tr.parent;
            }
            if (storeOfferSlotItem != null)
            {
                if (touchableGameObject == storeOfferSlotItem.buyButton)
                {
                    // Guided first-slot purchase: fewer than 2 slots, the offer is one monster
                    // slot, and the BuySlot tutorial step is not yet done. This branch makes no
                    // BuyStoreOffer call; it marks the step, saves progress to the backend, adds the
                    // slot, sends an analytics event, refreshes the character list and shows a success dialog.
                    if (AllPersistentInfo.instance.userInfo.monsterSlots < 2 && storeOfferSlotItem.storeOffer.getStoreGoods is PersistentDataStructures.StoreGoodsMonsterSlot && storeOfferSlotItem.storeOffer.getStoreGoods.amount == 1 && FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.BuySlot) == false)
                    {
                        TutorialManager.instance.tutorialStep = 0;
                        FlagsHelper.Set(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.BuySlot);
                        BackendCalls.instance.UpdateUserData(tutorialProgress: AllPersistentInfo.instance.userInfo.tutorialProgress);
                        AllPersistentInfo.instance.AddSlots(1);
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.BuySlot + ":_Done");
                        MenuScreenToGameObjectLinker.instance.screenMain.GetComponent<MainScreenActions>().CharSelect.UpdateList(AllPersistentInfo.instance.userInfo.monsterSlots);
                        DialogsManager.instance.ShowDialog(
                            () => { return true; },
                            null,
                            VisualItemsLoader.LoadIcon("buy"),
                            TranslationManager.instance.GetTranslationString("SUCCESS"),
                            TranslationManager.instance.GetTranslationString("DIALOG_BUY_SUCCESS_SUBTITLE"),
                            string.Empty,
                            string.Empty,
                            TranslationManager.instance.GetTranslationString("NICE"),
                            string.Empty);

                        AudioManager.instance.PlaySound("MutagensSpend");
                    }
                    else
                    {
                        // All other cases - remote calls
                        BackendCalls.instance.BuyStoreOffer(storeOfferSlotItem.storeOffer);
                    }
                }
            }
        }
        else
        {
            // Reached only when the sender is not a TouchableGameObject.
            Debug.LogError("OnListItemButtonClick(): tgo == null");
        }
    }
    #endregion

    #region CONTROL_METHODS
    // <summary>
    // When store screen starts to 'active' state.
    // </summary>
    public void StoreOnEnter(PersistentDataStructures.StoreOffersListType selectedTab)
    {
        screenEnterTime = Time.unscaledTime;

        // Handlers are added here and removed in StoreOnExit; entering twice without an exit would
        // register each of them twice.
        AllPersistentInfo.instance.currency1.textChanged += Currency1Changed;
        AllPersistentInfo.instance.currency2.textChanged += Currency2Changed;

        // Each filtered list gets its own new items list, so the removals below never change the
        // items lists of AllPersistentInfo.allStoreOffers_list.
        allStoreOffers_list_filtered = new List<PersistentDataStructures.StoreOffersList>(AllPersistentInfo.instance.allStoreOffers_list.Count);
        foreach (PersistentDataStructures.StoreOffersList listElement in AllPersistentInfo.instance.allStoreOffers_list)
        {
            PersistentDataStructures.StoreOffersList listElement_filtered = new PersistentDataStructures.StoreOffersList(listElement);
            listElement_filtered.items = new List<PersistentDataStructures.StoreOffer>();
            foreach (PersistentDataStructures.StoreOffer soElement in listElement.items)
            {
                // Let's filter out from list:
                // * Store offers with IAP goods, which are not found in platform store
                var asIAP = soElement.forStoreGoods as PersistentDataStructures.StoreGoodsIAP;
                // Non-IAP offers always pass; IAP offers pass only when nativeItem is set.
                if (asIAP == null)
                {
                    listElement_filtered.items.Add(soElement);
                }
                else if (asIAP.nativeItem != null)
                {
                        listElement_filtered.items.Add(soElement);
                }
            }
            // Only the MonthlyCardsForCurrency2 list is dropped when it ends up empty. Any other
            // empty list keeps its tab, and OnTabChange shows NO_ACTIVE_OFFERS for it.
            if (listElement_filtered.offersListType != (int)PersistentDataStructures.StoreOffersListType.MonthlyCardsForCurrency2 || listElement_filtered.items.Count > 0)
            {
                allStoreOffers_list_filtered.Add(listElement_filtered);
            }
        }

        // With up-to-date user data, fewer than two monster slots and the BuySlot step not yet
        // done, the store opens on MonsterSlots whatever tab was requested.
        if (AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.UpToDate && AllPersistentInfo.instance.userInfo.monsterSlots < 2 && FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.BuySlot) == false)
        {
            selectedTab = PersistentDataStructures.StoreOffersListType.MonsterSlots;
        }

        int activeTabId = 0;
        // Tabs past the filtered count are hidden; for example, 5 tabs and 3 lists show tabs 0 to
        // 2. If no shown tab matches selectedTab, activeTabId stays 0.
        for (int tabId = 0; tabId < tabManager.tabs.Length; tabId++)
        {
            tabManager.tabs[tabId].gameObject.SetActive(tabId < allStoreOffers_list_filtered.Count);
            if (tabManager.tabs[tabId].gameObject.activeSelf)
            {
                ((GUIButton2D_Text)tabManager.tabs[tabId]).topTextLayer.text = TranslationManager.instance.adjustTranslationString(allStoreOffers_list_filtered[tabId].caption);
                if (allStoreOffers_list_filtered[tabId].offersListType == (int)selectedTab)
                {
                    activeTabId = tabId;
                }
            }
        }
        tabManager.ActivateTab(activeTabId);

        // Same tutorial condition as above, plus a tutorial slot item must exist for the pointers
        // to target.
        if (AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.UpToDate && AllPersistentInfo.instance.userInfo.monsterSlots < 2 && FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.BuySlot) == false && StoreOfferSlotItem.tutorialInstance != null)
        {
            StartCoroutine(WaitUntilActive());
        }
    }

    /// <summary>
    /// Waits at least one frame, then keeps waiting until the dialog is active in the hierarchy,
    /// before placing the tutorial pointers.
    /// </summary>
    IEnumerator WaitUntilActive()
    {
        do
        {
            yield return null;
        } while (gameObject.activeInHierarchy == false);

        TutorialManager.instance.ShowTutorialForArea(new Vector3(6.53f, 3.95f, 0.0f), new Vector3(1.7f, 1.1f, 1.0f), TutorialPopup.PointerAxis.DownLeft, 1.0f, TranslationManager.instance.GetTranslationStringFormated("TUTORIAL_BUYSLOT_GETMUTAGENS", StoreOfferSlotItem.tutorialInstance.storeOffer.forStoreGoods.amount), 4.3f, false, (GameObject clickedObject1) =>
        {
            // Only the header text shows the balance as if the offer were already bought; for
            // example, 50 held and 100 offered shows 150. The second step's callback puts back the
            // real currency2 text.
            int userCurrency2 = AllPersistentInfo.instance.currency2.intValue + StoreOfferSlotItem.tutorialInstance.storeOffer.forStoreGoods.amount;
            Currency2Changed(userCurrency2.ToString());

            TutorialManager.instance.ShowTutorialForButtons(new List<TouchableGameObject> { StoreOfferSlotItem.tutorialInstance.buyButton }, new Vector3(1.2f, 1.2f, 1.2f), TutorialPopup.PointerAxis.Down, 0.3f, TranslationManager.instance.GetTranslationString("TUTORIAL_BUYSLOT_BUYSLOT"), 3.15f, false, (GameObject clickedObject2) =>
            {
                Currency2Changed(AllPersistentInfo.instance.currency2.text);
            }, true);
        }, true, 1.0f);
    }

    public void StoreOnExit()
    {
        // Remember for later entry
        int activeTabId = tabManager.currentTabId;
        // This check skips the save when there is no active tab (-1), when the list was already
        // cleared by an earlier exit, or when the id is past the end. The list type is stored
        // rather than the index, since filtering can shift indexes.
        if (activeTabId > -1 && allStoreOffers_list_filtered != null && activeTabId < allStoreOffers_list_filtered.Count)
        {
            AllPersistentInfo.instance.previousStoreTab = allStoreOffers_list_filtered[activeTabId].offersListType;
        }
        allStoreOffers_list_filtered = null;
        currentStoreOffers = null;

        tabManager.DeactivateTabs();

        AllPersistentInfo.instance.currency1.textChanged -= Currency1Changed;
        AllPersistentInfo.instance.currency2.textChanged -= Currency2Changed;
    }

    /// <summary>
    /// Lays the currencies out right to left from x = 0. With a currency2 width of 2 its icon is at
    /// -2.35, the currency1 text is at -3.25, and with a currency1
    /// width of 1.5 its icon is at -5.1.
    /// </summary>
    void UpdateCurrencyPositions()
    {
        // The layout depends on the current text widths, so it is rerun after every currency text
        // change.
        currency2Icon.transform.localPosition = new Vector3(-currency2Text.MeasureStringWidth() - 0.35f, currency2Icon.transform.localPosition.y, currency2Icon.transform.localPosition.z);
        var currency1TextPositionX = currency2Icon.transform.localPosition.x - 0.9f;
        currency1Text.transform.localPosition = new Vector3(currency1TextPositionX, currency1Text.transform.localPosition.y, currency1Text.transform.localPosition.z);
        currency1Icon.transform.localPosition = new Vector3(currency1TextPositionX - currency1Text.MeasureStringWidth() - 0.35f, currency1Icon.transform.localPosition.y, currency1Icon.transform.localPosition.z);
    }

    public void Currency1Changed(string newValue)
    {
        currency1Text.text = newValue;
        UpdateCurrencyPositions();
    }

    public void Currency2Changed(string newValue)
    {
        currency2Text.text = newValue;
        UpdateCurrencyPositions();
    }
    #endregion

    #region PUBLIC_FIELDS
    public ListController offersList;

    public TabManager tabManager;

    public ixreLia.UI.Text2D currency1Text;

    public ixreLia.UI.Text2D currency2Text;

    public GameObject currency1Icon;

    public GameObject currency2Icon;

    public ixreLia.UI.Text2D infoTextWhenEmpty;
    #endregion

    #region HELPERS
    protected float defaultPosY;
    List<PersistentDataStructures.StoreOffersList> allStoreOffers_list_filtered;
    public static PersistentDataStructures.StoreOffersList currentStoreOffers;
    #endregion
}

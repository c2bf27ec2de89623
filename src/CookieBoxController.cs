/*
 * Builds the in-fight cookie panel. It sizes a sliced background sprite to the number of cookie
 * slots, spawns one button per slot from a prefab, and routes taps either to using a cookie or to
 * an info dialog. InitializeCookies must run before any click, because it stores the callback that
 * UseCookie reports each cookie id to. Slot contents come from AllPersistentInfo's ordered cookie
 * list, where -1 marks an empty slot that cannot be tapped. Using a cookie lowers the button's
 * quantity, hides the whole box, dims the button at zero and then calls the handler.
 */
using UnityEngine;
using ixreLia.UI;

public class CookieBoxController : MonoBehaviour
{
    public GameObject cookieBoxBackground;
    public Transform cookieButtonStart;
    public Transform cookieButtonEnd;
    public Transform cookies;
    public GameObject cookieButtonPrefab;

    /// <summary>
    /// Static, so all instances share it; Awake overwrites it with the persisted slot count, and
    /// InitializeCookies uses it to place buttons at the end of the slot range.
    /// </summary>
    protected static int _maxCookieCount = 14;
    /// <summary>
    /// Lerp endpoints for FormCookieBox: at relative width 0 (one column) the background sits at x
    /// 5.285 with width 2.5, and at relative width 1 (seven columns) it sits at x -6.330 with width
    /// 14.1.
    /// </summary>
    protected static readonly float CookieBoxLeftPartRigthmostXPosition = 5.285f;
    protected static readonly float CookieBoxLeftPartLeftmostXPosition = -6.330f;
    protected static readonly float CookieBoxLeftPartMinWidth = 2.500f;
    protected static readonly float CookieBoxLeftPartMaxWidth = 14.100f;

    private int _cookieCount;
    private System.Action<int> _cookieUsageHandler;
    /// <summary>
    /// First button, in slot order, whose cookie qualifies in InitializeCookies; it is assigned
    /// only while null and read in OnEnable.
    /// </summary>
    private GUIButton2D_SecondLayer _tutorialCookieButton;

    protected static Vector2 infoIconPositionOffset = new Vector2(0.587f, 0.589f);

    private void Awake ()
    {
        _maxCookieCount = AllPersistentInfo.instance.maxCookieSlotsCount;
    }

    private void OnEnable ()
    {
        // Because of &&, the tutorial-step check runs only after the progress check passes.
        if (TutorialManager.instance.NextState(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight2) &&
            TutorialManager.instance.NextState(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight2.UseCookie))
        {
            // The button exists only if InitializeCookies ran before this enable and found a
            // qualifying cookie; otherwise the same UseCookie flag the click callback would set is
            // set directly.
            if (_tutorialCookieButton != null)
            {
                TutorialManager.instance.ShowTutorialForButtons(new System.Collections.Generic.List<TouchableGameObject>{_tutorialCookieButton},
                                new Vector3(1.5f, 1.5f, 1), TutorialPopup.PointerAxis.DownLeft, 0.45f,
                                TranslationManager.instance.GetTranslationString("TUTORIAL_FIGHT2_USECOOKIE"), 4.5f,
                                false, (GameObject clickedObject) => {FlagsHelper.Set(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight2.UseCookie);});
            }
            else
            {
                FlagsHelper.Set(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight2.UseCookie);
            }
        }
    }

    private void FormCookieBox(int cookieCount)
    {
        int cookieBoxWidth = cookieCount / 2 + cookieCount % 2; //Мы делим печеньки на 2 ряда, с чуть более заполненным верхним рядом. Если печенек нечетное количество, эта строчка - округление в сторону увеличения
        // Integer column count minus one, over six floats: 1 column gives 0 and 7 columns (14
        // cookies) give 1. For 5 cookies: width 3, relative 0.333, posX about 1.413, width about
        // 6.367. Mathf.Lerp clamps t, so 0 cookies behaves like one column and anything above 14
        // like seven.
        float relativeCookieBoxWidth = (cookieBoxWidth - 1)/6f;

        float posX = Mathf.Lerp(CookieBoxLeftPartRigthmostXPosition,
                                 CookieBoxLeftPartLeftmostXPosition, relativeCookieBoxWidth);

        float width = Mathf.Lerp(CookieBoxLeftPartMinWidth,
                                CookieBoxLeftPartMaxWidth, relativeCookieBoxWidth);

        // Only x moves; y and z keep their current values.
        cookieBoxBackground.transform.position = new Vector3(posX, cookieBoxBackground.transform.position.y, cookieBoxBackground.transform.position.z);
        cookieBoxBackground.GetComponent<SpriteSliced>().width = width;
    }

    /// <summary>
    /// Stores the usage callback and creates a new set of buttons under cookies on each call,
    /// reading slot i's cookie index from userOwnedItemCookies_listOrder[i].
    /// </summary>
    public void InitializeCookies(System.Action<int> cookieUsageHandler)
    {
        _cookieUsageHandler = cookieUsageHandler;

        // Called before the loop reads userOwnedItemCookies_listOrder.
        InventoryScreenActions.UpdateOwnedItemListOrder(PersistentDataStructures.ItemType.Cookie);

        _cookieCount = AllPersistentInfo.instance.userInfo.cookieSlots;

        FormCookieBox(_cookieCount);

        for (int i = 0; i < _cookieCount; i++)
        {
            var tmpNewCookieButton = GameObject.Instantiate(cookieButtonPrefab) as GameObject;
            tmpNewCookieButton.transform.parent = this.cookies;       
            // Slot index is max minus count minus count%2 plus i. With 14 slots and 5 cookies the
            // start is 14-5-1 = 8 (slots 8 to 12); with 6 cookies it is 14-6-0 = 8 (slots 8 to
            // 13). The slot total is passed as the literal 14.
            tmpNewCookieButton.transform.position = InventoryItemController.ItemSlotPosition(_maxCookieCount - _cookieCount - _cookieCount % 2 + i, 
                                                                                             this.cookieButtonStart, this.cookieButtonEnd, this.cookies.transform.position.z,
                                                                                             14);
            tmpNewCookieButton.name = "CookieButton_" + i;
            // Taps on the button itself go to OnCookieUseClick; the info icon, a child, gets
            // OnCookieInfoClick, which reads this button as its parent.
            tmpNewCookieButton.GetComponent<GUIButton2D_SecondLayer>().onClick = OnCookieUseClick;

            // The list must have at least _cookieCount entries; -1 means no cookie in this slot.
            int cookieIndex = AllPersistentInfo.instance.userOwnedItemCookies_listOrder[i];
            if (cookieIndex > -1)
            {
                var infoIcon = tmpNewCookieButton.GetComponent<InventoryItemController>().infoIcon;
                infoIcon.SetActive(true);

                infoIcon.GetComponent<GUIButton2D>().onClick = OnCookieInfoClick;

                tmpNewCookieButton.GetComponent<InventoryItemController>().InitializeItem(AllPersistentInfo.instance.userOwnedItemCookies[cookieIndex].baseItem);

                if (_tutorialCookieButton == null)
                {
                    var cookieData = AllPersistentInfo.instance.userOwnedItemCookies[cookieIndex].baseItem;
                    // A cookie qualifies when its instant action is not on "HP" or has a negative
                    // magnitude; positive or zero HP cookies are never picked.
                    if (cookieData.action1_instant.stat != "HP" ||
                        cookieData.action1_instant.magnitude < 0f)
                    {
                        _tutorialCookieButton = tmpNewCookieButton.GetComponent<GUIButton2D_SecondLayer>();
                    }
                }
            }
            else
            {
                // Empty slot: no info icon wiring and no tutorial candidate; the item is
                // initialized with null and its collider turned off.
                var newCookieButton = tmpNewCookieButton.GetComponent<GUIButton2D_SecondLayer>();

                tmpNewCookieButton.GetComponent<InventoryItemController>().InitializeItem(null);
                newCookieButton.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }

    public void OnCookieInfoClick(ITouchable sender, TouchAndMouse touch)
    {
        // The sender is the info icon, so the cookie's controller is on its parent. With stock
        // left, the dialog also offers using the cookie; otherwise it only shows information.
        var cookieController = ((MonoBehaviour)sender).transform.parent.GetComponent<InventoryItemController>();
        if (cookieController.quantity > 0)
        {
            ShowCookieInfoAndUseDialog(cookieController);
        }
        else
        {
            ShowCookieInfoDialog(cookieController);
        }
    }

    public void OnCookieUseClick(ITouchable sender, TouchAndMouse touch)
    {
        // The sender is the cookie button itself. A quantity above zero uses the cookie at once;
        // zero or below shows the "no cookies" dialog.
        var cookieController = ((MonoBehaviour)sender).GetComponent<InventoryItemController>();
        if (cookieController.quantity > 0)
        {
            UseCookie(cookieController);
        }
        else
        {
            ShowEatenCookieDialog(cookieController);
        }
    }

    private void ShowCookieInfoDialog(InventoryItemController cookieController)
    {
        // All three dialogs look the cookie up in allItemCookies by the controller's id and share
        // the same icon, title, type line and size.
        var cookieData = AllPersistentInfo.instance.allItemCookies[cookieController.id];

        DialogsManager.instance.ShowDialog(() => true, null, VisualItemsLoader.LoadItemIcon(cookieData), cookieData.name,
                                           TranslationManager.instance.GetTranslationString("ITEM_NAME_" + cookieData.entityType),
                                           string.Empty, cookieData.description,
                                           TranslationManager.instance.GetTranslationString("OK"), string.Empty,
                                           7.15f);
    }

    private void ShowEatenCookieDialog(InventoryItemController cookieController)
    {
        var cookieData = AllPersistentInfo.instance.allItemCookies[cookieController.id];

        DialogsManager.instance.ShowDialog(() => true, null, VisualItemsLoader.LoadItemIcon(cookieData), cookieData.name,
                                           TranslationManager.instance.GetTranslationString("ITEM_NAME_" + cookieData.entityType),
                                           string.Empty, TranslationManager.instance.GetTranslationString("NO_COOKIES_MESSAGE"),
                                           TranslationManager.instance.GetTranslationString("OK"), string.Empty,
                                           7.15f);
    }

    private void ShowCookieInfoAndUseDialog(InventoryItemController cookieController)
    {
        var cookieData = AllPersistentInfo.instance.allItemCookies[cookieController.id];

        // The second callback uses the cookie from inside the dialog, labelled with the USE_NOW
        // string.
        DialogsManager.instance.ShowDialog(() => true, () => {UseCookie(cookieController); return true;}, VisualItemsLoader.LoadItemIcon(cookieData), cookieData.name,
                           TranslationManager.instance.GetTranslationString("ITEM_NAME_" + cookieData.entityType),
                           string.Empty, cookieData.description,
                           TranslationManager.instance.GetTranslationString("OK"), TranslationManager.instance.GetTranslationString("USE_NOW"),
                           7.15f);
    }

    /// <summary>
    /// Hiding the box with SetActive(false) means OnEnable runs again the next time it is shown. At
    /// zero the button's second-layer sprite is dimmed to alpha 0.25. The handler is called last,
    /// with the box already hidden; it must have been set by InitializeCookies, or the call throws
    /// NullReferenceException.
    /// </summary>
    private void UseCookie(InventoryItemController cookieController)
    {
        cookieController.quantity--;

        gameObject.SetActive(false);

        if (cookieController.quantity == 0)
        {
            var tmpButton = cookieController.GetComponent<GUIButton2D_SecondLayer>();
            tmpButton.secondLayer.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.25f);
        }

        _cookieUsageHandler(cookieController.id);
    }
}

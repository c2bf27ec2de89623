using System;
using System.Collections.Generic;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// Opens the dialog prefabs and keeps them in a stack; only the top one is active. Important
/// dialogs stay on top of later ones. A dimmed background behind the top dialog blocks the
/// screens; back and background taps act as the top dialog's BackButtonAndBackgroundAction says.
/// Dialog buttons: the first (left) one runs onAction1, the second (right) one onAction2.
/// </summary>
public class DialogsManager : MonoBehaviour
{
	public enum BackButtonAndBackgroundAction
	{
		onCancel,
		onAction
	}

	const string DialogWithFancyHeaderPrefab = "Dialogs/DialogWithFancyHeader";
	const string DialogStorePrefab = "Dialogs/DialogStore";
	const string DialogConversationPrefab = "Dialogs/DialogConversation";
	const string ContentIconMessagePrefab = "Dialogs/DialogContentIconMessage";
	const string ContentAbilitySwapPrefab = "Dialogs/DialogContentAbilitySwap";
	const string ContentChestRewardsPrefab = "Dialogs/DialogContentChestRewards";
	const string ContentFightRewardsPrefab = "Dialogs/DialogContentFightRewards";
	const string ContentLevelupPrefab = "Dialogs/DialogContentLevelup";
	const string ContentAboutPrefab = "Dialogs/DialogContentAbout";
	const string ContentSettingsPrefab = "Dialogs/DialogContentSettings";
	const string ContentLanguageSelectPrefab = "Dialogs/DialogContentLanguageSelect";
	const string ContentSignInPrefab = "Dialogs/DialogContentSignIn";
	const string InventoryPopupPrefab = "InventoryPopup";

	/// <summary>
	/// FormatHeader knows no "none" wings; a value outside the enum shows none.
	/// </summary>
	const DialogWithFancyHeaderActions.WingsType NoWings = (DialogWithFancyHeaderActions.WingsType)(-1);
	const float NoRays = -1.0f;
	const float DistanceFromCamera = 2.0f;

	class OpenDialog
	{
		public IDialog dialog;
		public bool backgroundClickable;
	}

	readonly List<OpenDialog> _openDialogs = new List<OpenDialog>();
	GameObject _background;

	static DialogsManager _instance = null;
	public static DialogsManager instance {
		get {
			if (object.ReferenceEquals(null, _instance)) {
				var root = GameObject.Find("/DialogsManager");
				if (root == null) {
					root = new GameObject("DialogsManager");
				}
				_instance = root.GetComponent<DialogsManager>();
				if (_instance == null) {
					_instance = root.AddComponent<DialogsManager>();
				}
				DontDestroyOnLoad(root);
			}
			return _instance;
		}
	}

	#region SHOW
	public IDialog ShowDialog(Func<bool> confirmCallback, Func<bool> cancelCallback, Sprite icon, string title1, string title2, string title3, string descLowAlign, string okButtonText, string cancelButtonText, float minWidth = 7.15f, string descHighAlign = null, bool closeOnBackgroundClick = false, float iconScale = 1f, BackButtonAndBackgroundAction actionOnBackgroundAndBackButton = BackButtonAndBackgroundAction.onCancel, bool isImportant = false)
	{
		return ShowFancyDialog(confirmCallback, cancelCallback, okButtonText, cancelButtonText,
			ContentIconMessagePrefab, new { icon, iconScale, iconSize = 2.2f, title2, title3, descHighAlign, descLowAlign, minWidth },
			title1, DialogWithFancyHeaderActions.TopBoxType.Blue, DialogWithFancyHeaderActions.DecorationType.None, NoWings, NoRays,
			actionOnBackgroundAndBackButton, closeOnBackgroundClick, isImportant);
	}

	/// <summary>
	/// Like ShowDialog with a big monster (or place) picture in a yellow header with wings.
	/// </summary>
	public DialogActionsBase ShowDialogMonster(Func<bool> confirmCallback, Func<bool> cancelCallback, Sprite icon, string title1, string title2, string title3, string desc, string okButtonText, string cancelButtonText, float showRaysInSeconds = NoRays, BackButtonAndBackgroundAction onCancel = BackButtonAndBackgroundAction.onCancel, bool isImportant = false)
	{
		return ShowFancyDialog(confirmCallback, cancelCallback, okButtonText, cancelButtonText,
			ContentIconMessagePrefab, new { icon, iconScale = 1.0f, iconSize = 3.4f, title2, title3, descHighAlign = (string)null, descLowAlign = desc, minWidth = 7.15f },
			title1, DialogWithFancyHeaderActions.TopBoxType.Yellow, DialogWithFancyHeaderActions.DecorationType.Star, DialogWithFancyHeaderActions.WingsType.Wings, showRaysInSeconds,
			onCancel, true, isImportant);
	}

	public IDialog ShowDialogAbilitySwap(Func<bool> confirmCallback, Func<bool> cancelCallback, string caption, Ability ability1, Ability ability2, string okButtonText, string cancelButtonText)
	{
		return ShowFancyDialog(confirmCallback, cancelCallback, okButtonText, cancelButtonText,
			ContentAbilitySwapPrefab, new { ability1, ability2 },
			caption, DialogWithFancyHeaderActions.TopBoxType.Blue, DialogWithFancyHeaderActions.DecorationType.None, NoWings, NoRays,
			BackButtonAndBackgroundAction.onCancel, true, false);
	}

	public IDialog ShowDialogChestReward(Func<bool> confirmCallback, Func<bool> cancelCallback, List<Tuple<DroppedItemInDialogs.DroppedItemType, Sprite, int>> droppedItems, string okButtonText)
	{
		return ShowFancyDialog(confirmCallback, cancelCallback, okButtonText, string.Empty,
			ContentChestRewardsPrefab, new { droppedItems },
			TranslationManager.instance.GetTranslationString("DIALOG_CHEST_REWARD_CAPTION"), DialogWithFancyHeaderActions.TopBoxType.Yellow, DialogWithFancyHeaderActions.DecorationType.Star, DialogWithFancyHeaderActions.WingsType.Wings, 0.0f,
			BackButtonAndBackgroundAction.onCancel, false, false);
	}

	/// <summary>
	/// Victory (wings and rays) or defeat (down boxes) header over the XP, coins and items won.
	/// </summary>
	public IDialog ShowDialogFightRewards(Func<bool> confirmCallback, bool playerWon, int xp, float xpBoost, int coinsCollected, int coinsBonus, float coinsBoost, List<Tuple<DroppedItemInDialogs.DroppedItemType, Sprite, int>> droppedItems)
	{
		return ShowFancyDialog(confirmCallback, null, TranslationManager.instance.GetTranslationString("OK"), string.Empty,
			ContentFightRewardsPrefab, new { xp, xpBoost, coinsCollected, coinsBonus, coinsBoost, droppedItems },
			TranslationManager.instance.GetTranslationString(playerWon ? "DIALOG_GAME_END_WON" : "DIALOG_GAME_END_LOST"),
			playerWon ? DialogWithFancyHeaderActions.TopBoxType.Yellow : DialogWithFancyHeaderActions.TopBoxType.Blue, DialogWithFancyHeaderActions.DecorationType.None,
			playerWon ? DialogWithFancyHeaderActions.WingsType.Wings : DialogWithFancyHeaderActions.WingsType.DownBoxes, playerWon ? 0.0f : NoRays,
			BackButtonAndBackgroundAction.onCancel, false, false);
	}

	/// <summary>
	/// Has no buttons and ignores back: it ends when onAllAssigned reports the spent points.
	/// </summary>
	public IDialog ShowDialogLevelup(OwnedMonster monster, int level, int skillPoints, Action<int, int, int> onAllAssigned)
	{
		var dialog = ShowFancyDialog(null, null, string.Empty, string.Empty,
			ContentLevelupPrefab, new { monster, level, skillPoints, onAllAssigned },
			TranslationManager.instance.GetTranslationString("DIALOG_LEVELUP_CAPTION"), DialogWithFancyHeaderActions.TopBoxType.Green, DialogWithFancyHeaderActions.DecorationType.UpArrow,
			DialogWithFancyHeaderActions.WingsType.Arrows, 0.0f, BackButtonAndBackgroundAction.onCancel, false, false);
		dialog.onCancel = null;
		return dialog;
	}

	public void ShowDialogAbout()
	{
		ShowFancyDialog(() => true, null, TranslationManager.instance.GetTranslationString("OK"), string.Empty,
			ContentAboutPrefab, new { },
			TranslationManager.instance.GetTranslationString("ABOUT"), DialogWithFancyHeaderActions.TopBoxType.Blue, DialogWithFancyHeaderActions.DecorationType.None, NoWings, NoRays,
			BackButtonAndBackgroundAction.onCancel, true, false);
	}

	public void ShowDialogSettings()
	{
		IDialog dialog = null;
		Action hideDialog = () => HideDialog(dialog);
		dialog = ShowFancyDialog(() => true, null, TranslationManager.instance.GetTranslationString("OK"), string.Empty,
			ContentSettingsPrefab, new { hideDialog },
			TranslationManager.instance.GetTranslationString("SETTINGS"), DialogWithFancyHeaderActions.TopBoxType.Blue, DialogWithFancyHeaderActions.DecorationType.None, NoWings, NoRays,
			BackButtonAndBackgroundAction.onCancel, true, false);
	}

	/// <summary>
	/// Picking a flag closes the dialog and reports the language code.
	/// </summary>
	public void ShowDialogLanguageSelect(Action<string> onLanguageSelected)
	{
		IDialog dialog = null;
		Action<string> onSelected = languageCode => {
			HideDialog(dialog);
			if (onLanguageSelected != null) {
				onLanguageSelected(languageCode);
			}
		};
		dialog = ShowFancyDialog(() => true, null, TranslationManager.instance.GetTranslationString("CANCEL"), string.Empty,
			ContentLanguageSelectPrefab, new { onLanguageSelected = onSelected },
			TranslationManager.instance.GetTranslationString("LANGUAGE"), DialogWithFancyHeaderActions.TopBoxType.Blue, DialogWithFancyHeaderActions.DecorationType.None, NoWings, NoRays,
			BackButtonAndBackgroundAction.onCancel, true, false);
	}

	/// <summary>
	/// One row per sign-in option; onSignIn(option, onResult) signs in and reports back to the row.
	/// </summary>
	public IDialog ShowDialogSignIn(HashSet<AllPersistentInfo.SignInOptions> availableSignInOptions, Action<AllPersistentInfo.SignInOptions, Action<bool>> onSignIn)
	{
		return ShowFancyDialog(() => true, null, TranslationManager.instance.GetTranslationString("OK"), string.Empty,
			ContentSignInPrefab, new { availableSignInOptions, onSignIn },
			TranslationManager.instance.GetTranslationString("SIGN_IN"), DialogWithFancyHeaderActions.TopBoxType.Blue, DialogWithFancyHeaderActions.DecorationType.None, NoWings, NoRays,
			BackButtonAndBackgroundAction.onCancel, true, false);
	}

	/// <summary>
	/// The monster says the lines of the conversation one per tap; onEnded runs after the last one.
	/// Back closes it early without onEnded.
	/// </summary>
	public IDialog ShowDialogConversation(int monsterId, int conversationIndex, Func<bool> onEnded)
	{
		var dialog = Open<DialogConversationActions>(DialogConversationPrefab, new { monsterId, isImportant = false, conversationIndex });
		dialog.onAction2 = onEnded;
		dialog.onCancel = () => true;
		Push(dialog, false);
		return dialog;
	}

	/// <summary>
	/// Only one store is open at a time.
	/// </summary>
	public void ShowDialogStore(StoreOffersListType selectedTab)
	{
		if (IsDialogStoreVisible()) {
			return;
		}
		var store = Open<DialogStoreActions>(DialogStorePrefab, new { isImportant = false, selectedTab });
		((IDialog)store).onCancel = () => true;
		Push(store, true);
	}

	/// <summary>
	/// Says the player lacks what the store tab sells and offers to open that tab.
	/// </summary>
	public void ShowNotEnoughDialog(StoreOffersListType storeTabToOffer)
	{
		string what;
		string icon;
		switch (storeTabToOffer) {
			case StoreOffersListType.SoftCurency:
				what = "CURRENCY1";
				icon = "currencySoft";
				break;
			case StoreOffersListType.HardCurrency:
				what = "CURRENCY2";
				icon = "currencyHard";
				break;
			default:
				what = "MONSTER_SLOTS";
				icon = "warning";
				break;
		}
		ShowDialog(() => true, () => { ShowDialogStore(storeTabToOffer); return true; },
			VisualItemsLoader.LoadIcon(icon),
			TranslationManager.instance.GetTranslationString("DIALOG_NOT_ENOUGH_TITLE"),
			TranslationManager.instance.GetTranslationString("DIALOG_NOT_ENOUGH_" + what + "_SUBTITLE"),
			string.Empty,
			TranslationManager.instance.GetTranslationString("DIALOG_NOT_ENOUGH_" + what + "_TEXT"),
			TranslationManager.instance.GetTranslationString("CANCEL"),
			TranslationManager.instance.GetTranslationString("TO_STORE"),
			7.15f, null, true);
	}

	/// <summary>
	/// Offers the next two slots of the cookie or drink box for their price.
	/// </summary>
	public void ShowDialogOfferBuyBoxSlots(ItemBoxType boxType, Func<bool> onCancel, Action onBought)
	{
		bool cookies = boxType == ItemBoxType.CookieBox;
		List<UserCurrencies> prices = cookies ? AllPersistentInfo.instance.cookieSlotPrices : AllPersistentInfo.instance.drinkSlotPrices;
		int unlockedSlots = cookies ? AllPersistentInfo.instance.userInfo.cookieSlots : AllPersistentInfo.instance.userInfo.drinkSlots;
		int maxSlots = cookies ? AllPersistentInfo.instance.maxCookieSlotsCount : AllPersistentInfo.instance.maxDrinkSlotsCount;
		if (prices == null || unlockedSlots / 2 >= prices.Count || unlockedSlots >= maxSlots) {
			return;
		}
		// Prices go by pairs of slots already unlocked, as on the inventory's unlock button.
		UserCurrencies cost = prices[unlockedSlots / 2];
		string currency = TranslationManager.instance.adjustTranslationString(cost.currency2 != 0 ? "$h$" : "$s$");
		int price = cost.currency2 != 0 ? cost.currency2 : cost.currency1;

		ShowDialog(onCancel ?? (() => true), () => { BackendCalls.instance.BuyInventorySlot(boxType, null, onBought); return true; },
			VisualItemsLoader.LoadIcon("buy"),
			TranslationManager.instance.GetTranslationString("DIALOG_BUY_SLOTS_TITLE"),
			TranslationManager.instance.GetTranslationString(cookies ? "COOKIE_BOX" : "DRINK_BOX"),
			string.Empty,
			TranslationManager.instance.GetTranslationString("DIALOG_BUY_SLOTS_TEXT"),
			TranslationManager.instance.GetTranslationString("CANCEL"),
			TranslationManager.instance.GetTranslationStringFormated("BUY_SLOTS", currency, price),
			7.15f, null, true);
	}

	/// <summary>
	/// Builds a hidden inventory popup anchored to a screen element; elementsToHide is the element
	/// the popup pulls out of and arrow shows while it is open.
	/// </summary>
	public InventoryPopup BuildInventoryPopup(Transform anchor, InventoryPopup.HorizontalAnchorPoint horizontalAnchor, InventoryPopup.VerticalAnchorPoint verticalAnchor, float maxHeight, GameObject elementsToHide, GameObject arrow)
	{
		var popupObj = (GameObject)Instantiate(Resources.Load<GameObject>(InventoryPopupPrefab));
		popupObj.transform.position = new Vector3(0, 0, anchor.position.z);
		var popup = popupObj.GetComponent<InventoryPopup>();
		popup.anchor = anchor;
		popup.horizontalAnchorPoint = horizontalAnchor;
		popup.verticalAnchorPoint = verticalAnchor;
		popup.maxInventoryHeightWithoutScrolling = maxHeight;
		popup.pullOutVisualElement = elementsToHide;
		popup.additionalEnabledVisualElement = arrow;
		if (arrow != null) {
			arrow.SetActive(false);
		}
		popupObj.SetActive(false);
		return popup;
	}

	/// <summary>
	/// Shows the owned drinks passing filter, then the other drinks (less excludeItems) for
	/// buying; back closes the popup.
	/// </summary>
	public void ShowDrinksInventoryPopup(InventoryPopup popup, Func<ItemDrink, bool> filter, Action<int, ItemType> onSuccessfulAction, List<ItemDrink> excludeItems)
	{
		// The owned-drink order must be refreshed before ShowItems reads it, as CookieBoxController does for cookies.
		InventoryScreenActions.UpdateOwnedItemListOrder(ItemType.Drink);
		var purchasable = new List<ItemDrink>(AllPersistentInfo.instance.allItemDrinks_list);
		if (excludeItems != null) {
			purchasable.RemoveAll(excludeItems.Contains);
		}
		popup.ShowItems<ItemDrink>(filter, onSuccessfulAction, purchasable, false, popup.DrinkClick, popup.DrinkInfoClick, popup.PurchasableDrinkClick,
			AllPersistentInfo.instance.userOwnedItemDrinks_listOrder, AllPersistentInfo.instance.userOwnedItemDrinks,
			AllPersistentInfo.instance.userInfo.drinkSlots, AllPersistentInfo.instance.maxDrinkSlotsCount);
		popup.onCancel = () => { popup.HideInventory(); return false; };
		Push(popup, false);
	}
	#endregion

	#region STACK
	/// <summary>
	/// Removes the dialog from the stack and destroys it; an inventory popup only leaves the
	/// stack, it hides itself. Unknown or already hidden dialogs are ignored.
	/// </summary>
	public void HideDialog(IDialog dialog)
	{
		int index = _openDialogs.FindIndex(open => object.ReferenceEquals(open.dialog, dialog));
		if (index < 0) {
			return;
		}
		_openDialogs.RemoveAt(index);
		var behaviour = dialog as MonoBehaviour;
		if (!(dialog is InventoryPopup) && behaviour != null) {
			Destroy(behaviour.gameObject);
		}
		UpdateStack();
	}

	/// <summary>
	/// Gives the back button to the top dialog; false when no dialog is open.
	/// </summary>
	public bool HandleBackAction()
	{
		RemoveDestroyed();
		if (_openDialogs.Count == 0) {
			return false;
		}
		RunBackAction(_openDialogs[_openDialogs.Count - 1].dialog);
		return true;
	}

	public bool IsDialogStoreVisible()
	{
		RemoveDestroyed();
		return _openDialogs.Exists(open => open.dialog is DialogStoreActions);
	}

	/// <summary>
	/// onCancel of the dialog decides; true closes it. A dialog without onCancel ignores back.
	/// </summary>
	void RunBackAction(IDialog dialog)
	{
		if (dialog.onCancel != null && dialog.onCancel()) {
			HideDialog(dialog);
		}
	}

	void BackgroundClick(ITouchable sender, TouchAndMouse touch)
	{
		if (_openDialogs.Count > 0 && _openDialogs[_openDialogs.Count - 1].backgroundClickable) {
			RunBackAction(_openDialogs[_openDialogs.Count - 1].dialog);
		}
	}

	/// <summary>
	/// A new dialog goes under the important ones already open, unless it is important too.
	/// </summary>
	void Push(IDialog dialog, bool backgroundClickable)
	{
		RemoveDestroyed();
		int index = _openDialogs.Count;
		if (!dialog.isImportant) {
			while (index > 0 && _openDialogs[index - 1].dialog.isImportant) {
				index--;
			}
		}
		_openDialogs.Insert(index, new OpenDialog { dialog = dialog, backgroundClickable = backgroundClickable });
		UpdateStack();
	}

	void UpdateStack()
	{
		RemoveDestroyed();
		for (int i = 0; i < _openDialogs.Count; i++) {
			var behaviour = (MonoBehaviour)_openDialogs[i].dialog;
			bool top = i == _openDialogs.Count - 1;
			if (behaviour.gameObject.activeSelf != top) {
				behaviour.gameObject.SetActive(top);
			}
		}
		var topDialog = _openDialogs.Count > 0 ? _openDialogs[_openDialogs.Count - 1].dialog : null;
		Background().SetActive(topDialog != null && !(topDialog is InventoryPopup));
	}

	void RemoveDestroyed()
	{
		_openDialogs.RemoveAll(open => (open.dialog as MonoBehaviour) == null);
	}

	GameObject Background()
	{
		if (_background == null) {
			_background = new GameObject("DialogBackground");
			_background.transform.parent = transform;
			_background.transform.localPosition = new Vector3(0, 0, 1.0f);
			_background.AddComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0.6f);
			_background.AddComponent<BoxCollider>().size = new Vector3(100.0f, 100.0f, 0.1f);
			_background.AddComponent<TouchableGameObject>().onClick = BackgroundClick;
		}
		return _background;
	}
	#endregion

	#region OPEN
	/// <summary>
	/// DialogWithFancyHeader holding the given content. The first button shows okButtonText and
	/// runs confirmCallback, the second shows cancelButtonText and runs cancelCallback; back and
	/// the background press the first (onCancel) or the second (onAction).
	/// </summary>
	DialogWithFancyHeaderActions ShowFancyDialog(Func<bool> confirmCallback, Func<bool> cancelCallback, string okButtonText, string cancelButtonText, string contentPrefabStr, object contentParameters, string headerText, DialogWithFancyHeaderActions.TopBoxType topBoxType, DialogWithFancyHeaderActions.DecorationType decorationType, DialogWithFancyHeaderActions.WingsType wingsType, float showRaysInSeconds, BackButtonAndBackgroundAction backAction, bool backgroundClickable, bool isImportant)
	{
		var dialog = Open<DialogWithFancyHeaderActions>(DialogWithFancyHeaderPrefab, new {
			contentPrefabStr,
			contentParameters,
			isImportant,
			cancelButtonText = okButtonText,
			actionButtonText = cancelButtonText,
			headerText,
			topBoxType,
			decorationType,
			wingsType,
			showRaysInSeconds
		});
		dialog.onAction1 = confirmCallback;
		dialog.onAction2 = cancelCallback;
		// Read when back is pressed, so a caller that clears the button handlers also stops back.
		dialog.onCancel = () => {
			var handler = backAction == BackButtonAndBackgroundAction.onAction ? dialog.onAction2 : dialog.onAction1;
			return handler == null || handler();
		};
		Push(dialog, backgroundClickable);
		return dialog;
	}

	T Open<T>(string prefabStr, object dialogParameters) where T : MonoBehaviour, IDialog
	{
		PlaceInFrontOfCamera(transform, FindUICamera(), DistanceFromCamera);
		var dialogObj = (GameObject)Instantiate(DialogHelper.GetDialogPrefab(prefabStr));
		dialogObj.transform.parent = transform;
		dialogObj.transform.localPosition = Vector3.zero;
		var dialog = dialogObj.GetComponent<T>();
		dialog.SetDialogParams(dialogParameters);
		return dialog;
	}

	void OnLevelWasLoaded(int level)
	{
		PlaceInFrontOfCamera(transform, FindUICamera(), DistanceFromCamera);
		UpdateStack();
	}

	/// <summary>
	/// The 2D camera the screens are drawn with, else the main camera.
	/// </summary>
	internal static Camera FindUICamera()
	{
		var positioner = FindObjectOfType<Camera2DPositioner>();
		Camera cam = positioner != null ? positioner.GetComponent<Camera>() : null;
		return cam != null ? cam : Camera.main;
	}

	/// <summary>
	/// Centres an overlay on the camera's unshifted view: the dialogs take Camera2DPositioner.deltaY
	/// off their own height.
	/// </summary>
	internal static void PlaceInFrontOfCamera(Transform overlay, Camera cam, float distance)
	{
		if (cam == null) {
			return;
		}
		Vector3 camPosition = cam.transform.position;
		overlay.position = new Vector3(camPosition.x, camPosition.y + Camera2DPositioner.deltaY, camPosition.z + distance);
	}
	#endregion
}

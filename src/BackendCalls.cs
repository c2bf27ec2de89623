/*
 * Builds game operations on BackendAPI's calls. The buying and using operations first check the
 * connection and the local means (currencies, slots, owned counts), then send the request. Only
 * when the answer's message is "ok" do they change AllPersistentInfo: currencies, slot counts,
 * owned items, the active drink or monster health. Failing answers also raise the matching
 * not-enough dialog through ShowNotEnough. Callback_GetUserInfo_initial rebuilds the local lists
 * and their lookup dictionaries from a full user-data answer, and store offers other than
 * currencies and slots reload data through it. Reward items in AddConsumableItems are the one
 * change applied before the server answers; they are undone when the server refuses.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using ixreLia;
using ixreLia.Audio;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// Game operations on top of BackendAPI: each checks the connection and the player's means first,
/// as AllPersistentInfo's operations do, lets the server decide, then applies the answer to
/// AllPersistentInfo. Results: "" for success, else "no internet", "not enough", "not enough hard",
/// "already full health", "already other drink active" or the server's message.
/// </summary>
public class BackendCalls
{
	/// <summary>
	/// Created on first use. The class keeps no fields per instance; the instance only gives access
	/// to the methods.
	/// </summary>
	static BackendCalls _instance;
	public static BackendCalls instance {
		get {
			if (_instance == null) {
				_instance = new BackendCalls();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Each access reads AllPersistentInfo.instance anew.
	/// </summary>
	static AllPersistentInfo info {
		get { return AllPersistentInfo.instance; }
	}

	/// <summary>
	/// Only the Connected state passes. On failure the caller gets "no internet" and must stop; the
	/// dialog is shown unless showDialog is false.
	/// </summary>
	static bool IsConnected(Action<string> onResult, bool showDialog = true) {
		if (InternetConnectivityManager.instance.currentState == ConnectionState.Connected) {
			return true;
		}
		if (showDialog) {
			InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck, null);
		}
		if (onResult != null) {
			onResult("no internet");
		}
		return false;
	}

	/// <summary>
	/// "" when the price can be paid, else the not-enough answer after its dialog.
	/// </summary>
	static string CheckPrice(int currency1, int currency2) {
		// Hard currency is checked first, so when both currencies fall short only the
		// hard-currency dialog appears.
		if (info.currency2.intValue < currency2) {
			DialogsManager.instance.ShowNotEnoughDialog(StoreOffersListType.HardCurrency);
			return "not enough hard";
		}
		if (info.currency1.intValue < currency1) {
			DialogsManager.instance.ShowNotEnoughDialog(StoreOffersListType.SoftCurency);
			return "not enough";
		}
		return string.Empty;
	}

	static void ApplyCurrencies(CurrenciesWithMessage response) {
		// A -1 in either value marks an answer without currencies, and the local values are then
		// left as they are.
		if (response.currency1 > -1 && response.currency2 > -1) {
			info.currency1.intValue = response.currency1;
			info.currency2.intValue = response.currency2;
		}
	}

	/// <summary>
	/// Only the two not-enough messages open a dialog; any other message is passed on silently.
	/// </summary>
	static void ShowNotEnough(string message) {
		if (message == "not enough") {
			DialogsManager.instance.ShowNotEnoughDialog(StoreOffersListType.SoftCurency);
		} else if (message == "not enough hard") {
			DialogsManager.instance.ShowNotEnoughDialog(StoreOffersListType.HardCurrency);
		}
	}

	static void ShowMessage(string icon, string titleKey, string textKey) {
		DialogsManager.instance.ShowDialog(() => true, null, VisualItemsLoader.LoadIcon(icon), TranslationManager.instance.GetTranslationString(titleKey), string.Empty, string.Empty, TranslationManager.instance.GetTranslationString(textKey), TranslationManager.instance.GetTranslationString("OK"), string.Empty);
	}

	static string ItemTypeName(ItemType itemType) {
		// Every type other than Ingredient and Cookie is sent as "drink".
		return itemType == ItemType.Ingredient ? "ingredient" : itemType == ItemType.Cookie ? "cookie" : "drink";
	}

	static void RefreshMainScreenSlots() {
		// The slot list on the main screen is only refreshed while the menu is in its main state.
		if (GlobalGameStateManager.instance.stateMachine.State == MenuStates.i.main) {
			MenuScreenToGameObjectLinker.instance.screenMain.GetComponent<MainScreenActions>().CharSelect.UpdateList(info.userInfo.monsterSlots);
		}
	}

	/// <summary>
	/// Replaces the player's data with the server's copy.
	/// </summary>
	public void Callback_GetUserInfo_initial(UserDataResponse userDataResponse) {
		// A null userInfo or currency block keeps the local one. The monster and item collections
		// are always emptied and refilled, and for a repeated id only the first entry is kept.
		AllPersistentInfo api = info;
		if (userDataResponse.userInfo != null) {
			api.userInfo = userDataResponse.userInfo;
		}
		if (userDataResponse.userCurrencies != null) {
			api.currency1.intValue = userDataResponse.userCurrencies.currency1;
			api.currency2.intValue = userDataResponse.userCurrencies.currency2;
		}
		api.userDiscoveredMonsters.Clear();
		api.userDiscoveredMonsters_list.Clear();
		foreach (DiscoveredMonster monster in userDataResponse.userDiscoveredMonsters ?? new List<DiscoveredMonster>()) {
			if (!api.userDiscoveredMonsters.ContainsKey(monster.monsterId)) {
				api.userDiscoveredMonsters_list.Add(monster);
				api.userDiscoveredMonsters.Add(monster.monsterId, monster);
			}
		}
		api.userOwnedMonsters.Clear();
		api.userOwnedMonsters_list.Clear();
		foreach (OwnedMonster monster in userDataResponse.userOwnedMonsters ?? new List<OwnedMonster>()) {
			if (!api.userOwnedMonsters.ContainsKey(monster.monsterId)) {
				api.userOwnedMonsters_list.Add(monster);
				api.userOwnedMonsters.Add(monster.monsterId, monster);
			}
		}
		// Sorting comes before the range check. With 3 monsters and a stored index of 5, the
		// chosen monster falls back to index 0.
		SortUserOwnedMonstersList();
		if (api.currentUserMonster >= api.userOwnedMonsters_list.Count) {
			api.currentUserMonster = 0;
		}
		SetOwnedItems(userDataResponse.userOwnedItemIngredients, api.userOwnedItemIngredients_list, api.userOwnedItemIngredients);
		SetOwnedItems(userDataResponse.userOwnedItemCookies, api.userOwnedItemCookies_list, api.userOwnedItemCookies);
		SetOwnedItems(userDataResponse.userOwnedItemDrinks, api.userOwnedItemDrinks_list, api.userOwnedItemDrinks);
		UserChallenges challenges = userDataResponse.userChallenges;
		// Challenges are rebuilt only when the server sent a non-empty id list other than "[]";
		// otherwise the local challenge state stays.
		if (challenges != null && !string.IsNullOrEmpty(challenges.challengesId) && challenges.challengesId != "[]") {
			ChallengesManager.instance.ReconstructAll(api.allChallengesJSON, challenges.challengesId, challenges.challengesProgress);
			ChallengesManager.instance.ReconstructActive(challenges.activeChallengesId, challenges.activeChallengesProgress);
			api.prevChallengesUpdateTimestamp = challenges.prevUpdateTimestamp;
		}
	}

	/// <summary>
	/// Same rebuild as for monsters. A null source leaves both collections empty.
	/// </summary>
	static void SetOwnedItems<T>(List<OwnedItem<T>> source, List<OwnedItem<T>> list, Dictionary<int, OwnedItem<T>> byId) where T : Item {
		list.Clear();
		byId.Clear();
		if (source == null) {
			return;
		}
		foreach (OwnedItem<T> item in source) {
			if (!byId.ContainsKey(item.itemId)) {
				list.Add(item);
				byId.Add(item.itemId, item);
			}
		}
	}

	/// <summary>
	/// Strongest first (experience, then catalogue id); the chosen monster stays chosen.
	/// </summary>
	public void SortUserOwnedMonstersList() {
		// The chosen monster is remembered by reference and found again after sorting. For
		// example, a (experience 100, id 1), b (250, id 9) and c (250, id 4) sort to c, b, a, and
		// a chosen index of 0 (a) becomes 2.
		List<OwnedMonster> list = info.userOwnedMonsters_list;
		OwnedMonster current = info.currentUserMonster >= 0 && info.currentUserMonster < list.Count ? list[info.currentUserMonster] : null;
		list.Sort((a, b) => a.experience != b.experience ? b.experience.CompareTo(a.experience) : a.monsterId.CompareTo(b.monsterId));
		if (current != null) {
			info.currentUserMonster = list.IndexOf(current);
		}
	}

	/// <summary>
	/// Null arguments leave a field unchanged. The fields are set locally once the server agrees.
	/// </summary>
	public void UpdateUserData(string displayName = null, string facebookId = null, string previousDeviceId = null, int? maxMonsterLevel = null, int? totalWonFights = null, int? activeDrinkId = null, string region = null, long? tutorialProgress = null, Action<string> onResult = null) {
		// No dialog is shown here; an offline caller only gets "no internet".
		if (!IsConnected(onResult, false)) {
			return;
		}
		UserInfoUpdate update = new UserInfoUpdate();
		update.displayName = displayName;
		update.facebookId = facebookId;
		update.previousDeviceId = previousDeviceId;
		update.maxMonsterLevel = maxMonsterLevel;
		update.totalWonFights = totalWonFights;
		update.activeDrinkId = activeDrinkId;
		update.region = region;
		update.tutorialProgress = tutorialProgress;
		BackendAPI.instance.UpdateUserData(update, delegate(SimpleResponse response) {
			// A message other than "ok" is handed to the caller unchanged, and nothing is changed
			// locally.
			if (response.message != "ok") {
				if (onResult != null) {
					onResult(response.message);
				}
				return;
			}
			UserInfo userInfo = info.userInfo;
			if (displayName != null) userInfo.displayName = displayName;
			if (facebookId != null) userInfo.facebookId = facebookId;
			// The level only rises: a local 12 with an argument of 10 stays 12. previousDeviceId
			// is sent but not stored locally.
			if (maxMonsterLevel.HasValue) userInfo.maxMonsterLevel = Math.Max(userInfo.maxMonsterLevel, maxMonsterLevel.Value);
			if (totalWonFights.HasValue) userInfo.totalWonFights = totalWonFights.Value;
			if (activeDrinkId.HasValue) userInfo.activeDrinkId = activeDrinkId.Value;
			if (region != null) userInfo.region = region;
			if (tutorialProgress.HasValue) userInfo.tutorialProgress = tutorialProgress.Value;
			if (onResult != null) {
				onResult(string.Empty);
			}
		});
	}

	/// <summary>
	/// Sends the challenge progress; onDone runs in every case that does not stop the game.
	/// </summary>
	public void UpdateChallenges(Action onDone) {
		// Offline, onDone runs at once and nothing is sent.
		if (!IsConnected(null, false)) {
			if (onDone != null) {
				onDone();
			}
			return;
		}
		UserChallenges challenges = new UserChallenges();
		challenges.deviceId = info.userInfo.deviceId;
		challenges.challengesVersion = info.allChallengesVersion;
		challenges.prevUpdateTimestamp = info.prevChallengesUpdateTimestamp;
		challenges.challengesId = info.allChallengesIdJSON;
		challenges.challengesProgress = info.allChallengesProgressJSON;
		challenges.activeChallengesId = info.activeChallengesIdJSON;
		challenges.activeChallengesProgress = info.activeChallengesProgressJSON;
		BackendAPI.instance.UpdateUserChallenges(challenges, delegate(SimpleResponse response) {
			if (response.message == "ok") {
				// The timestamp is kept in server time: local UTC ticks plus TimeDelta.timeDelta.
				// It is stored only on "ok", while onDone runs in both cases.
				info.prevChallengesUpdateTimestamp = DateTimeOffset.UtcNow.UtcTicks + TimeDelta.timeDelta;
			}
			if (onDone != null) {
				onDone();
			}
		});
	}

	/// <summary>
	/// Buys a store offer. A paid (IAP) offer goes through the platform store first; a purchase the
	/// store still reports (restoringPurchase) is only sent for fulfilment, silently.
	/// </summary>
	public void BuyStoreOffer(StoreOffer offer, Action<string> onResult = null, bool restoringPurchase = false, ixreLia.IAPs.IAPPurchasedItem purchasedItem = null) {
		// A restored purchase must not pop up the no-internet dialog, so the dialog is shown only
		// for new purchases.
		if (!IsConnected(onResult, !restoringPurchase)) {
			return;
		}
		StoreGoodsIAP iap = offer.forStoreGoods as StoreGoodsIAP;
		if (iap != null) {
			if (purchasedItem != null) {
				FulfilIAP(offer, iap, purchasedItem, onResult, !restoringPurchase);
			} else if (Application.platform == RuntimePlatform.Android) {
				ixreLia.IAPs.AndroidGooglePlay.PurchaseItem(iap.productId, delegate(string receipt, ixreLia.IAPs.PurchaseResult result, ixreLia.IAPs.IAPPurchasedItem purchase) {
					if ((result == ixreLia.IAPs.PurchaseResult.Successful || result == ixreLia.IAPs.PurchaseResult.AlreadyPurchased) && purchase != null) {
						FulfilIAP(offer, iap, purchase, onResult, true);
					} else if (onResult != null) {
						onResult("not bought");
					}
				});
			} else if (onResult != null) {
				onResult("not bought");
			}
			return;
		}
		// The price is read from the type of forStoreGoods; offers paid in neither currency type
		// cost 0 in both.
		int price1 = offer.forStoreGoods is StoreGoodsCurrency1 ? offer.forStoreGoods.amount : 0;
		int price2 = offer.forStoreGoods is StoreGoodsCurrency2 ? offer.forStoreGoods.amount : 0;
		string check = CheckPrice(price1, price2);
		if (check != string.Empty) {
			if (onResult != null) {
				onResult(check);
			}
			return;
		}
		BackendAPI.instance.BuyItem(new BuyItem("offer", offer.id, 1), delegate(CurrenciesWithMessage response) {
			OnOfferAnswer(offer, response, onResult, true);
		});
	}

	/// <summary>
	/// The server receives the purchase as JSON, with the offer id as str.
	/// </summary>
	void FulfilIAP(StoreOffer offer, StoreGoodsIAP iap, ixreLia.IAPs.IAPPurchasedItem purchase, Action<string> onResult, bool showSuccess) {
		IAPValidationData data = new IAPValidationData();
		data.receiptData = purchase.ToJson();
		data.str = offer.id.ToString();
		BackendAPI.instance.ValidateIAP(data, delegate(CurrenciesWithMessage response) {
			// A receipt the server has already fulfilled is spent too, so it is not offered again.
			if ((response.message == "ok" || response.message == "already used") && Application.platform == RuntimePlatform.Android) {
				ixreLia.IAPs.AndroidGooglePlay.ConsumeItem(iap.productId);
			}
			OnOfferAnswer(offer, response, onResult, showSuccess);
		});
	}

	/// <summary>
	/// Currencies are applied even when the answer fails. Slot offers raise monsterSlots locally,
	/// currency offers are already covered by ApplyCurrencies, and any other goods reload the full
	/// user data.
	/// </summary>
	void OnOfferAnswer(StoreOffer offer, CurrenciesWithMessage response, Action<string> onResult, bool showSuccess) {
		ApplyCurrencies(response);
		if (response.message != "ok") {
			ShowNotEnough(response.message);
			if (onResult != null) {
				onResult(response.message);
			}
			return;
		}
		if (offer.getStoreGoods is StoreGoodsMonsterSlot) {
			info.userInfo.monsterSlots += offer.getStoreGoods.amount;
			RefreshMainScreenSlots();
		} else if (!(offer.getStoreGoods is StoreGoodsCurrency1) && !(offer.getStoreGoods is StoreGoodsCurrency2)) {
			BackendAPI.instance.GetUserData(null, null, null, null, null, null, null, Callback_GetUserInfo_initial);
		}
		GameAnalytics.NewDesignEvent("Store:Buy:" + offer.analyticsName);
		if (showSuccess) {
			DialogsManager.instance.ShowDialog(() => true, null, VisualItemsLoader.LoadIcon("buy"), TranslationManager.instance.GetTranslationString("SUCCESS"), TranslationManager.instance.GetTranslationString("DIALOG_BUY_SUCCESS_SUBTITLE"), string.Empty, string.Empty, TranslationManager.instance.GetTranslationString("NICE"), string.Empty);
			AudioManager.instance.PlaySound("MutagensSpend");
		}
		if (onResult != null) {
			onResult(string.Empty);
		}
	}

	/// <summary>
	/// Crafts recipe.to; missing ingredients are bought in the recipe's currency. A new cookie or
	/// drink needs a free box slot, else two more slots are offered.
	/// </summary>
	public void CraftItemFromRecipe(Recipe recipe, Action onDone) {
		// Offline or short of currency, the method returns without calling onDone.
		if (!IsConnected(null)) {
			return;
		}
		// The cost of missing items is rounded up, for example 12.2 to 13. buyForCurrency 1
		// charges soft currency; any other value charges hard currency.
		int cost = Mathf.CeilToInt((float)recipe.CostOfMissingItems());
		if (CheckPrice(recipe.buyForCurrency == 1 ? cost : 0, recipe.buyForCurrency == 1 ? 0 : cost) != string.Empty) {
			return;
		}
		Item to = recipe.to;
		// Ingredients never take a slot, and an item already owned reuses its slot. When the box
		// is full and the offered slots are bought, the whole craft, checks included, is tried
		// again.
		if (to.itemType != ItemType.Ingredient && to.GetOwnedItemCount() == 0) {
			bool cookie = to.itemType == ItemType.Cookie;
			if (Item.GetUsedSlotsCount(to.itemType) >= (cookie ? info.userInfo.cookieSlots : info.userInfo.drinkSlots)) {
				DialogsManager.instance.ShowDialogOfferBuyBoxSlots(cookie ? ItemBoxType.CookieBox : ItemBoxType.DrinkBox, null, delegate {
					CraftItemFromRecipe(recipe, onDone);
				});
				return;
			}
		}
		BackendAPI.instance.BuyItem(new BuyItem("recipe", recipe.id, 1), delegate(CurrenciesWithMessage response) {
			ApplyCurrencies(response);
			if (response.message != "ok") {
				ShowNotEnough(response.message);
				return;
			}
			TakeOwned(recipe.from1, recipe.from1_count);
			TakeOwned(recipe.from2, recipe.from2_count);
			TakeOwned(recipe.from3, recipe.from3_count);
			to.AddToOwnedCount(1);
			GameAnalytics.NewDesignEvent("Crafting:Craft:" + to.analyticsName);
			if (onDone != null) {
				onDone();
			}
		});
	}

	/// <summary>
	/// Never takes more than is owned: needing 3 with 1 owned removes 1, since the rest was bought
	/// with the recipe.
	/// </summary>
	static void TakeOwned(Item item, int needed) {
		if (item != null && needed > 0) {
			item.AddToOwnedCount(-Math.Min(needed, item.GetOwnedItemCount()));
		}
	}

	/// <summary>
	/// Uses an owned item, or, when none is owned, buys one with currency (1 soft, 2 hard; 0 buys
	/// nothing). Drinks act at once: healing drinks restore the chosen monster, over-time drinks
	/// become the active drink.
	/// </summary>
	public void UseConsumableItem(int itemId, ItemType itemType, int currency, Action<string> onResult = null, Action onDone = null) {
		if (!IsConnected(onResult)) {
			return;
		}
		Item item = Item.GetItem(itemId, itemType);
		if (item == null) {
			if (onResult != null) {
				onResult("unknown item");
			}
			return;
		}
		bool owned = item.GetOwnedItemCount() > 0;
		if (!owned) {
			// Currency 1 uses priceCurrency1 and any other value priceCurrency2. Currency 0 is
			// refused as "not enough" without a dialog.
			int price = Mathf.CeilToInt((float)(currency == 1 ? item.priceCurrency1 : item.priceCurrency2));
			string check = currency == 1 ? CheckPrice(price, 0) : currency == 2 ? CheckPrice(0, price) : "not enough";
			if (check != string.Empty) {
				if (onResult != null) {
					onResult(check);
				}
				return;
			}
		}
		ItemDrink drink = item as ItemDrink;
		// An index past the end of the list means no chosen monster, so the healing checks are
		// skipped.
		OwnedMonster monster = info.currentUserMonster < info.userOwnedMonsters_list.Count ? info.userOwnedMonsters_list[info.currentUserMonster] : null;
		if (drink != null && InventoryPopup.IsDrinkHealingFilter(drink) && monster != null) {
			// Health regenerated so far is brought up to date before the full-health check; at
			// full health the drink is refused and not used.
			monster.HealthRegen(false);
			if (monster.currentHealth >= monster.maxHealth) {
				ShowMessage("warning", "DIALOG_FULL_HEALTH_TITLE", "DIALOG_FULL_HEALTH_TEXT");
				if (onResult != null) {
					onResult("already full health");
				}
				return;
			}
		}
		bool overTime = drink != null && drink.type == 3;
		UserInfo userInfo = info.userInfo;
		// activeDrinkTimestamp is in server ticks, and subtracting timeDelta compares it to local
		// time. A different over-time drink is refused while another is still running, but the
		// same drink may be taken again.
		if (overTime && userInfo.activeDrinkId != drink.id && userInfo.activeDrinkTimestamp - TimeDelta.timeDelta > DateTime.UtcNow.Ticks) {
			ShowMessage("warning", "DIALOG_DRINK_ACTIVE_TITLE", "DIALOG_DRINK_ACTIVE_TEXT");
			if (onResult != null) {
				onResult("already other drink active");
			}
			return;
		}
		// paramStr "0" uses an owned item; otherwise it names the currency to buy one with.
		BackendAPI.instance.UseItem(new BuyItem(ItemTypeName(itemType), itemId, 1, owned ? "0" : currency.ToString()), delegate(CurrenciesWithMessage response) {
			ApplyCurrencies(response);
			if (response.message != "ok") {
				ShowNotEnough(response.message);
				if (onResult != null) {
					onResult(response.message);
				}
				return;
			}
			if (owned) {
				item.AddToOwnedCount(-1);
			}
			if (overTime) {
				// Health gained so far is settled at the old rate before the drink changes it.
				foreach (OwnedMonster each in info.userOwnedMonsters_list) {
					each.HealthRegen(false);
				}
				long serverNow = DateTime.UtcNow.Ticks + TimeDelta.timeDelta;
				// Taking the running drink again extends it from its expiry: 10 minutes left plus
				// paramInt 600 seconds ends 20 minutes from now. Otherwise the time counts from
				// now.
				long from = userInfo.activeDrinkId == drink.id ? Math.Max(serverNow, userInfo.activeDrinkTimestamp) : serverNow;
				userInfo.activeDrinkId = drink.id;
				userInfo.activeDrinkTimestamp = from + drink.paramInt * TimeSpan.TicksPerSecond;
			} else if (drink != null && drink.type == 1 && monster != null) {
				// A paramInt of 0 or less heals to full, and the result is capped at maxHealth: 40
				// of 100 plus 30 gives 70.
				double heal = drink.paramInt > 0 ? drink.paramInt : monster.maxHealth;
				monster.currentHealth = Math.Min(monster.maxHealth, monster.currentHealth + heal);
				info.UpdateUserOwnedMonster(monster.monsterId, currenthealth: (float)monster.currentHealth, currenthealthsettime: DateTime.UtcNow);
			}
			if (onResult != null) {
				onResult(string.Empty);
			}
			if (onDone != null) {
				onDone();
			}
		});
	}

	/// <summary>
	/// Unlocks the next two slots of a box, priced by the pairs already unlocked.
	/// </summary>
	public void BuyInventorySlot(ItemBoxType boxType, Action<string> onResult, Action onDone) {
		if (!IsConnected(onResult)) {
			return;
		}
		bool cookies = boxType == ItemBoxType.CookieBox;
		// Slots are bought in pairs, so the price index is slots / 2: with 4 slots, prices[2]
		// applies. A missing price for that pair or reaching the maximum answers "no slots".
		List<UserCurrencies> prices = cookies ? info.cookieSlotPrices : info.drinkSlotPrices;
		int slots = cookies ? info.userInfo.cookieSlots : info.userInfo.drinkSlots;
		if (prices == null || slots / 2 >= prices.Count || slots >= (cookies ? info.maxCookieSlotsCount : info.maxDrinkSlotsCount)) {
			if (onResult != null) {
				onResult("no slots");
			}
			return;
		}
		string check = CheckPrice(prices[slots / 2].currency1, prices[slots / 2].currency2);
		if (check != string.Empty) {
			if (onResult != null) {
				onResult(check);
			}
			return;
		}
		// The box type is sent as the id, with a count of 2 matching the local increase below.
		BackendAPI.instance.BuyItem(new BuyItem("slot", (int)boxType, 2), delegate(CurrenciesWithMessage response) {
			ApplyCurrencies(response);
			if (response.message != "ok") {
				ShowNotEnough(response.message);
				if (onResult != null) {
					onResult(response.message);
				}
				return;
			}
			if (cookies) {
				info.userInfo.cookieSlots += 2;
			} else {
				info.userInfo.drinkSlots += 2;
			}
			if (onResult != null) {
				onResult(string.Empty);
			}
			if (onDone != null) {
				onDone();
			}
		});
	}

	/// <summary>
	/// Rewards (item id, ItemType code, count) are shown at once, so they are added locally first
	/// and taken back if the server refuses them.
	/// </summary>
	public void AddConsumableItems(List<Tuple<int, int, int>> items) {
		// Counts are raised before the server answers. An empty list sends nothing. A refused
		// answer subtracts each count again, using the same tuples.
		List<BuyItem> toSend = new List<BuyItem>();
		foreach (Tuple<int, int, int> item in items) {
			Item.AddToOwnedCount(item.Item1, (ItemType)item.Item2, item.Item3);
			toSend.Add(new BuyItem(ItemTypeName((ItemType)item.Item2), item.Item1, item.Item3));
		}
		if (toSend.Count == 0) {
			return;
		}
		BackendAPI.instance.AddUserItems(toSend, delegate(SimpleResponse response) {
			if (response.message != "ok") {
				foreach (Tuple<int, int, int> item in items) {
					Item.AddToOwnedCount(item.Item1, (ItemType)item.Item2, -item.Item3);
				}
			}
		});
	}
}

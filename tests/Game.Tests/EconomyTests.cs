/*
 * Game tests of spending and earning: drinks used from the XP and HP bars, crafting, inventory and
 * monster slots, the store and the rate dialog. Most tests start from the main screen, act through
 * taps or BackendCalls, then compare the local Info state with ServerCopy, the server's answer to
 * the same user-data request the game makes. The helpers wrap one backend call each and block
 * until its callback runs; where a call takes no callback, a fixed wait is used instead. The 450
 * coins and 25 crystals that many asserts start from are the balances a new player has after
 * ToMain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs E (and the drinks of D): what the player spends, crafts, uses and buys, on both sides.</summary>
    public class EconomyTests : GameHarness
    {
        static string T(string key) { return TranslationManager.instance.GetTranslationString(key); }

        static UserDataResponse ServerCopy()
        {
            UserDataResponse data = null;
            BackendAPI.instance.GetUserData(null, null, null, null, null, null, null, d => data = d);
            WaitFor(() => data != null);
            return data;
        }

        /// <summary>Items given the way a treasure chest gives them: (id, ItemType, count).</summary>
        static void Give(params int[] idTypeCount)
        {
            List<Tuple<int, int, int>> items = new List<Tuple<int, int, int>>();
            // Reads the arguments in threes: Give(1, Ingredient, 3, 2, Ingredient, 1) gives three
            // of item 1 and one of item 2. A length that is not a multiple of 3 throws on the last
            // group.
            for (int i = 0; i < idTypeCount.Length; i += 3) items.Add(Tuple.Create(idTypeCount[i], idTypeCount[i + 1], idTypeCount[i + 2]));
            BackendCalls.instance.AddConsumableItems(items);
            // AddConsumableItems takes no callback, so a fixed half second lets it finish.
            Wait(0.5f);
        }

        static string Use(int drinkId, int currency)
        {
            string result = null;
            // Results seen in these tests: "" for success, "already full health" and "already
            // other drink active" for refusals.
            BackendCalls.instance.UseConsumableItem(drinkId, ItemType.Drink, currency, r => result = r);
            WaitFor(() => result != null);
            return result;
        }

        static void Craft(int recipeId)
        {
            bool done = false;
            // The callback runs only when crafting succeeds, so a refused craft leaves done false.
            BackendCalls.instance.CraftItemFromRecipe(Info.allRecipes[recipeId], () => done = true);
            WaitFor(() => done);
        }

        /// <summary>Experience added as a won fight adds it, up to the given level.</summary>
        static void LevelUp(int level)
        {
            OwnedMonster monster = Info.userOwnedMonsters_list[Info.currentUserMonster];
            string result = null;
            // Adds just enough to pass the level's threshold by 10: with 100 needed and 30 owned
            // it adds 80, ending at 110.
            Info.UpdateUserOwnedMonster(monster.monsterId, addExperience: OwnedMonster.GetNeededXPAtLevel(level) + 10 - monster.experience, onResult: r => result = r);
            WaitFor(() => result != null);
            Assert.Equal(level, Info.userInfo.maxMonsterLevel);
        }

        static InventorySlotItem PopupSlot(int drinkId)
        {
            // First throws when no slot found holds the drink.
            return UnityEngine.Object.FindObjectsOfType<InventorySlotItem>().First(s => s.itemSlotInfo.item != null && s.itemSlotInfo.item.id == drinkId);
        }

        [Fact]
        public void J18_AnXPDrinkFedFromTheXPBarBecomesTheActiveDrinkOnBothSides()
        {
            ToMain();
            LevelUp(2);
            Craft(8);
            // Recipe 8 makes drink 31.
            Assert.Equal(1, Item.GetOwnedItemCount(31, ItemType.Drink));
            Do("tap /Menu/Main/ManageMonster", "tap /Menu/ManageMonster/XP/XpBar");
            Tap(PopupSlot(31).gameObject);
            WaitFor(() => Info.userInfo.activeDrinkId == 31);
            Assert.Equal(0, Item.GetOwnedItemCount(31, ItemType.Drink));
            // The drink's end is the current time in ticks, shifted by TimeDelta.timeDelta, plus
            // paramInt seconds; the range below allows 10 seconds because the game set it before
            // this line read the clock.
            long expectedEnd = DateTime.UtcNow.Ticks + TimeDelta.timeDelta + Info.allItemDrinks[31].paramInt * TimeSpan.TicksPerSecond;
            Assert.InRange(Info.userInfo.activeDrinkTimestamp, expectedEnd - 10 * TimeSpan.TicksPerSecond, expectedEnd);
            UserDataResponse copy = ServerCopy();
            Assert.Equal(31, copy.userInfo.activeDrinkId);
            Assert.Equal(0, copy.userOwnedItemDrinks.Single(d => d.itemId == 31).count);
            // Feeding the drink closes the inventory popup.
            Assert.False(InventoryPopup.isAnyVisible);
        }

        /// <summary>As a lost fight leaves it.</summary>
        static void Hurt(OwnedMonster monster)
        {
            monster.currentHealth = 10;
            // Health is set locally and then sent with the same time, so both sides agree.
            monster.currentHealthSetTime = DateTime.UtcNow;
            string hurt = null;
            Info.UpdateUserOwnedMonster(monster.monsterId, currenthealth: 10f, currenthealthsettime: monster.currentHealthSetTime, onResult: r => hurt = r);
            WaitFor(() => hurt != null);
        }

        [Fact]
        public void J19_TheHealthRestoreTutorialLeadsAHurtMonsterFromTheHPBarToAHealingDrinkAndIsThenDone()
        {
            ToMain();
            Hurt(Info.userOwnedMonsters_list[0]);
            // Clearing the HealthRestore bit makes the tutorial due again.
            Info.userInfo.tutorialProgress &= ~(long)TutorialManager.TutorialStates.HealthRestore;
            // The tutorial text is checked only after leaving to Challenges, returning and waiting
            // 1.5 seconds.
            Do("tap /Menu/TopRow/Challenges", "back", "wait 1.5");
            Assert.Contains(T("TUTORIAL_HEALTHRESTORE_CLICKONHPBAR"), Texts());
            Do("tap /Menu/MonsterNameAndHP/HP/HpBar", "wait 1");
            Assert.Contains(T("TUTORIAL_HEALTHRESTORE_SELECTDRINK"), Texts());
            Tap(PopupSlot(1).gameObject);
            // Tapping the drink completes the tutorial at once locally; the server copy is checked
            // after a short wait.
            Assert.True(Info.userInfo.tutorialProgress.IsSet(TutorialManager.TutorialStates.HealthRestore));
            Assert.DoesNotContain(T("TUTORIAL_HEALTHRESTORE_SELECTDRINK"), Texts());
            Wait(0.5f);
            Assert.True(ServerCopy().userInfo.tutorialProgress.IsSet(TutorialManager.TutorialStates.HealthRestore));
        }

        [Fact]
        public void J19_AHealingDrinkIsRefusedAtFullHealthAndHealsAHurtMonsterOnBothSides()
        {
            ToMain();
            OwnedMonster monster = Info.userOwnedMonsters_list[0];
            // The refusal spends nothing: the coins stay at 450.
            Assert.Equal("already full health", Use(1, 1));
            Assert.True(Shows(T("DIALOG_FULL_HEALTH_TITLE")));
            Assert.Equal(450, Info.currency1.intValue);
            TapText(T("OK"));

            Hurt(monster);
            Do("tap /Menu/MonsterNameAndHP/HP/HpBar");
            Tap(PopupSlot(1).gameObject);
            // The button text fills {0} with the coin sign and {1} with the drink's coin price
            // rounded up, so a price of 14.2 gives 15; this picks the button that buys and uses
            // the drink.
            TapText(T("BUY_AND_USE").Replace("{0}", TranslationManager.instance.adjustTranslationString("$s$")).Replace("{1}", Mathf.CeilToInt((float)Info.allItemDrinks[1].priceCurrency1).ToString()));
            WaitFor(() => monster.currentHealth >= monster.maxHealth);
            Assert.Equal(450 - Mathf.CeilToInt((float)Info.allItemDrinks[1].priceCurrency1), Info.currency1.intValue);
            Wait(0.5f);
            // The server's health is allowed one point below the maximum.
            Assert.True(ServerCopy().userOwnedMonsters.Single().currentHealth >= monster.maxHealth - 1);
        }

        [Fact]
        public void J19_AnotherOverTimeDrinkIsRefusedWhileOneWorksButTheSameOneAddsItsTime()
        {
            ToMain();
            // Each use here buys the drink with coins; the asserts below show 150 coins per use.
            Assert.Equal("", Use(31, 1));
            long end = Info.userInfo.activeDrinkTimestamp;
            // A different over-time drink is refused while drink 31 runs, and no coins are taken
            // for it.
            Assert.Equal("already other drink active", Use(41, 1));
            Assert.True(Shows(T("DIALOG_DRINK_ACTIVE_TITLE")));
            Assert.Equal(450 - 150, Info.currency1.intValue);
            Assert.Equal(31, ServerCopy().userInfo.activeDrinkId);

            Assert.Equal("", Use(31, 1));
            // Using the same drink again moves the end by paramInt seconds from the old end, not
            // from now.
            Assert.Equal(end + Info.allItemDrinks[31].paramInt * TimeSpan.TicksPerSecond, Info.userInfo.activeDrinkTimestamp);
            Assert.Equal(450 - 300, Info.currency1.intValue);
        }

        [Fact]
        public void J20_SwappingAnAbilityThroughTheAbilityScreenChangesItOnBothSides()
        {
            ToMain();
            LevelUp(10);
            Do("tap /Menu/Main/ManageMonster");
            OwnedMonster monster = Info.userOwnedMonsters_list[0];
            // The box for ability slot 1 opens the ability list.
            Tap(MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponentsInChildren<AbilityBox>().First(b => b.abilitySlot == 1).gameObject);
            Assert.Same(S.manageMonsterAbilities, State);
            Ability chosen = null;
            AbilitiesListItemInfo row = null;
            // Each tab is opened and its rows scanned for an ability named by the row's caption
            // that is neither in use nor locked; within a tab the last such row wins, and the
            // search stops at the first tab that has one.
            foreach (GUIButton2D tab in MenuScreenToGameObjectLinker.instance.screenManageMonsterAbilities.GetComponent<ManageMonsterAbilitiesScreenActions>().tabManager.tabs)
            {
                Tap(tab.gameObject);
                foreach (AbilitiesListItemInfo each in UnityEngine.Object.FindObjectsOfType<AbilitiesListItemInfo>())
                {
                    string caption = each.transform.Find("Caption").GetComponent<Text2D>().text;
                    Ability ability = Info.allAbilities.Values.FirstOrDefault(a => a.name == caption);
                    if (ability != null && !ManageMonsterAbilitiesScreenActions.IsAbilityAlreadyInUse(ability) && !ManageMonsterAbilitiesScreenActions.IsAbilityLocked(ability))
                    {
                        chosen = ability;
                        row = each;
                    }
                }
                if (row != null) break;
            }
            Assert.NotNull(row);
            // The row's first active button starts the swap, and the dialog's action button
            // confirms it.
            Tap(row.GetComponentsInChildren<GUIButton2D>().First(b => b.gameObject.activeInHierarchy).gameObject);
            Do("tap /DialogsManager/DialogWithFancyHeader(Clone)/ContentVisuals/ActionButton");
            WaitFor(() => State == S.manageMonster);
            Assert.Equal(chosen.id, monster.ability1);
            Assert.Equal(chosen.id, ServerCopy().userOwnedMonsters.Single().ability1);
        }

        [Fact]
        public void J21_CraftingTakesOwnedIngredientsOnBothSidesAndIsRefusedWithoutTheMeans()
        {
            ToMain();
            // Gives three of ingredient 1 and one of ingredient 2; nothing is then missing for
            // recipe 1.
            Give(1, (int)ItemType.Ingredient, 3, 2, (int)ItemType.Ingredient, 1);
            Assert.Equal(0.0, Info.allRecipes[1].CostOfMissingItems());
            Craft(1);
            // Recipe 1 took two of ingredient 1 and the one of ingredient 2, and no coins since
            // nothing was bought.
            Assert.Equal(1, Item.GetOwnedItemCount(1, ItemType.Ingredient));
            Assert.Equal(0, Item.GetOwnedItemCount(2, ItemType.Ingredient));
            Assert.Equal(1, Item.GetOwnedItemCount(1, ItemType.Cookie));
            Assert.Equal(450, Info.currency1.intValue);
            UserDataResponse copy = ServerCopy();
            Assert.Equal(1, copy.userOwnedItemIngredients.Single(i => i.itemId == 1).count);
            Assert.Equal(1, copy.userOwnedItemCookies.Single(i => i.itemId == 1).count);

            string spent = null;
            // Spending 445 of the 450 coins leaves 5, too few for the missing ingredients, so the
            // craft is refused and its callback would throw if it ran.
            Info.AddCurrencies(-445, 0, r => spent = r);
            WaitFor(() => spent != null);
            BackendCalls.instance.CraftItemFromRecipe(Info.allRecipes[1], () => throw new Exception("crafted without the means"));
            Wait(1f);
            Assert.True(Shows(T("DIALOG_NOT_ENOUGH_CURRENCY1_SUBTITLE")));
            Assert.Equal(1, Item.GetOwnedItemCount(1, ItemType.Cookie));
            Assert.Equal(1, ServerCopy().userOwnedItemCookies.Single(i => i.itemId == 1).count);
        }

        [Fact]
        public void J21_ARecipeOfTheNextLevelIsListedOnceAMonsterReachesIt()
        {
            ToMain();
            // True when a slot on the crafting screen shows recipe 3.
            Func<bool> listed = () => MenuScreenToGameObjectLinker.instance.screenCrafting.GetComponentsInChildren<CraftingSlotItem>().Any(s => s.recipe.id == 3);
            Do("tap /Menu/TopRow/Crafting", "tap /Menu/Crafting/Tabs/Cookies");
            Assert.False(listed());
            Do("back");
            string result = null;
            // Adds the experience for level 2 on top of what the monster has.
            Info.UpdateUserOwnedMonster(Info.userOwnedMonsters_list[0].monsterId, addExperience: OwnedMonster.GetNeededXPAtLevel(2), onResult: r => result = r);
            WaitFor(() => result != null);
            Do("tap /Menu/TopRow/Crafting", "tap /Menu/Crafting/Tabs/Cookies");
            Assert.True(listed());
        }

        [Fact]
        public void J21_ANewKindOfDrinkWithTheBoxFullOffersTwoSlotsAndIsCraftedOnceBought()
        {
            ToMain();
            // These two crafts fill the drink box, so the new kind of drink from recipe 7 needs
            // slots first.
            Craft(4);
            Craft(5);
            int coins = Info.currency1.intValue;
            BackendCalls.instance.CraftItemFromRecipe(Info.allRecipes[7], null);
            Wait(0.5f);
            Assert.True(Shows(T("DIALOG_BUY_SLOTS_TITLE")), string.Join(" | ", Texts()));
            int slotPrice = Info.drinkSlotPrices[1].currency1;
            // The button text is BUY_SLOTS filled with the coin sign and the price of the next
            // drink slots.
            TapText(TranslationManager.instance.GetTranslationStringFormated("BUY_SLOTS", TranslationManager.instance.adjustTranslationString("$s$"), slotPrice));
            WaitFor(() => Item.GetOwnedItemCount(21, ItemType.Drink) == 1);
            Assert.Equal(4, Info.userInfo.drinkSlots);
            // Coins drop by the slot price and by the two missing ingredients' coin prices summed
            // and rounded up, so 3.5 + 2.2 gives 6; crafting bought the ingredients it lacked.
            Assert.Equal(coins - slotPrice - Mathf.CeilToInt((float)(Info.allItemIngredients[2].priceCurrency1 + Info.allItemIngredients[1].priceCurrency1)), Info.currency1.intValue);
            Assert.Equal(4, ServerCopy().userInfo.drinkSlots);
        }

        [Fact]
        public void RecipeCostCountsOnlyTheMissingPiecesAtThePriceInTheRecipesCurrency()
        {
            Recipe hard = Info.allRecipes[3];
            // Recipe 3 is bought with crystals, so its prices are priceCurrency2.
            Assert.Equal(2, hard.buyForCurrency);
            // Owning one of from1 lowers its missing count by one; the comparison allows six
            // decimal places.
            hard.from1.AddToOwnedCount(1);
            double expected = (hard.from1_count - 1) * hard.from1.priceCurrency2 + hard.from2_count * hard.from2.priceCurrency2;
            Assert.Equal(expected, hard.CostOfMissingItems(), 6);

            Recipe soft = Info.allRecipes[4];
            // Ten owned of from1 is taken to cover it, so only from2 is priced, in coins.
            soft.from1.AddToOwnedCount(10);
            Assert.Equal(soft.from2_count * soft.from2.priceCurrency1, soft.CostOfMissingItems(), 6);
        }

        [Fact]
        public void J23_TheFirstLockedColumnSellsTwoSlotsAtItsPriceAndTheNextIsRefusedWhenShort()
        {
            ToMain();
            Do("tap /Menu/TopRow/Inventory", "tap /Menu/Inventory/Tabs/Cookies");
            int price = Info.cookieSlotPrices[1].currency1;
            // The price label of a locked column ends with the coin icon's closing </img> tag and
            // the price; Single demands exactly one such label, and its touchable parent is
            // tapped.
            Tap(UnityEngine.Object.FindObjectsOfType<Text2D>().Single(t => t.text.EndsWith("</img>" + price)).GetComponentInParent<TouchableGameObject>().gameObject);
            // The bought column brings the cookie slots to four, matching four slot controllers on
            // the screen.
            WaitFor(() => Info.userInfo.cookieSlots == 4);
            Assert.Equal(450 - price, Info.currency1.intValue);
            Assert.Equal(4, ServerCopy().userInfo.cookieSlots);
            Assert.Equal(4, MenuScreenToGameObjectLinker.instance.screenInventory.GetComponentsInChildren<InventoryItemController>().Length);

            int next = Info.cookieSlotPrices[2].currency1;
            // The next column is refused for lack of coins; the slots stay at four on both sides.
            Tap(UnityEngine.Object.FindObjectsOfType<Text2D>().Single(t => t.text.EndsWith("</img>" + next)).GetComponentInParent<TouchableGameObject>().gameObject);
            Wait(0.5f);
            Assert.True(Shows(T("DIALOG_NOT_ENOUGH_CURRENCY1_SUBTITLE")));
            Assert.Equal(4, Info.userInfo.cookieSlots);
            Assert.Equal(4, ServerCopy().userInfo.cookieSlots);
        }

        [Fact]
        public void J24_TheStoreSellsAMonsterSlotForCrystalsOnBothSidesAndNoPaidOfferOnThisMachine()
        {
            ToMain();
            Do("tap /Menu/TopCurrency/Store");
            Assert.True(DialogsManager.instance.IsDialogStoreVisible());
            StoreOffersList paid = Info.allStoreOffers[StoreOffersListType.HardCurrency];
            TapText(paid.captions.Values.First());
            // No paid offers are listed on this machine, and a direct buy of one answers "not
            // bought".
            Assert.True(Shows(T("NO_ACTIVE_OFFERS")));
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<StoreOfferSlotItem>());
            string result = null;
            BackendCalls.instance.BuyStoreOffer(paid.items[0], r => result = r);
            WaitFor(() => result != null);
            Assert.Equal("not bought", result);

            StoreOffersList slots = Info.allStoreOffers[StoreOffersListType.MonsterSlots];
            TapText(slots.captions.Values.First());
            // The offer that sells exactly one monster slot, paid in crystals.
            StoreOffer one = slots.items.First(o => o.getStoreGoods.amount == 1);
            Tap(UnityEngine.Object.FindObjectsOfType<StoreOfferSlotItem>().Single(s => s.storeOffer.id == one.id).buyButton.gameObject);
            WaitFor(() => Info.userInfo.monsterSlots == 2);
            // Crystals drop from 25 by the offer's price on both sides.
            Assert.Equal(25 - one.forStoreGoods.amount, Info.currency2.intValue);
            Assert.True(Shows(T("DIALOG_BUY_SUCCESS_SUBTITLE")));
            UserDataResponse copy = ServerCopy();
            Assert.Equal(2, copy.userInfo.monsterSlots);
            Assert.Equal(25 - one.forStoreGoods.amount, copy.userCurrencies.currency2);
        }

        [Fact]
        public void J24_TheFirstSlotTheSlotTutorialSellsIsGivenOnBothSides()
        {
            ToMain();
            // Clearing the BuySlot bit makes the slot tutorial run again.
            Info.userInfo.tutorialProgress &= ~(long)TutorialManager.TutorialStates.BuySlot;
            Do("tap /Menu/Main/CharSelect/Items/CharSelectBuy(Clone)/Button");
            GameObject buy = UnityEngine.Object.FindObjectsOfType<StoreOfferSlotItem>().Single(s => s.storeOffer.getStoreGoods is StoreGoodsMonsterSlot && s.storeOffer.getStoreGoods.amount == 1).buyButton.gameObject;
            Wait(1f);
            // Two taps on the same buy button; the checks below show one slot added.
            Tap(buy);
            Tap(buy);
            Assert.True(Shows(T("DIALOG_BUY_SUCCESS_SUBTITLE")));
            // Each poll of this wait sends a full user-data request.
            WaitFor(() => ServerCopy().userInfo.monsterSlots == 2);
            // Crystals stay at 25, so the tutorial's slot is given free.
            Assert.Equal((2, 25), (Info.userInfo.monsterSlots, Info.currency2.intValue));
        }

        static void LeaveAQuickFight()
        {
            // Starts a quick fight, leaves it with back and LEAVE, and waits for the fight type
            // screen.
            Do("tap /Menu/FightTypeSelect/QuickFight");
            WaitFor(() => State == S.fight && Application.loadedLevelName == "FightScene");
            Wait(1f);
            Do("back");
            TapText(T("LEAVE"));
            WaitFor(() => State == S.fightTypeSelect);
            Wait(0.5f);
        }

        [Fact]
        public void J25_TheRateDialogComesAfterAFightOnlyOnceAWinCountsAndRatingIsKeptOnBothSides()
        {
            ToMain();
            // With launchCount 2 and rateWins not yet set by the test, leaving a fight shows no
            // rate dialog.
            Info.launchCount = 2;
            Do("tap /Menu/Main/Fight");
            LeaveAQuickFight();
            Assert.False(Shows(T("DIALOG_RATE_TITLE")));

            // One counted win is enough for the dialog after the next fight.
            Info.rateWins = 1;
            LeaveAQuickFight();
            Assert.True(Shows(T("DIALOG_RATE_TITLE")), string.Join(" | ", Texts()));
            TapText(T("DIALOG_RATE_BUTTON_RATE_SIMPLE"));
            WaitFor(() => Info.userInfo.ratedCurrentPlatform);
            // Rating resets rateWins to 0 and sets ratedCurrentPlatform on both sides.
            Assert.Equal(0, Info.rateWins);
            Assert.True(ServerCopy().userInfo.ratedCurrentPlatform);
        }
    }
}

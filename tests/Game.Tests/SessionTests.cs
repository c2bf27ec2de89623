/*
 * Drives the session, hub, collection and account jobs through the menu scene: saving on pause and
 * reloading on resume, blocking a screen of the wrong shape, the currency bar and its store,
 * hiring and releasing monsters, challenge progress from a fight, and a cancelled log-in. The
 * asserts rely on the fresh player the harness starts with: 450 coins, 25 crystals and one default
 * monster. Restart checks what was kept. Server changes are made by calling BackendAPI directly
 * and waiting for its callbacks.
 */
using System;
using System.Linq;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Session, hub, collection and account jobs of jobs.md (A, C, D, F, I) reached through MenuScene.</summary>
    public class SessionTests : GameHarness
    {
        /// <summary>
        /// The path of the instantiated confirmation and result dialog, used to tap its action
        /// button and to wait for it.
        /// </summary>
        const string dialog = "/DialogsManager/DialogWithFancyHeader(Clone)";

        static string Tr(string id) { return TranslationManager.instance.GetTranslationString(id); }

        /// <summary>
        /// Runs a call that answers through a string callback, waits for the answer and requires it
        /// to be the empty string.
        /// </summary>
        static void Awaited(Action<Action<string>> call)
        {
            string result = null;
            call(r => result = r);
            WaitFor(() => result != null);
            Assert.Equal("", result);
        }

        [Fact]
        public void J2_PauseSavesTheDataAndComingBackAfterALongTimeReloadsItFromTheServer()
        {
            ToMain();
            // The volume is a value only the save holds. It must still be 0.25 after a pause and a
            // kill, so the pause wrote it.
            Info.musicVolume = 0.25f;
            // Paused, then killed in the background.
            Do("pause");
            Restart(killed: true);
            Assert.Equal(0.25f, Info.musicVolume);

            // Another device of the player gets coins while this one is in the background.
            long seen = Info.prevUserDataUpdateTimestamp;
            // Adds 100 coins on the server, as another device of the player would. The earlier
            // update timestamp is then put back, so this device still counts as not having seen
            // the change.
            bool added = false;
            BackendAPI.instance.AddUserCurrencies(100, 0, r => added = true);
            WaitFor(() => added);
            Info.prevUserDataUpdateTimestamp = seen;
            Do("pause", "resume", "wait 1.5");
            // A short pause does not reload, so the client still shows 450 while the server holds
            // 100 more.
            Assert.Equal(450, Info.currency1.intValue);

            // Away for 21 minutes: the save on pause is dated then.
            Do("pause");
            // Dates the save on pause 21 minutes earlier, as if the player had been away that
            // long.
            Info.timestampWhenWasPlayerPrefsWritten -= TimeSpan.FromMinutes(21).Ticks;
            while (Time.realtimeSinceStartup <= 30f) Wait(1f);
            Do("resume");
            // The long absence reloads from the server, so the balance becomes 450 + 100 = 550.
            WaitFor(() => Info.currency1.intValue == 550);
        }

        [Fact]
        public void J5_AScreenTooWideIsBlockedAndBackIsIgnoredUntilItFitsAgain()
        {
            // At 2000 by 300 the screen counts as too wide, so the blocker and its explanation
            // show.
            Do("size 2000 300");
            Assert.True(ScreenBlockerOverlayController.isScreenBlocked);
            Assert.Contains(Tr("SCREENBLOCKER_EXPLANATION_WIDE_HIGH"), Texts());
            // Back is ignored while blocked: the state stays title.
            Do("back");
            Assert.Same(S.title, State);
            // Returning to 1280 by 720 lifts the block and removes the overlay object.
            Do("size 1280 720");
            Assert.False(ScreenBlockerOverlayController.isScreenBlocked);
            Assert.Null(GameObject.Find("/ScreenBlocker/Overlay"));
            Assert.False(Player.Program.Execute("back"));
        }

        [Fact]
        public void J13_TheCurrencyBarShowsBothCurrenciesAndFollowsAPurchaseInTheStoreItOpens()
        {
            ToMain();
            TopCurrencyActions bar = MenuScreenToGameObjectLinker.instance.screenTopCurrency.GetComponent<TopCurrencyActions>();
            // The fresh player shows 450 coins and 25 crystals.
            Assert.Equal(("450", "25"), (bar.currency1Text.text, bar.currency2Text.text));
            Do("tap /Menu/TopCurrency/Coins/Add");
            DialogStoreActions store = UnityEngine.Object.FindObjectOfType<DialogStoreActions>();
            StoreOfferSlotItem offer = store.GetComponentsInChildren<StoreOfferSlotItem>().First();
            Assert.IsType<StoreGoodsCurrency1>(offer.storeOffer.getStoreGoods);
            Tap(offer.buyButton.gameObject);
            // The expected balances after buying: coins rise by the goods amount, and crystals
            // fall by the amount paid. The bar is awaited through its text.
            int coins = 450 + offer.storeOffer.getStoreGoods.amount, crystals = 25 - offer.storeOffer.forStoreGoods.amount;
            WaitFor(() => bar.currency1Text.text == coins.ToString());
            Assert.Equal(crystals.ToString(), bar.currency2Text.text);
        }

        [Fact]
        public void J15_AMonsterFoundInTheCameraIsHiredForItsPriceOnceTheStoreGaveASlot()
        {
            ToMain();
            // HireAnother hires one more monster, which becomes the current one.
            int id = HireAnother();
            Assert.Equal(id, Info.userOwnedMonsters_list[Info.currentUserMonster].monsterId);
            // The scan price and the monster's price both come off the starting 450 coins.
            int coins = 450 - Info.allOtherItems[AllPersistentInfo.SCAN_PRICE_ID].priceCurrency1 - Info.allMonsters[id].priceCurrency1;
            Restart();
            Assert.Equal(new[] { Info.defaultMonster1Id, id }.OrderBy(m => m), Info.userOwnedMonsters_list.Select(m => m.monsterId).OrderBy(m => m));
            // After the restart the coins and the two monster slots must be as saved.
            Assert.Equal((coins, 2), (Info.currency1.intValue, Info.userInfo.monsterSlots));
        }

        [Fact]
        public void J17_ReleasingAMonsterAfterConfirmingRemovesItHereAndOnTheServer()
        {
            ToMain();
            int id = HireAnother();
            Do("tap /Menu/Main/ManageMonster", "tap /Menu/ManageMonster/Release");
            // Release only asks first, so the monster is still owned until the dialog's action
            // button is tapped.
            Assert.True(Info.userOwnedMonsters.ContainsKey(id));
            Do("tap " + dialog + "/ContentVisuals/ActionButton");
            WaitFor(() => !Info.userOwnedMonsters.ContainsKey(id));
            Assert.Same(S.main, State);
            // The current monster falls back to the default one, and after a restart it is the
            // only one left.
            Assert.Equal(Info.defaultMonster1Id, Info.userOwnedMonsters_list[Info.currentUserMonster].monsterId);
            Restart();
            Assert.Equal(new[] { Info.defaultMonster1Id }, Info.userOwnedMonsters_list.Select(m => m.monsterId));
        }

        [Fact]
        public void J27_AWonFightCountsForTheActiveChallengesItMatchesAndTheCountsAreKept()
        {
            ToMain();
            OwnedMonster mine = Info.userOwnedMonsters_list[Info.currentUserMonster];
            // The attack is raised to 5000 before the fight, so that the one ability use below can
            // end it.
            Awaited(cb => Info.UpdateUserOwnedMonster(mine.monsterId, attack: 5000, onResult: cb));
            ChallengeCoinsCollectedManyFights coins = ChallengesManager.instance.activeChallenges.OfType<ChallengeCoinsCollectedManyFights>().Single();
            // One defeat challenge has no enemy set and counts any win. The other is tied to one
            // kind of enemy.
            ChallengeDefeatMonster anyWin = ChallengesManager.instance.activeChallenges.OfType<ChallengeDefeatMonster>().Single(c => c.enemyMonsterId == null);
            ChallengeDefeatMonster oneKind = ChallengesManager.instance.activeChallenges.OfType<ChallengeDefeatMonster>().Single(c => c.enemyMonsterId != null);
            Do("tap /Menu/Main/Fight", "tap /Menu/FightTypeSelect/QuickFight");
            Func<FightManager> fight = () => UnityEngine.Object.FindObjectOfType<FightManager>();
            // The fight may take a while to set up, so the wait lasts up to 30 seconds, until the
            // player's turn with the skip button shown.
            WaitFor(() => fight() != null && fight().fightSubState == FightManager.FightStateEnum.PlayerTurn && GameObject.Find("/Fight/UserActionSelect/SkipTurnButton") != null, 30f);
            int enemy = Info.chosenEnemyMonster.monsterId;
            // The second tap, on the click catcher, confirms the chosen ability.
            Do("tap /Fight/UserActionSelect/AbilityButtons/Ability1Button", "tap /Fight/UserActionSelect/SecondClickCatcher");
            CoinDropController drop = FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>().coinDropController;
            WaitFor(() => CoinAwayFromTheBomb() != null);
            Tap(CoinAwayFromTheBomb());
            Assert.Equal(1, drop.coinsCollected);
            WaitFor(() => GameObject.Find(dialog) != null);
            Assert.Equal(1, coins.progressCount);
            // The kind-bound challenge counts only if the drawn enemy is its kind.
            Assert.Equal(enemy == oneKind.enemyMonsterId ? 1 : 0, oneKind.progressCount);
            Assert.Equal(1, anyWin.progressCount);
            TapText(Tr("OK"));
            WaitFor(() => State == S.fightTypeSelect);
            Restart();
            // After the restart the coin and win counts must be read back from the save.
            Assert.Equal(1, ChallengesManager.instance.activeChallenges.Single(c => c.id == coins.id).GetChallengeSingle().progressCount);
            Assert.Equal(1, ChallengesManager.instance.activeChallenges.Single(c => c.id == anyWin.id).GetChallengeSingle().progressCount);
        }

        [Fact]
        public void J44_ACancelledFacebookLogInLeavesTheFriendsTabSignedOut()
        {
            ToMain();
            // Opens the account screen's friends tab and tries to log in. On the desktop player
            // the log-in does not complete.
            Do("tap /Menu/TopCurrency/Portrait", "tap /Menu/AccountInfo/Tabs/Friends", "tap /Menu/AccountInfo/Friends/LogIn");
            FacebookFriendsDataHolder friends = GameObject.Find("/Menu/AccountInfo/Friends").GetComponent<FacebookFriendsDataHolder>();
            Assert.False(FacebookManager.instance.IsLoggedIn());
            // The friends tab stays signed out: the log-in button stays usable, no friend entries
            // are listed and no paging is shown.
            Assert.True(friends.loginButton.gameObject.activeInHierarchy && friends.loginButtonCollider.enabled);
            Assert.Equal(0, friends.friendEntryParent.childCount);
            Assert.False(friends.nextPage.gameObject.activeInHierarchy || friends.previousPage.gameObject.activeInHierarchy);
            Do("back");
            Assert.Same(S.main, State);
        }
    }
}

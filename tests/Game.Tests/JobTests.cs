/*
 * Every test here gets a fresh game from GameHarness's constructor, with its own data folder,
 * statics put back, its own server process and MenuScene loaded up to the title with up-to-date
 * data. The tests steer the game three ways: Do runs start commands by object path, Tap and
 * TapText touch objects found in the scene, and WaitFor runs frames until a condition holds. They
 * then check the state machine's State, AllPersistentInfo and the visible texts. Most tests begin
 * with ToMain, which owns and discovers the first monster, marks every tutorial state done and
 * taps Start. Restart quits and relaunches on the same data folder and server, so it checks what
 * was persisted.
 */
using System.Collections.Generic;
using System.Linq;
using ixreLia;
using ixreLia.Audio;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>One test a job of jobs.md, reached by taps through MenuScene as the start builds it.</summary>
    public class JobTests : GameHarness
    {
        /// <summary>
        /// Path of the cloned dialog that the title, tutorial and settings screens open; tests
        /// append child paths to it to reach its buttons and content.
        /// </summary>
        const string dialog = "/DialogsManager/DialogWithFancyHeader(Clone)";

        [Fact]
        public void J1_BootShowsTheTitleWithTheCatalogueAndAReturningPlayersData()
        {
            // Sorted so the check does not depend on the order FindObjectsOfType returns; exactly
            // these three non-empty texts must be on the fresh title.
            Assert.Equal(new[] { "About", "Settings", "Start" }, Texts().OrderBy(t => t));
            // The catalogue is already loaded here because StartGame waited for UpToDate data.
            Assert.True(Info.allMonsters.Count >= 40 && Info.allRecipes.Count > 0 && ChallengesManager.instance.allChallenges.Count > 0);
            Assert.Empty(Info.userOwnedMonsters_list);
            ToMain();
            // A quit through Application.Quit and one frame, then a new start with the same
            // GAME_DATA_DIR and server URL, so the owned monster and the balances below must come
            // back from what was saved.
            Restart();
            Assert.Equal(new[] { Info.defaultMonster1Id }, Info.userOwnedMonsters_list.Select(m => m.monsterId));
            Assert.Equal(450, Info.currency1.intValue);
            Assert.Equal(25, Info.currency2.intValue);
        }

        [Fact]
        public void J4_BackGoesFromAScreenToMainThenToTitleThenQuits()
        {
            ToMain();
            Do("tap /Menu/TopRow/Challenges", "back");
            Assert.Same(S.main, State);
            Do("back");
            Assert.Same(S.title, State);
            // On the title, back ends the game, and Execute then returns false; Do would fail its
            // assert on that, so Execute is called directly.
            Assert.False(Player.Program.Execute("back"));
            Assert.True(PlayerLoop.quitRequested);
        }

        [Fact]
        public void J6_StartWithAMonsterAndTheFirstFightDoneContinuesToMainWithChallenges()
        {
            ToMain();
            Assert.True(MenuScreenToGameObjectLinker.instance.screenMain.activeInHierarchy);
            // No step counter on this device, so the step challenges are not offered.
            int random = ChallengesManager.instance.allChallenges.Count(c => c is IActivateChallengeRandomly r && r.chanceToGenerate > 0 && !c.requiredFeatures.Contains(DeviceFeatures.Pedometer));
            Assert.Equal(System.Math.Min(5, random), ChallengesManager.instance.activeChallenges.Count);
        }

        [Fact]
        public void J7_ChoosingTheFirstMonsterOwnsItAndStartsTheTutorialFight()
        {
            // With no monster owned yet, Start leads to the tutorial's monster choice instead of
            // main.
            Do("tap /Menu/Title/Start");
            Assert.Same(S.tutorialSelectMonster, State);
            Do("tap /Menu/TutorialSelectMonster/Monster1", "tap " + dialog + "/ContentVisuals/ActionButton");
            WaitFor(() => State == S.fight);
            Assert.Equal(new[] { Info.defaultMonster1Id }, Info.userOwnedMonsters_list.Select(m => m.monsterId));
            // The tutorial enemy depends on the chosen monster: 13 when defaultMonster1Id is 1,
            // otherwise 1, so the two ids always differ.
            Assert.Equal(Info.defaultMonster1Id == 1 ? 13 : 1, Info.chosenEnemyMonster.monsterId);
            // After the fight state is reached, frames keep running until the loaded level's name
            // becomes FightScene.
            WaitFor(() => Application.loadedLevelName == "FightScene");
        }

        [Fact]
        public void J7_TheTutorialFightIsPlayedByTapsToTheMainScreen()
        {
            // The blocker is the tutorial popup's overlay, tapped to move past a hint; each
            // ability is played by tapping its button and then the catcher.
            const string blocker = "/TutorialManager/TutorialPopup(Clone)/TutorialBlocker", actions = "/Fight/UserActionSelect/", catcher = actions + "SecondClickCatcher";
            // Compares on-screen text with the translation of a key, so the test holds in any
            // language.
            System.Func<string, bool> hint = key => Shows(TranslationManager.instance.GetTranslationString(key));
            Do("tap /Menu/Title/Start", "tap /Menu/TutorialSelectMonster/Monster1", "tap " + dialog + "/ContentVisuals/ActionButton");
            // These waits allow 20 seconds instead of WaitFor's default 15.
            WaitFor(() => hint("TUTORIAL_FIGHT1_LUCK_ROLL"), 20f);
            Do("tap " + blocker);
            WaitFor(() => hint("TUTORIAL_FIGHT1_ABILITY"), 20f);
            Do("tap " + actions + "AbilityButtons/Ability1Button");
            WaitFor(() => hint("TUTORIAL_FIGHT1_POWER_BAR"));
            Do("tap " + catcher);
            WaitFor(() => hint("TUTORIAL_FIGHT1_ALLABILITIES1"), 20f);
            Do("tap " + actions + "AbilityButtons/Ability2Button", "tap " + catcher);
            WaitFor(() => hint("TUTORIAL_FIGHT1_ALLABILITIES2"), 20f);
            Do("tap " + actions + "AbilityButtons/Ability1Button", "tap " + catcher);
            // Skips turns with a second of frames after each until the end dialog exists, for at
            // most 60 rounds.
            for (int i = 0; i < 60 && GameObject.Find(dialog) == null; i++)
            {
                // Checked every round, because a hint from the second fight showing here means the
                // tutorial stages ran out of order.
                Assert.False(hint("TUTORIAL_FIGHT2_OPEN_COOKIE_BOX"), "the second fight's tutorial started in the first fight");
                Do("tap " + actions + "SkipTurnButton", "wait 1");
            }
            // Cancel on the end dialog leads to fight type selection, and the saved progress must
            // then equal Fight1 exactly.
            Do("tap " + dialog + "/ContentVisuals/CancelButton");
            WaitFor(() => State == S.fightTypeSelect);
            Assert.Equal((long)TutorialManager.TutorialStates.Fight1, Info.userInfo.tutorialProgress);
            Do("tap /Menu/FightTypeSelect/Back");
            Assert.Same(S.main, State);
        }

        [Fact]
        public void J8_AboutShowsTheContactsAndOpensTheSite()
        {
            List<string> log = new List<string>();
            // OpenURL calls are seen only through the log lines they write, so every log message
            // of this game is collected.
            Application.LogCallback record = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += record;
            try
            {
                Do("tap /Menu/Title/About");
                Assert.True(Shows("support@"), string.Join(" | ", Texts()));
                Do("tap " + dialog + "/ContentHolder/DialogContentAbout(Clone)/Www", "tap " + dialog + "/ContentHolder/DialogContentAbout(Clone)/Email");
            }
            finally
            {
                // Removed in finally so the handler does not stay on Application's event when an
                // assert inside fails.
                Application.logMessageReceived -= record;
            }
            Assert.Contains(log, line => line.StartsWith("OpenURL: http://www.game-site.example"));
            // The mailto link must carry the support address and contain the text 1.21.
            Assert.Contains(log, line => line.StartsWith("OpenURL: mailto:support@") && line.Contains("1.21."));
        }

        [Fact]
        public void J9_SettingsMusicSliderSetsAndKeepsTheVolume()
        {
            // The knob is dragged 200 units left; the volume must fall below 1 and the saved value
            // must match the audio manager's.
            Do("tap /Menu/Title/Settings", "drag " + dialog + "/ContentHolder/DialogContentSettings(Clone)/MusicSlider/Knob -200 0");
            Assert.True(AudioManager.instance.musicVolume < 1f, "volume " + AudioManager.instance.musicVolume);
            Assert.Equal(AudioManager.instance.musicVolume, Info.musicVolume);
            Do("tap " + dialog + "/ContentVisuals/CancelButton");
            // Cancel closes the dialog, so Find on its path returns null.
            Assert.Null(GameObject.Find(dialog));
        }

        [Fact]
        public void J10_ChoosingAnotherLanguageReloadsTheGameInIt()
        {
            Do("tap /Menu/Title/Settings", "tap " + dialog + "/ContentHolder/DialogContentSettings(Clone)/LanguageSelect/Button");
            // TapText takes the last Text2D whose text is exactly this and taps its
            // TouchableGameObject parent.
            TapText("Deutsch");
            // Without this wait, WaitFor would return at once, because the title and UpToDate
            // status of the game before the reload already satisfy its condition.
            Wait(1f);
            WaitFor(() => AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.UpToDate && State == S.title);
            Assert.Equal("DE", Info.language);
            Assert.Equal("Abbrechen", TranslationManager.instance.GetTranslationString("CANCEL"));
        }

        [Fact]
        public void J11_MainShowsTheCurrentMonsterAndFightLeadsToFightTypeSelect()
        {
            ToMain();
            OwnedMonster monster = Info.userOwnedMonsters_list[Info.currentUserMonster];
            Assert.Contains(monster.displayName, Texts());
            // Health is shown as the floor of current health over max health, so 37.6 of 50 shows
            // "37/50".
            Assert.Contains(Mathf.FloorToInt((float)monster.currentHealth) + "/" + monster.maxHealth, Texts());
            Do("tap /Menu/Main/Fight");
            Assert.Same(S.fightTypeSelect, State);
        }

        [Fact]
        public void J12_TopRowOpensEachScreen()
        {
            ToMain();
            Do("tap /Menu/TopRow/Challenges");
            Assert.Same(S.challenges, State);
            Do("tap /Menu/TopRow/Monstropedia");
            Assert.Same(S.monstropedia, State);
            Do("tap /Menu/TopRow/Crafting");
            Assert.Same(S.crafting, State);
            Do("tap /Menu/TopRow/Inventory");
            Assert.Same(S.inventory, State);
            // Opening a screen from the top row hides the one before it, so only Inventory stays
            // active.
            Assert.True(MenuScreenToGameObjectLinker.instance.screenInventory.activeInHierarchy);
            Assert.False(MenuScreenToGameObjectLinker.instance.screenCrafting.activeInHierarchy);
        }

        [Fact]
        public void J14_MonstropediaOpensTheOwnedMonsterAndHidesUndiscoveredOnes()
        {
            ToMain();
            Do("tap /Menu/TopRow/Monstropedia");
            MonstropediaScreenActions screen = MenuScreenToGameObjectLinker.instance.screenMonstropedia.GetComponent<MonstropediaScreenActions>();
            // includeInactive finds every slot, and the activeSelf filter keeps the shown ones;
            // every catalogue monster must have one, discovered or not.
            Assert.Equal(Info.allMonsters.Keys.OrderBy(id => id), screen.GetComponentsInChildren<CreatureSlotItem>(true).Where(s => s.gameObject.activeSelf).Select(s => s.creatureId).OrderBy(id => id));
            CreatureSlotItem[] slots = screen.GetComponentsInChildren<CreatureSlotItem>();
            // A monster not yet discovered opens the unknown-monster dialog, which back closes,
            // while the owned one opens manageMonster.
            Tap(slots.First(s => !Info.userDiscoveredMonsters.ContainsKey(s.creatureId)).gameObject);
            Assert.True(Shows(TranslationManager.instance.GetTranslationString("DIALOG_UNKNOWN_MONSTER_HEADER")));
            Do("back");
            Tap(slots.First(s => s.creatureId == Info.defaultMonster1Id).gameObject);
            Assert.Same(S.manageMonster, State);
        }

        [Fact]
        public void J16_ManageMonsterShowsLevelStatsAndAbilitiesOfTheOwnedMonster()
        {
            ToMain();
            Do("tap /Menu/Main/ManageMonster");
            Assert.Same(S.manageMonster, State);
            OwnedMonster monster = Info.userOwnedMonsters_list[0];
            ManageMonsterScreenActions screen = MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>();
            Assert.Equal("1", screen.levelText.text);
            // The shown attack is the base monster's attack plus the owned monster's own attack.
            Assert.Equal((monster.baseMonster.baseAttack + monster.attack).ToString(), screen.attackText.text);
            Assert.Equal(3, screen.GetComponentsInChildren<AbilityBox>().Length);
            Assert.False(screen.releaseButton.activeInHierarchy);
            Do("back");
            Assert.Same(S.main, State);
        }

        [Fact]
        public void J21_CraftingACookieBuysTheMissingIngredientsAndAddsTheCookie()
        {
            ToMain();
            Do("tap /Menu/TopRow/Crafting", "tap /Menu/Crafting/Tabs/Cookies");
            // The cookie recipe whose result id is 1; the cost of its missing ingredients is
            // rounded up, so 12.3 becomes 13.
            CraftingSlotItem slot = MenuScreenToGameObjectLinker.instance.screenCrafting.GetComponentsInChildren<CraftingSlotItem>().First(s => s.recipe.to_id == 1);
            int cost = Mathf.CeilToInt((float)slot.recipe.CostOfMissingItems());
            Assert.True(cost > 0);
            Tap(slot.craftButton.gameObject);
            WaitFor(() => Item.GetOwnedItemCount(1, ItemType.Cookie) == 1);
            // Crafting pays for the missing ingredients out of the 450 held after ToMain; with a
            // cost of 13 the balance becomes 437.
            Assert.Equal(450 - cost, Info.currency1.intValue);
        }

        [Fact]
        public void J22_InventoryShowsAnOwnedDrinkAndUsingItHealsTheMonster()
        {
            ToMain();
            OwnedMonster monster = Info.userOwnedMonsters_list[0];
            // Lowered first so that using the drink has a visible heal to check.
            monster.currentHealth = monster.maxHealth / 3;
            Recipe recipe = Info.allRecipes.Values.First(r => r.to_type == (int)ItemType.Drink && r.to_id == 1);
            bool crafted = false;
            // Crafted straight through BackendCalls rather than the UI; the callback sets the flag
            // that WaitFor waits on.
            BackendCalls.instance.CraftItemFromRecipe(recipe, () => crafted = true);
            WaitFor(() => crafted);
            Do("tap /Menu/TopRow/Inventory", "tap /Menu/Inventory/Tabs/Drinks");
            // Exactly one drink row may have a positive quantity, and it must be drink 1.
            InventoryItemController drink = MenuScreenToGameObjectLinker.instance.screenInventory.GetComponentsInChildren<InventoryItemController>().Single(c => c.quantity > 0);
            Assert.Equal(1, drink.id);
            Tap(drink.gameObject);
            Assert.Contains(Info.allItemDrinks[1].name, Texts());
            TapText(TranslationManager.instance.GetTranslationString("USE_NOW"));
            WaitFor(() => Item.GetOwnedItemCount(1, ItemType.Drink) == 0);
            // One use must heal the monster back to its maximum.
            Assert.Equal(monster.maxHealth, monster.currentHealth);
        }

        [Fact]
        public void J26_ChallengesListHasOneRowEachAndARowShowsItsProgress()
        {
            ToMain();
            // Reports a fight with 7 coins picked up, so the coins challenge's row shows
            // "7/target".
            FightEndedWithCoins(7);
            Do("tap /Menu/TopRow/Challenges");
            ChallengesScreenActions screen = MenuScreenToGameObjectLinker.instance.screenChallenges.GetComponent<ChallengesScreenActions>();
            Assert.Equal(ChallengesManager.instance.activeChallenges.Count, screen.challengesList.listItems.Count);
            // Rows are listed in the same order as activeChallenges, so an index in one picks the
            // row in the other.
            int coins = ChallengesManager.instance.activeChallenges.FindIndex(c => c is ChallengeCoinsCollectedManyFights);
            Tap(screen.challengesList.listItems[coins].GetComponent<ChallengesListItemInfo>().GetComponentInChildren<Collider>().gameObject);
            ChallengeSingle challenge = ChallengesManager.instance.activeChallenges[coins].GetChallengeSingle();
            Assert.Equal(challenge.caption, screen.infoBox.infoBoxCaption.text);
            Assert.Contains("7/" + challenge.targetCount, screen.infoBox.infoBoxNotCompletedStatus.text);
        }

        [Fact]
        public void J26_CollectingCompletesTheCollectedChallengeWhenAnotherIsPickedBeforeTheAnswer()
        {
            ToMain();
            FightEndedWithCoins(10);
            Do("tap /Menu/TopRow/Challenges");
            ChallengesScreenActions screen = MenuScreenToGameObjectLinker.instance.screenChallenges.GetComponent<ChallengesScreenActions>();
            ChallengeBase coins = ChallengesManager.instance.activeChallenges.First(c => c is ChallengeCoinsCollectedManyFights), other = ChallengesManager.instance.activeChallenges.First(c => c != coins);
            System.Func<ChallengeBase, GameObject> row = c => screen.challengesList.listItems[ChallengesManager.instance.activeChallenges.IndexOf(c)].GetComponentInChildren<Collider>().gameObject;
            Tap(row(coins));
            int money = Info.currency1.intValue;
            // The collect tap waits no frames, so the next row is picked before the server's
            // answer arrives.
            Tap(screen.infoBox.infoBoxCompletedButton.gameObject, 0f);
            Tap(row(other));
            // The reward must go to the challenge that was collected and not to the one picked
            // afterwards, and only that one leaves the list.
            WaitFor(() => !ChallengesManager.instance.activeChallenges.Contains(coins));
            Assert.Contains(other, ChallengesManager.instance.activeChallenges);
            Assert.Equal(money + coins.GetChallengeSingle().rewardCurrency1, Info.currency1.intValue);
        }

        [Fact]
        public void J41_AccountNameRefusesEmptyAndTooLongNamesAndSavesAGoodOne()
        {
            ToMain();
            Do("tap /Menu/TopCurrency/Portrait");
            Assert.Same(S.accountInfo, State);
            string name = "/Menu/AccountInfo/Name";
            // Tapping the field edits it, 40 backspaces empty it, and a second tap submits, which
            // must show the empty-name message.
            Do("tap " + name, "type " + new string('\b', 40), "tap " + name);
            Assert.Contains(TranslationManager.instance.GetTranslationString("ACCOUNT_NAME_EMPTY"), Texts());
            // One character more than the limit, so with a limit of 20 it types 21 and must get
            // the too-long message.
            Do("type " + new string('x', AllPersistentInfo.MONSTER_NAME_MAX_LENGHT + 1), "tap " + name);
            Assert.True(Shows(TranslationManager.instance.GetTranslationStringFormated("ACCOUNT_NAME_TOO_LONG", AllPersistentInfo.MONSTER_NAME_MAX_LENGHT)));
            // 60 backspaces clear the long name before Bob is typed; the saved name arrives after
            // a round trip, so WaitFor waits for it.
            Do("type " + new string('\b', 60) + "Bob", "tap " + name);
            WaitFor(() => Info.userInfo.displayName == "Bob");
            Assert.Contains("Bob", Texts());
        }

        [Fact]
        public void J42_SignInThatFailsLeavesThePlayerSignedOutAndSaysSo()
        {
            ToMain();
            Do("tap /Menu/TopCurrency/Portrait", "tap /Menu/AccountInfo/SignIn");
            SignInOptionController[] rows = UnityEngine.Object.FindObjectsOfType<SignInOptionController>();
            Assert.Equal(new[] { "Facebook", "Google Play" }, rows.Select(r => r.signInOptionText.text).OrderBy(t => t));
            foreach (SignInOptionController row in rows)
            {
                Tap(row.signInButton.gameObject);
                // Sign-in fails for both options, so each row keeps its sign-in button and never
                // shows the already-signed-in text.
                Assert.True(row.signInButton.gameObject.activeSelf && !row.alreadySignedInText.gameObject.activeSelf);
            }
            Do("back", "tap /Menu/AccountInfo/ExperienceBoard/LogIn");
            // The log-in tap on the experience board fails as well and shows the failure message
            // for Google Play.
            Assert.False(SocialPlatformManager.IsLoggedIn() || FacebookManager.instance.IsLoggedIn());
            Assert.Contains(TranslationManager.instance.GetTranslationStringFormated("LEADERBOARDS_LOGIN_FAILED", "Google Play"), Texts());
            Assert.NotNull(GameObject.Find("/Menu/AccountInfo/SignIn"));
            Assert.Null(GameObject.Find("/Menu/AccountInfo/SignOut"));
        }

        [Fact]
        public void J43_LeaderboardSignedOutShowsThePlayersOwnRow()
        {
            ToMain();
            Do("tap /Menu/TopCurrency/Portrait");
            LeaderboardEntry row = GameObject.Find("/Menu/AccountInfo/ExperienceBoard/Entries").GetComponentInChildren<LeaderboardEntry>();
            // Signed out, the board shows only the player's own row, with total XP as its score.
            Assert.Equal(Info.userInfo.totalUserXp.ToString(), row.userScore.text);
            // A null display name and a null shown name both compare as empty.
            Assert.Equal(Info.userInfo.displayName ?? "", row.userName.text ?? "");
            Do("tap /Menu/AccountInfo/Tabs/Victories");
            row = GameObject.Find("/Menu/AccountInfo/VictoriesBoard/Entries").GetComponentInChildren<LeaderboardEntry>();
            // The victories board scores the same row by total won fights.
            Assert.Equal(Info.userInfo.totalWonFights.ToString(), row.userScore.text);
        }
    }
}

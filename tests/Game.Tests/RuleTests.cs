/*
 * Checks the rules the jobs rest on by calling the game's own classes in a running scene. These
 * cover state-message filtering and Back, dialog stacking, which challenges an event counts
 * toward, payout and refill, cancellation, persistence of progress, and list rows with tap
 * handling. Each challenge test loads its own catalogue through ReconstructAll, with empty
 * progress lists. It then empties the active challenges, so FillToFiveChallenges draws only from
 * that catalogue. FlagRuleTests needs no scene: it calls the long-flag helpers and
 * TutorialManager.NextState directly.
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
    /// <summary>The rules the jobs rest on, through the game's classes as it joins them.</summary>
    public class RuleTests : GameHarness
    {
        [Fact]
        public void StateTableIgnoresMessagesFromOtherStatesAndBackRunsTheStatesCallback()
        {
            GlobalGameStateManager manager = GlobalGameStateManager.instance;
            // The title state does not take this message, so the state stays title.
            manager.stateMessage = TStateMessage.ShowChallengesScreen;
            Wait(0.2f);
            Assert.Same(S.title, State);
            // Even the title message sent on the title screen leaves PrevState at initial, so no
            // transition from title to itself took place.
            manager.stateMessage = TStateMessage.ShowTitleScreen;
            Wait(0.2f);
            Assert.Same(S.initial, manager.stateMachine.PrevState);

            ToMain();
            // From main, a tutorial message is ignored as well.
            manager.stateMessage = TStateMessage.ShowTutorialSelectMonsterScreen;
            Wait(0.2f);
            Assert.Same(S.main, State);
            // GoBack runs the main state's back callback. That leads to title, records main as the
            // previous state and hides the main screen object.
            State.GoBack(manager);
            Wait(0.2f);
            Assert.Same(S.title, State);
            Assert.Same(S.main, manager.stateMachine.PrevState);
            Assert.False(MenuScreenToGameObjectLinker.instance.screenMain.activeSelf);
        }

        [Fact]
        public void BackClosesTheTopDialogAndImportantDialogsStayOnTop()
        {
            DialogsManager dialogs = DialogsManager.instance;
            // The important dialog is shown second but must sit above both others.
            dialogs.ShowDialog(() => true, () => true, null, "First", "", "", "", "OK", "");
            dialogs.ShowDialog(() => true, () => true, null, "Important", "", "", "", "OK", "", isImportant: true);
            dialogs.ShowDialog(() => true, () => true, null, "Later", "", "", "", "OK", "");
            Wait(0.2f);
            // Each round exactly one of the three captions is visible, and back closes it. The
            // order is Important, then the newest of the rest (Later), then First.
            foreach (string expected in new[] { "Important", "Later", "First" })
            {
                Assert.Equal(new[] { expected }, Texts().Intersect(new[] { "First", "Important", "Later" }));
                Do("back");
            }
            Assert.DoesNotContain("First", Texts());
            // Closing dialogs with back does not move the state machine off title.
            Assert.Same(S.title, State);
        }

        [Fact]
        public void AnEventCountsOnlyInTheChallengesThatTakeItAndCollectingPaysOnceAndRefillsToFive()
        {
            ToMain();
            ChallengesManager challenges = ChallengesManager.instance;
            // The catalogue holds seven challenges. Id 91 weighs 1000 against 1 for the others,
            // and the Contains check below requires it to be drawn. Its maxCompletionCount of 1 is
            // why it may not come back after paying out.
            List<ChallengeBase> catalogue = new List<ChallengeBase> {
                new ChallengeStepsWalked { id = 91, caption = "Walk", description = "Walk", chanceToGenerate = 1000, targetCount = 50, rewardCurrency1 = 40, maxCompletionCount = 1 },
                new ChallengeRestoreMonsterHealth { id = 92, caption = "Heal", description = "Heal", chanceToGenerate = 1, targetCount = 3, rewardCurrency1 = 10 },
                new ChallengeRestoreMonsterHealth { id = 93, caption = "Heal more", description = "Heal more", chanceToGenerate = 1, targetCount = 5, rewardCurrency1 = 10 },
                new ChallengeLevelUpOneMonsterXTimes { id = 94, caption = "Grow", description = "Grow", chanceToGenerate = 1, targetCount = 2, rewardCurrency1 = 10 },
                new ChallengeCoinsCollectedManyFights { id = 95, caption = "Coins", description = "Coins", chanceToGenerate = 1, targetCount = 100, rewardCurrency1 = 10 },
                new ChallengeBombsCollectedManyFights { id = 96, caption = "Bombs", description = "Bombs", chanceToGenerate = 1, targetCount = 10, rewardCurrency1 = 10 },
                new ChallengeStepsWalked { id = 97, caption = "Walk far", description = "Walk far", chanceToGenerate = 1, targetCount = 5000, rewardCurrency1 = 10 },
            };
            // The "[]" arguments give no saved progress, so every challenge starts at zero.
            challenges.ReconstructAll(ChallengeBase.SerializeList(ref catalogue), "[]", "[]");
            challenges.activeChallenges.Clear();
            challenges.FillToFiveChallenges(false);
            Assert.Equal(5, challenges.activeChallenges.Count);
            Assert.Contains(challenges.activeChallenges, c => c.id == 91);

            // A snapshot of each active challenge's serialized progress, keyed by id, taken before
            // the heal event.
            Dictionary<long, string> before = challenges.activeChallenges.ToDictionary(c => c.id, c => c.SerializeProgress(true));
            challenges.UserRestoredMonsterHealth(Info.userOwnedMonsters_list[0]);
            foreach (ChallengeBase challenge in challenges.activeChallenges)
                Assert.Equal(challenge is ChallengeRestoreMonsterHealth, challenge.SerializeProgress(true) != before[challenge.id]);
            Assert.False(challenges.HasCompletedChallenges());
            // 60 steps against a target of 50 leave progressCount at 50, so progress stops at the
            // target while the challenge counts as completed.
            challenges.UserPedometerCheck(60);
            ChallengeSingle walk = challenges.activeChallenges.First(c => c.id == 91).GetChallengeSingle();
            Assert.Equal(50, walk.progressCount);
            Assert.True(challenges.HasCompletedChallenges());

            Do("tap /Menu/TopRow/Challenges");
            ChallengesScreenActions screen = MenuScreenToGameObjectLinker.instance.screenChallenges.GetComponent<ChallengesScreenActions>();
            // The row is picked by the challenge's position in activeChallenges, since rows follow
            // that order.
            Tap(screen.challengesList.listItems[challenges.activeChallenges.IndexOf(walk)].GetComponentInChildren<Collider>().gameObject);
            // Coins are read before collecting. WaitFor waits for the change, and the half second
            // lets the refill finish before the exact count is checked.
            int coins = Info.currency1.intValue;
            Tap(screen.infoBox.infoBoxCompletedButton.gameObject);
            WaitFor(() => Info.currency1.intValue != coins);
            Wait(0.5f);
            // The reward of 40 is paid exactly once.
            Assert.Equal(coins + 40, Info.currency1.intValue);
            Assert.False(screen.infoBox.infoBoxCompletedStuff.activeInHierarchy);
            // After collecting, five undismissed challenges are active again, without id 91, which
            // now has one completion, and the list shows five rows.
            Assert.Equal(5, challenges.activeChallenges.Count(c => !c.dismissed));
            Assert.DoesNotContain(challenges.activeChallenges, c => c.id == 91);
            Assert.Equal(1, challenges.allChallenges.First(c => c.id == 91).currentCompletionCount);
            Assert.Equal(5, screen.challengesList.listItems.Count);
        }

        [Fact]
        public void ACancelledChallengeIsLeftOutOfTheRefillThatFollowsOnly()
        {
            ToMain();
            ChallengesManager challenges = ChallengesManager.instance;
            List<ChallengeBase> catalogue = new List<ChallengeBase> {
                new ChallengeRestoreMonsterHealth { id = 92, caption = "Heal", description = "Heal", chanceToGenerate = 1, targetCount = 3, rewardCurrency1 = 10, canCancel = true },
            };
            challenges.ReconstructAll(ChallengeBase.SerializeList(ref catalogue), "[]", "[]");
            challenges.activeChallenges.Clear();
            challenges.FillToFiveChallenges(false);
            // ChallengeRow(Clone) is the row instantiated for that single challenge. Cancel asks
            // for confirmation, which YES gives.
            Do("tap /Menu/TopRow/Challenges", "tap /Menu/Challenges/List/Items/ChallengeRow(Clone)/Cancel");
            TapText(TranslationManager.instance.GetTranslationString("YES"));
            // Right after confirming nothing is active: the cancelled challenge was not put back.
            Assert.Empty(challenges.activeChallenges);
            challenges.FillToFiveChallenges(false);
            // The next explicit fill draws it again, so it is left out of one fill only.
            Assert.Single(challenges.activeChallenges);
        }

        [Fact]
        public void ChallengeProgressSurvivesQuittingAndStartingAgain()
        {
            ToMain();
            // FightEndedWithCoins(7) counts 7 coins toward the coin challenge, whose id is kept to
            // find it after the restart.
            FightEndedWithCoins(7);
            long id = ChallengesManager.instance.activeChallenges.First(c => c is ChallengeCoinsCollectedManyFights).id;
            Restart();
            ChallengeBase coins = ChallengesManager.instance.activeChallenges.Single(c => c.id == id);
            // The 7 must come back from the saved progress.
            Assert.Equal(7, coins.GetChallengeSingle().progressCount);
        }

        [Fact]
        public void ListMakesOneRowPerDataItemAndATapReachesTheHandlerWithItsIndex()
        {
            // The prefab is inactive so it stays a template. Its collider is the tap target for
            // each row cloned from it.
            GameObject rowPrefab = new GameObject("Row");
            rowPrefab.AddComponent<BoxCollider>().size = new Vector3(4f, 0.9f, 0.2f);
            rowPrefab.AddComponent<TouchableGameObject>();
            rowPrefab.AddComponent<ListItemInfo>();
            rowPrefab.SetActive(false);
            GameObject listObject = new GameObject("TestList");
            listObject.transform.position = new Vector3(-6f, 3f, -6f);
            ListController list = listObject.AddComponent<ListController>();
            list.itemPrefab = rowPrefab;
            list.visibleHeight = 6f;

            int count = 3;
            ListItemInfo clicked = null;
            // The count lambda captures the local count, so changing count and calling UpdateList
            // rebuilds the rows. The handler takes the tapped row's ListItemInfo from the sender.
            list.InitializeList(() => count, (sender, touch) => clicked = ((MonoBehaviour)sender).GetComponent<ListItemInfo>());
            // Rows are numbered 0, 1 and 2 in data order through idInList.
            Assert.Equal(new[] { 0, 1, 2 }, list.listItems.Select(item => item.GetComponent<ListItemInfo>().idInList));
            Tap(list.listItems[1]);
            Assert.Same(list.listItems[1], clicked.gameObject);
            count = 1;
            list.UpdateList();
            // With count at 1, UpdateList leaves a single row.
            Assert.Single(list.listItems);
        }
    }

    /// <summary>Flag rules: no game needs to run.</summary>
    public class FlagRuleTests
    {
        [Fact]
        public void SetOnAFieldChangesTheFieldItself()
        {
            UserInfo info = new UserInfo();
            // The extension call on the field and the FlagsHelper.Set call by ref must both change
            // the field. Their combined value is 5, and the Crafting bit from the first call is
            // still set.
            info.tutorialProgress.Set(TutorialManager.TutorialStates.Crafting);
            FlagsHelper.Set(ref info.tutorialProgress, TutorialManager.TutorialStates.Fight1);
            Assert.Equal(5, info.tutorialProgress);
            Assert.True(info.tutorialProgress.IsSet(TutorialManager.TutorialStates.Crafting));
            Assert.False(info.tutorialProgress.IsSet(TutorialManager.TutorialStates.Fight2));
        }

        [Fact]
        public void NextStateIsTheLowestStepNotDoneYet()
        {
            TutorialManager tutorial = new GameObject("Tutorial").AddComponent<TutorialManager>();
            long done = 0;
            // NextState is true only for the lowest step not yet in done. With done at 0, LuckRoll
            // is next and Ability is not. Once LuckRoll is set, Ability is next, while LuckRoll
            // and AllAbilities2 are not.
            Assert.True(tutorial.NextState(ref done, TutorialManager.TutorialStates_Fight1.LuckRoll));
            Assert.False(tutorial.NextState(ref done, TutorialManager.TutorialStates_Fight1.Ability));
            done.Set(TutorialManager.TutorialStates_Fight1.LuckRoll);
            Assert.False(tutorial.NextState(ref done, TutorialManager.TutorialStates_Fight1.LuckRoll));
            Assert.True(tutorial.NextState(ref done, TutorialManager.TutorialStates_Fight1.Ability));
            Assert.False(tutorial.NextState(ref done, TutorialManager.TutorialStates_Fight1.AllAbilities2));
        }
    }
}

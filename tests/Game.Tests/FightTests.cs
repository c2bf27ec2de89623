/*
 * Plays quick fights by taps on the fight UI, stepping game time directly, then checks the rules
 * of FightAction.ApplyStats and the level math on bare fighters. QuickFight brings a fight to the
 * player's first choice. Cast and Skip each pass one turn and return only at the next choice or at
 * the end, so they can be chained. Saved wraps a server call and fails on any non-empty answer.
 * Stats set through Saved before a fight are what make the outcomes predictable: 5000 attack wins
 * in one hit, and low health plus skipping loses. The rule tests build fighters of catalogue
 * monster 1 with Fighter and apply actions through Apply, with a fresh ChallengeFightInfo unless
 * one is passed.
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
    /// <summary>The fight (jobs J35-J40) reached by taps from the main screen, then the fight rules it rests on.</summary>
    public class FightTests : GameHarness
    {
        const string ui = "/Fight/UserActionSelect/";

        /// <summary>
        /// Looked up on every access; it is null while no fight is loaded, which QuickFight waits
        /// out.
        /// </summary>
        static FightManager Fight { get { return UnityEngine.Object.FindObjectOfType<FightManager>(); } }

        static GeneralUIActions GeneralUI { get { return FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>(); } }

        static OwnedMonster Mine { get { return Info.userOwnedMonsters_list[Info.currentUserMonster]; } }

        static bool Is(FightManager.FightStateEnum state) { return Fight.fightSubState == state; }

        static string T(string key, params object[] args) { return TranslationManager.instance.GetTranslationStringFormated(key, args); }

        /// <summary>Runs frames without real-time pacing: only the fight's own game-time timers are waited on.</summary>
        static void Until(Func<bool> condition, float maxSeconds = 60f)
        {
            // Steps in 1/30 s of game time, so the default 60 s allows up to 1800 ticks; Fight?.
            // keeps the failure message working after the fight object is gone.
            for (float t = 0f; !condition(); t += 1f / 30f)
            {
                Assert.True(t < maxSeconds, "timed out; fight " + Fight?.fightSubState + ", screen: " + string.Join(" | ", Texts()));
                PlayerLoop.Tick(1f / 30f);
            }
        }

        /// <summary>A call of the game that answers through onResult once the server has it; "" is success.</summary>
        static void Saved(Action<Action<string>> call)
        {
            // null means no answer yet; any non-empty string fails the equality check.
            string result = null;
            call(r => result = r);
            WaitFor(() => result != null);
            Assert.Equal("", result);
        }

        /// <summary>Main → Fight → Quick fight, up to the player's first choice; returns the opponent.</summary>
        static OwnedMonster QuickFight()
        {
            Do("tap /Menu/Main/Fight", "tap /Menu/FightTypeSelect/QuickFight");
            // The enemy is read only once the fight exists and has left NotStarted.
            WaitFor(() => Fight != null && !Is(FightManager.FightStateEnum.NotStarted));
            OwnedMonster enemy = Info.chosenEnemyMonster;
            Until(() => !Is(FightManager.FightStateEnum.Countdown));
            // whoStarts == 1 means the player moves first once the countdown ends.
            Assert.Equal(Info.whoStarts == 1, Is(FightManager.FightStateEnum.PlayerTurn));
            NextChoice();
            return enemy;
        }

        /// <summary>Until the player may choose again (over-time effects done) or the fight is over.</summary>
        static void NextChoice()
        {
            // && binds before ||: either the fight has ended, or it is the player's turn and the
            // skip button is shown.
            Until(() => Is(FightManager.FightStateEnum.Ended) || Is(FightManager.FightStateEnum.PlayerTurn) && GameObject.Find(ui + "SkipTurnButton") != null);
        }

        /// <summary>An ability by its button and the power bar stopped by the second tap; then the turn passes.</summary>
        static void Cast(int slot)
        {
            // The second tap on the catcher stops the power bar and casts the ability.
            Do("tap " + ui + "AbilityButtons/Ability" + slot + "Button", "tap " + ui + "SecondClickCatcher");
            Until(() => !Is(FightManager.FightStateEnum.PlayerTurn));
            NextChoice();
        }

        static void Skip()
        {
            Do("tap " + ui + "SkipTurnButton");
            Until(() => !Is(FightManager.FightStateEnum.PlayerTurn));
            NextChoice();
        }

        static string Cooldown(int slot)
        {
            UserActionSelectActions actions = FightScreenToGameObjectLinker.instance.screenUserActionSelect.GetComponent<UserActionSelectActions>();
            // Slots 1 to 3 map to markers 0 to 2; any other slot throws.
            return new[] { actions.ability1CooldownMarker, actions.ability2CooldownMarker, actions.ability3CooldownMarker }[slot - 1].cooldownText.text;
        }

        /// <summary>
        /// Drops a leading '+', so "+18" parses as 18.
        /// </summary>
        static int Number(Text2D text) { return int.Parse(text.text.TrimStart('+')); }

        [Fact]
        public void J35_J37_J39_AWonQuickFightLeavesTheLoserAtZeroAndSavesTheXpAndBoostedCoinsItShows()
        {
            ToMain();
            // With 5000 attack, one hit ends the fight.
            Saved(r => Info.UpdateUserOwnedMonster(Mine.monsterId, attack: 5000, onResult: r));
            // Drink 41 is used before the fight; the rewards text later shows its x1.5 coin
            // factor.
            Saved(r => BackendCalls.instance.UseConsumableItem(41, ItemType.Drink, 1, r));
            int coins = Info.currency1.intValue, xp = Mine.experience;
            OwnedMonster enemy = QuickFight();

            // Cast is not used here because its NextChoice would return at Ended before the drop
            // checks.
            Do("tap " + ui + "AbilityButtons/Ability1Button", "tap " + ui + "SecondClickCatcher");
            Until(() => Is(FightManager.FightStateEnum.Ended));
            Assert.Equal(0, enemy.currentHealth);
            Assert.True(Mine.currentHealth > 0);
            // The health text shows 0 over the enemy's maximum.
            Assert.Contains("0/" + enemy.maxHealth, Texts());

            // J37: the hit dropped coins and a bomb; one coin is picked, then the bomb takes the rest.
            CoinDropController drop = GeneralUI.coinDropController;
            // Within 1.5 game seconds the hit must have dropped at least two coins and one bomb.
            Until(() => Dropped<Coin>().Count >= 2 && Dropped<Bomb>().Count == 1, 1.5f);
            Tap(CoinAwayFromTheBomb());
            Assert.Equal(1, drop.coinsCollected);
            // The bomb clears the coins still lying around without collecting them, so the count
            // stays at 1.
            Tap(Dropped<Bomb>()[0].gameObject);
            Assert.Equal(1, drop.bombsCollected);
            Assert.Empty(Dropped<Coin>());
            Assert.Equal(1, drop.coinsCollected);

            Until(() => UnityEngine.Object.FindObjectOfType<DialogContentFightRewardsActions>() != null, 5f);
            DialogContentFightRewardsActions rewards = UnityEngine.Object.FindObjectOfType<DialogContentFightRewardsActions>();
            Assert.Contains(T("DIALOG_GAME_END_WON"), Texts());
            // Bonus coins for the win; at enemy level 3 that is 5 + 6 = 11.
            int bonus = 5 + 2 * enemy.level;
            Assert.Equal(T("DIALOG_GAME_END_COINS_INFO", 1, bonus) + " x1.5", rewards.contentCoinsInfoText2D.text);
            // One collected coin plus the bonus, times 1.5: with bonus 11, (1 + 11) × 1.5 = 18.
            Assert.Equal((int)((1 + bonus) * 1.5f), Number(rewards.contentCoinsText2D));
            int xpGained = Number(rewards.contentXpText2D), coinsGained = Number(rewards.contentCoinsText2D);
            Assert.True(xpGained > 0);

            TapText(T("OK"));
            // Leaving the rewards dialog returns to fight type select once the win is counted.
            WaitFor(() => State == S.fightTypeSelect && Info.userInfo.totalWonFights == 1);
            Assert.Equal(xp + xpGained, Mine.experience);
            Assert.Equal(coins + coinsGained, Info.currency1.intValue);
            // Waits for the saves, then restarts to prove that the xp and coins persisted.
            Wait(0.5f);
            Restart();
            Assert.Equal(xp + xpGained, Mine.experience);
            Assert.Equal(coins + coinsGained, Info.currency1.intValue);
            Assert.Equal(1, Info.userInfo.totalWonFights);
        }

        [Fact]
        public void J36_ACookieFromTheBoxIsEatenOnTheServerAndHitsTheEnemy()
        {
            ToMain();
            // Adds one cookie of id 1; the tuple is id, item type and count.
            BackendCalls.instance.AddConsumableItems(new List<Tuple<int, int, int>> { Tuple.Create(1, (int)ItemType.Cookie, 1) });
            OwnedMonster enemy = QuickFight();
            double health = enemy.currentHealth;

            Do("tap " + ui + "CookieBoxButton");
            // Exactly one cookie in the box may have a quantity above zero, and it must be cookie
            // 1.
            InventoryItemController cookie = GameObject.Find(ui + "CookieBox/Cookies").GetComponentsInChildren<InventoryItemController>().Single(c => c.quantity > 0);
            Assert.Equal(1, cookie.id);
            Tap(cookie.gameObject);
            // Eating a cookie closes the box and ends the player's turn.
            Assert.Null(GameObject.Find(ui + "CookieBox"));
            Until(() => !Is(FightManager.FightStateEnum.PlayerTurn));
            Assert.True(enemy.currentHealth < health, "the cookie did not hit");
            // The server-side count must fall to zero within 5 s.
            WaitFor(() => Item.GetOwnedItemCount(1, ItemType.Cookie) == 0, 5f);
        }

        [Fact]
        public void J36_AnAbilityOnCooldownIsRefusedAndItsCountdownRunsOnOwnTurnsEvenSkippedOnes()
        {
            ToMain();
            // A hard skin and the first turn, so a strong random opponent does not end the fight before the checks.
            Saved(r => Info.UpdateUserOwnedMonster(Mine.monsterId, defence: 1000, luck: 100000, onResult: r));
            OwnedMonster enemy = QuickFight();
            // Ability 1 starts ready, and ability 2 starts at its initial cooldown.
            Assert.Equal("0", Cooldown(1));
            Assert.Equal(Info.allAbilities[Mine.ability2FinalId].initCD.ToString(), Cooldown(2));

            Do("tap " + ui + "AbilityButtons/Ability2Button");
            // A tap on an ability still cooling shows the cooldown dialog and leaves the turn with
            // the player.
            Assert.Contains(T("DIALOG_FIGH_COOLDOWN_TEXT", int.Parse(Cooldown(2))), Texts());
            TapText(T("OK"));
            Assert.True(Is(FightManager.FightStateEnum.PlayerTurn));

            // After one own turn, the test expects ability 1 to show 1 and ability 2 to show 0.
            Cast(1);
            Assert.Equal("1", Cooldown(1));
            Assert.Equal("0", Cooldown(2));
            Do("tap " + ui + "AbilityButtons/Ability1Button");
            Assert.Contains(T("DIALOG_FIGH_COOLDOWN_TEXT", 1), Texts());
            TapText(T("OK"));

            // A skipped turn deals no damage yet still counts down ability 1, from 1 to 0.
            double health = enemy.currentHealth;
            Do("tap " + ui + "SkipTurnButton");
            Until(() => !Is(FightManager.FightStateEnum.PlayerTurn));
            Assert.Equal(health, enemy.currentHealth);
            NextChoice();
            Assert.Equal("0", Cooldown(1));
        }

        [Fact]
        public void J38_PauseHoldsTheFightAndLeavingEarlyIsALossWithoutRewards()
        {
            ToMain();
            int coins = Info.currency1.intValue, xp = Mine.experience;
            QuickFight();

            Do("tap /Fight/PauseButton");
            // Pause freezes game time, and continuing restores it.
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains(T("LEAVING_TOO_EARLY"), Texts());
            TapText(T("CONTINUE_FIGHT"));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Is(FightManager.FightStateEnum.PlayerTurn));

            // Back opens the same leave dialog and also freezes time.
            Do("back");
            Assert.Equal(0f, Time.timeScale);
            TapText(T("LEAVE"));
            WaitFor(() => State == S.fightTypeSelect);
            Assert.Equal(1f, Time.timeScale);
            // Leaving early sets the quit flag and gives no win, xp or coins.
            Assert.True(Info.quitFromPreviousFight);
            Assert.Equal(0, Info.rateWins);
            Assert.Equal(xp, Mine.experience);
            Assert.Equal(coins, Info.currency1.intValue);
        }

        [Fact]
        public void J38_LeavingAfterTheKillingBlowBeforeTheEndStillCountsTheWinAndItsRewards()
        {
            ToMain();
            Saved(r => Info.UpdateUserOwnedMonster(Mine.monsterId, attack: 5000, onResult: r));
            int coins = Info.currency1.intValue, xp = Mine.experience;
            OwnedMonster enemy = QuickFight();

            Do("tap " + ui + "AbilityButtons/Ability1Button", "tap " + ui + "SecondClickCatcher");
            // Waits for the killing blow only, before the sub-state reaches Ended.
            Until(() => enemy.currentHealth <= 0);
            Assert.False(Is(FightManager.FightStateEnum.Ended));
            Do("back");
            TapText(T("LEAVE"));
            WaitFor(() => State == S.fightTypeSelect && Info.userInfo.totalWonFights == 1);
            Assert.Equal(1, Info.rateWins);
            Assert.False(Info.quitFromPreviousFight);
            Assert.True(Mine.experience > xp);
            // Coins rise by exactly the win bonus: no drink is used here and no coin is picked.
            Assert.Equal(coins + 5 + 2 * enemy.level, Info.currency1.intValue);
        }

        [Fact]
        public void J40_ALostFightThatCrossesALevelShowsTheLevelUpAndSavesTheSpentPoint()
        {
            ToMain();
            // Just above tired, so the fight is allowed and soon lost.
            Mine.currentHealth = 26;
            Mine.currentHealthSetTime = DateTime.UtcNow;
            // Level 2 starts at 100 xp, so 99 leaves the monster one xp short.
            Saved(r => Info.UpdateUserOwnedMonster(Mine.monsterId, addExperience: OwnedMonster.GetNeededXPAtLevel(2) - 1, currenthealth: 26f, currenthealthsettime: Mine.currentHealthSetTime, onResult: r));
            // Drink 31 is used before the fight; the xp info later ends with x1.5.
            Saved(r => BackendCalls.instance.UseConsumableItem(31, ItemType.Drink, 1, r));
            int xp = Mine.experience, attack = Mine.attack;
            OwnedMonster enemy = QuickFight();

            while (!Is(FightManager.FightStateEnum.Ended)) Skip();
            Assert.Equal(0, Mine.currentHealth);
            Assert.True(enemy.currentHealth > 0);
            Until(() => UnityEngine.Object.FindObjectOfType<DialogContentFightRewardsActions>() != null, 5f);
            Assert.Contains(T("DIALOG_GAME_END_LOST"), Texts());
            DialogContentFightRewardsActions rewards = UnityEngine.Object.FindObjectOfType<DialogContentFightRewardsActions>();
            Assert.EndsWith(" x1.5", rewards.contentXpInfoText2D.text);
            int xpGained = Number(rewards.contentXpText2D);

            TapText(T("OK"));
            // After OK, the level-up dialog shows level 2; AttackAdd spends the new point on
            // attack.
            Assert.Contains(T("DIALOG_LEVELUP_CAPTION"), Texts());
            Assert.Equal("2", UnityEngine.Object.FindObjectOfType<DialogContentLevelupActions>().levelText.text);
            Do("tap /DialogsManager/DialogWithFancyHeader(Clone)/ContentHolder/DialogContentLevelup(Clone)/AttackAdd");
            WaitFor(() => State == S.fightTypeSelect && Mine.attack == attack + 1);
            Assert.Equal(xp + xpGained, Mine.experience);
            Assert.Equal(2, Mine.level);
            Wait(0.5f);
            Restart();
            Assert.Equal(attack + 1, Mine.attack);
            Assert.Equal(xp + xpGained, Mine.experience);
        }

        [Fact]
        public void J40_BackRightAfterAFightThatCrossesALevelStillShowsTheLevelUpAndSavesThePoint()
        {
            ToMain();
            Saved(r => Info.UpdateUserOwnedMonster(Mine.monsterId, attack: 5000, addExperience: OwnedMonster.GetNeededXPAtLevel(2) - 1, onResult: r));
            QuickFight();

            Do("tap " + ui + "AbilityButtons/Ability1Button", "tap " + ui + "SecondClickCatcher");
            Until(() => Is(FightManager.FightStateEnum.Ended));
            // Back is pressed at Ended, before the rewards dialog; the level-up must still appear
            // and be saved.
            Do("back");
            WaitFor(() => State == S.fightTypeSelect);
            Assert.Equal(2, Mine.level);
            Assert.Contains(T("DIALOG_LEVELUP_CAPTION"), Texts());
            Do("tap /DialogsManager/DialogWithFancyHeader(Clone)/ContentHolder/DialogContentLevelup(Clone)/AttackAdd");
            // 5000 from the setup plus the spent point.
            WaitFor(() => Mine.attack == 5001);
            Assert.DoesNotContain(T("DIALOG_LEVELUP_CAPTION"), Texts());
            Assert.Equal(S.fightTypeSelect, State);
            Wait(0.5f);
            Restart();
            Assert.Equal(5001, Mine.attack);
        }

        // The rules the fight rests on, on fighters of the catalogue's first monster (attack 11, defence 9, 100 health).

        static PlayerGeneral Fighter(int attack = 0, int defence = 0)
        {
            OwnedMonster monster = new OwnedMonster { monsterId = 1 };
            monster.attack = attack;
            monster.defence = defence;
            // The attack and defence are added to the catalogue's values, as these tests use them:
            // Fighter(attack: 89) has attack 100.
            return new PlayerAI_Stupid(monster, 0);
        }

        static bool Apply(FightAction action, PlayerGeneral attacker, PlayerGeneral defender, float critRate = 1f, float range = 0f, ChallengeFightInfo info = null)
        {
            info = info ?? new ChallengeFightInfo();
            // Always passes ability 1 and both player infos; as the tests read it, the result is
            // true while a delayed action is still running.
            return action.ApplyStats(attacker, defender, critRate, range, Info.allAbilities[1], info.player1Info, info.player2Info);
        }

        [Fact]
        public void FlatDamageAddsTheRolledRangeThenTheCriticalThenScalesByAttackAgainstDefence()
        {
            // Per point, attack adds 0.01 to the damage scale and defence takes off 0.009.
            Assert.Equal(0.01f, Info.attackPointImpact);
            Assert.Equal(0.009f, Info.defencePointImpact);
            // Attack 100 and defence 100: scale 0.5 + (0.5 + 1.0 - 0.9) = 1.1.
            PlayerGeneral attacker = Fighter(attack: 89), defender = Fighter(defence: 91);
            ChallengeFightInfo info = new ChallengeFightInfo();
            // The stat with a trailing space is still treated as health, as the assertions below
            // require.
            FightAction hit = new FightAction { stat = "HP ", target = 2, magnitude = -10, magnitudeRange = 4, duration = 1 };

            // An instant hit returns false; range 0.5 adds half the magnitude range, and the 1.5
            // critical counts as one critical hit.
            Assert.False(Apply(hit, attacker, defender, 1.5f, 0.5f, info));
            Assert.Equal(100 - 20, defender.currentHealth);   // (10 + 0.5 * 4) * 1.5 * 1.1 = 19.8
            Assert.Equal(1, info.player1Info.criticalHitCount_enemy);
            // The recorded damage is the rounded 19.8.
            Assert.Equal(20, info.player1Info.damageDone_enemy);

            PlayerGeneral wall = Fighter(defence: 991);
            // Attack 11 against defence 1000 gives 0.5 + (0.5 + 0.11 − 9) = −7.89, which is held
            // at 0.5; range −1 takes the full 4 off, so 6 × 0.5 = 3.
            Apply(new FightAction { stat = "HP", target = 2, magnitude = -10, magnitudeRange = 4, duration = 1 }, Fighter(), wall, 1f, -1f);
            Assert.Equal(100 - 3, wall.currentHealth);        // heavy defence leaves half: (10 - 4) * 0.5

            FightAction percent = new FightAction { stat = "HP", target = 2, magnitude = -10, magnitudeRange = 4, duration = 1, isPercent = true };
            Apply(percent, attacker, wall, 1.5f, 1f);
            Assert.Equal(97 - 10, wall.currentHealth);        // a tenth of the full health, no range, critical or defence

            // 87 + 50 would be 137; health is capped at the maximum of 100.
            FightAction heal = new FightAction { stat = "HP", target = 1, magnitude = 50, duration = 1 };
            Apply(heal, wall, attacker);
            Assert.Equal(100, wall.currentHealth);
        }

        [Fact]
        public void StatBuffsApplyInCastOrderAndDelayedActionsRunForTheirDuration()
        {
            PlayerGeneral attacker = Fighter(attack: 89), defender = Fighter();
            // A 50% attack buff for 2 turns turns attack 100 into 150 and adds one active buff.
            Assert.False(Apply(new FightAction { stat = "ATK", target = 1, magnitude = 50, isPercent = true, duration = 2 }, attacker, defender));
            Assert.Equal(2, attacker.activeBuffs.Single().action.duration);
            Assert.Equal(150f, attacker.currentAttack);
            // A flat +10 on top gives 160.
            Apply(new FightAction { stat = "ATK", target = 1, magnitude = 10, duration = 2 }, attacker, defender);
            Assert.Equal(160f, attacker.currentAttack);
            // 160 − 200 = −40 is held at 0.
            Apply(new FightAction { stat = "ATK", target = 1, magnitude = -200, duration = 2 }, attacker, defender);
            Assert.Equal(0f, attacker.currentAttack);
            // Buffs act in cast order with the floor applied at each step, so +10 gives 10 rather
            // than 150 + 10 − 200 + 10 = −30, which would hold at 0.
            Apply(new FightAction { stat = "ATK", target = 1, magnitude = 10, duration = 2 }, attacker, defender);
            Assert.Equal(10f, attacker.currentAttack);

            // A clone is applied, so the catalogue's own action object is not the one passed four
            // times.
            FightAction poison = Info.allAbilities[4].action1_delayed.Clone();
            // Four applications return true, true, false, false and deal 18 in total, which is
            // three hits of 6.
            Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => Apply(poison, attacker, defender)));
            Assert.Equal(100 - 3 * 6, defender.currentHealth);

            FightAction cooldowns = new FightAction { stat = "CLD", target = 2, magnitude = -2, magnitudeRange = 1, duration = 1 };
            defender.ability1_cd = 3;
            defender.ability2_cd = 1;
            Apply(cooldowns, attacker, defender, 1f, 0.5f);
            // The test expects both cooldowns lowered by one: 3 to 2 and 1 to 0.
            Assert.Equal(new[] { 2, 0 }, new[] { defender.ability1_cd, defender.ability2_cd });
        }

        [Fact]
        public void ALevelStartsAtItsXpThresholdWithinTenXpAndEachBringsHealthAndAStatPoint()
        {
            // Level 1 starts at 0 xp, level 2 at 100 and level 3 at 459.
            Assert.Equal(new[] { 0, 100, 459 }, new[] { 1, 2, 3 }.Select(OwnedMonster.GetNeededXPAtLevel));
            Assert.Equal(1, OwnedMonster.GetLevelFromXp(99));
            Assert.Equal(2, OwnedMonster.GetLevelFromXp(100));
            for (int level = 2; level <= Monster.MAX_AVAILABLE_LEVEL; level++)
            {
                // One xp below a threshold is still the level below, and 10 xp above it is already
                // the new level.
                Assert.Equal(level - 1, OwnedMonster.GetLevelFromXp(OwnedMonster.GetNeededXPAtLevel(level) - 1));
                Assert.Equal(level, OwnedMonster.GetLevelFromXp(OwnedMonster.GetNeededXPAtLevel(level) + 10));
            }

            OwnedMonster enemy = OwnedMonster.GetRandomStatsOwnedMonster(1, 7, "Mighty");
            Assert.Equal(7, enemy.level);
            // Each level after the first adds the catalogue's health increase, so level 7 adds six
            // increases.
            Assert.Equal(100 + 6 * Info.allMonsters[1].healthIncrease, enemy.maxHealth);
            // Level 7 carries 7 stat points in total, spread over attack, defence and luck.
            Assert.Equal(7, enemy.attack + enemy.defence + enemy.luck);
        }
    }
}

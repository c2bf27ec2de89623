/*
 * Runs a single fight from set-up to rewards. InitializeFight builds both fighters from
 * AllPersistentInfo, places their visuals, resets the coin-drop counters and records start values
 * in a ChallengeFightInfo, then starts the RunFight coroutine. RunFight rolls who starts, waits
 * for the countdown, then loops through over-time effects, the side's decision and its chosen
 * action, stopping as soon as either side's health reaches 0. EndFight and FinishFight then report
 * to the challenges and pay out. OnQuitFightInTheMiddle and UnloadFight can cut this short through
 * StopAllCoroutines; _fightSubState and _pendingResult tell them how far the fight got.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PersistentDataStructures;
using ixreLia;
using ixreLia.UI;

/// <summary>
/// Runs one fight on the FightScene root: sets up both sides, plays the countdown and luck roll,
/// alternates turns, applies abilities, cookies and over-time effects, then pays the rewards and
/// reports the fight to the challenges.
/// </summary>
public class FightManager : MonoBehaviour
{
    /// <summary>
    /// OnQuitFightInTheMiddle does nothing in NotStarted or Ended, and UnloadFight only calls it
    /// from the other states.
    /// </summary>
    public enum FightStateEnum
    {
        NotStarted,
        Countdown,
        PlayerTurn,
        EnemyTurn,
        Ended
    }

    /// <summary>
    /// Rate handed to the actions when a cast crits; a cast that doesn't crit uses 1.
    /// </summary>
    public float criticalMultiplier = 1.5f;
    /// <summary>
    /// Upper bound for the luck-based chance computed in CriticalChance.
    /// </summary>
    public float maxCriticalChance = 0.5f;
    /// <summary>
    /// Both coin bounds are inclusive: OnStatChanged adds 1 to the exclusive upper bound of the
    /// integer Random.Range, so 2 and 4 give 2, 3 or 4 coins.
    /// </summary>
    public int minCoinsPerDrop = 2;
    public int maxCoinsPerDrop = 4;
    /// <summary>
    /// Seconds waited after an action before the other side's turn begins.
    /// </summary>
    public float pauseBetweenTurns = 0.3f;
    /// <summary>
    /// Seconds EndFight waits before rewards are counted.
    /// </summary>
    public float delayBeforeRewards = 2.0f;
    /// <summary>
    /// Base of FightXp: multiplied by the enemy's level and a level-difference factor.
    /// </summary>
    public int xpPerEnemyLevel = 30;
    /// <summary>
    /// The drop loop stops at the first failed roll, so with a chance of 0.5 and 2 tries, at least
    /// one roll succeeds half the time and both succeed a quarter of the time.
    /// </summary>
    public int maxDroppedItems = 2;
    public float itemDropChance = 0.5f;

    private FightStateEnum _fightSubState = FightStateEnum.NotStarted;
    public FightStateEnum fightSubState
    {
        get { return _fightSubState; }
    }

    /// <summary>
    /// Raised at the start of each side's turn, before over-time effects. UnloadFight treats 2 or
    /// less (each side has had at most one turn) as leaving too early.
    /// </summary>
    private int _whichTurnX2;
    /// <summary>
    /// Counts half-turns: each side's move adds one.
    /// </summary>
    public int whichTurnX2
    {
        get { return _whichTurnX2; }
    }

    private PlayerGeneral _player;
    private PlayerGeneral _enemy;
    private ChallengeFightInfo _fightInfo;
    private Fight3DActions _fight3D;
    private GeneralUIActions _generalUI;
    /// <summary>
    /// Kept so UnloadFight can hide the rewards dialog; the dialog's callback clears it.
    /// </summary>
    private IDialog _rewardsDialog;
    /// <summary>
    /// Set when EndFight starts and cleared by FinishFight. A value means the result is decided but
    /// rewards have not yet been given.
    /// </summary>
    private bool? _pendingResult;

    #region fight start

    /// <summary>
    /// Needs currentUserMonster to index userOwnedMonsters_list and chosenEnemyMonster to be set.
    /// Ends in the Countdown state with RunFight running.
    /// </summary>
    public void InitializeFight()
    {
        AllPersistentInfo info = AllPersistentInfo.instance;
        OwnedMonster playerMonster = info.userOwnedMonsters_list[info.currentUserMonster];
        // Runs before the monster is wrapped in PlayerLocal and before lifeOnStart is read from
        // the fighter.
        playerMonster.HealthRegen();

        FightScreenToGameObjectLinker linker = FightScreenToGameObjectLinker.instance;
        _fight3D = linker.fight3D.GetComponent<Fight3DActions>();
        _generalUI = linker.screenGeneralUI.GetComponent<GeneralUIActions>();

        _fight3D.Fight3DOnEnter();

        // ApplyChosenAction casts _player to PlayerLocal, so this side must stay a PlayerLocal.
        _player = new PlayerLocal(playerMonster, 0);
        _enemy = new PlayerAI_Stupid(info.chosenEnemyMonster, 0);
        PlaceFighter(_player, _fight3D.playerSpot, _fight3D.playerNumberEffectSpot, _fight3D.playerMeleeEffectSpot);
        PlaceFighter(_enemy, _fight3D.enemySpot, _fight3D.enemyNumberEffectSpot, _fight3D.enemyMeleeEffectSpot);

        _generalUI.InitializeScreen(_player, _enemy);
        UpdateFightUI();

        UserActionSelectActions userActions = linker.screenUserActionSelect.GetComponent<UserActionSelectActions>();
        if (userActions.turnTimer != null)
        {
            userActions.turnTimer.Initialize(_player);
        }

        VisualItemsLoader.CacheFightElements();

        // Generated coin and bomb counts and collected bombs start at zero here; ReportFightEnd
        // copies them into player1Info when the fight ends.
        CoinDropController coinDrop = _generalUI.coinDropController;
        coinDrop.ClearAllDroppableObjects();
        coinDrop.coinsGenerated = 0;
        coinDrop.bombsGenerated = 0;
        coinDrop.bombsCollected = 0;

        // Filled during the fight by ApplyChosenAction and ApplyStatsCounted, completed by
        // ReportFightEnd and handed to the challenges.
        _fightInfo = new ChallengeFightInfo();
        _fightInfo.fightStartTime = DateTime.Now;
        _fightInfo.player1Info.lifeOnStart = _player.currentHealth;
        _fightInfo.player1Info.maxLifeOnStart = _player.monster.maxHealth;
        _fightInfo.player2Info.lifeOnStart = _enemy.currentHealth;
        _fightInfo.player2Info.maxLifeOnStart = _enemy.monster.maxHealth;

        _whichTurnX2 = 0;
        // Set before the coroutine starts, so leaving during the countdown already counts as
        // quitting a running fight.
        _fightSubState = FightStateEnum.Countdown;
        StartCoroutine(RunFight());
    }

    /// <summary>
    /// The visual is reparented with a zero local transform, so it takes the spot's position,
    /// rotation and scale. The two effect spots are stored on the fighter.
    /// </summary>
    private static void PlaceFighter(PlayerGeneral fighter, Transform spot, Transform numberEffectSpot, Transform meleeEffectSpot)
    {
        Transform visual = fighter.monsterVisual.transform;
        visual.parent = spot;
        visual.localPosition = Vector3.zero;
        visual.localRotation = Quaternion.identity;
        visual.localScale = Vector3.one;

        fighter.statNumberEffectSpot = numberEffectSpot;
        fighter.attackMeleeEffectSpot = meleeEffectSpot;
        fighter.monsterAnimator.Play("idle");
    }

    private IEnumerator RunFight()
    {
        LoadingScreenManager.instance.HideLoadingScreen();

        // The arrow's stop value decides who starts: a stop inside player 1's share of the wheel
        // (luck against luck) gives the first turn to player 1.
        float playerLuck = _player.currentLuck;
        float enemyLuck = _enemy.currentLuck;
        // Example: luck 30 against 10 gives 0.75, so a stop at 0.6 lets player 1 start and a stop
        // at 0.8 lets player 2 start. If both lucks are 0, each side gets 0.5.
        float playerChance = (playerLuck + enemyLuck) > 0f ? playerLuck / (playerLuck + enemyLuck) : 0.5f;
        float stopValue = UnityEngine.Random.Range(0f, 1f);
        int whoStarts = stopValue <= playerChance ? 1 : 2;
        // Kept on AllPersistentInfo as well as passed to the countdown below.
        AllPersistentInfo.instance.luckRollStopValue = stopValue;
        AllPersistentInfo.instance.whoStarts = whoStarts;

        GameObject countdown = VisualItemsLoader.LoadCountdown();
        countdown.transform.parent = _fight3D.countdownSpot;
        countdown.transform.localPosition = Vector3.zero;
        CountdownController countdownController = countdown.GetComponent<CountdownController>();
        countdownController.audioPlayer = _fight3D.audioPlayer;
        // Luck is rounded to whole numbers only for the countdown; the roll itself uses the float
        // values.
        countdownController.ActivateEffectsBeforeFight(Mathf.RoundToInt(playerLuck), Mathf.RoundToInt(enemyLuck), whoStarts, playerChance, stopValue);

        // The countdown removes itself once its effects and the luck roll have played; the turns
        // wait for the luck-roll hint to be read.
        while (countdown != null || TutorialManager.instance.active)
        {
            // Unity's == null becomes true once the countdown object is destroyed, so this polls
            // once per frame.
            yield return null;
        }

        PlayerGeneral attacker = whoStarts == 1 ? _player : _enemy;
        while (true)
        {
            PlayerGeneral defender = Opponent(attacker);
            _whichTurnX2++;
            _fightInfo.turnCount = _whichTurnX2;
            _fightSubState = attacker == _player ? FightStateEnum.PlayerTurn : FightStateEnum.EnemyTurn;

            // Effects land before the attacker chooses anything, and a delayed hit can end the
            // fight before the attacker's move.
            yield return StartCoroutine(ApplyOverTimeEffects(attacker, defender));
            if (IsOver())
            {
                break;
            }

            attacker.StartTurn();
            // These defaults are what ApplyChosenAction receives if DecideWhatToDo never calls
            // back. With a roll of 1 a crit is impossible while maxCriticalChance is at most 1,
            // because Cast needs roll < chance.
            int actionType = 0;
            int actionId = -1;
            float power = 0f;
            float criticalRoll = 1f;
            yield return StartCoroutine(attacker.DecideWhatToDo((type, id, userPower, roll) =>
            {
                actionType = type;
                actionId = id;
                power = userPower;
                criticalRoll = roll;
            }, defender));
            attacker.EndTurn();

            yield return StartCoroutine(ApplyChosenAction(attacker, defender, actionType, actionId, power, criticalRoll));
            if (IsOver())
            {
                break;
            }

            yield return new WaitForSeconds(pauseBetweenTurns);
            attacker = defender;
        }

        // The player wins only if the enemy is at 0 and the player is still above 0; if both reach
        // 0, the fight counts as a loss.
        yield return StartCoroutine(EndFight(_enemy.currentHealth <= 0f && _player.currentHealth > 0f));
    }

    #endregion

    #region turn resolution

    private PlayerGeneral Opponent(PlayerGeneral fighter)
    {
        return fighter == _player ? _enemy : _player;
    }

    private bool IsOver()
    {
        return _player.currentHealth <= 0f || _enemy.currentHealth <= 0f;
    }

    private ChallengeFightInfo.ChallengePlayerActionInfo InfoOf(IPlayer fighter)
    {
        return fighter == _player ? _fightInfo.player1Info : _fightInfo.player2Info;
    }

    /// <summary>
    /// Example: if luckPointImpact were 0.01, luck 20 gives 0.2 and luck 80 gives 0.8, which is
    /// clamped to the default cap of 0.5.
    /// </summary>
    private float CriticalChance(IPlayer fighter)
    {
        return Mathf.Clamp(fighter.currentLuck * AllPersistentInfo.instance.luckPointImpact, 0f, maxCriticalChance);
    }

    /// <summary>
    /// Start of a side's turn: buffs it cast lose a turn, then its delayed actions land (they are
    /// kept on the caster, with targets relative to the caster).
    /// </summary>
    private IEnumerator ApplyOverTimeEffects(PlayerGeneral attacker, PlayerGeneral defender)
    {
        // A buff ticks only at the start of a turn in which its owner has the same role it had
        // when the buff was cast. A duration-2 buff cast as Attacker drops to 1, then to 0 on the
        // owner's next turn and is removed.
        TickBuffs(attacker, TPlayer.Attacker);
        TickBuffs(defender, TPlayer.Defender);
        UpdateFightUI();

        // Loops over a copy because the list can change while it is being walked: entries are
        // removed below, and ApplyStats may dispel others.
        foreach (FightActionAndCastable delayed in new List<FightActionAndCastable>(attacker.delayedActions))
        {
            // A dispel earlier in this loop may have removed it.
            if (!attacker.delayedActions.Contains(delayed))
            {
                continue;
            }

            // Delayed actions are applied with a rate of 1, so they don't crit, and with the power
            // stored when they were cast.
            bool keep = ApplyStatsCounted(attacker, defender, delayed.action, delayed.castable, delayed.userAchievedRange, 1f);
            if (!keep)
            {
                attacker.delayedActions.Remove(delayed);
            }
            // The visual plays even for an action just removed, so its last tick is still shown.
            // isInstant false means these hits drop no coins.
            yield return StartCoroutine(delayed.action.ApplyVisual(attacker, defender, 1f, delayed.castable, false, OnStatChanged, this));

            // The remaining delayed actions don't fire once a side is down.
            if (IsOver())
            {
                yield break;
            }
        }

        UpdateFightUI();
    }

    private static void TickBuffs(IPlayer owner, TPlayer castedAs)
    {
        // Walks backwards so RemoveAt doesn't shift an entry that hasn't been checked yet.
        for (int i = owner.activeBuffs.Count - 1; i >= 0; i--)
        {
            FightActionAndCastable buff = owner.activeBuffs[i];
            if (buff.castedWhenPlayerWas != castedAs)
            {
                continue;
            }

            buff.action.duration--;
            if (buff.action.duration <= 0)
            {
                owner.activeBuffs.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// An ability counts only if its id is in one of the three slots; if the same id is in several
    /// slots, the first match wins. With no match nothing is cast, usedSlot stays 0, and every
    /// cooldown still ticks.
    /// </summary>
    private IEnumerator ApplyChosenAction(PlayerGeneral attacker, PlayerGeneral defender, int actionType, int actionId, float power, float criticalRoll)
    {
        ChallengeFightInfo.ChallengePlayerActionInfo attackerInfo = InfoOf(attacker);
        ICastableInFight castable = null;
        Ability usedAbility = null;
        int usedSlot = 0;

        if (actionType == Constants.BATTLE_DECIDE_ACT_USE_ABILITY_1)
        {
            usedSlot = attacker.ability1_id == actionId ? 1 : attacker.ability2_id == actionId ? 2 : attacker.ability3_id == actionId ? 3 : 0;
            if (usedSlot > 0 && AllPersistentInfo.instance.allAbilities.TryGetValue(actionId, out usedAbility))
            {
                castable = usedAbility;
                if (usedSlot == 1)
                {
                    attackerInfo.ability1CastAmount++;
                }
                else if (usedSlot == 2)
                {
                    attackerInfo.ability2CastAmount++;
                }
                else
                {
                    attackerInfo.ability3CastAmount++;
                }
            }
        }
        else if (actionType == Constants.BATTLE_DECIDE_ACT_USE_COOKIE)
        {
            ItemCookie cookie = Item.GetItem<ItemCookie>(actionId);
            if (cookie != null)
            {
                castable = cookie;
                int usedBefore;
                // TryGetValue leaves usedBefore at 0 for a cookie not used before, so the first
                // use records 1.
                attackerInfo.cookiesUsed.TryGetValue(actionId, out usedBefore);
                attackerInfo.cookiesUsed[actionId] = usedBefore + 1;
            }
        }

        if (castable != null)
        {
            yield return StartCoroutine(Cast(attacker, defender, castable, power, criticalRoll));
        }

        // Runs even when nothing was cast, so skipping a turn still brings the cooldowns closer to
        // ready.
        UpdateCooldowns(attacker, usedSlot, usedAbility);
        UpdateFightUI();
        ((PlayerLocal)_player).UpdateCooldownMarkersVisual();
    }

    private IEnumerator Cast(PlayerGeneral attacker, PlayerGeneral defender, ICastableInFight castable, float power, float criticalRoll)
    {
        // The crit is decided once per cast and applies to both instant actions. Example: a roll
        // of 0.3 against a chance of 0.2 gives a rate of 1.
        float critRate = criticalRoll < CriticalChance(attacker) ? criticalMultiplier : 1f;

        bool anyInstant = false;
        foreach (FightAction instant in new FightAction[] { castable.action1_instant, castable.action2_instant })
        {
            if (instant == null || !instant.hasAction)
            {
                continue;
            }
            anyInstant = true;

            // The catalogue action stays untouched; ApplyStats uses up the copy's duration.
            FightAction action = instant.Clone();
            // A true result means the action lasts beyond this hit: it joins delayedActions as
            // Attacker and lands again in ApplyOverTimeEffects at the start of the caster's next
            // turns.
            if (ApplyStatsCounted(attacker, defender, action, castable, power, critRate))
            {
                attacker.delayedActions.Add(new FightActionAndCastable(action, castable, power, TPlayer.Attacker));
            }
            // isInstant true lets OnStatChanged drop coins for this hit.
            yield return StartCoroutine(action.ApplyVisual(attacker, defender, critRate, castable, true, OnStatChanged, this));

            if (IsOver())
            {
                yield break;
            }
        }

        if (!anyInstant)
        {
            // A castable with no instant action still plays its visual.
            yield return StartCoroutine(new FightAction().ApplyVisualWithNoEffect(attacker, defender, castable, this));
        }

        // Only reached if no instant action ended the fight. Delayed actions don't act now; they
        // first land at the start of the caster's next turn.
        foreach (FightAction delayed in new FightAction[] { castable.action1_delayed, castable.action2_delayed })
        {
            if (delayed != null && delayed.hasAction)
            {
                attacker.delayedActions.Add(new FightActionAndCastable(delayed.Clone(), castable, power, TPlayer.Attacker));
            }
        }
    }

    private bool ApplyStatsCounted(PlayerGeneral attacker, PlayerGeneral defender, FightAction action, ICastableInFight castable, float power, float critRate)
    {
        ChallengeFightInfo.ChallengePlayerActionInfo attackerInfo = InfoOf(attacker);
        float defenderHealthBefore = defender.currentHealth;

        bool keep = action.ApplyStats(attacker, defender, critRate, power, castable, attackerInfo, InfoOf(defender));

        // Example: health going from 100 to 72 records 28. Healing gives a negative difference,
        // and Max keeps the earlier best.
        attackerInfo.maxDamageDoneInOneHit = Mathf.Max(attackerInfo.maxDamageDoneInOneHit, defenderHealthBefore - defender.currentHealth);
        return keep;
    }

    /// <summary>
    /// The slot just used restarts its cooldown; the others come one turn closer to ready.
    /// Empty slots keep int.MaxValue.
    /// </summary>
    private static void UpdateCooldowns(IPlayer fighter, int usedSlot, Ability usedAbility)
    {
        fighter.ability1_cd = NextCooldown(fighter.ability1_cd, usedSlot == 1 ? usedAbility : null);
        fighter.ability2_cd = NextCooldown(fighter.ability2_cd, usedSlot == 2 ? usedAbility : null);
        fighter.ability3_cd = NextCooldown(fighter.ability3_cd, usedSlot == 3 ? usedAbility : null);
    }

    /// <summary>
    /// Examples: the slot just used returns the ability's CD; 3 becomes 2; 0 stays 0; int.MaxValue
    /// (an empty slot) stays unchanged.
    /// </summary>
    private static int NextCooldown(int cooldown, Ability usedAbility)
    {
        if (usedAbility != null)
        {
            return usedAbility.CD;
        }
        if (cooldown > 0 && cooldown != int.MaxValue)
        {
            return cooldown - 1;
        }
        return cooldown;
    }

    /// <summary>
    /// Passed to ApplyVisual and called back for each stat change, so the bars and effect lists
    /// follow every hit.
    /// </summary>
    private void OnStatChanged(IPlayer fighter, string stat, int value, bool isInstant, bool isAttacker)
    {
        UpdateFightUI();

        // Each instant hit of the player on the enemy scatters coins (and a bomb) to pick up.
        if (fighter == _enemy && !isAttacker && isInstant && stat == "HP" && value < 0)
        {
            // Random.Range with integers excludes its upper bound; the +1 makes maxCoinsPerDrop
            // reachable.
            _generalUI.coinDropController.DropCoins(_fight3D.audioPlayer, UnityEngine.Random.Range(minCoinsPerDrop, maxCoinsPerDrop + 1));
        }
    }

    private void UpdateFightUI()
    {
        _generalUI.SetPlayer1Health(_player.currentHealth, _player.monster.maxHealth);
        _generalUI.SetPlayer2Health(_enemy.currentHealth, _enemy.monster.maxHealth);

        if (_generalUI.player1_ActiveEffects != null)
        {
            _generalUI.player1_ActiveEffects.UpdateEffects(_player, _enemy);
        }
        if (_generalUI.player2_ActiveEffects != null)
        {
            _generalUI.player2_ActiveEffects.UpdateEffects(_enemy, _player);
        }
    }

    #endregion

    #region fight end

    /// <summary>
    /// Ended is set first, so quitting during the wait below is ignored. _pendingResult lets
    /// UnloadFight settle the fight if the scene is left during that wait.
    /// </summary>
    private IEnumerator EndFight(bool playerWon)
    {
        _fightSubState = FightStateEnum.Ended;
        _pendingResult = playerWon;
        _player.FightEnd(playerWon);
        _enemy.FightEnd(!playerWon);

        // Coins still lying around can be picked up before the rewards are counted.
        yield return new WaitForSeconds(delayBeforeRewards);
        FinishFight(true);
    }

    /// <summary>
    /// Needs _pendingResult to hold a value. It is cleared before reporting, so UnloadFight won't
    /// settle the same fight a second time.
    /// </summary>
    private void FinishFight(bool showRewards)
    {
        bool playerWon = _pendingResult.Value;
        _pendingResult = null;
        _generalUI.coinDropController.DestroyAllDroppableObjects();

        AllPersistentInfo.instance.quitFromPreviousFight = false;
        ReportFightEnd(playerWon);
        GiveRewards(playerWon, showRewards);
    }

    /// <summary>
    /// Leaving counts as a loss and gives no rewards, unless a side's health already reached 0: then
    /// the fight ends as decided. Leaving too early also keeps the next quick fight from offering
    /// an easy local monster.
    /// </summary>
    public void OnQuitFightInTheMiddle(bool leavingTooEarly)
    {
        if (_fightSubState == FightStateEnum.NotStarted || _fightSubState == FightStateEnum.Ended)
        {
            return;
        }

        // Stops RunFight and every nested coroutine, including actions still playing.
        StopAllCoroutines();
        if (IsOver())
        {
            // A side is already at 0, so the fight ends normally, with the usual delay and
            // rewards.
            StartCoroutine(EndFight(_enemy.currentHealth <= 0f && _player.currentHealth > 0f));
            return;
        }
        _fightSubState = FightStateEnum.Ended;
        AllPersistentInfo.instance.quitFromPreviousFight = leavingTooEarly;

        ReportFightEnd(false);

        // Offline, the monster's health is not written back here.
        if (InternetConnectivityManager.instance.currentState == ConnectionState.Connected)
        {
            OwnedMonster monster = _player.monster;
            AllPersistentInfo.instance.UpdateUserOwnedMonster(monster.monsterId, currenthealth: (float)monster.currentHealth, currenthealthsettime: monster.currentHealthSetTime);
        }
    }

    /// <summary>
    /// Order matters. Quitting first may start EndFight, whose code up to its first yield runs at
    /// once and sets _pendingResult. StopAllCoroutines then cancels the wait, and
    /// FinishFight(false) settles the result without a dialog.
    /// </summary>
    public void UnloadFight()
    {
        if (_fightSubState != FightStateEnum.NotStarted && _fightSubState != FightStateEnum.Ended)
        {
            OnQuitFightInTheMiddle(_whichTurnX2 <= 2);
        }
        StopAllCoroutines();

        // Leaving while the last coins could still be picked up: the result still counts.
        if (_pendingResult.HasValue)
        {
            FinishFight(false);
        }

        if (_rewardsDialog != null)
        {
            DialogsManager.instance.HideDialog(_rewardsDialog);
            _rewardsDialog = null;
        }

        if (_player != null)
        {
            _player.UnloadVisual();
            _player = null;
        }
        if (_enemy != null)
        {
            _enemy.UnloadVisual();
            _enemy = null;
        }

        // Resets to NotStarted, so a later UnloadFight or quit does nothing until the next
        // InitializeFight.
        VisualItemsLoader.ClearFightElementCache();
        AllPersistentInfo.instance.chosenEnemyMonster = null;
        _fightSubState = FightStateEnum.NotStarted;
        _whichTurnX2 = 0;
    }

    private void ReportFightEnd(bool playerWon)
    {
        CoinDropController coinDrop = _generalUI.coinDropController;
        ChallengeFightInfo.ChallengePlayerActionInfo playerInfo = _fightInfo.player1Info;
        playerInfo.coinsGenerated = coinDrop.coinsGenerated;
        playerInfo.coinsCollected = coinDrop.coinsCollected;
        playerInfo.bombsGenerated = coinDrop.bombsGenerated;
        playerInfo.bombsCollected = coinDrop.bombsCollected;
        playerInfo.lifeOnEnd = _player.currentHealth;
        _fightInfo.player2Info.lifeOnEnd = _enemy.currentHealth;
        _fightInfo.fightEndTime = DateTime.Now;

        Place place = null;
        // The place is looked up only for fights other than RandomPlayer, and only when the stored
        // index is inside the visible list.
        int placeIndex = ScannerScreenActions.chosenIndexInAllVisiblePlacesList;
        if (AllPersistentInfo.instance.fightType != FightType.RandomPlayer && placeIndex >= 0 && ScannerScreenActions.allVisiblePlaces != null && placeIndex < ScannerScreenActions.allVisiblePlaces.Count)
        {
            place = ScannerScreenActions.allVisiblePlaces[placeIndex];
        }

        ChallengesManager.instance.UserEndedFight(_player.monster, _enemy.monster, playerWon, AllPersistentInfo.instance.fightType, place, _fightInfo);

        if (playerWon)
        {
            AllPersistentInfo.instance.rateWins++;

            // A beaten monster leaves its map spot.
            if (place != null)
            {
                ScannerScreenActions.RemovePlaceFromVisibleLists(placeIndex);
                // -1 marks that no place is chosen, so a later report finds no place.
                ScannerScreenActions.chosenIndexInAllVisiblePlacesList = -1;
            }
        }
    }

    private void GiveRewards(bool playerWon, bool showRewards)
    {
        // Offline with the dialog, HandleNoInternet is asked to retry later with the dialog shown.
        // Without the dialog, the rewards are not given.
        if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
        {
            if (showRewards)
            {
                InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.AfterFightCheck, () => GiveRewards(playerWon, true));
            }
            return;
        }

        AllPersistentInfo info = AllPersistentInfo.instance;
        OwnedMonster monster = _player.monster;
        int enemyLevel = _enemy.monster.level;

        int xp = FightXp(monster.level, enemyLevel, playerWon);
        float xpBoost = ActiveDrinkBoost(3);
        int coinsCollected = _generalUI.coinDropController.coinsCollected;
        // Example: beating a level 3 enemy gives a bonus of 5 + 6 = 11 coins; a loss gives none.
        int coinsBonus = playerWon ? 5 + 2 * enemyLevel : 0;
        float coinsBoost = ActiveDrinkBoost(4);

        int oldLevel = Mathf.Min(monster.level, Monster.MAX_AVAILABLE_LEVEL);
        // Truncated: 100 XP with a 1.5 boost gives 150, and 75 with 1.5 gives 112.
        int xpGained = (int)(xp * xpBoost);
        info.UpdateUserOwnedMonster(monster.monsterId, addExperience: xpGained, currenthealth: (float)monster.currentHealth, currenthealthsettime: monster.currentHealthSetTime);
        // Both levels are capped at MAX_AVAILABLE_LEVEL before they are compared, so XP past the
        // cap gains no levels or skill points.
        int levelsGained = Mathf.Min(monster.level, Monster.MAX_AVAILABLE_LEVEL) - oldLevel;
        for (int i = 0; i < levelsGained; i++)
        {
            ChallengesManager.instance.UserMonsterLevelUp(monster);
        }

        // Example: 6 coins collected plus an 11 bonus with a 1.5 boost gives 25 (25.5 truncated);
        // without a boost it gives 17.
        int coinsGained = (int)((coinsCollected + coinsBonus) * coinsBoost);
        if (coinsGained > 0)
        {
            info.AddCurrencies(coinsGained, 0);
        }

        List<Tuple<DroppedItemInDialogs.DroppedItemType, Sprite, int>> droppedItemsVisual = new List<Tuple<DroppedItemInDialogs.DroppedItemType, Sprite, int>>();
        if (playerWon)
        {
            BackendCalls.instance.UpdateUserData(totalWonFights: info.userInfo.totalWonFights + 1);

            List<Tuple<int, int, int>> droppedItems = GenerateDroppedItems(droppedItemsVisual);
            if (droppedItems.Count > 0)
            {
                BackendCalls.instance.AddConsumableItems(droppedItems);
            }
        }

        // Without the dialog, a level-up still asks for its points but doesn't leave the fight.
        if (!showRewards)
        {
            if (levelsGained > 0)
            {
                ShowLevelup(monster, oldLevel + levelsGained, levelsGained, false);
            }
            return;
        }

        _rewardsDialog = DialogsManager.instance.ShowDialogFightRewards(() =>
        {
            _rewardsDialog = null;
            if (levelsGained > 0)
            {
                ShowLevelup(monster, oldLevel + levelsGained, levelsGained, true);
            }
            else
            {
                LeaveFight();
            }
            // The dialog receives the XP and coins before boosting, along with each boost.
            return true;
        }, playerWon, xp, xpBoost, coinsCollected, coinsBonus, coinsBoost, droppedItemsVisual);
    }

    /// <summary>
    /// XP of a win grows with the enemy's level and with how much stronger it is; a loss gives a
    /// quarter of it.
    /// </summary>
    private int FightXp(int playerLevel, int enemyLevel, bool playerWon)
    {
        // Example with the default 30: player level 5 against enemy level 7 gives a factor of 1.3
        // and 273 XP, and a loss gives 68 after integer division. An enemy 10 levels lower clamps
        // the factor to 0.25.
        float levelFactor = Mathf.Clamp(1f + 0.15f * (enemyLevel - playerLevel), 0.25f, 2f);
        int xp = Mathf.RoundToInt(xpPerEnemyLevel * enemyLevel * levelFactor);
        return playerWon ? xp : xp / 4;
    }

    /// <summary>
    /// Over-time drinks are grouped by id tens (1x health regen, 3x fight XP, 4x fight coins, 5x
    /// rare monsters); an active drink of the asked group multiplies by its paramDouble.
    /// </summary>
    private static float ActiveDrinkBoost(int drinkGroup)
    {
        UserInfo user = AllPersistentInfo.instance.userInfo;
        // The group is the id divided by 10, so id 34 is group 3. The drink counts only while
        // activeDrinkTimestamp minus TimeDelta.timeDelta is after DateTime.UtcNow.Ticks.
        if (user.activeDrinkId / 10 != drinkGroup || user.activeDrinkTimestamp - TimeDelta.timeDelta <= DateTime.UtcNow.Ticks)
        {
            return 1f;
        }

        ItemDrink drink = Item.GetItem<ItemDrink>(user.activeDrinkId);
        // A missing drink or a paramDouble of 0 or less gives no boost.
        return (drink != null && drink.paramDouble > 0) ? (float)drink.paramDouble : 1f;
    }

    private List<Tuple<int, int, int>> GenerateDroppedItems(List<Tuple<DroppedItemInDialogs.DroppedItemType, Sprite, int>> droppedItemsVisual)
    {
        List<Tuple<int, int, int>> droppedItems = new List<Tuple<int, int, int>>();
        // At least 1, so a user with no recorded monster level still gets level 1 items.
        int maxLevel = Mathf.Max(1, AllPersistentInfo.instance.userInfo.maxMonsterLevel);

        for (int i = 0; i < maxDroppedItems && UnityEngine.Random.Range(0f, 1f) < itemDropChance; i++)
        {
            int itemId = Item.GenerateRandomItemId<ItemIngredient>(maxLevel);
            ItemIngredient ingredient = Item.GetItem<ItemIngredient>(itemId);
            // A missing item or a repeated id uses up a try without adding anything, so the drops
            // stay distinct, each with a count of 1.
            if (ingredient == null || droppedItems.Exists(item => item.Item1 == itemId))
            {
                continue;
            }

            // Item id, item type and count, in that order, as sent to AddConsumableItems.
            droppedItems.Add(new Tuple<int, int, int>(itemId, (int)ItemType.Ingredient, 1));
            droppedItemsVisual.Add(new Tuple<DroppedItemInDialogs.DroppedItemType, Sprite, int>(DroppedItemInDialogs.DroppedItemType.Generic, VisualItemsLoader.LoadItemIcon(ingredient), 1));
        }

        return droppedItems;
    }

    /// <summary>
    /// One skill point per level gained; the points are saved once all are spent.
    /// </summary>
    private void ShowLevelup(OwnedMonster monster, int level, int skillPoints, bool leaveFight)
    {
        bool saved = false;
        IDialog levelupDialog = null;
        // The callback reads levelupDialog when it runs, after the assignment. The saved flag
        // makes repeated callbacks apply the points only once.
        levelupDialog = DialogsManager.instance.ShowDialogLevelup(monster, level, skillPoints, (attackInc, defenceInc, luckInc) =>
        {
            if (saved)
            {
                return;
            }
            saved = true;

            // The chosen increments are added to the monster's current stats.
            AllPersistentInfo.instance.UpdateUserOwnedMonster(monster.monsterId, attack: monster.attack + attackInc, defence: monster.defence + defenceInc, luck: monster.luck + luckInc);
            DialogsManager.instance.HideDialog(levelupDialog);
            if (leaveFight)
            {
                LeaveFight();
            }
        });
    }

    private static void LeaveFight()
    {
        LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING"), null);
        // With AR or network support the game returns to the fight type selection; otherwise it
        // returns to the main screen.
        if (AllPersistentInfo.supportsAR || AllPersistentInfo.supportsNetwork)
        {
            GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightTypeSelectScreen;
        }
        else
        {
            GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowMainScreen;
        }
    }

    #endregion
}

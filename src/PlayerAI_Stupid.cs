/*
 * Computer opponent that picks an ability by fixed priorities with random rolls. DecideWhatToDo is
 * a coroutine that sorts ready abilities into overlapping category lists and reports one choice
 * through the callback, with a random strength and critical roll. It then advances the turn
 * counter that the early-turn rule reads. The turn hooks do nothing for this player.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PersistentDataStructures;

public class PlayerAI_Stupid : PlayerGeneral
{
    /// <summary>
    /// Takes over the monster, turn count, cooldowns and buff lists of an existing player through
    /// the base copying constructor.
    /// </summary>
    public PlayerAI_Stupid(PlayerGeneral currentPlayer) : base(currentPlayer)
    {

    }

    public PlayerAI_Stupid(OwnedMonster monster, int turnId) : base(monster, turnId)
    {
        // Starts at full health; the setter also stamps the monster's health-set time.
        currentHealth = monster.maxHealth;
    }

    public override IEnumerator DecideWhatToDo(Action <int, int, float, float> chosenActionCallback, IPlayer enemy) 
    {
        // Yields one frame first, so the callback is never reported in the frame the coroutine
        // starts.
        yield return null;

        bool done = false;

        List<Ability> availableAbilities = new List<Ability>();
        List<Ability> availableWithBuffsDebuffs = new List<Ability>();
        List<Ability> availableWithHeal = new List<Ability>();
        List<Ability> availableWithDamage = new List<Ability>();

        // Float Random.Range includes both ends, so strength lies in [-0.2, 1.0] and goes with
        // every ability choice.
        float strength = UnityEngine.Random.Range(-0.2f, 1.0f);


        // A slot counts only when its cooldown is exactly zero and its id is positive and found in
        // the ability table; one ability can land in several category lists.
        if (ability1_cd == 0)
        {
            Ability abl = null;
            if (ability1_id > 0)
            {
                AllPersistentInfo.instance.allAbilities.TryGetValue(ability1_id, out abl);
            }

            if (abl != null)
            {
                availableAbilities.Add(abl);

                if (abl.HasBufDebuf())
                {
                    availableWithBuffsDebuffs.Add(abl);
                }

                if (abl.HasHeal())
                {
                    availableWithHeal.Add(abl);
                }

                if (abl.HasDamage() )
                {
                    availableWithDamage.Add(abl);
                }
            }
        }

        if (ability2_cd == 0)
        {
            Ability abl = null;
            if (ability2_id > 0)
            {
                AllPersistentInfo.instance.allAbilities.TryGetValue(ability2_id, out abl);
            }

            if (abl != null)
            {
                availableAbilities.Add(abl);

                if (abl.HasBufDebuf())
                {
                    availableWithBuffsDebuffs.Add(abl);
                }

                if (abl.HasHeal())
                {
                    availableWithHeal.Add(abl);
                }

                if (abl.HasDamage())
                {
                    availableWithDamage.Add(abl);
                }
            }
        }

        if (ability3_cd == 0)
        {
            Ability abl = null;
            if (ability3_id > 0)
            {
                AllPersistentInfo.instance.allAbilities.TryGetValue(ability3_id, out abl);
            }

            if (abl != null)
            {
                availableAbilities.Add(abl);

                if (abl.HasBufDebuf())
                {
                    availableWithBuffsDebuffs.Add(abl);
                }

                if (abl.HasHeal())
                {
                    availableWithHeal.Add(abl);
                }

                if (abl.HasDamage())
                {
                    availableWithDamage.Add(abl);
                }
            }
        }

        float criticalRateRoll = UnityEngine.Random.Range(0.0f, 1.0f);

        // With no ready ability the callback gets action 3, ability id -1 and strength 0.
        if (availableAbilities.Count == 0)
        {
            chosenActionCallback(3, -1, 0, criticalRateRoll);
        }
        else
        {
            // The checks run in priority order, and each later one requires done to be false, so
            // exactly one callback fires; a single ready ability is always used, whatever its
            // category.
            if (availableAbilities.Count == 1)
            {
                done = true;
                chosenActionCallback(Constants.BATTLE_DECIDE_ACT_USE_ABILITY_1, availableAbilities[0].id, strength, criticalRateRoll);
            }

            // While _turnId is below 3, a buff or debuff is picked with 40% chance.
            if (!done && _turnId < 3 && availableWithBuffsDebuffs.Count > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < 0.4f)
            {
                done = true;
                chosenActionCallback(
                    Constants.BATTLE_DECIDE_ACT_USE_ABILITY_1, 
                    availableWithBuffsDebuffs[UnityEngine.Random.Range(0, availableWithBuffsDebuffs.Count)].id,
                    strength, 
                    criticalRateRoll);
            }

            // Heals only when this monster is low and the enemy is not: max 100 at 25 health is
            // under 30, and an enemy at 100 of 200 is over 80, so a heal is picked with 90%
            // chance.
            if (!done && availableWithHeal.Count > 0 && currentHealth < 0.3f * monster.maxHealth && enemy.currentHealth > 0.4f * enemy.monster.maxHealth && UnityEngine.Random.Range(0.0f, 1.0f) < 0.9f)
            {
                done = true;
                chosenActionCallback(
                    Constants.BATTLE_DECIDE_ACT_USE_ABILITY_1, 
                    availableWithHeal[UnityEngine.Random.Range(0, availableWithHeal.Count)].id, 
                    strength, 
                    criticalRateRoll);
            }

            // Otherwise a damaging ability is chosen uniformly, since int Random.Range excludes
            // its upper bound.
            if (!done && availableWithDamage.Count > 0)
            {
                done = true;
                chosenActionCallback(
                    Constants.BATTLE_DECIDE_ACT_USE_ABILITY_1, 
                    availableWithDamage[UnityEngine.Random.Range(0, availableWithDamage.Count)].id, 
                    strength, 
                    criticalRateRoll);
            }
           
            if (!done)
            {
                done = true;
                    chosenActionCallback(
                    Constants.BATTLE_DECIDE_ACT_USE_ABILITY_1, 
                    availableAbilities[UnityEngine.Random.Range(0, availableAbilities.Count)].id, 
                    strength, 
                    criticalRateRoll);
            }
        }

        // Counted after every decision, including the no-ability case.
        _turnId++;
    }

    public override void StartTurn() 
    {
    }
    public override void EndTurn() 
    {
    }

    public override void FightEnd(bool win)
    {
    }
}

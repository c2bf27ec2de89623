/*
 * Shared state and stat rules for one fighter: its monster, three ability slots with cooldowns,
 * delayed actions, active buffs, a turn counter and the loaded 3D model. Derived stats start from
 * the base monster plus owned bonuses and fold in every matching buff in list order. Damage and
 * healing are rounded and applied through the health setter, which clamps to the valid range. Both
 * constructors load a fresh visual, while the copying constructor shares the source's action and
 * buff lists instead of cloning them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PersistentDataStructures;


public abstract class PlayerGeneral : IPlayer
{
    protected OwnedMonster _monster;

    protected List<FightActionAndCastable> _delayedActions;
    protected List<FightActionAndCastable> _activeBuffs;

    protected int _turnId;


    public abstract IEnumerator DecideWhatToDo(Action <int, int, float, float> chosenActionCallback, IPlayer enemy);

    public abstract void StartTurn();
    public abstract void EndTurn();
    public abstract void FightEnd(bool win);



    /// <summary>
    /// The list fields are references, so this player and currentPlayer act on the same
    /// delayed-action and buff lists; the visual is loaded anew rather than taken over.
    /// </summary>
    public PlayerGeneral(PlayerGeneral currentPlayer) 
    {
        _monster = currentPlayer.monster;
        _turnId =  currentPlayer._turnId;
        _delayedActions = currentPlayer._delayedActions;
        _activeBuffs = currentPlayer._activeBuffs;

        ability1_id = currentPlayer.ability1_id;
        ability1_cd = currentPlayer.ability1_cd;
        ability2_id = currentPlayer.ability2_id;
        ability2_cd = currentPlayer.ability2_cd;
        ability3_id = currentPlayer.ability3_id;
        ability3_cd = currentPlayer.ability3_cd;

        LoadVisual();
    }

    public PlayerGeneral(OwnedMonster monster, int turnId)
    {
        _monster = monster;
        _turnId = turnId;

        _delayedActions = new List<FightActionAndCastable>();
        _activeBuffs = new List<FightActionAndCastable>();

        // Positive ids must exist in allAbilities, since the dictionary indexer throws for a
        // missing key; empty slots get int.MaxValue as cooldown, far from the zero that ready
        // checks look for.
        ability1_id = monster.ability1FinalId;
        if (ability1_id > 0)
        {
            ability1_cd = AllPersistentInfo.instance.allAbilities[ability1_id].initCD;
        }
        else
        {
            ability1_cd = int.MaxValue;
        }
        ability2_id = monster.ability2FinalId;
        if (ability2_id > 0)
        {
            ability2_cd = AllPersistentInfo.instance.allAbilities[ability2_id].initCD;
        }
        else
        {
            ability2_cd = int.MaxValue;
        }
        ability3_id = monster.ability3FinalId;
        if (ability3_id > 0)
        {
            ability3_cd = AllPersistentInfo.instance.allAbilities[ability3_id].initCD;
        }
        else
        {
            ability3_cd = int.MaxValue;
        }

        LoadVisual();
    }


    public OwnedMonster monster
    {
        get { return _monster; }
        set { _monster = value; }
    }

    public GameObject monsterVisual { get; set; }
    public Animator monsterAnimator { get; set; }
    public List<Material> monsterMaterials { get; set; }
    public Transform attackEffectIndicator { get; set; }

    public Transform attackMeleeEffectSpot { get; set; }
    public Transform statNumberEffectSpot { get; set; }


    public List<FightActionAndCastable> delayedActions
    {
        get { return _delayedActions; }
        set { _delayedActions = value; }
    }


    public List<FightActionAndCastable> activeBuffs
    {
        get { return _activeBuffs; }
        set { _activeBuffs = value; }
    }


    public float currentHealth
    {
        get 
        {
            return (float)_monster.currentHealth; 
        }

        // Clamps to [0, maxHealth] and records the UTC time: with max 100, setting -5 stores 0 and
        // 130 stores 100.
        set 
        {
            _monster.currentHealthSetTime = DateTime.UtcNow;
            _monster.currentHealth = Mathf.Min(Mathf.Max(0, value), _monster.maxHealth); 
        }
    }

    public float currentAttack
    {
        get
        {
            // Each ATK buff applies to the running total in list order, and the result floors at
            // 0, so order matters: base 50 with +10 flat then +20% gives 72, while the reverse
            // gives 70.
            float result = _monster.baseMonster.baseAttack + _monster.attack;

            for (int i = 0; i < _activeBuffs.Count; i++)
            {
                if (_activeBuffs[i].action.stat == "ATK")
                {
                    if (_activeBuffs[i].action.isPercent)
                    {
                        result = (result + result * _activeBuffs[i].action.magnitude / 100.0f);
                    }
                    else
                    {
                        result = (result + _activeBuffs[i].action.magnitude);
                    }

                    if (result < 0.0f) { result = 0.0f; }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Same folding as currentAttack, applied to DEF buffs.
    /// </summary>
    public float currentDefence
    {
        get
        {
            float result = _monster.baseMonster.baseDefence + _monster.defence;

            for (int i = 0; i < _activeBuffs.Count; i++)
            {
                if (_activeBuffs[i].action.stat == "DEF")
                {
                    if (_activeBuffs[i].action.isPercent)
                    {
                        result = (result + result * _activeBuffs[i].action.magnitude / 100.0f);
                    }
                    else
                    {
                        result = (result + _activeBuffs[i].action.magnitude);
                    }

                    if (result < 0.0f) { result = 0.0f; }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Same folding as currentAttack, applied to LCK buffs.
    /// </summary>
    public float currentLuck
    {
        get
        {
            float result = _monster.baseMonster.baseLuck + _monster.luck;

            for (int i = 0; i < _activeBuffs.Count; i++)
            {
                if (_activeBuffs[i].action.stat == "LCK")
                {
                    if (_activeBuffs[i].action.isPercent)
                    {
                        result = (result + result * _activeBuffs[i].action.magnitude / 100.0f);
                    }
                    else
                    {
                        result = (result + _activeBuffs[i].action.magnitude);
                    }

                    if (result < 0.0f) { result = 0.0f; }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Percent damage takes a share of current or maximum health; the returned value is the rounded
    /// amount requested, which can exceed the health actually removed after clamping.
    /// </summary>
    public float ReceiveDamage(float attackMagnitude, bool isPercentage, bool isFromCurrent, float attackerCurrentAttack)
    {
        float triggerDamage = 0.0f;

        if (isPercentage)
        {
            if (isFromCurrent)
            {
                triggerDamage = currentHealth * attackMagnitude / 100.0f;
            }
            else
            {
                triggerDamage = _monster.maxHealth * attackMagnitude / 100.0f;
            }
        }
        else
        {
            // Flat damage scales by 0.5 plus a term floored at 0, so the multiplier never drops
            // below 0.5: with both impacts at 0.01, attack 100 and defence 50, it is 0.5 + 1.0,
            // and 20 becomes 30.
            triggerDamage = attackMagnitude * (0.5f + Mathf.Max(0.5f + attackerCurrentAttack * AllPersistentInfo.instance.attackPointImpact - currentDefence * AllPersistentInfo.instance.defencePointImpact, 0));
        }


        triggerDamage = Mathf.RoundToInt(triggerDamage);

        currentHealth -= triggerDamage;

        return triggerDamage;
    }

    public float ReceiveHealth(float healMagnitude, bool isPercentage, bool isFromCurrent)
    {
        float triggerHeal = 0.0f;

        if (isPercentage)
        {
            if (isFromCurrent)
            {
                // The from-current variant heals a share of missing health: max 100, current 40
                // and 50% gives 30.
                triggerHeal = (_monster.maxHealth - currentHealth) * healMagnitude / 100.0f;
            }
            else
            {
                triggerHeal = _monster.maxHealth * healMagnitude / 100.0f;
            }
        }
        else
        {
            triggerHeal = healMagnitude;
        }


        // Rounded before applying; the setter then caps the result at maxHealth.
        triggerHeal = Mathf.RoundToInt(triggerHeal);

        currentHealth += triggerHeal;

        return triggerHeal;
    }

    public int ability1_id { get; set; }
    public int ability2_id { get; set; }
    public int ability3_id { get; set; }

    public int ability1_cd { get; set; }
    public int ability2_cd { get; set; }
    public int ability3_cd { get; set; }

    protected void LoadVisual()
    {
        Animator animator = null;

        monsterVisual = VisualItemsLoader.LoadMonster3DVisual(_monster.monsterId, out animator);
        monsterAnimator = animator;

        // Takes the first direct child of the model that has a child named hlp_effect; if none
        // does, the indicator stays null.
        for (int i = 0; i < monsterVisual.transform.childCount; i++)
        {
            attackEffectIndicator = monsterVisual.transform.GetChild(i).Find("hlp_effect");

            if (attackEffectIndicator != null)
            {
                break;
            }
        }

        // Renderer.materials returns per-renderer instances, so changes to these materials affect
        // only this model.
        monsterMaterials = new List<Material>();
        Renderer[] currRend = monsterVisual.GetComponentsInChildren<Renderer>();
        foreach (Renderer t in currRend)
        {
            foreach (Material mat in t.materials)
            {
                monsterMaterials.Add(mat);
            }
        }
    }


    /// <summary>
    /// Expects LoadVisual to have run since the last unload, as the material list is cleared
    /// without a null check; Destroy removes the model at the end of the frame.
    /// </summary>
    public void UnloadVisual()
    {
        monsterMaterials.Clear();
        monsterMaterials = null;

        monsterAnimator = null;

        UnityEngine.Object.Destroy(monsterVisual);
        monsterVisual = null;
    }
}

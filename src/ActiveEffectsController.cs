/*
 * Builds one fighter's row of effect icons. Buffs with a positive duration are summed per stat
 * (ATK, DEF, LCK). Delayed HP actions of both fighters that reach the owner are split into damage
 * (negative magnitude) and healing. Each sum goes to its indicator, which is switched on when the
 * sum has entries and shows either a stack count or a text. Realign then places the active
 * indicators side by side in a fixed order. Initialize runs from Awake, from Start and at the
 * start of every UpdateEffects, but it only sets up indicators whose state machine is still null.
 */
using UnityEngine;
using System.Collections.Generic;
using PersistentDataStructures;

/// <summary>
/// Row of over-time effect icons of one fighter: stat buffs/debuffs it carries and damage or
/// healing still waiting to land on it. Visible icons are laid out one after another.
/// </summary>
public class ActiveEffectsController : MonoBehaviour
{
    /// <summary>
    /// Any of these may be null; every loop and SetIndicator skips null ones.
    /// </summary>
    public ActiveEffects_IconAbstractController attackIndicator;
    public ActiveEffects_IconAbstractController damageIndicator;
    public ActiveEffects_IconAbstractController defenceIndicator;
    public ActiveEffects_IconAbstractController healIndicator;
    public ActiveEffects_IconAbstractController luckIndicator;

    /// <summary>
    /// Lays the row out to the left of this object instead of to the right.
    /// </summary>
    public bool alignRight;

    /// <summary>
    /// This order, not the field order, decides the layout: attack, defence, luck, damage, heal.
    /// </summary>
    private IEnumerable<ActiveEffects_IconAbstractController> indicators
    {
        get
        {
            yield return attackIndicator;
            yield return defenceIndicator;
            yield return luckIndicator;
            yield return damageIndicator;
            yield return healIndicator;
        }
    }

    private void Awake()
    {
        Initialize();
    }

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        foreach (ActiveEffects_IconAbstractController indicator in indicators)
        {
            // A null state machine marks an indicator that is not yet set up, so repeated calls do
            // not run Init twice.
            if (indicator != null && indicator.stateMachine == null)
            {
                indicator.Init();
                // Removing before adding keeps exactly one Realign subscription however often
                // Initialize runs.
                indicator.onRealign -= Realign;
                indicator.onRealign += Realign;
            }
        }
    }

    /// <summary>
    /// Shows what owner carries now: its buffs, and the delayed actions of both fighters that
    /// will hit it (delayed actions are kept by their caster, targets relative to the caster).
    /// </summary>
    public void UpdateEffects(IPlayer owner, IPlayer opponent)
    {
        // Calling Initialize here makes the icons usable even when UpdateEffects runs before Awake
        // or Start.
        Initialize();

        var attack = new EffectSum();
        var defence = new EffectSum();
        var luck = new EffectSum();
        var damage = new EffectSum();
        var heal = new EffectSum();

        foreach (FightActionAndCastable buff in owner.activeBuffs)
        {
            // Buffs with no remaining duration are dropped. Buffs on stats other than ATK, DEF and
            // LCK are ignored as well.
            if (buff.action.duration <= 0)
            {
                continue;
            }
            if (buff.action.stat == "ATK")
            {
                attack.Add(buff.action);
            }
            else if (buff.action.stat == "DEF")
            {
                defence.Add(buff.action);
            }
            else if (buff.action.stat == "LCK")
            {
                luck.Add(buff.action);
            }
        }

        AddPendingHealthChanges(owner.delayedActions, true, damage, heal);
        AddPendingHealthChanges(opponent.delayedActions, false, damage, heal);

        SetIndicator(attackIndicator, attack);
        SetIndicator(defenceIndicator, defence);
        SetIndicator(luckIndicator, luck);
        SetIndicator(damageIndicator, damage);
        SetIndicator(healIndicator, heal);

        Realign();
    }

    private static void AddPendingHealthChanges(List<FightActionAndCastable> delayedActions, bool castByOwner, EffectSum damage, EffectSum heal)
    {
        foreach (FightActionAndCastable delayed in delayedActions)
        {
            FightAction action = delayed.action;
            if (action.stat != "HP" || !action.hasAction)
            {
                continue;
            }

            // Target 3 always counts as reaching the owner. Otherwise the owner's own actions
            // count with target 1 and the opponent's actions with target 2.
            bool hitsOwner = action.target == 3 || action.target == (castByOwner ? 1 : 2);
            if (!hitsOwner)
            {
                continue;
            }

            // A magnitude of exactly 0 is counted as healing.
            if (action.magnitude < 0f)
            {
                damage.Add(action);
            }
            else
            {
                heal.Add(action);
            }
        }
    }

    private static void SetIndicator(ActiveEffects_IconAbstractController indicator, EffectSum sum)
    {
        if (indicator == null)
        {
            return;
        }

        // This only switches an icon on. An icon whose sum is empty keeps its current active state
        // and is given a count of 0 or an empty text.
        if (sum.count > 0 && !indicator.gameObject.activeSelf)
        {
            indicator.gameObject.SetActive(true);
        }

        if (indicator is ActiveEffects_IconStackController)
        {
            ((ActiveEffects_IconStackController)indicator).SetIconStackCount(sum.count);
        }
        else if (indicator is ActiveEffects_IconWithTextController)
        {
            ((ActiveEffects_IconWithTextController)indicator).SetIconText(sum.ToString());
        }
    }

    /// <summary>
    /// Only active icons take space. With widths 40 and 30, the x positions are 0 and 40, or -40
    /// and -70 when alignRight is set.
    /// </summary>
    public void Realign()
    {
        float offset = 0f;
        foreach (ActiveEffects_IconAbstractController indicator in indicators)
        {
            if (indicator == null || !indicator.gameObject.activeSelf)
            {
                continue;
            }

            float width = indicator.NeededWidth();
            Vector3 position = indicator.transform.localPosition;
            position.x = alignRight ? -(offset + width) : offset;
            indicator.transform.localPosition = position;
            offset += width;
        }
    }

    /// <summary>
    /// Counts entries and keeps flat and percent magnitudes apart, so both can be shown.
    /// </summary>
    private class EffectSum
    {
        public int count;
        private float _flat;
        private float _percent;

        public void Add(FightAction action)
        {
            count++;
            if (action.isPercent)
            {
                _percent += action.magnitude;
            }
            else
            {
                _flat += action.magnitude;
            }
        }

        public override string ToString()
        {
            if (count == 0)
            {
                return string.Empty;
            }

            string text = string.Empty;
            // The flat part is shown when it is non-zero or when there is no percent part. Flat 5
            // with percent -10 gives "+5 -10%", flat 0 with percent 20 gives "+20%", and both zero
            // with entries gives "0".
            if (!Mathf.Approximately(_flat, 0f) || Mathf.Approximately(_percent, 0f))
            {
                text = Signed(_flat);
            }
            if (!Mathf.Approximately(_percent, 0f))
            {
                text += (text.Length > 0 ? " " : string.Empty) + Signed(_percent) + "%";
            }
            return text;
        }

        private static string Signed(float value)
        {
            // Only positive values get a "+"; negatives carry their own minus sign, and a value
            // that rounds to 0 prints "0".
            int rounded = Mathf.RoundToInt(value);
            return (rounded > 0 ? "+" : string.Empty) + rounded;
        }
    }
}

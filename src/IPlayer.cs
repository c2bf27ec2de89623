/*
 * Contract for one side of a fight: the owned monster, its visual and effect anchors, pending
 * actions and buffs, live stats with damage and healing, and three ability slots.
 */
using UnityEngine;
using System.Collections.Generic;
using PersistentDataStructures;


/// <summary>
/// One fighting side as the fight actions and fight screens see it; PlayerGeneral implements it.
/// </summary>
public interface IPlayer
{
    OwnedMonster monster { get; set; }

    GameObject monsterVisual { get; set; }
    Animator monsterAnimator { get; set; }
    List<Material> monsterMaterials { get; set; }
    Transform attackEffectIndicator { get; set; }
    Transform attackMeleeEffectSpot { get; set; }
    Transform statNumberEffectSpot { get; set; }

    List<FightActionAndCastable> delayedActions { get; set; }
    List<FightActionAndCastable> activeBuffs { get; set; }

    /// <summary>
    /// Only health has a setter here; attack, defence and luck are read-only through this
    /// interface.
    /// </summary>
    float currentHealth { get; set; }
    float currentAttack { get; }
    float currentDefence { get; }
    float currentLuck { get; }

    float ReceiveDamage(float attackMagnitude, bool isPercentage, bool isFromCurrent, float attackerCurrentAttack);
    float ReceiveHealth(float healMagnitude, bool isPercentage, bool isFromCurrent);

    int ability1_id { get; set; }
    int ability2_id { get; set; }
    int ability3_id { get; set; }

    /// <summary>
    /// Cooldowns pair by number with the ability ids above.
    /// </summary>
    int ability1_cd { get; set; }
    int ability2_cd { get; set; }
    int ability3_cd { get; set; }
}

/*
 * Counts fights in which the player collected at least bombsInOneFight bombs, one step per
 * qualifying fight, until progress reaches targetCount. UserEndedFight holds the logic; the
 * interface region exposes the base challenge's id, level, completion counts and feature set
 * through IActivateChallengeRandomly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PersistentDataStructures {

    public class ChallengeBombsCollectedInOneFight : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge {
        [ChallengeFieldID(fieldID: 42, isOptional: true,  editorSortValue: 42, fieldLabel: "")]
        [JsonProperty( PropertyName = "bombsInOneFight" )] public int bombsInOneFight  { get; set; }
        [ChallengeFieldID(fieldID: 41, isOptional: false, editorSortValue: 99, fieldLabel: "")]
        [JsonProperty( PropertyName = "chanceToGenerate")] public int chanceToGenerate { get; set; }
        
        [ChallengeFieldID(fieldID: 43, isOptional: true,  editorSortValue: 41, fieldLabel: "monster")]
        public int? userMonsterId { get; set; }
        
        
        
        public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions) {
            var result = new ChallengeEventResult();
            // A set monster filter rejects fights by other monsters with a fresh result that has
            // no flag set; null means any monster.
            if (userMonsterId != null && userMonsterId != playerMonster.monsterId) { return result; }
            // The threshold is inclusive and counted per fight: with bombsInOneFight 5, a fight
            // with exactly 5 bombs counts once, and one with 12 bombs still counts only once.
            if (!IsCompleted() && challengeFightActions.player1Info.bombsCollected >= bombsInOneFight) {
                progressCount++;
                result.wasUpdated = true;
                if (progressCount >= targetCount) {
                    // Clamping to targetCount means completion is reported once the count meets
                    // the target, with progress never left above it.
                    progressCount = targetCount;
                    result.wasCompleted = true;
                }
            }
            return result;
        }



        #region Interface.
        /// <summary>
        /// Explicit implementations that forward each IActivateChallengeRandomly member to the
        /// inherited member of the same name, so the interface reads and writes the same state.
        /// </summary>
        long IActivateChallengeRandomly.id                      { get { return this.id;                     } set { this.id =                     value; } }
        int IActivateChallengeRandomly.requiredLvl              { get { return this.requiredLvl;            } set { this.requiredLvl =            value; } }
        long IActivateChallengeRandomly.maxCompletionCount      { get { return this.maxCompletionCount;     } set { this.maxCompletionCount =     value; } }
        long IActivateChallengeRandomly.currentCompletionCount  { get { return this.currentCompletionCount; } set { this.currentCompletionCount = value; } }
        HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
        #endregion Interface.
    }

}

/*
 * Counts fights in which the player collected at least targetPercentage percent of the bombs
 * generated in that fight, one step per fight, until progress reaches targetCount. The percentage
 * is computed from player1Info in UserEndedFight; the interface region forwards the
 * random-activation members to the base challenge.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace PersistentDataStructures {

    public class ChallengeBombsCollectedInOneFightPercentage : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge {
        [ChallengeFieldID(fieldID: 41, isOptional: false, editorSortValue: 99, fieldLabel: "")]
        [JsonProperty( PropertyName = "chanceToGenerate")] public int    chanceToGenerate { get; set; }
        [ChallengeFieldID(fieldID: 42, isOptional: true,  editorSortValue: 42, fieldLabel: "")]
        [JsonProperty( PropertyName = "targetPercentage")] public double targetPercentage { get; set; }
        
        [ChallengeFieldID(fieldID: 43, isOptional: true,  editorSortValue: 41, fieldLabel: "monster")]
        public int? userMonsterId { get; set; }
        

        public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions) {
            var result = new ChallengeEventResult();
            // Fights by other monsters return a fresh result with no flag set when a monster
            // filter is set.
            if (userMonsterId != null && userMonsterId != playerMonster.monsterId) { return result; }
            // Percent is bombs collected times 100 over bombs generated, with the divisor floored
            // at 1 so a fight with no bombs generated does not divide by zero: 7 of 10 gives 70,
            // which meets a targetPercentage of 70.
            if (!IsCompleted() && (challengeFightActions.player1Info.bombsCollected * 100 / Mathf.Max(1, challengeFightActions.player1Info.bombsGenerated)) >= targetPercentage) {
                progressCount++;
                result.wasUpdated = true;    
                if (progressCount >= targetCount) {
                    // Progress stops at targetCount, and reaching it sets wasCompleted.
                    progressCount = targetCount;
                    result.wasCompleted = true;
                }
            }
            return result;
        }



        #region Interface.
        /// <summary>
        /// Each explicit member forwards to the inherited member of the same name.
        /// </summary>
        long IActivateChallengeRandomly.id                      { get { return this.id;                     } set { this.id =                     value; } }
        int IActivateChallengeRandomly.requiredLvl              { get { return this.requiredLvl;            } set { this.requiredLvl =            value; } }
        long IActivateChallengeRandomly.maxCompletionCount      { get { return this.maxCompletionCount;     } set { this.maxCompletionCount =     value; } }
        long IActivateChallengeRandomly.currentCompletionCount  { get { return this.currentCompletionCount; } set { this.currentCompletionCount = value; } }
        HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
        #endregion Interface.


    }

}

/*
 * Counts won fights that lasted no longer than targetMatchTimerInSeconds, one per fight, until
 * progress reaches targetCount. Duration is the fight's end time minus its start time; the
 * interface region forwards random-activation members to the base challenge.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class ChallengeDefeatInTime : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge {
        [ChallengeFieldID(fieldID: 41, isOptional: false, editorSortValue: 99, fieldLabel: "")]
        [JsonProperty(PropertyName = "chanceToGenerate")]       public int    chanceToGenerate       { get; set; }

        /// <summary>
        /// Nullable limit in seconds; while it is null, no fight counts toward this challenge.
        /// </summary>
        [ChallengeFieldID(fieldID: 42, isOptional: true, editorSortValue: 42, fieldLabel: "")]
        [JsonProperty(PropertyName = "targetMatchTimerInSeconds")]
        public float? targetMatchTimerInSeconds;
        
        [ChallengeFieldID(fieldID: 43, isOptional: true, editorSortValue: 41, fieldLabel: "monster")]
        public int? userMonsterId { get; set; }


        

        public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions) {
            var result = new ChallengeEventResult();
            // A set monster filter rejects fights by other monsters.
            if (userMonsterId != null && userMonsterId != playerMonster.monsterId) { return result; }
            if (playerWon && !IsCompleted()) {
                // Duration comes from the two timestamps in the fight info, in whole and
                // fractional seconds via TotalSeconds.
                var    timeDifference = challengeFightActions.fightEndTime.Subtract(challengeFightActions.fightStartTime);
                double fightTime      = timeDifference.TotalSeconds;
                // The limit is inclusive: with 45 seconds, a 45.0-second win counts and a
                // 45.2-second win does not; a null limit makes the check false.
                if (targetMatchTimerInSeconds != null && targetMatchTimerInSeconds >= fightTime) {
                    result.wasUpdated = true;
                    progressCount++;
                    if (progressCount >= targetCount) {                        
                        // Progress is clamped to targetCount once the target is met.
                        progressCount = targetCount;
                        result.wasCompleted = true;                        
                    }
                }
            }
            return result;
        }



        #region Interface.
        /// <summary>
        /// Explicit IActivateChallengeRandomly members forwarding to the inherited members of the
        /// same names.
        /// </summary>
        long IActivateChallengeRandomly.id                      { get { return this.id;                     } set { this.id =                     value; } }
        int IActivateChallengeRandomly.requiredLvl              { get { return this.requiredLvl;            } set { this.requiredLvl =            value; } }
        long IActivateChallengeRandomly.maxCompletionCount      { get { return this.maxCompletionCount;     } set { this.maxCompletionCount =     value; } }
        long IActivateChallengeRandomly.currentCompletionCount  { get { return this.currentCompletionCount; } set { this.currentCompletionCount = value; } }
        HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
        #endregion Interface.
    }

}

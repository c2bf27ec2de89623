/*
 * Counts won fights that ended inside a daily time window from startTime to endTime, one per
 * fight, until progress reaches targetCount. IsTimeBetween compares only the time of day of the
 * fight's end time, so the date is ignored; the interface region forwards random-activation
 * members to the base challenge.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PersistentDataStructures {

    public class ChallengeDefeatAtCertainHours : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge {
        [ChallengeFieldID(fieldID: 41, isOptional: false, editorSortValue: 99, fieldLabel: "")]
        [JsonProperty( PropertyName = "chanceToGenerate")] public int    chanceToGenerate { get; set; }
        
        [ChallengeFieldID(fieldID: 42, isOptional: true, editorSortValue: 42, fieldLabel: "")]
        [JsonProperty( PropertyName = "startTime")] public TimeSpan startTime;
        [ChallengeFieldID(fieldID: 43, isOptional: true, editorSortValue: 43, fieldLabel: "")]
        [JsonProperty( PropertyName = "endTime"  )] public TimeSpan endTime;

        [ChallengeFieldID(fieldID: 44, isOptional: true, editorSortValue: 41, fieldLabel: "monster")]
        public int? userMonsterId { get; set; }


        public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions) {
            var result = new ChallengeEventResult();
            // Fights by other monsters are rejected when the filter is set.
            if (userMonsterId != null && userMonsterId != playerMonster.monsterId) { return result; }
            if (IsTimeBetween(challengeFightActions.fightEndTime, startTime, endTime) && playerWon && !IsCompleted()) {
                result.wasUpdated = true;
                progressCount++;
                // Progress is capped at targetCount when a win inside the window completes the
                // challenge.
                if (progressCount >= targetCount) {
                    progressCount = targetCount;
                    result.wasCompleted = true;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Both bounds are inclusive. When start is before end the window is a plain range;
        /// otherwise it wraps past midnight and only times strictly between end and start fall
        /// outside: start 22:00 and end 02:00 accept 23:00 and 01:00 but reject 12:00. Equal start
        /// and end accept every time of day.
        /// </summary>
        bool IsTimeBetween(DateTime datetime, TimeSpan start, TimeSpan end) {
            TimeSpan now = datetime.TimeOfDay;
            if (start < end) { return start <= now && now <= end; } else { return !(end < now && now < start); }
        }
        
        #region Interface.
        long IActivateChallengeRandomly.id                      { get { return this.id;                     } set { this.id =                     value; } }
        int IActivateChallengeRandomly.requiredLvl              { get { return this.requiredLvl;            } set { this.requiredLvl =            value; } }
        long IActivateChallengeRandomly.maxCompletionCount      { get { return this.maxCompletionCount;     } set { this.maxCompletionCount =     value; } }
        long IActivateChallengeRandomly.currentCompletionCount  { get { return this.currentCompletionCount; } set { this.currentCompletionCount = value; } }
        HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
        #endregion Interface.
    }

}

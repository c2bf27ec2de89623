/*
 * Tracks a streak of won fights in which the player landed at least one critical hit on the enemy,
 * completing when the streak reaches targetCount. The streak lives in _progressNotMaxCount, which
 * progressCount exposes read-only, and is persisted under the "pn" key through the serialize and
 * deserialize overrides. Won fights with no critical hit reset the streak; lost fights are skipped
 * and leave it unchanged.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PersistentDataStructures {

    public class ChallengeCriticalDamageInRow : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge {
        /// <summary>
        /// Streak counter, kept out of default JSON and written by hand as "pn".
        /// </summary>
        [JsonIgnore] protected long _progressNotMaxCount;

        [ChallengeFieldID(fieldID: 41, isOptional: false, editorSortValue: 99, fieldLabel: ""       )]
        [JsonProperty( PropertyName = "chanceToGenerate")] public int chanceToGenerate { get; set; }

        [ChallengeFieldID(fieldID: 42, isOptional: true,  editorSortValue: 41, fieldLabel: "monster")]
        public int? userMonsterId { get; set; }

        /// <summary>
        /// The setter is empty, so any assignment to progressCount, wherever it is made, is
        /// discarded and only the streak field changes progress.
        /// </summary>
        public override long progressCount {
            get { return this._progressNotMaxCount; }
            set {}
        }

        protected override void SerializeProgressInternal(ref JsonTextWriter jsonWriter, ref JsonSerializer jsonSerializer, bool activeProgress) {
            base.SerializeProgressInternal(ref jsonWriter, ref jsonSerializer, activeProgress);
            // The streak is written only for active progress; otherwise only the base data is
            // saved.
            if (activeProgress) {
                jsonWriter.WritePropertyName("pn");
                jsonSerializer.Serialize(jsonWriter, this._progressNotMaxCount);
            }
        }

        protected override void DeserializeProgressInternal(ref JObject objectInfo) {
            base.DeserializeProgressInternal(ref objectInfo);
            JToken pn;
            // A missing or non-integer "pn" leaves the streak at its current value.
            if (objectInfo.TryGetValue("pn", out pn) && pn.Type == JTokenType.Integer) { this._progressNotMaxCount = (long)pn; }
        }

        public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions) {
            var result = new ChallengeEventResult();
            if (userMonsterId != null && userMonsterId != playerMonster.monsterId) { return result; }
            if (playerWon && !IsCompleted()) {
                // With targetCount 3: win with crits, win with crits, a loss, then win with crits
                // reaches 3 and completes; a win without crits anywhere in between drops the
                // streak back to 0.
                if (challengeFightActions.player1Info.criticalHitCount_enemy != 0) {
                    this._progressNotMaxCount++;
                } else {
                    this._progressNotMaxCount = 0;
                }
                result.wasUpdated = true;    
                if (_progressNotMaxCount >= targetCount) {
                    this._progressNotMaxCount = targetCount;
                    result.wasCompleted       = true;
                }
            }

            return result;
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

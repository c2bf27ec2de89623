/*
 * Sums the bombs the player collected across many fights into progressCount, capping it at
 * targetCount. Fights by other monsters are ignored when userMonsterId is set; the interface
 * region forwards random-activation members to the base challenge.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PersistentDataStructures {

    public class ChallengeBombsCollectedManyFights : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge {
        [ChallengeFieldID(fieldID: 41, isOptional: false, editorSortValue: 99, fieldLabel: ""       )]
        [JsonProperty( PropertyName = "chanceToGenerate")] public int    chanceToGenerate { get; set; }
        
        [ChallengeFieldID(fieldID: 42, isOptional: true,  editorSortValue: 41, fieldLabel: "monster")]
        public int? userMonsterId { get; set; }
        

        public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions) {
            var result = new ChallengeEventResult();
            if (userMonsterId != null && userMonsterId != playerMonster.monsterId) { return result; }
            if (!IsCompleted()) {
                // wasUpdated is set for every counted fight, even one where zero bombs were
                // collected and progress did not change.
                result.wasUpdated =  true;
                // The whole fight's bomb count is added: progress 15 plus 8 bombs gives 23.
                progressCount     += challengeFightActions.player1Info.bombsCollected;
                if (progressCount >= targetCount) {
                    // With targetCount 20, that 23 is clamped to 20 and the challenge reports
                    // completion.
                    progressCount       = targetCount;
                    result.wasCompleted = true;
                }
            }
            return result;
        }


        #region Interface.
        /// <summary>
        /// Explicit IActivateChallengeRandomly members that read and write the inherited members of
        /// the same names.
        /// </summary>
        long IActivateChallengeRandomly.id                      { get { return this.id;                     } set { this.id =                     value; } }
        int IActivateChallengeRandomly.requiredLvl              { get { return this.requiredLvl;            } set { this.requiredLvl =            value; } }
        long IActivateChallengeRandomly.maxCompletionCount      { get { return this.maxCompletionCount;     } set { this.maxCompletionCount =     value; } }
        long IActivateChallengeRandomly.currentCompletionCount  { get { return this.currentCompletionCount; } set { this.currentCompletionCount = value; } }
        HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
        #endregion Interface.
    }

}

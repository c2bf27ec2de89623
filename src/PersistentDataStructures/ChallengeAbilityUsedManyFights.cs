/*
 * Counts, across many fights, how often the player's monster cast one chosen ability, adding each
 * fight's cast count to progress until it reaches targetCount. UserEndedFight finds which of the
 * monster's three ability slots holds abilityId, reads that slot's cast amount from player1Info,
 * and caps progress at the target.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {

    public class ChallengeAbilityUsedManyFights : ChallengeSingle, IChallengeEventUserEndedFight, IMonsterChallenge {
        [ChallengeFieldID(fieldID: 41, isOptional: true, editorSortValue: 42, fieldLabel: "ability")]
        [JsonProperty( PropertyName = "abilityId")] public int abilityId;
        [ChallengeFieldID(fieldID: 42, isOptional: true, editorSortValue: 41, fieldLabel: "monster")]
        public int? userMonsterId { get; set; }


        public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions) {
            var result = new ChallengeEventResult();
            // When a monster filter is set, fights by any other monster return a fresh result with
            // no flag set; a null filter accepts every monster.
            if (userMonsterId != null && userMonsterId != playerMonster.monsterId) { return result; }
            if (!IsCompleted()) {
                // Check which ability is used.
                var abilityUsed = -1;
                // Slots are checked 1 to 3 and the first match wins; if none holds abilityId,
                // abilityUsed stays -1 and the switch adds nothing.
                if (playerMonster.ability1FinalId == abilityId)      { abilityUsed = 1; } 
                else if (playerMonster.ability2FinalId == abilityId) { abilityUsed = 2; } 
                else if (playerMonster.ability3FinalId == abilityId) { abilityUsed = 3; }

                // Get value used times in fight and add it to progress count.
                switch (abilityUsed) {
                    case 1: progressCount += challengeFightActions.player1Info.ability1CastAmount; result.wasUpdated = true; break;
                    case 2: progressCount += challengeFightActions.player1Info.ability2CastAmount; result.wasUpdated = true; break;
                    case 3: progressCount += challengeFightActions.player1Info.ability3CastAmount; result.wasUpdated = true; break;
                }

                // Check if completed.
                if (progressCount >= targetCount) {
                    // Progress stops at the target: with targetCount 10, progress 8 and 5 casts,
                    // the 13 becomes 10.
                    progressCount = targetCount;
                    result.wasCompleted = true;
                }
            }            
            return result;
        }
    }

}

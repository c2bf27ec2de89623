/*
 * Counts won fights in which the player's monster cast only the ability whose id is abilityId, one
 * per fight, until progress reaches targetCount. UserEndedFight finds which of the monster's three
 * slots holds that id, then requires the other two slots' cast amounts in player1Info to be zero.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {

    public class ChallengeUseJustOneAbility : ChallengeSingle, IChallengeEventUserEndedFight, IMonsterChallenge {
        [ChallengeFieldID(fieldID: 41, isOptional: true, editorSortValue: 42, fieldLabel: "ability")]
        [JsonProperty( PropertyName = "abilityNumber")] public int abilityId;
        [ChallengeFieldID(fieldID: 42, isOptional: true, editorSortValue: 41, fieldLabel: "monster")]
        public int? userMonsterId { get; set; }


        public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions) {
            var result = new ChallengeEventResult();
            if (userMonsterId != null && userMonsterId != playerMonster.monsterId) { return result; }
            if (playerWon && !IsCompleted()) {
                // Check which ability is used.
                var abilityUsed = -1;
                // The first matching slot wins; if no slot holds abilityId the switch matches no
                // case and progress is unchanged.
                if (playerMonster.ability1FinalId == abilityId)      { abilityUsed = 1; } 
                else if (playerMonster.ability2FinalId == abilityId) { abilityUsed = 2; } 
                else if (playerMonster.ability3FinalId == abilityId) { abilityUsed = 3; }

                // Count the fight only if the other abilities were not cast.
                switch (abilityUsed) {
                    // Casting the chosen ability is not required, only that slots 2 and 3 stayed
                    // unused: a win with zero casts of every ability still counts.
                    case 1: {
                        if (challengeFightActions.player1Info.ability2CastAmount == 0 && challengeFightActions.player1Info.ability3CastAmount == 0) {
                            progressCount++;
                            result.wasUpdated = true;
                        }
                        break;
                    }
                    case 2: {
                        if (challengeFightActions.player1Info.ability1CastAmount == 0 && challengeFightActions.player1Info.ability3CastAmount == 0) {
                            progressCount++;
                            result.wasUpdated = true;
                        }
                        break;
                    }
                    case 3: {
                        if (challengeFightActions.player1Info.ability1CastAmount == 0 && challengeFightActions.player1Info.ability2CastAmount == 0) {
                            progressCount++;
                            result.wasUpdated = true;
                        }
                        break;
                    }
                }

                // Check if completed.
                if (progressCount >= targetCount) {
                    progressCount = targetCount;
                    result.wasCompleted = true;
                }
            }
            return result;
        }
    }

}

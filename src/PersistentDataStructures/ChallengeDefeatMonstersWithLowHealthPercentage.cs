/*
 * Counts wins where the player's monster ends the fight with no more than a given percentage of
 * its starting maximum life, optionally for one chosen monster. UserEndedFight turns lifeOnEnd
 * into a percentage of maxLifeOnStart. Each qualifying win adds one to progress, which is capped
 * at targetCount.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PersistentDataStructures
{
	public class ChallengeDefeatMonstersWithLowHealthPercentage : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge
	{
		[ChallengeFieldID(41, false, 99, "")]
		[JsonProperty(PropertyName = "chanceToGenerate")]
		public int chanceToGenerate { get; set; }

		[ChallengeFieldID(42, true, 42, "")]
		[JsonProperty(PropertyName = "percentageOfLife")]
		public float maxPercentageRemainingLife;

		[ChallengeFieldID(43, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions)
		{
			ChallengeEventResult result = new ChallengeEventResult(false, false);
			if (!userMonsterId.HasValue || userMonsterId == playerMonster.monsterId)
			{
                // Multiplying by 100f first makes the division floating-point; for example, 30
                // life out of 120 gives 25, which passes when the bound is 25 or more.
                if (((challengeFightActions.player1Info.lifeOnEnd * 100f) / challengeFightActions.player1Info.maxLifeOnStart) <= maxPercentageRemainingLife && playerWon && !IsCompleted())
				{
					progressCount += 1;
					result.wasUpdated = true;
					// Reaching or passing targetCount clamps progress to it and reports
					// completion.
					if (progressCount >= targetCount)
					{
						progressCount = targetCount;
						result.wasCompleted = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// These forward straight to the base challenge's fields.
		/// </summary>
		long IActivateChallengeRandomly.id { get { return id; } set { id = value; } }
		int IActivateChallengeRandomly.requiredLvl { get { return requiredLvl; } set { requiredLvl = value; } }
		long IActivateChallengeRandomly.maxCompletionCount { get { return maxCompletionCount; } set { maxCompletionCount = value; } }
		long IActivateChallengeRandomly.currentCompletionCount { get { return currentCompletionCount; } set { currentCompletionCount = value; } }
		HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
	}
}

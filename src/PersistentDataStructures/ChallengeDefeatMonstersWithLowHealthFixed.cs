/*
 * Counts wins where the player's monster ended the fight with at most a fixed amount of life,
 * optionally only for one chosen monster. UserEndedFight reads lifeOnEnd from player1Info of the
 * fight info. Each qualifying win adds one to progress, which is capped at targetCount.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PersistentDataStructures
{
    public class ChallengeDefeatMonstersWithLowHealthFixed : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge
	{
		[ChallengeFieldID(41, false, 99, "")]
		[JsonProperty(PropertyName = "chanceToGenerate")]
		public int chanceToGenerate { get; set; }

		[ChallengeFieldID(42, true, 42, "")]
		[JsonProperty(PropertyName = "percentageOfLife")]
		public float remainingLife;

		[ChallengeFieldID(43, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions)
		{
            ChallengeEventResult result = new ChallengeEventResult(false, false);
			if (!userMonsterId.HasValue || userMonsterId == playerMonster.monsterId)
			{
                // challengeFightActions and its player1Info are read before playerWon is checked,
                // so they must be non-null on every call.
                if (challengeFightActions.player1Info.lifeOnEnd<=remainingLife && playerWon && !IsCompleted())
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

/*
 * Counts health restorations of the player's monsters, for a challenge that can be activated at
 * random. Each UserRestoredMonsterHealth call for the chosen monster, or for any monster when
 * userMonsterId is null, adds one to progress until the challenge is completed. The explicit
 * interface members forward to fields of the base challenge.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PersistentDataStructures
{
	public class ChallengeRestoreMonsterHealth : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserRestoredMonsterHealth, IMonsterChallenge
	{
		[ChallengeFieldID(41, false, 99, "")]
		[JsonProperty(PropertyName = "chanceToGenerate")]
		public int chanceToGenerate { get; set; }

		[ChallengeFieldID(42, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		public ChallengeEventResult UserRestoredMonsterHealth(OwnedMonster monster)
		{
			ChallengeEventResult result = new ChallengeEventResult(false, false);
			if (!userMonsterId.HasValue || userMonsterId == monster.monsterId)
			{
				if (!IsCompleted())
				{
					progressCount += 1;
					result.wasUpdated = true;
					// Progress is clamped to targetCount once it is reached, so the count never
					// reads above the target.
					if (progressCount >= targetCount)
					{
						progressCount = targetCount;
						result.wasCompleted = true;
					}
				}
			}
			return result;
		}
		long IActivateChallengeRandomly.id { get { return id; } set { id = value; } }
		int IActivateChallengeRandomly.requiredLvl { get { return requiredLvl; } set { requiredLvl = value; } }
		long IActivateChallengeRandomly.maxCompletionCount { get { return maxCompletionCount; } set { maxCompletionCount = value; } }
		long IActivateChallengeRandomly.currentCompletionCount { get { return currentCompletionCount; } set { currentCompletionCount = value; } }
		HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
	}
}

/*
 * Counts cookies used on the player's side during fights, either for one cookie id or for all
 * cookies. UserEndedFight reads the cookiesUsed map from player1Info and adds its values to
 * progress. Progress is capped at targetCount.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PersistentDataStructures
{
	public class ChallengeUseCookie : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge
	{
		[ChallengeFieldID(41, false, 99, "")]
		[JsonProperty(PropertyName = "chanceToGenerate")]
		public int chanceToGenerate { get; set; }

		[ChallengeFieldID(43, true, 42, "cookie")]
		[JsonProperty(PropertyName = "cookieID")]
		public int? cookieId;

		[ChallengeFieldID(42, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		public ChallengeUseCookie()
		{
		}

		public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions)
		{
			ChallengeEventResult result = new ChallengeEventResult(false, false);
			// -1 is used only when cookieId is null, and in that case the ContainsKey check is
			// short-circuited and never reads it.
			int cookieToSearchFor = cookieId.HasValue ? cookieId.Value : -1;
			// With a specific cookie set, fights in which that cookie was not used are skipped
			// entirely.
			if ((!userMonsterId.HasValue || userMonsterId == playerMonster.monsterId) && (!cookieId.HasValue || challengeFightActions.player1Info.cookiesUsed.ContainsKey(cookieToSearchFor)) && !IsCompleted())
			{
				bool updated = false;
				if (cookieId.HasValue)
				{
					progressCount += challengeFightActions.player1Info.cookiesUsed[cookieToSearchFor];
					updated = true;
				}
				else
				{
					// Sums the counts of all cookie ids; for example, {3: 2, 7: 1} adds 3. An
					// empty map leaves updated false, so the result is not marked as updated.
					foreach (KeyValuePair<int, int> cookiePack in challengeFightActions.player1Info.cookiesUsed)
					{
						progressCount += cookiePack.Value;
						updated = true;
					}
				}
				if (updated)
					result.wasUpdated = true;
				// Reaching or passing targetCount clamps progress to it and reports completion.
				if (progressCount >= targetCount)
				{
					progressCount = targetCount;
					result.wasCompleted = true;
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

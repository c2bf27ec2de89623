/*
 * Counts monster purchases. Each UserBoughtNewMonster call for the chosen monster, or for any
 * monster when userMonsterId is null, adds one until the challenge is complete, and completion is
 * reported when the count equals targetCount exactly.
 */
namespace PersistentDataStructures
{
	public class ChallengeHireMonster : ChallengeSingle, IChallengeEventUserBoughtNewMonster, IMonsterChallenge
	{
		[ChallengeFieldID(41, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		public ChallengeHireMonster()
		{
		}

		public ChallengeEventResult UserBoughtNewMonster(OwnedMonster monster)
		{
			ChallengeEventResult result = new ChallengeEventResult(false, false);
			if (!userMonsterId.HasValue || userMonsterId == monster.monsterId)
			{
				if (!IsCompleted())
				{
					progressCount += 1;
					result.wasUpdated = true;
					result.wasCompleted = (progressCount == targetCount);
				}
			}
			return result;
		}
	}
}

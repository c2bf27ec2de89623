/*
 * Reports the user's total experience points as the local leaderboard score string.
 */
using UnityEngine;

public class ExperienceLocalLeaderboardImplementation : LocalLeaderboardAbstractImplementation
{
	public override string GetScore()
	{
		return AllPersistentInfo.instance.userInfo.totalUserXp.ToString();
	}
}

using UnityEngine;

/// <summary>
/// This class should help in accomodate MonsterTracker's local leaders
/// in particular categories.
/// All subclasses should believe on concrete games's localleaderboardabstractimplementation
/// </summary>
public class FightWonLocalLeaderboardImplementation : LocalLeaderboardAbstractImplementation
{
	/// <summary>
	/// Reports the player's lifetime count of won fights as the leaderboard score, formatted as
	/// plain text.
	/// </summary>
	public override string GetScore()
	{
		return AllPersistentInfo.instance.userInfo.totalWonFights.ToString();
	}
}

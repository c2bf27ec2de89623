using ixreLia;

/// <summary>
/// The game's leaderboards on the social platform: a global board per kind and one per region
/// beside it, and the scores the player sends to them.
/// </summary>
public static class SocialPlatformLeaderboards
{
	public enum LeaderboardType
	{
		monstersDefeated,
		experience
	}

	public static string leaderboard_monsters_defeated = "leaderboard_monsters_defeated";
	public static string leaderboard_experience = "leaderboard_experience";

	/// <summary>
	/// The regional board of a global one; empty when the region is unknown.
	/// </summary>
	public static string GetRegionLeaderboardID(string globalLeaderboardId, string region)
	{
		if (string.IsNullOrEmpty(globalLeaderboardId) || string.IsNullOrEmpty(region))
		{
			return string.Empty;
		}
		return globalLeaderboardId + "_" + region.ToLowerInvariant();
	}

	/// <summary>
	/// Posts the player's won fights and total experience to the global and/or regional boards.
	/// </summary>
	public static void SendAllScores(bool global, bool regional)
	{
		if (!SocialPlatformManager.IsLoggedIn())
		{
			return;
		}
		PersistentDataStructures.UserInfo userInfo = AllPersistentInfo.instance.userInfo;
		SendScore(userInfo.totalWonFights, leaderboard_monsters_defeated, userInfo.region, global, regional);
		SendScore((int)userInfo.totalUserXp, leaderboard_experience, userInfo.region, global, regional);
	}

	private static void SendScore(int score, string globalLeaderboardId, string region, bool global, bool regional)
	{
		if (global)
		{
			SocialPlatformManager.PostScore(score, globalLeaderboardId);
		}
		string regionLeaderboardId = GetRegionLeaderboardID(globalLeaderboardId, region);
		if (regional && regionLeaderboardId != string.Empty)
		{
			SocialPlatformManager.PostScore(score, regionLeaderboardId);
		}
	}
}

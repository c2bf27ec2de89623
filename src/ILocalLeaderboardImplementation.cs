/// <summary>
/// Score source for the local player's row on a leaderboard.
/// </summary>
public interface ILocalLeaderboardImplementation
{
	string GetScore();
}

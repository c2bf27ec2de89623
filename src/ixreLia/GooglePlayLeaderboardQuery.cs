/*
 * Holds the arguments of a leaderboard request so it can be run later. The first-page item keeps
 * the leaderboard ID, the row count, whether to start at the top scores, and the user and time
 * scopes. The page-turn item keeps only the ID, the row count and needNextPage.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace ixreLia {
	/// <summary>
	/// A queued first-page leaderboard request of GooglePlayManager.
	/// </summary>
	public class GooglePlayLeaderboardQueryInitialItem {
		public string leaderboardID;
		public bool topScores;
		public int rowCount;
		public UserScope userScope;
		public TimeScope timeScope;
		/// <summary>
		/// Both items take a callback of the same type, so one handler can serve either kind of
		/// request.
		/// </summary>
		public Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback;

		/// <summary>
		/// Copies every argument as given, with no checks.
		/// </summary>
		public GooglePlayLeaderboardQueryInitialItem(string leaderboardID, bool topScores, int rowCount, UserScope userScope, TimeScope timeScope, Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback) {
			this.leaderboardID = leaderboardID;
			this.topScores = topScores;
			this.rowCount = rowCount;
			this.userScope = userScope;
			this.timeScope = timeScope;
			this.leaderboardScoreDataCallback = leaderboardScoreDataCallback;
		}
	}

	/// <summary>
	/// A queued page-turn request of GooglePlayManager.
	/// </summary>
	public class GooglePlayLeaderboardQueryNextItem {
		public string leaderboardID;
		public int rowCount;
		public bool needNextPage;
		public Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback;

		public GooglePlayLeaderboardQueryNextItem(string leaderboardID, int rowCount, bool needNextPage, Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback) {
			this.leaderboardID = leaderboardID;
			this.rowCount = rowCount;
			this.needNextPage = needNextPage;
			this.leaderboardScoreDataCallback = leaderboardScoreDataCallback;
		}
	}
}

// Stand-in for the Unity engine: Social and SocialPlatforms (a local platform with nobody signed in)
using System;

namespace UnityEngine.SocialPlatforms {
	/// <summary>
	/// Local never signs anyone in. Every report or load hands its callback false or an empty
	/// array, and the UI calls only log a message, so no score or achievement is kept.
	/// </summary>
	public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }
	public enum UserScope { Global = 0, FriendsOnly = 1 }
	public enum UserState { Online = 0, Offline = 3 }

	public interface IAchievement { }
	public interface IAchievementDescription { }
	public interface ILeaderboard { }
	public interface IScore {
		int rank { get; }
		string formattedValue { get; }
		string userID { get; }
	}
	public interface IUserProfile {
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}
	public interface ILocalUser : IUserProfile {
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}
	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void Authenticate(ILocalUser user, Action<bool, string> callback);
		void LoadFriends(ILocalUser user, Action<bool> callback);
		void LoadScores(ILeaderboard board, Action<bool> callback);
		bool GetLoading(ILeaderboard board);
	}

	// The platform of a device with no game service account: signing in fails, nothing is stored.
	public class Local : ISocialPlatform {
		class LocalUser : ILocalUser {
			readonly Local platform;
			public LocalUser(Local platform) { this.platform = platform; }
			public string userName { get { return "Nobody"; } }
			public string id { get { return "0"; } }
			public bool isFriend { get { return false; } }
			public UserState state { get { return UserState.Offline; } }
			public Texture2D image { get { return null; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }
			public bool authenticated { get { return false; } }
			public bool underage { get { return false; } }
			public void Authenticate(Action<bool> callback) { platform.Authenticate(this, callback); }
			public void Authenticate(Action<bool, string> callback) { platform.Authenticate(this, callback); }
			public void LoadFriends(Action<bool> callback) { platform.LoadFriends(this, callback); }
		}
		class Leaderboard : ILeaderboard { }
		class Achievement : IAchievement { }

		readonly LocalUser user;
		public Local() { user = new LocalUser(this); }
		public ILocalUser localUser { get { return user; } }
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback?.Invoke(new IUserProfile[0]); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback?.Invoke(new IAchievementDescription[0]); }
		public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
		public IAchievement CreateAchievement() { return new Achievement(); }
		public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
		public void LoadScores(string leaderboardID, Action<IScore[]> callback) { callback?.Invoke(new IScore[0]); }
		public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }
		public void ShowAchievementsUI() { Debug.Log("Social: ShowAchievementsUI (no user signed in)"); }
		public void ShowLeaderboardUI() { Debug.Log("Social: ShowLeaderboardUI (no user signed in)"); }
		public void Authenticate(ILocalUser user, Action<bool> callback) { callback?.Invoke(false); }
		public void Authenticate(ILocalUser user, Action<bool, string> callback) { callback?.Invoke(false, "No game service account on this device."); }
		public void LoadFriends(ILocalUser user, Action<bool> callback) { callback?.Invoke(false); }
		public void LoadScores(ILeaderboard board, Action<bool> callback) { callback?.Invoke(false); }
		public bool GetLoading(ILeaderboard board) { return false; }
	}
}

namespace UnityEngine {
	using UnityEngine.SocialPlatforms;

	/// <summary>
	/// Unlike Unity's Social, only localUser, LoadUsers and ShowLeaderboardUI are forwarded here,
	/// so other calls must go through Active.
	/// </summary>
	public static class Social {
		static ISocialPlatform active;
		public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}

/*
 * Social sign-in and leaderboard calls go through two static facades with the same method set.
 * SocialPlatformManager hands each call straight to GooglePlayManager. SocialPlatformManager_Fake
 * answers the same calls locally and synchronously, with results driven by the
 * emulateSomeSuccessess flag. Its state is a single FakeSocialPlatform held in _platform. Init
 * must run first: until then Login reports false, IsLoggedIn returns false and Logout does
 * nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace ixreLia
{
	/// <summary>
	/// Each member passes its arguments unchanged to the GooglePlayManager method of the same name
	/// and returns its result, with no checks or state of its own.
	/// </summary>
	public static class SocialPlatformManager {
	    /// <summary>
	    /// The values are explicit and there is no 0 member, so default(SocialPlatform) is 0, which
	    /// matches no named value; compare against None rather than default.
	    /// </summary>
	    public enum SocialPlatform {
	        None = -1,
	        Facebook = 1,
	        GooglePlay = 2,
	        GameCenter = 3
	    }
	    
		public static SocialPlatform Platform()
		{
			return GooglePlayManager.Platform();
		}
		
		public static void Init() { GooglePlayManager.Init(); }
		
		public static bool IsLoggedIn() { return GooglePlayManager.IsLoggedIn(); }
		
		public static void Login(Action<bool> callbackAfterLogin) { GooglePlayManager.Login(callbackAfterLogin); }
		
		public static void Logout() { GooglePlayManager.Logout(); }
		
		public static void GetPlayerEmail(Action<bool, string> callbackWithEmail) { GooglePlayManager.GetPlayerEmail (callbackWithEmail); }

		public static void GetFriends(Action<IUserProfile[]> friendAcquiredCallback) { GooglePlayManager.GetFriends(friendAcquiredCallback); }
		
		public static void PostScore(int score, string globalLeaderboardID) { GooglePlayManager.PostScore(score, globalLeaderboardID); }
		
		public static void ShowLeaderboardUI(string leaderboardID = null) { GooglePlayManager.ShowLeaderboardUI(leaderboardID); }

		/// <summary>
		/// The fake version fills this callback shape with (null, null, 0, false, false), so
		/// callers must accept a null score array.
		/// </summary>
		public static void GetScores(string leaderboardID, bool topScores, int rowCount, UserScope userScope, TimeScope timeScope, Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback) {
			GooglePlayManager.GetScores(leaderboardID, topScores, rowCount, userScope, timeScope, leaderboardScoreDataCallback);
		}

		public static void GetNextScorePage(string leaderboardID, int rowCount, bool needNextPage, Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback) {
			GooglePlayManager.GetNextScorePage(leaderboardID, rowCount, needNextPage, leaderboardScoreDataCallback);
		}
		
		//! Get users that correspond to list of user IDs
		public static void GetUsersForScores(IScore[] scores, Action<Dictionary<IScore, IUserProfile>> callbackOnUserAcquired) {
			GooglePlayManager.GetUsersForScores(scores, callbackOnUserAcquired);
		}

		public static bool IsNextPageAvailable(string leaderboardID)
		{
			return GooglePlayManager.IsNextPageAvailable(leaderboardID);
		}

		public static bool IsPreviousPageAvailable(string leaderboardID)
		{
			return GooglePlayManager.IsPreviousPageAvailable(leaderboardID);
		}
	}
	
	//! Fake social platform (Facebook or GooglePlay) class to test UIs and various settings for social platforms without Internet or platform SDK services
	public static class SocialPlatformManager_Fake {
		//! emulate that syndicate operations report success or failure
		public static bool emulateSomeSuccessess = true;
		
		//! fill in user information for social platform
		public static string fakeUserSocialId = "lololo_feikas";
		public static string fakeUserName = "Vardenis Pavardenis";
		
		//! emulate specific platform on PC
		public static SocialPlatformManager.SocialPlatform fakePlatform = SocialPlatformManager.SocialPlatform.GooglePlay;
		
		/// <summary>
		/// userName and id read the static fake fields on every get, so changing fakeUserName after
		/// Init also changes what an existing user returns. The private setters are empty, so
		/// nothing can overwrite these values. isFriend is always true and state is always Online.
		/// </summary>
		private class FakeLocalUser : IUserProfile, ILocalUser {
			private FakeSocialPlatform _socialPlatform;
			public FakeLocalUser(FakeSocialPlatform socialPlatform) { _socialPlatform = socialPlatform; }
			
			public string userName {
				get { return fakeUserName; }
				private set { }
			}
			
			public string id {
				get { return fakeUserSocialId; }
				private set { }
			}
			
			public bool isFriend {
				get { return true; }
				private set { }
			}

			public UserState state {
				get { return UserState.Online; }
				private set { }
			}

			public Texture2D image { get; private set; }

			/// <summary>
			/// Forwards to the owning platform; with no platform, the callback gets false at once.
			/// </summary>
			public void Authenticate(Action<bool> callback) {
				if (_socialPlatform != null) {
					_socialPlatform.Authenticate(callback);
				} else {
					if (callback != null) {
						callback(false);
					}
				}
			}

			public void Authenticate(Action<bool, string> callback) {
				if (_socialPlatform != null) {
					_socialPlatform.Authenticate(callback);
				} else {
					if (callback != null) {
						callback(false, string.Empty);
					}
				}
			}

			/// <summary>
			/// Always reports failure, and friends is never assigned, so it stays null.
			/// </summary>
			public void LoadFriends(Action<bool> callback) {
				if (callback != null) {
					callback(false);
				}
			}

			public IUserProfile[] friends { get; private set; }

			/// <summary>
			/// Mirrors the platform's isSignedIn, so Login and Logout change this value.
			/// </summary>
			public bool authenticated {
				get { return _socialPlatform.isSignedIn; }
				private set { }
			}

			public bool underage { get; private set; }
		}
		
	    /// <summary>
	    /// Every callback runs before the method returns, so callers see the result synchronously.
	    /// The Load* calls pass null, and the Report* calls pass emulateSomeSuccessess.
	    /// </summary>
	    private class FakeSocialPlatform : ISocialPlatform {
			public bool isSignedIn = false;
			
			/// <summary>
			/// localUser has a private setter and starts null, so the check is true here; the user
			/// is bound to this platform so its authenticated property follows isSignedIn.
			/// </summary>
			public FakeSocialPlatform() {
				if (localUser == null) {
					localUser = new FakeLocalUser(this);
				}
			}
			
			public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) {
				if (callback != null) {
					callback(null);
				}
			}
			
			public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
				if (callback != null) {
					callback(emulateSomeSuccessess);
				}
			}
			
			public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) {
				if (callback != null) {
					callback(null);
				}
			}
			
			public void LoadAchievements(Action<IAchievement[]> callback) {
				if (callback != null) {
					callback(null);
				}
			}
			
			public IAchievement CreateAchievement() {
				return null;
			}
			
			public void ReportScore(long score, string board, Action<bool> callback) {
				if (callback != null) {
					callback(emulateSomeSuccessess);
				}
			}
			
			public void LoadScores(string leaderboardID, Action<IScore[]> callback) {
				if (callback != null) {
					callback(null);
				}
			}
			
			public ILeaderboard CreateLeaderboard() {
				return null;
			}
			
			public void ShowAchievementsUI() {
				
			}

			public void ShowLeaderboardUI() {
				
			}
			
			/// <summary>
			/// The ILocalUser argument is ignored; the platform always authenticates its own local
			/// user.
			/// </summary>
			public void Authenticate(ILocalUser unused, Action<bool> callback) {
				Authenticate(callback);
			}
			
			public void Authenticate(ILocalUser unused, Action<bool, string> callback) {
				Authenticate(callback);
			}

			/// <summary>
			/// isSignedIn is only ever set to true here, never cleared. Example: with the flag
			/// true, Login reports true; set the flag false and log in again, and it still reports
			/// true because the earlier sign-in persists. Only SignOut resets it, after which a
			/// login with the flag false reports false.
			/// </summary>
			public void Authenticate(Action<bool> callback) {
				if (localUser == null) {
					localUser = new FakeLocalUser(this);
				}

				if (emulateSomeSuccessess) {
					isSignedIn = true;
				}

				if (callback != null) {
					callback(isSignedIn);
				}
			}
			
			/// <summary>
			/// Same rule as the one-argument overload; the message string is always empty.
			/// </summary>
			public void Authenticate(Action<bool, string> callback) {
				if (localUser == null) {
					localUser = new FakeLocalUser(this);
				}
				
				if (emulateSomeSuccessess) {
					isSignedIn = true;
				} 
				
				if (callback != null) {
					callback(isSignedIn, string.Empty);
				}
			}

			/// <summary>
			/// Only clears the flag; the local user object is kept for later logins.
			/// </summary>
			public void SignOut() {
				isSignedIn = false;
			}

			public void LoadFriends(ILocalUser user, Action<bool> callback) {
				if (callback != null) {
					callback(emulateSomeSuccessess);
				}
			}

#pragma warning disable 618
			/// <summary>
			/// Warning 618 is suppressed around these obsolete ISocialPlatform members, which must
			/// still be implemented.
			/// </summary>
			public void LoadScores(ILeaderboard board, Action<bool> callback) {
				if (callback != null) {
					callback(emulateSomeSuccessess);
				}
			}

			public bool GetLoading(ILeaderboard board) {
				return false;
			}
#pragma warning restore 618

			public ILocalUser localUser { get; private set; }
		}

		
		/// <summary>
		/// Shared by every static method below; null until Init.
		/// </summary>
		private static FakeSocialPlatform _platform;
		
		/// <summary>
		/// Always reports None, whatever fakePlatform holds.
		/// </summary>
		public static SocialPlatformManager.SocialPlatform Platform()
		{
			return SocialPlatformManager.SocialPlatform.None;
		}
		
		/// <summary>
		/// Repeated calls reuse the existing platform but reassign Social.Active each time, so
		/// calling Init again reinstalls it if another platform took its place.
		/// </summary>
		public static void Init()
		{
			if (_platform == null) {
				_platform = new FakeSocialPlatform();
			}
			
			Social.Active = _platform;
		}

	    /// <summary>
	    /// Returns false before Init; after that it follows isSignedIn through the local user.
	    /// </summary>
	    public static bool IsLoggedIn() { return _platform != null && _platform.localUser.authenticated; }
		
		/// <summary>
		/// Before Init the callback gets false and no platform is created.
		/// </summary>
		public static void Login(Action<bool> callbackAfterLogin) {
			if(_platform != null) {
				_platform.Authenticate(callbackAfterLogin);
			} else {
				if (callbackAfterLogin != null) callbackAfterLogin(false);
			}
		}

		public static void Logout() {
			if (_platform != null) {
				_platform.SignOut();
			}
		}

	    /// <summary>
	    /// The callback always receives null stats.
	    /// </summary>
	    public static void GetBasicPlayerStats(Action<GooglePlayGames.BasicApi.PlayerStats> playerStatsCallback)
		{
			//! no real plaform so no player stats avaialble
	    	if (playerStatsCallback != null) playerStatsCallback(null);
	    }	    
		
		//! SocialPlatformManager must have emulateSomeSuccessess == true to return email... tricky, however works same GooglePlayManager (that returns null)
		public static void GetPlayerEmail(Action<bool, string> callbackWithEmail) {
			// The success flag is true only when signed in and emulateSomeSuccessess is set; the
			// email argument is always null.
			if (callbackWithEmail != null) callbackWithEmail(IsLoggedIn() && emulateSomeSuccessess, null);
		}

		public static void GetFriends(Action<IUserProfile[]> friendAcquiredCallback) {
			if (friendAcquiredCallback != null) friendAcquiredCallback(null);
		}
		
		public static void PostScore(int score, string leaderboardID) {
			return;
		}
		
		private static void FetchFix(string leaderboardID, int tryCounter) {
			return;
			}
		
		public static void ShowLeaderboardUI(string leaderboardID = null)
		{
		}
		
		/// <summary>
		/// All arguments are ignored, and the callback gets no scores, a zero count and both flags
		/// false.
		/// </summary>
		public static void GetScores(string leaderboardID, bool topScores, int rowCount, UserScope userScope, TimeScope timeScope, Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback) {
			if (leaderboardScoreDataCallback != null) {
				leaderboardScoreDataCallback(null, null, 0, false, false);
			}
		}

		public static void GetNextScorePage(string leaderboardID, int rowCount, bool needNextPage, Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback) {
			if (leaderboardScoreDataCallback != null) {
				leaderboardScoreDataCallback(null, null, 0, false, false);
			}
		}
		
		//! Get users that correspond to list of user IDs
		public static void GetUsersForScores(IScore[] scores, Action<Dictionary<IScore, IUserProfile>> callbackOnUserAcquired) {
			// The callback gets a new empty dictionary rather than null, so callers can iterate it
			// without a null check.
			var dict = new Dictionary<IScore,IUserProfile>();
			
			if (callbackOnUserAcquired != null) callbackOnUserAcquired(dict);
		}
		
		private static IUserProfile FindUser(IUserProfile[] users, string userID) {
			return null;
		}

		/// <summary>
		/// With no stored pages, both paging checks return false for any leaderboard ID.
		/// </summary>
		public static bool IsNextPageAvailable(string leaderboardID)
		{
			return false;
		}

		public static bool IsPreviousPageAvailable(string leaderboardID)
		{
			return false;
		}
	}
}

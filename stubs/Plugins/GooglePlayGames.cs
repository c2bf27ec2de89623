// Stand-in for the Google Play Games plugin: activation works, nobody can sign in, so there are no friends, scores or stats.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesUserProfile : IUserProfile
    {
        public string userName { get { return ""; } }
        public string id { get { return ""; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return UserState.Offline; } }
        public Texture2D image { get { return null; } }
    }

    /// <summary>
    /// The device's Play Games user: never authenticated here.
    /// </summary>
    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }

        public void Authenticate(Action<bool> callback)
        {
            PlayGamesPlatform.Instance.Authenticate(this, callback);
        }

        public void Authenticate(Action<bool, string> callback)
        {
            PlayGamesPlatform.Instance.Authenticate(this, callback);
        }

        public void LoadFriends(Action<bool> callback)
        {
            PlayGamesPlatform.Instance.LoadFriends(this, callback);
        }

        public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            // Always answers SignInRequired with empty stats and makes no request, whereas the
            // plugin fetches the stats of a signed-in player.
            if (callback != null) callback(CommonStatusCodes.SignInRequired, new PlayerStats());
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        const string NotSignedIn = "Play Games services are not available: not signed in";

        static PlayGamesPlatform _instance;
        readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null) _instance = new PlayGamesPlatform();
                return _instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            // Ignores the configuration, which the plugin keeps for its client; here it only
            // replaces the shared instance with a new one.
            _instance = new PlayGamesPlatform();
        }

        /// <summary>Makes Social.* calls go to this platform.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return _localUser; } }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            Debug.Log(NotSignedIn);
            // Fails at once without trying to sign in, so the callback always gets false.
            if (callback != null) callback(false);
        }

        public void Authenticate(ILocalUser user, Action<bool, string> callback)
        {
            Debug.Log(NotSignedIn);
            if (callback != null) callback(false, NotSignedIn);
        }

        public void SignOut()
        {
            // Only logs, since there is no session to end.
            Debug.Log("Play Games: signed out");
        }

        public string GetUserEmail()
        {
            return null;
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public IUserProfile[] GetFriends()
        {
            return new IUserProfile[0];
        }

        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            if (callback != null) callback(new IUserProfile[0]);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log(NotSignedIn + "; score " + score + " for " + board + " not posted");
            if (callback != null) callback(false);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void LoadScores(string leaderboardId, Action<IScore[]> callback)
        {
            if (callback != null) callback(new IScore[0]);
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, DataSourceType dataSource, Action<LeaderboardScoreData> callback)
        {
            // Answers NotAuthorized with no scores and no page tokens, so a caller paging on with
            // LoadMoreScores never gets a token to continue from.
            if (callback != null) callback(new LeaderboardScoreData(ResponseStatus.NotAuthorized));
        }

        public void LoadMoreScores(ScorePageToken token, int rowCount, Action<LeaderboardScoreData> callback)
        {
            if (callback != null) callback(new LeaderboardScoreData(ResponseStatus.NotAuthorized));
        }

        public bool GetLoading(ILeaderboard board)
        {
            return false;
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            if (callback != null) callback(new IAchievementDescription[0]);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (callback != null) callback(new IAchievement[0]);
        }

        public IAchievement CreateAchievement()
        {
            // Like CreateLeaderboard below, returns null where the plugin hands back a new empty
            // object, so using any member of the result throws NullReferenceException.
            return null;
        }

        public ILeaderboard CreateLeaderboard()
        {
            return null;
        }

        public void ShowAchievementsUI()
        {
            // Only logs, where the plugin shows its native achievements screen.
            Debug.Log(NotSignedIn);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log(NotSignedIn);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log(NotSignedIn + "; leaderboard " + leaderboardId + " not shown");
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4
    }

    public enum DataSourceType
    {
        CACHE_OR_NETWORK,
        NETWORK_ONLY
    }

    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        InternalError = -2,
        NotAuthorized = -3,
        Timeout = -5
    }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public class PlayerStats
    {
    }

    public class ScorePageToken
    {
    }

    /// <summary>
    /// One page of a leaderboard; the stand-in only answers pages that hold no scores and carry the failure status.
    /// </summary>
    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData(ResponseStatus status)
        {
            Status = status;
            Scores = new IScore[0];
        }

        public bool Valid { get { return Status == ResponseStatus.Success || Status == ResponseStatus.SuccessWithStale; } }
        public ResponseStatus Status { get; internal set; }
        public ulong ApproximateCount { get; internal set; }
        public string Title { get; internal set; }
        public IScore[] Scores { get; internal set; }
        public ScorePageToken PrevPageToken { get; internal set; }
        public ScorePageToken NextPageToken { get; internal set; }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>Saved games are not used; the namespace is only imported.</summary>
    internal static class SavedGameNamespace { }
}

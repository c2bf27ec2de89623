/*
 * Wraps the Google Play Games plugin in static calls for sign-in, player queries and leaderboards.
 * Init must run before any leaderboard load, because it creates the page cache that the load
 * callbacks write into. GetScores and GetNextScorePage each run through their own single-flight
 * queue, and each load's callback starts that queue's next request. Each good page is stored per
 * leaderboard ID. Page turns and the page-availability checks read their tokens from that stored
 * page.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace ixreLia
{
    public static class GooglePlayManager
    {
        /// <summary>
        /// Last good page loaded for each leaderboard ID; it supplies the next and previous tokens
        /// for page turns. Init creates it, and only load callbacks write to it.
        /// </summary>
        static private Dictionary<string, LeaderboardScoreData> _leaderboards;

        /// <summary>
        /// Page-turn requests waiting in arrival order. currentQueryItem is non-null while one
        /// page-turn load is in flight, and new requests wait here until that load's callback takes
        /// them off the front.
        /// </summary>
        static List<GooglePlayLeaderboardQueryNextItem> googlePlayLeaderboardQuery = new List<GooglePlayLeaderboardQueryNextItem>();
        static GooglePlayLeaderboardQueryNextItem currentQueryItem = null;

        /// <summary>
        /// Same scheme for GetScores, kept apart from the page-turn queue, so a first-page load and
        /// a page turn can be in flight at the same time.
        /// </summary>
        static List<GooglePlayLeaderboardQueryInitialItem> googlePlayLeaderboardInitQuery = new List<GooglePlayLeaderboardQueryInitialItem>();
        static GooglePlayLeaderboardQueryInitialItem currentInitQueryItem = null;

        public static SocialPlatformManager.SocialPlatform Platform()
        {
            return SocialPlatformManager.SocialPlatform.GooglePlay;
        }
        public static void Init()
        {
            // Default configuration with no extra options. InitializeInstance has to come before
            // Activate, which makes the plugin the provider behind the Social API calls used
            // below.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);

            // Pages already cached survive a repeated Init; only the two pending-request queues
            // are emptied further down.
            if (_leaderboards == null) {
                _leaderboards = new Dictionary<string, LeaderboardScoreData>();
            }

            PlayGamesPlatform.DebugLogEnabled = false;

            PlayGamesPlatform.Activate();

            if (googlePlayLeaderboardQuery == null)
            {
                googlePlayLeaderboardQuery = new List<GooglePlayLeaderboardQueryNextItem>();
            } else
            {
                googlePlayLeaderboardQuery.Clear();
            }

            if (googlePlayLeaderboardInitQuery == null)
            {
                googlePlayLeaderboardInitQuery = new List<GooglePlayLeaderboardQueryInitialItem>();
            }
            else
            {
                googlePlayLeaderboardInitQuery.Clear();
            }
        }
        public static bool IsLoggedIn()
        {
            if (Social.localUser != null && Social.localUser.authenticated == true)
            {
                return true;
            }
            return false;
        }
        public static void Login(Action<bool> callbackAfterLogin)
        {
            // The caller's callback gets the authentication result unchanged; with a null
            // callback, sign-in still runs but reports nothing.
            Social.localUser.Authenticate((bool success) => {
                if (callbackAfterLogin != null)
                {
                    callbackAfterLogin(success);
                }
            });
        }
        public static void Logout()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        #region Queries
        public static void GetBasicPlayerStats(Action<PlayerStats> playerStatsCallback)
        {
            ((PlayGamesLocalUser)Social.localUser).GetStats((CommonStatusCodes rc, PlayerStats stats) => {
                // Status codes at or below Success count as success. For any other code the
                // callback is never invoked, so the caller gets no failure report.
                if (rc <= CommonStatusCodes.Success)
                {
                    if (playerStatsCallback != null)
                    {
                        playerStatsCallback(stats);
                    }
                }
            });
        }
        public static void GetPlayerEmail(Action<bool, string> callbackWithEmail)
        {
            // The email is read synchronously and always passed on with true, whatever
            // GetUserEmail returned.
            string verificationEmail = PlayGamesPlatform.Instance.GetUserEmail();
            if (callbackWithEmail != null)
            {
                callbackWithEmail(true, verificationEmail);
            }
        }
        public static void GetFriends(Action<IUserProfile[]> friendAcquiredCallback)
        {
            // load all friends
            PlayGamesPlatform.Instance.LoadFriends(Social.localUser, (bool success) => {
                // On success the friend list is read from the plugin once loading finishes; on
                // failure the callback receives null, not an empty array.
                if (success == true)
                {
                    if (friendAcquiredCallback != null)
                    {
                        friendAcquiredCallback(PlayGamesPlatform.Instance.GetFriends());
                    }
                }
                else
                {
                    if (friendAcquiredCallback != null)
                    {
                        friendAcquiredCallback(null);
                    }
                }
            });
        }
        #endregion
        #region Score Handling
        public static void PostScore(int score, string leaderboardID)
        {
            // A null or empty ID skips reporting entirely, and there is no callback to report
            // either outcome.
            if (!string.IsNullOrEmpty(leaderboardID))
            {
                PlayGamesPlatform.Instance.ReportScore(score, leaderboardID, (bool success) => {
                    if (success)
                    {
                        FetchFix(leaderboardID);
                    }
                });
            }
        }

        /// <summary>
        /// Loads one player-centered public all-time row from the network and discards the data;
        /// only its status matters. On InternalError or Timeout it calls itself with the counter
        /// increased, as long as the counter was at most 5 before the increase. Calls therefore run
        /// with counters 0 through 6, which gives at most six retries after the first load. A null
        /// result or any other status ends the chain.
        /// </summary>
        static void FetchFix(string leaderboardID, int tryCounter = 0)
        {
            //Fetch the leaderboard from the network after posting, retrying on internal error or timeout
            PlayGamesPlatform.Instance.LoadScores(leaderboardID, LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, DataSourceType.NETWORK_ONLY,
            (LeaderboardScoreData data) => {

                if (data != null)
                {
                    if(data.Status == ResponseStatus.InternalError || data.Status == ResponseStatus.Timeout)
                    {
                        if (tryCounter <= 5)
                        {
                            GooglePlayManager.FetchFix(leaderboardID, ++tryCounter);
                        }
                    }
                }   
            });
        }

        public static void ShowLeaderboardUI(string leaderboardID = null)
        {
            // Null opens the list of all leaderboards through the Social API; a non-null ID opens
            // that one board directly.
            if (leaderboardID == null)
            {
                Social.ShowLeaderboardUI();
            }
            else
            {
                PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
            }
        }
        public static void GetScores(string leaderboardID, bool topScores, int rowCount, UserScope userScope, TimeScope timeScope,
            Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback)
        {
            GooglePlayLeaderboardQueryInitialItem tmpLeaderboardItem = new GooglePlayLeaderboardQueryInitialItem(leaderboardID, topScores, rowCount, userScope, timeScope, leaderboardScoreDataCallback);

            // If a load is already in flight, the request is queued and the method returns. Its
            // callback fires later, once the request reaches the front of the queue and its own
            // load completes.
            if (currentInitQueryItem == null)
            {
                currentInitQueryItem = tmpLeaderboardItem;
            } else
            {
                googlePlayLeaderboardInitQuery.Add(tmpLeaderboardItem);
                return;
            }

            // topScores starts the page at rank one; otherwise the page is centered on the
            // signed-in player.
            LeaderboardStart leaderboardStart = (topScores == true) ? LeaderboardStart.TopScores : LeaderboardStart.PlayerCentered;

            LeaderboardCollection collection;
            // Unmapped scopes fall back to the public all-time board. For example, FriendsOnly
            // with Week maps to the Social collection over the Weekly span.
            switch (userScope)
            {
                case UserScope.Global:
                    collection = LeaderboardCollection.Public;
                    break;
                case UserScope.FriendsOnly:
                    collection = LeaderboardCollection.Social;
                    break;
                default:
                    collection = LeaderboardCollection.Public;
                    break;
            }
            LeaderboardTimeSpan timeSpan;
            switch (timeScope)
            {
                case TimeScope.AllTime:
                    timeSpan = LeaderboardTimeSpan.AllTime;
                    break;
                case TimeScope.Week:
                    timeSpan = LeaderboardTimeSpan.Weekly;
                    break;
                case TimeScope.Today:
                    timeSpan = LeaderboardTimeSpan.Daily;
                    break;
                default:
                    timeSpan = LeaderboardTimeSpan.AllTime;
                    break;
            }
            // Cached data is accepted here, unlike the network-only reload that follows a posted
            // score.
            DataSourceType dataSource = DataSourceType.CACHE_OR_NETWORK;
            PlayGamesPlatform.Instance.LoadScores(leaderboardID, leaderboardStart, rowCount, collection, timeSpan, dataSource,
            (LeaderboardScoreData data) => {

                // The in-flight marker is cleared and the next queued request is started before
                // this caller's callback runs, so the next load is already under way while the
                // callback executes.
                currentInitQueryItem = null;

                if (googlePlayLeaderboardInitQuery.Count > 0)
                {
                    tmpLeaderboardItem = googlePlayLeaderboardInitQuery[0];
                    googlePlayLeaderboardInitQuery.Remove(tmpLeaderboardItem);
                    GetScores(tmpLeaderboardItem.leaderboardID, tmpLeaderboardItem.topScores, tmpLeaderboardItem.rowCount, tmpLeaderboardItem.userScope, tmpLeaderboardItem.timeScope, tmpLeaderboardItem.leaderboardScoreDataCallback);
                }

                if (leaderboardScoreDataCallback != null)
                {
                    // isFromCache is true exactly when the status is InternalError or Timeout.
                    // Such a result does not replace the stored page, so later page turns keep the
                    // tokens of the last good page.
                    bool isFromCache = (data != null && (data.Status == ResponseStatus.InternalError || data.Status == ResponseStatus.Timeout)) ? true : false;
                    if (data != null)
                    {
                        if (!isFromCache)
                        {
                            if (_leaderboards.ContainsKey(leaderboardID))
                            {
                                _leaderboards[leaderboardID] = data;
                            }
                            else
                            {
                                _leaderboards.Add(leaderboardID, data);
                            }
                        }
                        // The last argument is true only for a valid result whose status is
                        // Success or SuccessWithStale.
                        leaderboardScoreDataCallback(data.Scores, data.Title, data.ApproximateCount, isFromCache, (data.Valid && (data.Status == ResponseStatus.Success || data.Status == ResponseStatus.SuccessWithStale)));
                    }
                    else
                    {
                        // A null result is reported as no scores, no title, a count of zero and
                        // both flags false.
                        leaderboardScoreDataCallback(null, null, 0, false, false);
                    }
                }
            });
        }
        public static void GetNextScorePage(string leaderboardID, int rowCount, bool needNextPage, Action<IScore[], string, ulong, bool, bool> leaderboardScoreDataCallback)
        {
            GooglePlayLeaderboardQueryNextItem tmpLeaderboardItem = new GooglePlayLeaderboardQueryNextItem(leaderboardID, rowCount, needNextPage, leaderboardScoreDataCallback);

            // Same single-flight queueing as GetScores, but with the page-turn queue and marker.
            if (currentQueryItem == null)
            {
                currentQueryItem = tmpLeaderboardItem;
            } else
            {
                googlePlayLeaderboardQuery.Add(tmpLeaderboardItem);
                return;
            }

            ScorePageToken token;
            // A page for this ID must already be stored, normally by GetScores, or this lookup
            // throws; IsNextPageAvailable and IsPreviousPageAvailable check for that. A false
            // needNextPage walks backwards using the previous-page token.
            if (needNextPage)
            {
                token = _leaderboards[leaderboardID].NextPageToken;
            }
            else
            {
                token = _leaderboards[leaderboardID].PrevPageToken;
            }

            PlayGamesPlatform.Instance.LoadMoreScores(token, rowCount, (LeaderboardScoreData data) => {

                if (leaderboardScoreDataCallback != null)
                {
                    bool isFromCache = (data != null && (data.Status == ResponseStatus.InternalError || data.Status == ResponseStatus.Timeout)) ? true : false;
                    if (data != null)
                    {
                        // Each good page replaces the stored one, so repeated forward calls move
                        // one page at a time from wherever the last load ended.
                        if (!isFromCache)
                        {
                            if (_leaderboards.ContainsKey(leaderboardID))
                            {
                                _leaderboards[leaderboardID] = data;
                            }
                            else
                            {
                                _leaderboards.Add(leaderboardID, data);
                            }
                        }

                        leaderboardScoreDataCallback(data.Scores, data.Title, data.ApproximateCount, isFromCache, (data.Valid && (data.Status == ResponseStatus.Success || data.Status == ResponseStatus.SuccessWithStale)));
                    }
                    else
                    {
                        leaderboardScoreDataCallback(null, null, 0, false, false);
                    }
                }

                // Same queue handling as GetScores, but after the page is stored: the next
                // page-turn reads its token from the page just loaded.
                currentQueryItem = null;

                if (googlePlayLeaderboardQuery.Count > 0)
                {
                    tmpLeaderboardItem = googlePlayLeaderboardQuery[0];
                    googlePlayLeaderboardQuery.Remove(tmpLeaderboardItem);
                    GetNextScorePage(tmpLeaderboardItem.leaderboardID, tmpLeaderboardItem.rowCount, tmpLeaderboardItem.needNextPage, tmpLeaderboardItem.leaderboardScoreDataCallback);
                }
            });
        }
        public static void GetUsersForScores(IScore[] scores, Action<Dictionary<IScore, IUserProfile>> callbackOnUserAcquired)
        {
            // Maps each score to its user's profile, or to null when LoadUsers returned no profile
            // with that ID.
            Dictionary<IScore, IUserProfile> resultDictionary = new Dictionary<IScore, IUserProfile>();

            List<string> userIDsForScores = new List<string>();
            // scores must not be null, and each score instance may appear only once, since Add
            // rejects a repeated key.
            foreach (IScore score in scores)
            {
                userIDsForScores.Add(score.userID);
            }

            // With no scores, the empty dictionary is passed back at once without any platform
            // call.
            if (userIDsForScores.Count > 0)
            {
                Social.LoadUsers(userIDsForScores.ToArray(), (IUserProfile[] users) => {
                    for (int i = 0; i < scores.Length; i++)
                    {
                        IUserProfile user = FindUser(users, scores[i].userID);
                        resultDictionary.Add(scores[i], user);
                    }

                    if (callbackOnUserAcquired != null)
                    {
                        callbackOnUserAcquired(resultDictionary);
                    }
                });
            }
            else
            {
                if (callbackOnUserAcquired != null)
                {
                    callbackOnUserAcquired(resultDictionary);
                }
            }
        }
        private static IUserProfile FindUser(IUserProfile[] users, string userID)
        {
            IUserProfile userProfile = null;
            // Linear search that returns the first profile whose id matches exactly, or null;
            // across all scores the matching is therefore quadratic in the count.
            foreach (IUserProfile user in users)
            {
                if (user.id == userID)
                {
                    userProfile = user;
                    break;
                }
            }
            return userProfile;
        }
        public static bool IsNextPageAvailable(string leaderboardID)
        {
            // True only when a page for this ID is stored and that page holds a next-page token.
            return (_leaderboards != null && _leaderboards.ContainsKey(leaderboardID) && _leaderboards[leaderboardID] != null && _leaderboards[leaderboardID].NextPageToken != null) ? true : false;
        }
        public static bool IsPreviousPageAvailable(string leaderboardID)
        {
            // Same check as IsNextPageAvailable, but for the previous-page token.
            return (_leaderboards != null && _leaderboards.ContainsKey(leaderboardID) && _leaderboards[leaderboardID] != null && _leaderboards[leaderboardID].PrevPageToken != null) ? true : false;
        }
        #endregion
    }
}

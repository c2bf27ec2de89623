// Stand-in for the Facebook SDK for Unity: initialisation succeeds, nobody is logged in, a log-in is cancelled, Graph calls fail.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return false; } }

        /// <summary>
        /// Calls back at once, whereas the SDK's Init finishes asynchronously.
        /// </summary>
        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("Facebook: log-in cancelled (no Facebook app on this device)");
            if (callback != null) callback(new Result { Cancelled = true, RawResult = "" });
        }

        /// <summary>
        /// Only writes to the log; the SDK's LogOut also drops the current access token.
        /// </summary>
        public static void LogOut()
        {
            Debug.Log("Facebook: logged out");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            if (callback != null) callback(new Result { Error = "not logged in", RawResult = "" });
        }
    }
}

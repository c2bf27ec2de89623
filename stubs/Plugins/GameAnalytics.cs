// Stand-in for the GameAnalytics Unity SDK: design and resource events and settings are written to the log, nothing is sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1,
        Sink = 2
    }

    public class GameAnalytics : MonoBehaviour
    {
        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics design event: " + eventName);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Debug.Log("GameAnalytics resource event: " + flowType + " " + amount + " " + currency + " " + itemType + ":" + itemId);
        }

        public static void SetCustomDimension01(string customDimension)
        {
            Debug.Log("GameAnalytics custom dimension 01: " + (customDimension ?? "(none)"));
        }
    }
}

namespace GameAnalyticsSDK.Wrapper
{
    public class GA_Wrapper
    {
        public static void SetBuild(string build)
        {
            Debug.Log("GameAnalytics build: " + build);
        }

        /// <summary>
        /// Both keys are ignored here; the SDK starts its session with them.
        /// </summary>
        public static void Initialize(string gameKey, string secretKey)
        {
            Debug.Log("GameAnalytics initialised (events are only logged)");
        }
    }
}

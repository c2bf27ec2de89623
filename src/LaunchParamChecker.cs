/*
 * On Android, reads a JSON string that the current UnityPlayer activity holds in its static
 * launchParams field, then clears that field. When the JSON names a non-empty launchedFrom, a
 * GameAnalytics design event is sent for that source.
 */
using UnityEngine;
using Newtonsoft.Json;
using GameAnalyticsSDK;

public class LaunchParams {
	public string launchedFrom;
}

public static class LaunchParamChecker {

	private static AndroidJavaClass unityClass;
	private static AndroidJavaObject unityActivity;

	public static void CheckForLaunchParams() {
		var paramsStr = string.Empty;
		// The Java class and activity handles are fetched once and cached in the static fields.
		if (unityClass == null || unityActivity == null) {
			unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
		}

		paramsStr = GetLaunchParams();
		// Cleared right after reading, so the same launch is reported only once.
		DeleteLaunchParams();

		try {
			if (!string.IsNullOrEmpty(paramsStr)) {
				var launchParamsObj = JsonConvert.DeserializeObject<LaunchParams>(paramsStr);
				if (launchParamsObj != null && launchParamsObj.launchedFrom != null && !launchParamsObj.launchedFrom.Equals(string.Empty)) {
					// For example, launchedFrom "daily" sends "Clicks:Notification:daily".
					GameAnalytics.NewDesignEvent("Clicks:Notification:" + launchParamsObj.launchedFrom);
				}
			}
		}
		catch {
			// Malformed JSON is only logged with the raw string, and no event is sent.
			Debug.LogError("Bad launch params: " + paramsStr);
		}
	}

	private static string GetLaunchParams() {
		string toReturn = string.Empty;
		// Without an activity handle, an empty string is returned.
		if (unityActivity != null) {
			toReturn = unityActivity.GetStatic<string>("launchParams");
		}
		return toReturn;
	}

	private static void DeleteLaunchParams() {
		if (unityActivity != null) {
			unityActivity.SetStatic<string>("launchParams", string.Empty);
		}
	}
}

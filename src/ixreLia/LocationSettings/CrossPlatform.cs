using System;
using UnityEngine;

namespace ixreLia.LocationSettings
{
	/// <summary>
	/// The device's location-services switch. On Android it asks the LocationManager and opens the
	/// system location settings; elsewhere it reads the engine's location service.
	/// </summary>
	public static class CrossPlatform
	{
		static bool isAndroid {
			get { return Application.platform == RuntimePlatform.Android; }
		}

		static AndroidJavaObject CurrentActivity() {
			using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}

		/// <summary>
		/// On Android active means the GPS or the network provider is enabled.
		/// </summary>
		public static void IsActive(Action<bool> onResult) {
			bool active;
			if (isAndroid) {
				using (var activity = CurrentActivity())
				using (var locationManager = activity.Call<AndroidJavaObject>("getSystemService", "location")) {
					active = locationManager.Call<bool>("isProviderEnabled", "gps") || locationManager.Call<bool>("isProviderEnabled", "network");
				}
			} else {
				active = Input.location.isEnabledByUser;
			}
			if (onResult != null) onResult(active);
		}

		public static void ShowSettings() {
			if (!isAndroid) {
				Debug.Log("LocationSettings: no system location settings to open on " + Application.platform);
				return;
			}
			using (var activity = CurrentActivity())
			using (var intent = new AndroidJavaObject("android.content.Intent", "android.settings.LOCATION_SOURCE_SETTINGS")) {
				activity.Call("startActivity", intent);
			}
		}
	}
}

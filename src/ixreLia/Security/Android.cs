using UnityEngine;

namespace ixreLia.Security
{
	/// <summary>
	/// Checks of the installed Android package. Where the game does not run as an Android package
	/// (desktop, WebGL) there is no package to check and both checks pass.
	/// </summary>
	public static class Android
	{
		const int FLAG_DEBUGGABLE = 2;

		static bool isAndroid {
			get { return Application.platform == RuntimePlatform.Android; }
		}

		static AndroidJavaObject CurrentActivity() {
			using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}

		/// <summary>
		/// False when the installed package was rebuilt as debuggable or its APK cannot be found.
		/// </summary>
		public static bool CheckForIntegrity() {
			if (!isAndroid) return true;
			using (var activity = CurrentActivity())
			using (var appInfo = activity.Call<AndroidJavaObject>("getApplicationInfo")) {
				int flags = appInfo.Get<int>("flags");
				string sourceDir = appInfo.Get<string>("sourceDir");
				return (flags & FLAG_DEBUGGABLE) == 0 && !string.IsNullOrEmpty(sourceDir) && System.IO.File.Exists(sourceDir);
			}
		}

		/// <summary>
		/// False when the running package name differs from the bundle id the game was built with.
		/// </summary>
		public static bool CheckBundleId() {
			if (!isAndroid) return true;
			using (var activity = CurrentActivity()) {
				return activity.Call<string>("getPackageName") == Application.identifier;
			}
		}
	}
}

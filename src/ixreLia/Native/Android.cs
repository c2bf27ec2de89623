using UnityEngine;

namespace ixreLia.Native
{
	/// <summary>
	/// Device facts read through the Android Java APIs. Where the game does not run as an Android
	/// package there is no Android id and no other app's music to detect.
	/// </summary>
	public class Android
	{
		static Android _instance;
		public static Android instance {
			get {
				if (_instance == null) _instance = new Android();
				return _instance;
			}
		}

		/// <summary>
		/// Set once other apps' music was checked in this activation; cleared on unpause.
		/// </summary>
		public bool _isMusicActiveWasChecked;

		string _androidId;

		static bool isAndroid {
			get { return Application.platform == RuntimePlatform.Android; }
		}

		static AndroidJavaObject CurrentActivity() {
			using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}

		/// <summary>
		/// Settings.Secure.ANDROID_ID; empty where the game is not an Android package.
		/// </summary>
		public string GetAndroidId() {
			if (_androidId == null) {
				_androidId = string.Empty;
				if (isAndroid) {
					using (var activity = CurrentActivity())
					using (var resolver = activity.Call<AndroidJavaObject>("getContentResolver"))
					using (var secure = new AndroidJavaClass("android.provider.Settings$Secure")) {
						_androidId = secure.CallStatic<string>("getString", resolver, "android_id") ?? string.Empty;
					}
				}
			}
			return _androidId;
		}

		/// <summary>
		/// True while some app plays music (android.media.AudioManager.isMusicActive).
		/// </summary>
		public bool IsMusicActive() {
			if (!isAndroid) return false;
			using (var activity = CurrentActivity())
			using (var audioManager = activity.Call<AndroidJavaObject>("getSystemService", "audio")) {
				return audioManager.Call<bool>("isMusicActive");
			}
		}
	}
}

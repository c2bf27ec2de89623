using UnityEngine;

namespace ixreLia.Notifications
{
	/// <summary>
	/// Settings of the Android local-notification plugin.
	/// </summary>
	public static class Android
	{
		static string _notificationTitle = string.Empty;

		/// <summary>
		/// Title shown on the game's notifications; handed to the Java plugin on Android.
		/// </summary>
		public static string notificationTitle {
			get { return _notificationTitle; }
			set {
				_notificationTitle = value ?? string.Empty;
				if (Application.platform == RuntimePlatform.Android) {
					using (var jc = new AndroidJavaClass("com.ixrelia.notifications.NotificationsPlugin")) {
						jc.CallStatic("setNotificationTitle", _notificationTitle);
					}
				}
			}
		}
	}
}

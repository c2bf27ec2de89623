/*
 * Checks and requests permissions by calling checkSelfPermission and requestPermissions on the
 * current Unity activity, which is fetched anew and disposed on each call.
 */
using UnityEngine;

namespace ixreLia.Permissions
{
	/// <summary>
	/// Runtime permissions through the current Android activity (API 23+).
	/// </summary>
	public class AndroidPermissionsManager : BasePermissionsManager
	{
		const int PERMISSION_GRANTED = 0;
		const int REQUEST_CODE = 1;

		static AndroidJavaObject CurrentActivity() {
			using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}

		/// <summary>
		/// Any answer other than 0, such as -1 for denied, becomes DENIED.
		/// </summary>
		public override Result IsPermissionGranted(string permission) {
			using (var activity = CurrentActivity()) {
				return activity.Call<int>("checkSelfPermission", permission) == PERMISSION_GRANTED ? Result.GRANTED : Result.DENIED;
			}
		}

		/// <summary>
		/// Returns at once; the user's choice goes to the activity, not back to this class.
		/// </summary>
		public override void RequestPermission(string permission) {
			using (var activity = CurrentActivity()) {
				activity.Call("requestPermissions", new string[] { permission }, REQUEST_CODE);
			}
		}
	}
}

using UnityEngine;

namespace ixreLia.Permissions
{
	/// <summary>
	/// Runtime permission facade. Only Android asks the user; on other platforms the game gets no
	/// permission, so location and camera features stay off.
	/// </summary>
	public static class CrossPlatform
	{
		public enum Permissions {
			ACCESS_FINE_LOCATION,
			CAMERA
		}

		static BasePermissionsManager _manager;
		static BasePermissionsManager manager {
			get {
				if (_manager == null && Application.platform == RuntimePlatform.Android) {
					_manager = new AndroidPermissionsManager();
				}
				return _manager;
			}
		}

		static string AndroidName(Permissions permission) {
			return "android.permission." + permission;
		}

		public static BasePermissionsManager.Result IsPermissionGranted(Permissions permission) {
			if (manager == null) return BasePermissionsManager.Result.DENIED;
			return manager.IsPermissionGranted(AndroidName(permission));
		}

		public static void RequestPermission(Permissions permission) {
			if (manager == null) {
				Debug.Log("Permissions: " + permission + " cannot be granted on " + Application.platform);
				return;
			}
			manager.RequestPermission(AndroidName(permission));
		}
	}
}

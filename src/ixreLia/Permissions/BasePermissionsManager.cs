namespace ixreLia.Permissions
{
	/// <summary>
	/// Base of the platform permission managers; a permission is named as on Android
	/// ("android.permission.CAMERA").
	/// </summary>
	public abstract class BasePermissionsManager
	{
		public enum Result {
			GRANTED,
			DENIED
		}

		public abstract Result IsPermissionGranted(string permission);

		public abstract void RequestPermission(string permission);
	}
}

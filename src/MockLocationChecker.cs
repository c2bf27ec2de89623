/*
 * Asks Android through JNI whether the secure setting for mock locations is on and whether the
 * last GPS fix came from a mock provider. Both checks return false off Android or when a Java
 * object in the chain is missing. Each check gets the activity from CurrentActivity and releases
 * every Java wrapper it creates in its using blocks.
 */
using UnityEngine;

/// <summary>
/// Detects faked GPS positions on Android: the developer setting that allows mock locations, and a last known
/// fix that came from a mock provider. Other platforms have no mock locations.
/// </summary>
public static class MockLocationChecker
{
    public static bool IsMockLocationsEnabled() {
        if (Application.platform != RuntimePlatform.Android) {
            return false;
        }
        using (AndroidJavaObject activity = CurrentActivity())
        using (AndroidJavaObject resolver = activity != null ? activity.Call<AndroidJavaObject>("getContentResolver") : null)
        using (AndroidJavaClass secureSettings = new AndroidJavaClass("android.provider.Settings$Secure")) {
            if (resolver == null) {
                return false;
            }
            string value = secureSettings.CallStatic<string>("getString", resolver, "mock_location");
            // An absent or empty setting counts as off, and any value other than "0", such as "1",
            // counts as on.
            return !string.IsNullOrEmpty(value) && value != "0";
        }
    }

    public static bool IsMockLocationsRunning() {
        if (Application.platform != RuntimePlatform.Android) {
            return false;
        }
        using (AndroidJavaObject activity = CurrentActivity())
        using (AndroidJavaObject locationManager = activity != null ? activity.Call<AndroidJavaObject>("getSystemService", "location") : null)
        using (AndroidJavaObject lastLocation = locationManager != null ? locationManager.Call<AndroidJavaObject>("getLastKnownLocation", "gps") : null) {
            // With no last GPS fix the result is false, and the provider flag is not read.
            return lastLocation != null && lastLocation.Call<bool>("isFromMockProvider");
        }
    }

    private static AndroidJavaObject CurrentActivity() {
        // Only the class wrapper is disposed here; the returned activity belongs to the caller,
        // whose using block releases it.
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }
}

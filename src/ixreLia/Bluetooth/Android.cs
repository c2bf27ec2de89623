using UnityEngine;

namespace ixreLia.Bluetooth
{
	/// <summary>
	/// Bluetooth LE advertising and scanning through the Android plugin: each device advertises an
	/// ip and a name, and a scan lists those of the devices around. Other platforms have no
	/// Bluetooth here: nothing is supported and no device is found.
	/// </summary>
	public static class Android
	{
		static AndroidJavaClass _jc;
		static AndroidJavaClass jc {
			get {
				if (_jc == null) _jc = new AndroidJavaClass("com.ixrelia.bluetooth.BluetoothPlugin");
				return _jc;
			}
		}

		static bool isAndroid {
			get { return Application.platform == RuntimePlatform.Android; }
		}

		public static void Initialize() {
			if (isAndroid) {
				jc.CallStatic("initialize");
			} else {
				Debug.Log("Bluetooth: not available on " + Application.platform);
			}
		}

		public static bool IsSupported() {
			return isAndroid && jc.CallStatic<bool>("isSupported");
		}

		public static bool IsAdvertiseSupported() {
			return isAndroid && jc.CallStatic<bool>("isAdvertiseSupported");
		}

		public static bool IsBluetoothOn() {
			return isAndroid && jc.CallStatic<bool>("isBluetoothOn");
		}

		public static void StartAdvertising() {
			if (isAndroid) jc.CallStatic("startAdvertising");
		}

		public static void StopAdvertising() {
			if (isAndroid) jc.CallStatic("stopAdvertising");
		}

		public static void StartScanning() {
			if (isAndroid) jc.CallStatic("startScanning");
		}

		public static void StopScanning() {
			if (isAndroid) jc.CallStatic("stopScanning");
		}

		/// <summary>
		/// What this device advertises to the others.
		/// </summary>
		public static void SetSendableData(string ip, string name) {
			if (isAndroid) jc.CallStatic("setSendableData", ip, name);
		}

		public static int ScannedDevices() {
			return isAndroid ? jc.CallStatic<int>("scannedDevices") : 0;
		}

		/// <summary>
		/// Null when there is no scanned device i.
		/// </summary>
		public static string GetIP(int i) {
			return isAndroid ? jc.CallStatic<string>("getIP", i) : null;
		}

		public static string GetName(int i) {
			return isAndroid ? jc.CallStatic<string>("getName", i) : null;
		}
	}
}

using UnityEngine;

namespace ixreLia.Motion
{
	/// <summary>
	/// Device orientation and step counter from the Android motion plugin: full motion uses the
	/// gyroscope-backed rotation vector, partial motion the accelerometer with the compass. Other
	/// platforms report no motion sensors.
	/// </summary>
	public static class CrossPlatform
	{
		static AndroidJavaClass _jc;
		static AndroidJavaClass jc {
			get {
				if (_jc == null) _jc = new AndroidJavaClass("com.ixrelia.motion.MotionPlugin");
				return _jc;
			}
		}

		static bool isAndroid {
			get { return Application.platform == RuntimePlatform.Android; }
		}

		public static bool IsFullMotionSupported() {
			return isAndroid && jc.CallStatic<bool>("isFullMotionSupported");
		}

		public static bool IsPartialMotionSupported() {
			return isAndroid && jc.CallStatic<bool>("isPartialMotionSupported");
		}

		/// <summary>
		/// A compass that never changed its value is taken as missing or broken.
		/// </summary>
		public static bool IsCompassValueChangedOnce() {
			return isAndroid && jc.CallStatic<bool>("isCompassValueChangedOnce");
		}

		/// <summary>
		/// The step counter sensor, read by PedometerManager.
		/// </summary>
		public static bool IsStepCounterSupported() {
			return isAndroid && jc.CallStatic<bool>("isStepCounterSupported");
		}

		/// <summary>
		/// Steps the device counted since it booted.
		/// </summary>
		public static long GetStepCount() {
			return isAndroid ? jc.CallStatic<long>("getStepCount") : 0L;
		}

		public static void Start() {
			if (isAndroid) jc.CallStatic("start");
		}

		public static void Stop() {
			if (isAndroid) jc.CallStatic("stop");
		}

		/// <summary>
		/// Turns the target (a camera) the way the device points, for the given screen orientation.
		/// Leaves it as it is while the plugin has no reading.
		/// </summary>
		public static void RotateAccordingToMotion(ref GameObject target, ScreenOrientation orientation) {
			if (!isAndroid || target == null) return;
			float[] rotation = jc.CallStatic<float[]>("getRotation");
			if (rotation == null || rotation.Length < 4) return;

			// Android's rotation vector is right-handed with z up; Unity is left-handed with y up.
			Quaternion attitude = new Quaternion(rotation[0], rotation[1], -rotation[2], -rotation[3]);
			float screenAngle = 0f;
			if (orientation == ScreenOrientation.LandscapeLeft) {
				screenAngle = 90f;
			} else if (orientation == ScreenOrientation.LandscapeRight) {
				screenAngle = -90f;
			}
			target.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f)) * attitude * Quaternion.Euler(new Vector3(0f, 0f, screenAngle));
		}
	}
}

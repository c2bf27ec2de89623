// Stand-in for the Unity engine: Input (touches, mouse, keys and typed text set from outside for the next frame; device sensors)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum TouchType { Direct, Indirect, Stylus }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get { return 1f; } }
	}

	public struct AccelerationEvent {
		internal Vector3 value;
		internal float delta;
		public Vector3 acceleration { get { return value; } }
		public float deltaTime { get { return delta; } }
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

	public struct LocationInfo {
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
		public float altitude { get; internal set; }
		public float horizontalAccuracy { get; internal set; }
		public float verticalAccuracy { get; internal set; }
		public double timestamp { get; internal set; }
	}

	// A device with no location fix until Input.SetLocation gives it one.
	public class LocationService {
		internal bool hasFix;
		internal LocationInfo data;
		public bool isEnabledByUser { get { return hasFix; } }
		public LocationServiceStatus status { get; internal set; } = LocationServiceStatus.Stopped;
		public LocationInfo lastData {
			get {
				if (status != LocationServiceStatus.Running) Debug.Log("Location service updates are not enabled. Check LocationService.status before querying last location.");
				return data;
			}
		}
		public void Start() { Start(10f, 10f); }
		public void Start(float desiredAccuracyInMeters) { Start(desiredAccuracyInMeters, 10f); }
		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) {
			status = hasFix ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
		}
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}

	public class Compass {
		public bool enabled { get; set; }
		public float magneticHeading { get { return 0f; } }
		public float trueHeading { get { return 0f; } }
		public float headingAccuracy { get { return -1f; } }
		public Vector3 rawVector { get { return Vector3.zero; } }
		public double timestamp { get { return 0; } }
	}

	public class Gyroscope {
		public bool enabled { get; set; }
		public Quaternion attitude { get { return Quaternion.identity; } }
		public Vector3 rotationRate { get { return Vector3.zero; } }
		public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
		public Vector3 gravity { get { return Vector3.zero; } }
		public Vector3 userAcceleration { get { return Vector3.zero; } }
		public float updateInterval { get; set; } = 0.0167f;
	}

	public static class Input {
		static Touch[] touchList = new Touch[0];
		static Touch[] queuedTouches;
		static Vector3 mouse;
		static bool mouseHeld, mouseWasHeld, mouseQueued, queuedHeld;
		static Vector3 queuedMouse;
		static HashSet<KeyCode> keysUp = new HashSet<KeyCode>(), queuedKeysUp = new HashSet<KeyCode>();
		static string queuedString;
		static LocationService locationService = new LocationService();

		public static bool simulateMouseWithTouches { get; set; } = true;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported { get { return true; } }
		public static bool mousePresent { get { return true; } }
		public static bool compensateSensors { get; set; } = true;
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static string inputString { get; private set; } = "";
		public static LocationService location { get { return locationService; } }
		public static Compass compass { get; } = new Compass();
		public static Gyroscope gyro { get; } = new Gyroscope();
		public static bool isGyroAvailable { get { return false; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static int accelerationEventCount { get { return 0; } }
		public static AccelerationEvent[] accelerationEvents { get { return new AccelerationEvent[0]; } }
		public static AccelerationEvent GetAccelerationEvent(int index) { throw new IndexOutOfRangeException("Index out of bounds."); }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
		public static bool anyKey { get { return mouseHeld || touchList.Length > 0; } }
		public static bool anyKeyDown { get { return GetMouseButtonDown(0) || keysUp.Count > 0; } }

		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseHeld && !mouseWasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseHeld && mouseWasHeld; }
		public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 && mouseHeld; }
		// A key set by SetKeyUp is pressed and released within the frame: down and up both report it.
		public static bool GetKeyDown(KeyCode key) { return keysUp.Contains(key) || key == KeyCode.Mouse0 && GetMouseButtonDown(0); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key) || key == KeyCode.Mouse0 && GetMouseButtonUp(0); }
		public static bool GetKey(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKey(k); }
		public static bool GetKeyDown(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k); }
		public static bool GetKeyUp(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKeyUp(k); }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static void ResetInputAxes() { }

		// Driving API: input for the next frame.
		public static void SetTouches(params Touch[] touches) { queuedTouches = touches ?? new Touch[0]; }
		public static void SetMouse(Vector3 position, bool held) { mouseQueued = true; queuedMouse = position; queuedHeld = held; }
		public static void SetKeyUp(KeyCode key) { queuedKeysUp.Add(key); }
		public static void SetInputString(string text) { queuedString = text; }
		public static void SetLocation(float latitude, float longitude) {
			locationService.hasFix = true;
			locationService.data = new LocationInfo {
				latitude = latitude, longitude = longitude, horizontalAccuracy = 5f, verticalAccuracy = 5f,
				timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0
			};
			if (locationService.status == LocationServiceStatus.Failed || locationService.status == LocationServiceStatus.Initializing) {
				locationService.status = LocationServiceStatus.Running;
			}
		}

		internal static void BeginFrame() {
			mouseWasHeld = mouseHeld;
			touchList = queuedTouches ?? new Touch[0];
			queuedTouches = null;
			for (int i = 0; i < touchList.Length; i++) {
				if (touchList[i].deltaTime == 0f) touchList[i].deltaTime = Time.unscaledDeltaTime;
				if (touchList[i].tapCount == 0) touchList[i].tapCount = 1;
				if (touchList[i].rawPosition == Vector2.zero) touchList[i].rawPosition = touchList[i].position;
			}
			if (mouseQueued) {
				mouse = queuedMouse; mouseHeld = queuedHeld; mouseQueued = false;
			} else if (simulateMouseWithTouches && touchList.Length > 0) {
				mouse = touchList[0].position;
				mouseHeld = touchList[0].phase != TouchPhase.Ended && touchList[0].phase != TouchPhase.Canceled;
			}
			keysUp = queuedKeysUp;
			queuedKeysUp = new HashSet<KeyCode>();
			inputString = queuedString ?? "";
			queuedString = null;
		}

		internal static void Reset() {
			touchList = new Touch[0]; queuedTouches = null;
			mouse = queuedMouse = Vector3.zero; mouseHeld = mouseWasHeld = mouseQueued = queuedHeld = false;
			keysUp.Clear(); queuedKeysUp.Clear();
			inputString = ""; queuedString = null;
			locationService = new LocationService();
		}
	}
}

// Stand-in for the Unity engine: Input (touches, mouse, keys and typed text set from outside for the next frame; device sensors)
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public struct AccelerationEvent {
		internal Vector3 value;
		internal float delta;
		public Vector3 acceleration { get { return value; } }
		public float deltaTime { get { return delta; } }
	}

	public enum KeyCode { Escape = 27, Mouse0 = 323 }

	public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

	public struct LocationInfo {
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
		public float horizontalAccuracy { get; internal set; }
		public double timestamp { get; internal set; }
	}

	// A device with no location fix until Input.SetLocation gives it one.
	public class LocationService {
		internal bool hasFix;
		internal LocationInfo data;
		/// <summary>
		/// Here this only follows whether SetLocation has given a fix; in Unity it reports the
		/// user's location setting on the device, whether or not there is a fix.
		/// </summary>
		public bool isEnabledByUser { get { return hasFix; } }
		public LocationServiceStatus status { get; internal set; } = LocationServiceStatus.Stopped;
		public LocationInfo lastData {
			get {
				if (status != LocationServiceStatus.Running) Debug.Log("Location service updates are not enabled. Check LocationService.status before querying last location.");
				return data;
			}
		}
		/// <summary>
		/// Both arguments are ignored, and the status jumps at once to Running or Failed; Unity
		/// first passes through Initializing and reaches Running only later.
		/// </summary>
		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) {
			status = hasFix ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
		}
		public void Stop() { status = LocationServiceStatus.Stopped; }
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

		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static string inputString { get; private set; } = "";
		public static LocationService location { get { return locationService; } }
		/// <summary>
		/// Always zero here, while Unity returns the device's accelerometer reading.
		/// </summary>
		public static Vector3 acceleration { get { return Vector3.zero; } }
		/// <summary>
		/// Always zero here, so GetAccelerationEvent below throws for every index; Unity counts the
		/// accelerometer samples of the last frame.
		/// </summary>
		public static int accelerationEventCount { get { return 0; } }
		public static AccelerationEvent GetAccelerationEvent(int index) { throw new IndexOutOfRangeException("Index out of bounds."); }

		/// <summary>
		/// Only the left button (0) is modelled, so buttons 1 and 2 always read as not pressed;
		/// Unity also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseHeld && !mouseWasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseHeld && mouseWasHeld; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key) || key == KeyCode.Mouse0 && GetMouseButtonUp(0); }

		// Driving API: input for the next frame.
		public static void SetTouches(params Touch[] touches) { queuedTouches = touches ?? new Touch[0]; }
		public static void SetMouse(Vector3 position, bool held) { mouseQueued = true; queuedMouse = position; queuedHeld = held; }
		public static void SetKeyUp(KeyCode key) { queuedKeysUp.Add(key); }
		public static void SetInputString(string text) { queuedString = text; }
		public static void SetLocation(float latitude, float longitude) {
			locationService.hasFix = true;
			locationService.data = new LocationInfo {
				latitude = latitude, longitude = longitude, horizontalAccuracy = 5f,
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
			}
			if (mouseQueued) {
				mouse = queuedMouse; mouseHeld = queuedHeld; mouseQueued = false;
			} else if (touchList.Length > 0) {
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

// Stand-in for the Unity engine: Screen (size set by the start, default 720x1280)
namespace UnityEngine {
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen {
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
		public static float dpi { get; set; } = 320f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}

// Stand-in for the Unity engine: Application, SystemInfo and the platform enums (a Linux desktop player)
using System;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20
	}
	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}
	// SandboxedApplication is the name the game's scripts use.
	public enum ApplicationSandboxType { Unknown = 0, NotSandboxed = 1, SandboxedApplication = 2, Sandboxed = 2, SandboxBroken = 3 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isFocused { get { return true; } }
		public static bool genuine { get { return true; } }
		public static bool genuineCheckAvailable { get { return true; } }
		public static ApplicationSandboxType sandboxType { get { return ApplicationSandboxType.NotSandboxed; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.example.game"; } }
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get { return "Game"; } }
		public static string companyName { get { return "Studio"; } }
		public static string unityVersion { get { return "5.6.0f1"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isLoadingLevel { get { return false; } }

		public static string persistentDataPath {
			get {
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game-standin", identifier);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string temporaryCachePath { get { var dir = Path.Combine(Path.GetTempPath(), "game-standin-cache"); Directory.CreateDirectory(dir); return dir; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static void LoadLevel(string name) { PlayerLoop.LoadLevel(name, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return PlayerLoop.LoadLevel(levelName, true); }
		public static void Quit() { PlayerLoop.quitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class SystemInfo {
		public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.OpenGLCore; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName.GetHashCode().ToString("x8"); } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static int systemMemorySize { get { return 4096; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsLocationService { get { return true; } }
		public static bool supportsVibration { get { return false; } }
	}

	public static class Debug {
		public static bool isDebugBuild { get { return true; } }
		static void Write(LogType type, object message, bool toError) {
			var text = message == null ? "Null" : message.ToString();
			if (toError) Console.Error.WriteLine(text); else Console.WriteLine(text);
			Application.RaiseLog(text, "", type);
		}
		public static void Log(object message) { Write(LogType.Log, message, false); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, false); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), false); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, false); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, false); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), false); }
		public static void LogError(object message) { Write(LogType.Error, message, true); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, true); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), true); }
		public static void LogException(Exception exception) {
			Console.Error.WriteLine(exception);
			Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", true); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, true); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void Break() { }
	}

	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}

namespace UnityEngine.Rendering {
	public enum GraphicsDeviceType { OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
}

// Stand-in for the Unity engine: Application, SystemInfo and the platform enums (a Linux desktop player)
using System;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform {
		Android = 11, LinuxPlayer = 13
	}
	public enum SystemLanguage {
		English = 10, French = 14, German = 15, Italian = 21, Lithuanian = 25, Russian = 30, Spanish = 34
	}
	// SandboxedApplication is the name the game's scripts use.
	public enum ApplicationSandboxType { NotSandboxed = 1, SandboxedApplication = 2 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		/// <summary>
		/// This value is fixed whatever the machine, as are the language, version and reachability
		/// below, whereas Unity reports the real values.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool genuine { get { return true; } }
		public static bool genuineCheckAvailable { get { return true; } }
		public static ApplicationSandboxType sandboxType { get { return ApplicationSandboxType.NotSandboxed; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.example.game"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static bool runInBackground { get; set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;

		public static string persistentDataPath {
			get {
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				// Unity picks this folder for each platform, but this stub reads GAME_DATA_DIR or
				// else uses a game-standin folder under local application data, and it creates the
				// directory on every read.
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game-standin", identifier);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void LoadLevel(string name) { PlayerLoop.LoadLevel(name, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return PlayerLoop.LoadLevel(levelName, true); }
		public static void Quit() { PlayerLoop.quitRequested = true; }
		/// <summary>
		/// Only logs the address, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class SystemInfo {
		public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.OpenGLCore; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public static class Debug {
		static void Write(LogType type, object message, bool toError) {
			var text = message == null ? "Null" : message.ToString();
			if (toError) Console.Error.WriteLine(text); else Console.WriteLine(text);
			Application.RaiseLog(text, "", type);
		}
		public static void Log(object message) { Write(LogType.Log, message, false); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, false); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, false); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, false); }
		public static void LogError(object message) { Write(LogType.Error, message, true); }
		public static void LogException(Exception exception) {
			Console.Error.WriteLine(exception);
			Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}
	}

	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}

namespace UnityEngine.Rendering {
	public enum GraphicsDeviceType { OpenGL2 = 0, OpenGLES2 = 8, OpenGLES3 = 11, OpenGLCore = 17 }
}

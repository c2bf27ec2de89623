// Stand-in for the Unity engine: PlayerPrefs kept in prefs.json under Application.persistentDataPath
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public class PlayerPrefsException : Exception {
		public PlayerPrefsException(string error) : base(error) { }
	}

	public static class PlayerPrefs {
		class Store {
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
		}
		static Store store;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

		// Reloaded when persistentDataPath changes (tests point GAME_DATA_DIR elsewhere).
		static Store Data {
			get {
				var path = FilePath;
				if (store != null && loadedFrom == path) return store;
				loadedFrom = path;
				store = null;
				try { if (File.Exists(path)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)); }
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
				return store ?? (store = new Store());
			}
		}
		static void RemoveOthers(string key) { var d = Data; d.strings.Remove(key); d.ints.Remove(key); d.floats.Remove(key); }

		public static void SetString(string key, string value) { RemoveOthers(key); Data.strings[key] = value ?? ""; }
		public static void SetInt(string key, int value) { RemoveOthers(key); Data.ints[key] = value; }
		public static void SetFloat(string key, float value) { RemoveOthers(key); Data.floats[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Data.floats.TryGetValue(key, out var v) ? v : defaultValue; }
		public static bool HasKey(string key) { var d = Data; return d.strings.ContainsKey(key) || d.ints.ContainsKey(key) || d.floats.ContainsKey(key); }
		public static void DeleteKey(string key) { RemoveOthers(key); }
		public static void DeleteAll() { var d = Data; d.strings.Clear(); d.ints.Clear(); d.floats.Clear(); }
		public static void Save() {
			var d = Data;
			try { File.WriteAllText(FilePath, JsonSerializer.Serialize(d, new JsonSerializerOptions { WriteIndented = true })); }
			catch (Exception e) { Debug.LogError("PlayerPrefs: could not save: " + e.Message); }
		}
	}
}

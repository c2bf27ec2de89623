// Stand-in for the Unity engine: PlayerPrefs kept in prefs.json under Application.persistentDataPath
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	/// <summary>
	/// Keeps string values only, in prefs.json under persistentDataPath, written only by Save.
	/// Unlike Unity, it has no int, float or delete methods.
	/// </summary>
	public static class PlayerPrefs {
		class Store {
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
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

		public static void SetString(string key, string value) { Data.strings[key] = value ?? ""; }
		public static string GetString(string key, string defaultValue) { return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Data.strings.ContainsKey(key); }
		public static void Save() {
			var d = Data;
			try { File.WriteAllText(FilePath, JsonSerializer.Serialize(d, new JsonSerializerOptions { WriteIndented = true })); }
			catch (Exception e) { Debug.LogError("PlayerPrefs: could not save: " + e.Message); }
		}
	}
}

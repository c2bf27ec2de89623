// Stand-in for the Unity engine: Resources (registered asset builders, then files under src/Resources, then blank placeholders), TextAsset, ScriptableObject
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
	/// <summary>
	/// Resources.Load tries registered asset builders, then text or JSON files under the resource
	/// roots, and then a blank placeholder, caching each result by path and type.
	/// ScriptableObject.CreateInstance calls Awake and OnEnable by reflection.
	/// </summary>
	public class TextAsset : Object {
		internal TextAsset(byte[] data) { text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
		public string text { get; private set; }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Call("Awake");
			so.Call("OnEnable");
			return so;
		}
		internal void Call(string method) {
			var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try { m?.Invoke(this, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}

	public static class Resources {
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static List<string> roots;

		internal static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim().Trim('/'); }
		internal static void Forget(string path) {
			if (path == null) { cache.Clear(); return; }
			var prefix = Normalize(path) + "|";
			foreach (var key in cache.Keys.Where(k => k.StartsWith(prefix)).ToList()) cache.Remove(key);
		}

		// The Resources folder copied next to the program, and src/Resources found walking up from the working directory.
		static List<string> Roots {
			get {
				if (roots != null) return roots;
				roots = new List<string>();
				var beside = Path.Combine(AppContext.BaseDirectory, "Resources");
				if (Directory.Exists(beside)) roots.Add(beside);
				for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent) {
					var candidate = Path.Combine(dir.FullName, "src", "Resources");
					if (Directory.Exists(candidate)) { roots.Add(candidate); break; }
				}
				return roots;
			}
		}

		static string FindFile(string path) {
			foreach (var root in Roots) {
				foreach (var ext in textExtensions) {
					var file = Path.Combine(root, path + ext);
					if (File.Exists(file)) return file;
				}
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance) {
			path = Normalize(path);
			var key = path + "|" + systemTypeInstance.FullName;
			if (cache.TryGetValue(key, out var hit) && !hit.destroyed) return hit;
			// Unlike Unity, which returns null for a missing asset, most types get a blank
			// placeholder here. TextAsset and types that cannot be built still give null.
			var found = FromBuilder(path, systemTypeInstance) ?? FromFile(path, systemTypeInstance) ?? Placeholder(path, systemTypeInstance);
			if (found != null) cache[key] = found;
			return found;
		}

		static Object FromBuilder(string path, Type type) {
			if (!PlayerLoop.assets.TryGetValue(path, out var build)) return null;
			var templateKey = path + "|";
			if (!cache.TryGetValue(templateKey, out var template) || template.destroyed) {
				template = PlayerLoop.BuildAsset(build);
				if (template == null) return null;
				cache[templateKey] = template;
			}
			return Match(template, type);
		}
		static Object Match(Object asset, Type type) {
			if (type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static Object FromFile(string path, Type type) {
			var file = FindFile(path);
			if (file == null) return null;
			var name = Path.GetFileName(path);
			// ScriptableObject assets are read as JSON text files, unlike Unity's built asset
			// data.
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject)) {
				try {
					var options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
					var so = (ScriptableObject)JsonSerializer.Deserialize(File.ReadAllText(file).TrimStart('\uFEFF'), type, options);
					if (so == null) return null;
					so.name = name;
					(so as ISerializationCallbackReceiver)?.OnAfterDeserialize();
					so.Call("OnEnable");
					return so;
				} catch (Exception e) {
					Debug.LogError("Resources.Load: " + file + " is not a " + type.Name + ": " + e.Message);
					return null;
				}
			}
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			return new TextAsset(File.ReadAllBytes(file)) { name = name };
		}

		// Art and prefabs that were not rebuilt: a blank object of the asked type.
		static Object Placeholder(string path, Type type) {
			var name = Path.GetFileName(path);
			Object made;
			if (type == typeof(TextAsset)) return null;
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				var go = (GameObject)PlayerLoop.BuildAsset(() => new GameObject(name));
				if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) && type != typeof(Component)) {
					if (type.IsAbstract) return null;
					PlayerLoop.BuildAsset(() => go.AddComponent(type));
				}
				return Match(go, type);
			}
			if (type == typeof(Sprite)) made = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1f);
			else if (type == typeof(Texture) || type == typeof(Texture2D)) made = new Texture2D(1, 1);
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) made = ScriptableObject.CreateInstance(type);
			else if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			else made = (Object)Activator.CreateInstance(type, true);
			made.name = name;
			return made;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			var folder = Normalize(path);
			var found = new List<Object>();
			foreach (var assetPath in PlayerLoop.assets.Keys.ToList()) {
				if (folder.Length > 0 && assetPath != folder && !assetPath.StartsWith(folder + "/")) continue;
				var asset = FromBuilder(assetPath, systemTypeInstance);
				if (asset != null) found.Add(asset);
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) {
				foreach (var root in Roots) {
					var dir = Path.Combine(root, folder);
					if (!Directory.Exists(dir)) continue;
					foreach (var file in Directory.GetFiles(dir).Where(f => textExtensions.Contains(Path.GetExtension(f)))) {
						var rel = Normalize(Path.Combine(folder, Path.GetFileNameWithoutExtension(file)));
						if (Load(rel, typeof(TextAsset)) is TextAsset text) found.Add(text);
					}
				}
			}
			return found.Distinct().ToArray();
		}
	}
}

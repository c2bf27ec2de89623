// Stand-in for the Unity engine: Object (identity, destroyed-equals-null, Instantiate, Destroy, Find*)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Only HideAndDontSave is defined here; Unity's HideFlags also has None, HideInHierarchy,
	/// DontSave and more.
	/// </summary>
	public enum HideFlags { HideAndDontSave = 61 }

	public class Object {
		static int nextId = 1;
		readonly int instanceId = nextId++;
		string objectName = "";
		internal bool destroyed;
		public HideFlags hideFlags { get; set; }

		public string name { get { return GetObjectName(); } set { SetObjectName(value); } }
		internal virtual string GetObjectName() { return objectName; }
		internal virtual void SetObjectName(string value) { objectName = value ?? ""; }

		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object x, Object y) {
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		/// <summary>
		/// Only these Instantiate forms exist, so Clone always gets a null parent from them; Unity
		/// also offers overloads that take a parent Transform.
		/// </summary>
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation, null, true); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			if (t <= 0f) PlayerLoop.pendingDestroys.Add(obj);
			else PlayerLoop.timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}
		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.keptOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach (var go in GameObject.sceneObjects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				// When the searched type is Object, each active GameObject is returned but none of
				// its components, whereas Unity's FindObjectsOfType(typeof(Object)) returns
				// components too.
				if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
				foreach (var c in go.components) {
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			return found.ToArray();
		}
	}

	// Copies a GameObject tree (or a plain asset) the way Instantiate does: public and [SerializeField]
	// fields are copied; references into the copied tree are pointed at the copies.
	static class Cloner {
		static readonly Dictionary<Type, FieldInfo[]> fieldsCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldSpace) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null) {
				// A plain asset is copied with a shallow memberwise clone, so its reference-type
				// fields such as lists stay shared with the original, whereas Unity's Instantiate
				// copies the serialized data.
				var copy = (Object)MemberwiseCloneOf(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>();
			PlayerLoop.BeginDeferredLifecycle();
			GameObject root;
			try {
				root = CopyTree(sourceGo, map);
				root.name = sourceGo.name + "(Clone)";
				foreach (var pair in map) {
					if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
				}
				if (parent != null) root.transform.SetParent(parent, worldSpace);
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
				PlayerLoop.RefreshTree(root);
			} finally {
				PlayerLoop.EndDeferredLifecycle();
			}
			return original is GameObject ? root : (Object)map[original];
		}

		static object MemberwiseCloneOf(object o) {
			return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map) {
			var go = new GameObject(src.name);
			map[src] = go;
			map[src.transform] = go.transform;
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfValue = src.activeSelf;
			var t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (var c in src.components) {
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (copy is Behaviour b) b.enabledValue = ((Behaviour)c).enabledValue;
				map[c] = copy;
				go.AttachComponent(copy);
			}
			foreach (Transform child in src.transform) {
				var childCopy = CopyTree(child.gameObject, map).transform;
				childCopy.parentValue = t;
				t.children.Add(childCopy);
			}
			return go;
		}

		internal static FieldInfo[] SerializedFields(Type type) {
			lock (fieldsCache) {
				if (fieldsCache.TryGetValue(type, out var cached)) return cached;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (t.Assembly == typeof(Object).Assembly) list.Add(f);
						else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, 0)) list.Add(f);
					}
				}
				return fieldsCache[type] = list.ToArray();
			}
		}

		// The field types Unity's serializer keeps; other fields keep the clone's own initial value.
		static bool Serializable(Type t, int depth) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
			if (depth == 0 && t.IsArray && t.GetArrayRank() == 1) return Serializable(t.GetElementType(), 1);
			if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], 1);
			if (t.IsGenericType || t.IsArray) return false;
			// Of the engine's own types that are not Objects, only value types count as
			// serializable here, while Unity also serializes some engine classes such as
			// AnimationCurve.
			if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
			var asm = t.Assembly.GetName().Name;
			if (asm == "System.Private.CoreLib" || asm.StartsWith("System.") || asm == "netstandard") return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map) {
			foreach (var f in SerializedFields(src.GetType())) {
				var d = f.DeclaringType;
				if (d == typeof(Object) || d == typeof(Component) || d == typeof(Behaviour) || d == typeof(MonoBehaviour)) continue;
				f.SetValue(dst, Remap(f.GetValue(src), map, 0));
			}
		}

		static object Remap(object value, Dictionary<object, object> map, int depth) {
			if (value == null || depth > 10) return value;
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : value;
			var type = value.GetType();
			if (type.IsArray) {
				var arr = (Array)value;
				var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(Remap(item, map, depth + 1));
				return list;
			}
			if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
			if (type.Assembly == typeof(Object).Assembly) return value;
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is IDictionary)) {
				var copy = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
					? MemberwiseCloneOf(value) : Activator.CreateInstance(type, true);
				foreach (var f in SerializedFields(type)) f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}

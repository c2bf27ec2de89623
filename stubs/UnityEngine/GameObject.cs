// Stand-in for the Unity engine: GameObject (components, activation, tags, Find, messages)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		// Every GameObject of the running scene(s), in creation order; asset templates are not in it.
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool inScene;
		internal bool keptOnLoad;
		string tagValue = "Untagged";

		public GameObject(string name) {
			this.name = name;
			inScene = !PlayerLoop.buildingAsset;
			if (inScene) sceneObjects.Add(this);
			AttachComponent(new Transform());
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		/// <summary>
		/// Any non-empty string is accepted here, and null or empty becomes Untagged; Unity throws
		/// when the tag is not defined in the project's tag settings.
		/// </summary>
		public string tag { get { return tagValue; } set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
		public int layer { get; set; }

		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get {
				if (destroyed || !inScene) return false;
				for (var t = transform; t != null; t = t.parentValue) if (!t.gameObject.activeSelfValue) return false;
				return true;
			}
		}
		public void SetActive(bool value) {
			if (activeSelfValue == value || destroyed) return;
			activeSelfValue = value;
			PlayerLoop.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// DisallowMultipleComponent is not checked here, so a second copy of such a type is added
		/// like any other; Unity refuses to add a second component of that type.
		/// </summary>
		public Component AddComponent(Type componentType) {
			if (componentType == typeof(Transform)) return transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 }) {
					if (t != null && GetComponent(t) == null) AddComponent(t);
				}
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			if (c is MonoBehaviour mb) PlayerLoop.Refresh(mb);
			return c;
		}
		internal void AttachComponent(Component c) {
			c.gameObjectValue = this;
			components.Add(c);
			if (inScene) PlayerLoop.Register(c);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Collect<T>(false, false, true); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive, true); }

		public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) {
			var found = new List<T>();
			for (var t = transform; t != null; t = t.parentValue) {
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (var c in t.gameObject.components) if (!c.destroyed && c is T tc) found.Add(tc);
			}
			return found.ToArray();
		}

		T[] Collect<T>(bool children, bool includeInactive, bool all) {
			var found = new List<T>();
			CollectInto(found, children, includeInactive, all);
			return found.ToArray();
		}
		void CollectInto<T>(List<T> found, bool children, bool includeInactive, bool all) {
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (var c in components) {
				if (!c.destroyed && c is T tc) { found.Add(tc); if (!all) return; }
			}
			if (!children) return;
			foreach (var child in transform.children.ToArray()) {
				child.gameObject.CollectInto(found, true, includeInactive, all);
				if (!all && found.Count > 0) return;
			}
		}

		public static GameObject Find(string name) {
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var go in sceneObjects.ToArray()) {
				if (go.destroyed || go.name != parts[0]) continue;
				if (rooted && go.transform.parentValue != null) continue;
				var t = go.transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
		/// for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return sceneObjects.Where(go => !go.destroyed && go.tagValue == tag && go.activeInHierarchy).ToArray();
		}

		public void SendMessage(string methodName, object value) {
			bool received = false;
			if (activeInHierarchy) {
				foreach (var c in components.ToArray()) {
					if (c is MonoBehaviour mb && !mb.destroyed && Messages.Send(mb, methodName, value, true)) received = true;
				}
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}

// Stand-in for the Unity engine: the player loop (frames, lifecycle messages, coroutines, destroys, level loads)
/*
 * Driving API (the only addition beyond Unity's own API; used by the start and the tests):
 *   PlayerLoop.Tick(float deltaTime)                      runs one frame: time, queued input, pending level load,
 *                                                         Start, Update, coroutines, onFrame, animators,
 *                                                         LateUpdate, WaitForEndOfFrame, end-of-frame destroys,
 *                                                         then OnApplicationQuit and PlayerPrefs.Save if quit was asked.
 *   PlayerLoop.RegisterScene(string name, Action build)   what Application.LoadLevel(name) builds (build index = order)
 *   PlayerLoop.RegisterAsset(string path, Func<Object> build)  what Resources.Load(path) returns (built once, kept as
 *                                                         a template outside the scene; Instantiate clones it)
 *   PlayerLoop.onFrame                                    per-frame hook for plugins (tweens), after Update
 *   PlayerLoop.Reset()                                    destroys everything, clears registrations, time and input
 *   PlayerLoop.quitRequested                              set by Application.Quit()
 *   Input.SetTouches(params Touch[]), Input.SetMouse(Vector3, bool), Input.SetKeyUp(KeyCode),
 *   Input.SetLocation(float, float), Input.SetInputString(string)   input for the next frame
 *   Screen.SetResolution(int, int, bool)                  screen size (default 720x1280)
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class PlayerLoop {
		public static bool quitRequested;
		public static event Action onFrame;

		internal interface ITicking { void Advance(float deltaTime); }

		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static readonly List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
		internal static readonly List<Component> ticking = new List<Component>();
		internal static readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
		static int deferDepth, assetDepth;
		static bool focusSent, quitDone;
		static string pendingLevel;
		static AsyncOperation pendingLevelOp;

		internal static bool buildingAsset { get { return assetDepth > 0; } }

		public static void RegisterScene(string name, Action build) {
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}
		public static void RegisterAsset(string path, Func<Object> build) {
			assets[Resources.Normalize(path)] = build;
			Resources.Forget(path);
		}

		public static void Tick(float deltaTime) {
			Time.Advance(deltaTime);
			Input.BeginFrame();
			if (pendingLevelOp != null) {
				var op = pendingLevelOp; var level = pendingLevel;
				pendingLevelOp = null; pendingLevel = null;
				LoadLevelNow(level);
				op.Complete();
			}
			RunStarts();
			if (!focusSent) {
				focusSent = true;
				foreach (var mb in behaviours.ToArray()) if (mb.live) Messages.Send(mb, "OnApplicationFocus", true, true);
			}
			foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) Messages.Send(mb, "Update");
			ResumeCoroutines(false);
			onFrame?.Invoke();
			foreach (var c in ticking.ToArray()) {
				if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) ((ITicking)c).Advance(Time.deltaTime);
			}
			foreach (var mb in behaviours.ToArray()) if (mb.live && mb.started && !mb.destroyed) Messages.Send(mb, "LateUpdate");
			ResumeCoroutines(true);
			for (int i = timedDestroys.Count - 1; i >= 0; i--) {
				if (timedDestroys[i].Key <= Time.time) { pendingDestroys.Add(timedDestroys[i].Value); timedDestroys.RemoveAt(i); }
			}
			FlushDestroys();
			if (quitRequested && !quitDone) {
				quitDone = true;
				foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnApplicationQuit");
				PlayerPrefs.Save();
			}
		}

		/// <summary>The app goes to the background (true) or comes back (false): OnApplicationFocus and OnApplicationPause to every behaviour.</summary>
		public static void SetPaused(bool paused) {
			foreach (var mb in behaviours.ToArray()) {
				if (!mb.live) continue;
				Messages.Send(mb, "OnApplicationFocus", !paused, true);
				Messages.Send(mb, "OnApplicationPause", paused, true);
			}
		}

		public static void Reset() {
			foreach (var go in GameObject.sceneObjects.ToArray()) if (go.transform.parentValue == null) DestroyNow(go);
			GameObject.sceneObjects.Clear();
			behaviours.Clear(); coroutines.Clear(); ticking.Clear();
			pendingDestroys.Clear(); timedDestroys.Clear(); deferred.Clear();
			scenes.Clear(); sceneOrder.Clear(); assets.Clear();
			Resources.Forget(null);
			deferDepth = assetDepth = 0;
			focusSent = quitDone = quitRequested = false;
			pendingLevel = null; pendingLevelOp = null;
			Application.loadedLevelName = ""; Application.loadedLevel = -1;
			Time.Reset();
			Input.Reset();
			Screen.SetResolution(720, 1280, true);
			Social.Active = null;
		}

		static void RunStarts() {
			for (int pass = 0; pass < 8; pass++) {
				var due = behaviours.Where(mb => mb.live && !mb.started && !mb.destroyed).ToArray();
				if (due.Length == 0) return;
				foreach (var mb in due) {
					if (mb.started || !mb.live) continue;
					mb.started = true;
					Messages.Send(mb, "Start");
				}
			}
		}

		static void ResumeCoroutines(bool endOfFrame) {
			foreach (var co in coroutines.ToArray()) {
				if (co.owner == null) co.done = true;
				if (co.Ready(endOfFrame)) co.Step();
			}
			coroutines.RemoveAll(co => co.done);
		}

		static void FlushDestroys() {
			while (pendingDestroys.Count > 0) {
				var batch = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (var o in batch) DestroyNow(o);
			}
		}

		internal static void Register(Component c) {
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (c is ITicking) ticking.Add(c);
		}

		internal static void BeginDeferredLifecycle() { deferDepth++; }
		internal static void EndDeferredLifecycle() {
			if (--deferDepth > 0) return;
			var due = deferred.ToArray();
			deferred.Clear();
			foreach (var mb in due) Refresh(mb);
		}
		internal static void BeginAsset() { assetDepth++; }
		internal static void EndAsset() { assetDepth--; }

		// Brings a script's lifecycle in line with its object's state: Awake once active, OnEnable/OnDisable.
		internal static void Refresh(MonoBehaviour mb) {
			var go = mb.gameObjectValue;
			if (mb.destroyed || go == null || !go.inScene) return;
			if (deferDepth > 0) { if (!deferred.Contains(mb)) deferred.Add(mb); return; }
			bool active = go.activeInHierarchy;
			if (!mb.awoken) {
				if (!active) return;
				mb.awoken = true;
				Messages.Send(mb, "Awake");
				if (mb.destroyed) return;
				active = go.activeInHierarchy;
			}
			bool shouldLive = active && mb.enabledValue;
			if (shouldLive && !mb.live) { mb.live = true; Messages.Send(mb, "OnEnable"); }
			else if (!shouldLive && mb.live) { mb.live = false; Messages.Send(mb, "OnDisable"); }
			if (!active) StopCoroutines(mb);
		}
		internal static void RefreshTree(GameObject go) {
			if (go == null || !go.inScene) return;
			foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true)) Refresh(mb);
		}
		static void StopCoroutines(MonoBehaviour mb) { foreach (var co in coroutines) if (co.owner == mb) co.done = true; }

		internal static void DestroyNow(Object obj) {
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go) {
				foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && mb.live) { mb.live = false; Messages.Send(mb, "OnDisable"); }
				foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
				foreach (var c in go.components) Forget(c);
				go.destroyed = true;
				go.transform.parentValue?.children.Remove(go.transform);
				GameObject.sceneObjects.Remove(go);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (obj is Component comp) {
				if (comp is MonoBehaviour mb) {
					if (mb.live) { mb.live = false; Messages.Send(mb, "OnDisable"); }
					if (mb.awoken) Messages.Send(mb, "OnDestroy");
				}
				Forget(comp);
				comp.gameObjectValue?.components.Remove(comp);
			} else {
				obj.destroyed = true;
			}
		}
		static void Forget(Component c) {
			c.destroyed = true;
			if (c is MonoBehaviour mb) {
				behaviours.Remove(mb);
				StopCoroutines(mb);
			}
			if (c is ITicking) ticking.Remove(c);
		}

		internal static AsyncOperation LoadLevel(string name, bool async) {
			if (!scenes.ContainsKey(name)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			// An async request only records the level; the whole load then runs at the start of
			// the next Tick, where the operation completes at once with no progress in between,
			// while Unity's asynchronous load runs in the background and may take several frames.
			if (async) {
				pendingLevel = name;
				pendingLevelOp = new AsyncOperation();
				return pendingLevelOp;
			}
			LoadLevelNow(name);
			return null;
		}

		static void LoadLevelNow(string name) {
			foreach (var go in GameObject.sceneObjects.ToArray()) {
				if (!go.destroyed && go.transform.parentValue == null && !go.keptOnLoad) DestroyNow(go);
			}
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			BeginDeferredLifecycle();
			try { scenes[name](); }
			finally { EndDeferredLifecycle(); }
			foreach (var mb in behaviours.ToArray()) if (mb.live) Messages.Send(mb, "OnLevelWasLoaded", Application.loadedLevel, true);
		}

		internal static Object BuildAsset(Func<Object> build) {
			BeginAsset();
			try { return build(); }
			finally { EndAsset(); }
		}
	}
}

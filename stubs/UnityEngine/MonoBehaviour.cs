// Stand-in for the Unity engine: MonoBehaviour, coroutines and the yield instructions
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Only the coroutine members are here; Unity's MonoBehaviour also has Invoke, InvokeRepeating,
	/// CancelInvoke, IsInvoking and print.
	/// </summary>
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, live;

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			var method = Messages.Find(GetType(), methodName);
			if (method == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var args = method.GetParameters().Length == 1 ? new[] { value } : null;
			return StartCoroutine((IEnumerator)method.Invoke(this, args), methodName);
		}
		Coroutine StartCoroutine(IEnumerator routine, string methodName) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine, methodName);
			PlayerLoop.coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine) {
			foreach (var co in PlayerLoop.coroutines) if (co.owner == this && co.routine == routine) co.Stop();
		}
		public void StopCoroutine(string methodName) {
			foreach (var co in PlayerLoop.coroutines) if (co.owner == this && co.methodName == methodName) co.Stop();
		}
		public void StopAllCoroutines() {
			foreach (var co in PlayerLoop.coroutines) if (co.owner == this) co.Stop();
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, atEndOfFrame;
		object waitingOn;
		float resumeAt = float.NegativeInfinity;
		int steppedFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner; this.routine = routine; this.methodName = methodName;
			stack.Push(routine);
		}
		internal void Stop() { done = true; }

		internal bool Ready(bool endOfFrame) {
			if (done || atEndOfFrame != endOfFrame) return false;
			if (waitingOn is Coroutine c) return c.done;
			if (waitingOn is AsyncOperation op) return op.isDone;
			if (!endOfFrame && steppedFrame == Time.frameCount) return false;
			return Time.time >= resumeAt;
		}

		// Runs the routine up to its next yield; nested routines run on a stack as Unity does.
		internal void Step() {
			waitingOn = null; atEndOfFrame = false; resumeAt = float.NegativeInfinity;
			steppedFrame = Time.frameCount;
			while (!done) {
				if (owner == null) { done = true; break; }
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; break; }
				if (done) break;
				if (!moved) {
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				var yielded = top.Current;
				switch (yielded) {
					case null: return;
					case WaitForSeconds w: resumeAt = Time.time + w.seconds; return;
					case WaitForEndOfFrame _: atEndOfFrame = true; return;
					case Coroutine c: if (c.done) continue; waitingOn = c; return;
					case AsyncOperation op: if (op.isDone) continue; waitingOn = op; return;
					case IEnumerator nested: stack.Push(nested); continue;
					default: return;
				}
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	/// <summary>
	/// Completion comes only from Complete or the poll function, and there is no progress,
	/// priority, allowSceneActivation or completed event as Unity's AsyncOperation has.
	/// </summary>
	public class AsyncOperation : YieldInstruction {
		internal bool done;
		internal Action onDone;
		internal Func<bool> poll;
		public bool isDone { get { if (!done && poll != null && poll()) Complete(); return done; } }
		internal void Complete() {
			if (done) return;
			done = true;
			onDone?.Invoke();
		}
	}

	// Finds the script methods the engine calls by name (private ones too), cached per type.
	static class Messages {
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name) {
			var key = (type, name);
			if (cache.TryGetValue(key, out var found)) return found;
			for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			}
			return cache[key] = found;
		}


		// Calls the method if the script has it; an IEnumerator result is run as a coroutine.
		internal static bool Send(MonoBehaviour mb, string name, object value = null, bool passValue = false) {
			var method = Find(mb.GetType(), name);
			if (method == null) return false;
			object result = null;
			try {
				var ps = method.GetParameters();
				object[] args = null;
				if (ps.Length == 1) {
					var arg = passValue || value != null ? value : null;
					if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
					args = new[] { arg };
				}
				result = method.Invoke(mb, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			} catch (ArgumentException e) {
				Debug.LogException(e);
			}
			// Any message method that returns IEnumerator is started as a coroutine here, Update
			// and LateUpdate included; Unity runs such a Start as a coroutine but rejects a
			// coroutine Update.
			if (result is IEnumerator routine && mb != null && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			return true;
		}
	}
}

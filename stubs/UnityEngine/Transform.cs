// Stand-in for the Unity engine: Transform hierarchy (parent, children, local and world position, rotation, scale)
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Only Self is defined here; Unity also has Space.World with value 0, so Rotate reaches its
	/// world branch only through a cast.
	/// </summary>
	public enum Space { Self = 1 }

	public class Transform : Component, IEnumerable {
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue = Vector3.zero;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		internal Transform() { }

		public bool hasChanged { get; set; }
		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; hasChanged = true; } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; hasChanged = true; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Vector3 TransformPoint(Vector3 position) {
			var p = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, position);
			return parentValue == null ? p : parentValue.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 position) {
			var p = parentValue == null ? position : parentValue.InverseTransformPoint(position);
			p = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
			return new Vector3(Div(p.x, localScaleValue.x), Div(p.y, localScaleValue.y), Div(p.z, localScaleValue.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo) {
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRotationValue * q;
			else rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			var dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
		public void SetParent(Transform newParent, bool worldPositionStays) {
			if (newParent == parentValue) return;
			for (var p = newParent; p != null; p = p.parentValue) {
				if (p == this) { Debug.LogError("Cannot make a transform a child of itself."); return; }
			}
			var pos = position; var rot = rotation; var scale = lossyScale;
			parentValue?.children.Remove(this);
			parentValue = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				var ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			hasChanged = true;
			PlayerLoop.RefreshTree(gameObject);
		}

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here, while Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// Path relative to this transform, e.g. "Body/Head"; inactive children are found too.
		public Transform Find(string n) {
			var t = this;
			foreach (var part in n.Split('/')) {
				if (part.Length == 0) continue;
				t = t.FindChild(part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) {
			foreach (var c in children) if (!c.destroyed && c.name == n) return c;
			return null;
		}
	}
}

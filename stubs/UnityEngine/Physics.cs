// Stand-in for the Unity engine: colliders and ray casts (box and sphere shapes, no simulation)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct LayerMask {
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
		public static int NameToLayer(string layerName) { return layerName == "Default" ? 0 : layerName == "UI" ? 5 : -1; }
		public static string LayerToName(int layer) { return layer == 0 ? "Default" : layer == 5 ? "UI" : ""; }
		public static int GetMask(params string[] layerNames) { return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l)); }
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal virtual Bounds LocalShape() { return new Bounds(Vector3.zero, Vector3.zero); }
		public Bounds bounds { get { return Renderer.WorldBounds(transform, LocalShape()); } }

		// Hit test in the collider's own space, so rotated and scaled boxes are exact.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			var t = transform;
			var localOrigin = t.InverseTransformPoint(ray.origin);
			var localDir = t.InverseTransformPoint(ray.origin + ray.direction) - localOrigin;
			if (!LocalHit(new Ray(localOrigin, localDir), out var localDistance, out var localNormal)) return false;
			var point = t.TransformPoint(localOrigin + localDir.normalized * localDistance);
			var distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance) return false;
			hitInfo = new RaycastHit { point = point, distance = distance, normal = t.TransformDirection(localNormal).normalized, collider = this };
			return true;
		}
		internal virtual bool LocalHit(Ray ray, out float distance, out Vector3 normal) {
			normal = -ray.direction;
			return LocalShape().IntersectRay(ray, out distance);
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds LocalShape() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Bounds LocalShape() { return new Bounds(center, Vector3.one * radius * 2f); }
		internal override bool LocalHit(Ray ray, out float distance, out Vector3 normal) {
			var oc = ray.origin - center;
			float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - radius * radius;
			float disc = b * b - c;
			distance = 0f; normal = Vector3.zero;
			if (disc < 0f) return false;
			var s = (float)Math.Sqrt(disc);
			distance = -b - s < 0f ? -b + s : -b - s;
			if (distance < 0f) return false;
			normal = (ray.GetPoint(distance) - center).normalized;
			return true;
		}
	}

	public class MeshCollider : BoxCollider { }

	public class Rigidbody : Component {
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) { if (mode == ForceMode.Impulse || mode == ForceMode.VelocityChange) velocity += mode == ForceMode.Impulse ? force / mass : force; }
		public void AddTorque(Vector3 torque) { }
		public void Sleep() { velocity = Vector3.zero; }
		public void WakeUp() { }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public static bool queriesHitTriggers { get; set; } = true;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) {
			var hits = new List<RaycastHit>();
			foreach (var go in GameObject.sceneObjects.ToArray()) {
				if (go.destroyed || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
				foreach (var c in go.components) {
					if (c is Collider col && !col.destroyed && (queriesHitTriggers || !col.isTrigger) && col.Raycast(ray, out var hit, maxDistance)) hits.Add(hit);
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray) { return Raycast(ray, out _, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float maxDistance) { return Raycast(ray, out _, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			var hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);
		}
	}
}

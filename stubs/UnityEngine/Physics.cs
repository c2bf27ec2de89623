// Stand-in for the Unity engine: colliders and ray casts (box and sphere shapes, no simulation)
using System;

namespace UnityEngine {
	public struct RaycastHit {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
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
			// Boxes report the reversed ray direction as the hit normal, not the face normal that
			// Unity's RaycastHit gives.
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
			// A ray starting inside the sphere hits its far side here, whereas in Unity a ray cast
			// from inside a collider does not hit it.
			distance = -b - s < 0f ? -b + s : -b - s;
			if (distance < 0f) return false;
			normal = (ray.GetPoint(distance) - center).normalized;
			return true;
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity { get; set; }
		public bool useGravity { get; set; } = true;
	}
}

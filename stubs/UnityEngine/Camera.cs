// Stand-in for the Unity engine: Camera (orthographic and perspective projection from its transform and the screen)
using System;
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture { get; set; }

		public static Camera main {
			get {
				foreach (var go in GameObject.sceneObjects) {
					if (go.destroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					var cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}
		public static Camera[] allCameras {
			get { return GameObject.sceneObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Camera>()).Where(c => c.enabled).ToArray(); }
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); } }
		public Rect pixelRect { get { return new Rect(targetTexture != null ? 0 : Screen.width * rect.x, targetTexture != null ? 0 : Screen.height * rect.y, pixelWidth, pixelHeight); } }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

		/// <summary>
		/// Does nothing in this stub, whereas Unity's Camera.Render draws the camera's view into
		/// its target at once.
		/// </summary>
		public void Render() { }
		/// <summary>
		/// Both arguments are ignored in this stub; in Unity this makes the camera render the scene
		/// with the given shader instead of each object's own.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag) { }

		// Half width and height of the view at distance z, in world units.
		Vector2 HalfExtents(float z) {
			if (orthographic) return new Vector2(orthographicSize * aspect, orthographicSize);
			var h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			var half = HalfExtents(orthographic ? 1f : v.z);
			if (half.x == 0f || half.y == 0f) return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3((v.x / half.x + 1f) * 0.5f, (v.y / half.y + 1f) * 0.5f, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) {
			var half = HalfExtents(orthographic ? 1f : position.z);
			var v = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * v;
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 ScreenToViewportPoint(Vector3 position) {
			var r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position) {
			var r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
	}
}

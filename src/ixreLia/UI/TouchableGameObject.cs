using System;
using UnityEngine;
using ixreLia.Audio;

namespace ixreLia.UI
{
	/// <summary>
	/// Touchable element. Its area is its enabled colliders (its own and those of children without
	/// a touchable of their own), or its renderer when it has no collider at all, projected to the
	/// screen through the camera that draws it. InputManager sends it the touches that begin on it
	/// (touchDownWasInThisElement set) and the moves/ends of other touches passing over it.
	/// A touch that began here and ends inside is a click (a second within doubleClickTime is also
	/// a double click) unless, with sendDragEvents, it moved far enough to become a drag.
	/// </summary>
	[AddComponentMenu("ixreLia/GUI Elements/Touchable Game Object")]
	public class TouchableGameObject : MonoBehaviour, ITouchable
	{
		public const float doubleClickTime = 0.35f;

		[SerializeField] protected string _clickSound;
		[SerializeField] protected bool _sendDragEvents;

		protected bool _highlighted;

		private bool _touchIsDown;
		private bool _dragging;
		private Vector2 _touchDownPosition;
		private TouchAndMouse _lastTouch;
		private float _lastClickTime = -1f;

		public Action<ITouchable, TouchAndMouse> onClick { get; set; }
		public Action<ITouchable, TouchAndMouse> onDoubleClick { get; set; }
		public Action<ITouchable, TouchAndMouse> onTouchDown { get; set; }
		public Action<ITouchable, TouchAndMouse> onTouchUp { get; set; }
		public Action<ITouchable, TouchAndMouse> onTouchMove { get; set; }
		public Action<ITouchable, TouchAndMouse> onTouchStationary { get; set; }
		public Action<ITouchable, TouchAndMouse> onDragStart { get; set; }
		public Action<ITouchable, TouchAndMouse> onDragMove { get; set; }
		public Action<ITouchable, TouchAndMouse> onDragEnd { get; set; }

		/// <summary>Sound played through AudioManager on click; null plays none.</summary>
		public string clickSound
		{
			get { return _clickSound; }
			set { _clickSound = value; }
		}

		public bool sendDragEvents
		{
			get { return _sendDragEvents; }
			set { _sendDragEvents = value; }
		}

		public virtual bool highlighted
		{
			get { return _highlighted; }
			set { _highlighted = value; }
		}

		public virtual void Awake()
		{
			InputManager.Register(this);
		}

		protected virtual void OnDisable()
		{
			if (_touchIsDown)
			{
				// A drag cut short by hiding the element still gets its end, marked as not real.
				_touchIsDown = false;
				highlighted = false;
				if (_dragging)
				{
					_dragging = false;
					TouchAndMouse touch = _lastTouch;
					touch.touchWasReal = false;
					touch._isReal = false;
					touch._position = _lastTouch.position;
					touch._phase = TouchPhase.Canceled;
					Raise(onDragEnd, touch);
				}
			}
		}

		#region ITouchable

		public virtual bool visible
		{
			get
			{
				Rect rect;
				float depth;
				return isActiveAndEnabled && GetScreenArea(out rect, out depth);
			}
		}

		public virtual float depth
		{
			get
			{
				Rect rect;
				float d;
				return GetScreenArea(out rect, out d) ? d : float.MaxValue;
			}
		}

		public virtual bool hitTest(Vector2 point)
		{
			Rect rect;
			float d;
			return GetScreenArea(out rect, out d) && rect.Contains(point);
		}

		public virtual void TouchBegan(TouchAndMouse touch)
		{
			_lastTouch = touch;
			if (touch.touchDownWasInThisElement)
			{
				_touchIsDown = true;
				_dragging = false;
				_touchDownPosition = touch.position;
				highlighted = true;
				Raise(onTouchDown, touch);
			}
		}

		public virtual void TouchMoved(TouchAndMouse touch)
		{
			_lastTouch = touch;
			if (touch.touchDownWasInThisElement && _touchIsDown)
			{
				if (_sendDragEvents && !_dragging && (touch.position - _touchDownPosition).magnitude > dragThreshold)
				{
					_dragging = true;
					highlighted = false;
					Raise(onDragStart, touch);
				}
				else if (_dragging)
				{
					Raise(onDragMove, touch);
				}
				else
				{
					highlighted = hitTest(touch.position);
				}
			}
			Raise(onTouchMove, touch);
		}

		public virtual void TouchStationary(TouchAndMouse touch)
		{
			_lastTouch = touch;
			Raise(onTouchStationary, touch);
		}

		public virtual void TouchEnded(TouchAndMouse touch)
		{
			_lastTouch = touch;
			Raise(onTouchUp, touch);
			if (!touch.touchDownWasInThisElement || !_touchIsDown)
				return;
			_touchIsDown = false;
			highlighted = false;
			if (_dragging)
			{
				_dragging = false;
				Raise(onDragEnd, touch);
			}
			else if (touch.phase != TouchPhase.Canceled && hitTest(touch.position))
			{
				Click(touch);
			}
		}

		#endregion

		void Click(TouchAndMouse touch)
		{
			if (!string.IsNullOrEmpty(_clickSound))
				AudioManager.instance.PlaySound(_clickSound);
			Raise(onClick, touch);
			if (_lastClickTime >= 0 && Time.unscaledTime - _lastClickTime <= doubleClickTime)
			{
				_lastClickTime = -1f;
				Raise(onDoubleClick, touch);
			}
			else
			{
				_lastClickTime = Time.unscaledTime;
			}
		}

		void Raise(Action<ITouchable, TouchAndMouse> handler, TouchAndMouse touch)
		{
			if (handler != null)
				handler(this, touch);
		}

		/// <summary>Movement in pixels after which a touch with sendDragEvents becomes a drag.</summary>
		protected static float dragThreshold
		{
			get { return Mathf.Max(Screen.width, Screen.height) * 0.015f; }
		}

		/// <summary>
		/// Screen rectangle of this element and its depth (distance in front of its camera, minus
		/// 10000 per camera depth, so elements of cameras drawn later come first).
		/// </summary>
		public bool GetScreenArea(out Rect rect, out float depth)
		{
			rect = new Rect();
			depth = float.MaxValue;
			Camera cam = InputManager.CameraFor(gameObject);
			if (cam == null)
				return false;

			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			bool found = false;
			bool hasColliders = false;
			foreach (Collider c in GetComponentsInChildren<Collider>())
			{
				if (c.gameObject != gameObject && c.GetComponentInParent<TouchableGameObject>() != this)
					continue;
				hasColliders = true;
				if (!c.enabled || !c.gameObject.activeInHierarchy)
					continue;
				BoxCollider box = c as BoxCollider;
				Bounds bounds = box != null ? new Bounds(box.center, box.size) : c.bounds;
				found |= AddCorners(cam, box != null ? box.transform : null, bounds, ref minX, ref minY, ref maxX, ref maxY, ref depth);
			}
			if (!hasColliders)
			{
				Renderer r = GetComponent<Renderer>();
				if (r != null && r.enabled)
					found = AddCorners(cam, null, r.bounds, ref minX, ref minY, ref maxX, ref maxY, ref depth);
			}
			if (!found)
				return false;
			rect = Rect.MinMaxRect(minX, minY, maxX, maxY);
			depth -= cam.depth * 10000f;
			return true;
		}

		/// <summary>Projects the eight corners of bounds (local to space, or world when space is null).</summary>
		static bool AddCorners(Camera cam, Transform space, Bounds bounds, ref float minX, ref float minY, ref float maxX, ref float maxY, ref float depth)
		{
			Vector3 min = bounds.min, max = bounds.max;
			bool inFront = false;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
				if (space != null)
					corner = space.TransformPoint(corner);
				Vector3 p = cam.WorldToScreenPoint(corner);
				if (p.z < 0)
					continue;
				inFront = true;
				minX = Mathf.Min(minX, p.x);
				minY = Mathf.Min(minY, p.y);
				maxX = Mathf.Max(maxX, p.x);
				maxY = Mathf.Max(maxY, p.y);
				depth = Mathf.Min(depth, p.z);
			}
			return inFront;
		}
	}
}

/*
 * Maps a scroll value onto the thumb's vertical position and maps drags back onto the value.
 * Setting maxValue re-clamps currentValue, and every currentValue assignment moves the thumb, so
 * value and thumb stay in step. A drag stores the value and the finger's local y at its start.
 * Each move converts the finger's travel since then into value across the free track, so the thumb
 * follows the finger without drifting.
 */
using System;
using UnityEngine;

namespace ixreLia.UI
{
	/// <summary>
	/// Vertical scrollbar: currentValue runs from 0 (top) to maxValue (0 = nothing to scroll);
	/// height is the track length, along which the thumb moves down from local y 0. Dragging the
	/// thumb (a TouchableGameObject) changes the value and raises onValueChanged.
	/// </summary>
	[AddComponentMenu("ixreLia/GUI Elements/Scrollbar 2D")]
	public class Scrollbar2D : MonoBehaviour
	{
		public Transform thumb;
		public float thumbLength = 1.0f;

		public Action<float> onValueChanged;

		[SerializeField] protected float _height = 5.0f;
		/// <summary>
		/// Neither value is saved with the scene, so both start at 0 until code sets them.
		/// </summary>
		[NonSerialized] protected float _maxValue;
		[NonSerialized] protected float _currentValue;

		private float _dragStartValue;
		private float _dragStartY;

		public float height
		{
			get { return _height; }
			set { _height = value; UpdateThumb(); }
		}

		public float maxValue
		{
			get { return _maxValue; }
			// Re-assigning currentValue clamps it to the new maximum and moves the thumb to match.
			set { _maxValue = Mathf.Max(0, value); currentValue = _currentValue; }
		}

		public float currentValue
		{
			get { return _currentValue; }
			set { _currentValue = Mathf.Clamp(value, 0, _maxValue); UpdateThumb(); }
		}

		void Awake()
		{
			TouchableGameObject touchable = thumb != null ? thumb.GetComponent<TouchableGameObject>() : null;
			if (touchable != null)
			{
				touchable.sendDragEvents = true;
				touchable.onDragStart = ThumbDragStart;
				touchable.onDragMove = ThumbDragMove;
			}
			UpdateThumb();
		}

		void UpdateThumb()
		{
			if (thumb == null)
				return;
			// Example: height 5, thumbLength 1, maxValue 20 and currentValue 10 give fraction 0.5
			// and thumb y -2. A maxValue of 0 keeps the thumb at the top, and so does a thumb
			// longer than the track.
			float fraction = _maxValue > 0 ? _currentValue / _maxValue : 0;
			thumb.localPosition = new Vector3(thumb.localPosition.x, -fraction * Mathf.Max(0, _height - thumbLength), thumb.localPosition.z);
		}

		float TouchYInTrack(TouchAndMouse touch)
		{
			Camera cam = InputManager.instance != null ? InputManager.instance.cameraForInputDepth : Camera.main;
			// Without a camera the raw screen y is used, which is in pixels rather than local
			// units.
			if (cam == null)
				return touch.position.y;
			float distance = Mathf.Abs(transform.position.z - cam.transform.position.z);
			return transform.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, distance))).y;
		}

		void ThumbDragStart(ITouchable sender, TouchAndMouse touch)
		{
			_dragStartValue = _currentValue;
			_dragStartY = TouchYInTrack(touch);
		}

		void ThumbDragMove(ITouchable sender, TouchAndMouse touch)
		{
			float track = Mathf.Max(0.0001f, _height - thumbLength);
			// Moving the finger down lowers local y, so the value grows. With a track of 4 and
			// maxValue 20, a drop of 1 unit adds 5. The floor of 0.0001 keeps the division finite
			// when the thumb fills the track.
			currentValue = _dragStartValue + (_dragStartY - TouchYInTrack(touch)) / track * _maxValue;
			if (onValueChanged != null)
				onValueChanged(_currentValue);
		}
	}
}

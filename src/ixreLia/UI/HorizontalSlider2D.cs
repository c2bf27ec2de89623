using System;
using UnityEngine;

namespace ixreLia.UI
{
	/// <summary>
	/// Slider with sliderValue 0..1; the knob sits at local x minX..maxX. Touching or dragging the
	/// slider's (or the knob's) TouchableGameObject moves the knob under the finger and raises
	/// onValueChanged; setting sliderValue from code does not.
	/// </summary>
	[AddComponentMenu("ixreLia/GUI Elements/Horizontal Slider 2D")]
	public class HorizontalSlider2D : MonoBehaviour
	{
		public Transform knob;
		public float minX = -1.0f;
		public float maxX = 1.0f;

		public Action<float> onValueChanged;

		[SerializeField] protected float _sliderValue;

		public float sliderValue
		{
			get { return _sliderValue; }
			set
			{
				_sliderValue = Mathf.Clamp01(value);
				if (knob != null)
					knob.localPosition = new Vector3(Mathf.Lerp(minX, maxX, _sliderValue), knob.localPosition.y, knob.localPosition.z);
			}
		}

		void Awake()
		{
			Listen(GetComponent<TouchableGameObject>());
			if (knob != null)
				Listen(knob.GetComponent<TouchableGameObject>());
			sliderValue = _sliderValue;
		}

		void Listen(TouchableGameObject touchable)
		{
			if (touchable == null)
				return;
			touchable.onTouchDown = Touched;
			touchable.onTouchMove = Touched;
		}

		void Touched(ITouchable sender, TouchAndMouse touch)
		{
			if (!touch.touchDownWasInThisElement)
				return;
			Camera cam = InputManager.instance != null ? InputManager.instance.cameraForInputDepth : Camera.main;
			if (cam == null)
				return;
			float distance = Mathf.Abs(transform.position.z - cam.transform.position.z);
			Vector3 local = transform.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, distance)));
			sliderValue = Mathf.InverseLerp(minX, maxX, local.x);
			if (onValueChanged != null)
				onValueChanged(_sliderValue);
		}
	}
}

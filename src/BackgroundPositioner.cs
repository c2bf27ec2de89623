/*
 * Keeps a background lined up with the camera. Awake records its starting height and vertical
 * scale, and each camera reposition event lowers it by deltaY and stretches it to the screen's
 * aspect.
 */
using UnityEngine;

public class BackgroundPositioner : MonoBehaviour {
	private float defaultPosY;
	private float defaultScaleY;

	public void Awake() {

		defaultScaleY = this.transform.localScale.y;

		defaultPosY = this.transform.localPosition.y;

		Camera2DPositioner.onReposition += OnReposition;
	}

	public void OnDestroy() {
		// The event is static, so it would keep calling this handler after the object is destroyed
		// unless it is removed here.
		Camera2DPositioner.onReposition -= OnReposition;
	}

	private void OnReposition() {
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, defaultPosY - Camera2DPositioner.deltaY, this.transform.localPosition.z);

		// The factor is 1 at 16:9 landscape, for example 1920x1080 gives 17280/17280; 1024x768
		// gives 12288/9216 ≈ 1.33.
		this.transform.localScale = new Vector3 (this.transform.localScale.x, defaultScaleY * (Screen.height * 16.0f) / (Screen.width * 9.0f), this.transform.localScale.z);
	}
}

/*
 * Two components shift their object's local y when Camera2DPositioner repositions. Each records
 * its starting local y in Awake, listens to onReposition, and unsubscribes on destroy.
 */
using UnityEngine;

public class KeepAtBottomPositioner : MonoBehaviour, IKeepAtPositioner {

	private float defaultPosY;

	public void Awake() {
		defaultPosY = this.transform.localPosition.y;
		Camera2DPositioner.onReposition += OnReposition;
	}

	public void OnDestroy() {
		Camera2DPositioner.onReposition -= OnReposition;
	}

	private void OnReposition() {
		// Offsets by twice deltaY: a deltaY of 0.5 moves the object 1 unit below its starting
		// height.
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, defaultPosY - 2*Camera2DPositioner.deltaY, this.transform.localPosition.z);
	}
}

public class KeepAtCenterPositioner : MonoBehaviour, IKeepAtPositioner {

	private float defaultPosY;

	public void Awake() {
		defaultPosY = this.transform.localPosition.y;
		Camera2DPositioner.onReposition += OnReposition;
	}

	public void OnDestroy() {
		Camera2DPositioner.onReposition -= OnReposition;
	}

	private void OnReposition() {
		// Offsets by deltaY once, half the shift of the bottom positioner.
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, defaultPosY - Camera2DPositioner.deltaY, this.transform.localPosition.z);
	}
}

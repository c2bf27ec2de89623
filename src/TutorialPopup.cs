using ixreLia.UI;
using UnityEngine;

/// <summary>
/// Tutorial hint: dims the screen, frames the target, points at it with an arrow and explains it
/// in a text box beyond the arrow.
/// </summary>
public class TutorialPopup : MonoBehaviour
{
	/// <summary>
	/// Side of the target on which the arrow and text sit. X picks left or right, whichever side
	/// of the screen has more room.
	/// </summary>
	public enum PointerAxis
	{
		Up,
		Down,
		Left,
		UpLeft,
		UpRight,
		DownLeft,
		DownRight,
		X
	}

	public TouchableGameObject blocker;
	public Transform highlight;
	public Transform pointer;
	public Text2D text;
	public float pointerLength = 1.0f;
	public float textMargin = 0.2f;

	/// <summary>
	/// Places the hint around a world-space target of the given size. The arrow art points right
	/// and is turned to point back at the target.
	/// </summary>
	public void Show(Camera cam, Vector3 center, Vector3 size, PointerAxis pointerAxis, float pointerOffset, string message, float textWidth, bool textBelow, bool blockOtherInput)
	{
		float z = transform.position.z;
		Vector2 direction = Direction(pointerAxis, center, cam);

		blocker.gameObject.SetActive(blockOtherInput);
		if (cam != null)
		{
			blocker.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, z + 0.1f);
		}

		highlight.position = new Vector3(center.x, center.y, z);
		highlight.localScale = new Vector3(size.x, size.y, 1.0f);

		// The tip touches the target's edge (or corner) plus the offset.
		Vector3 tip = new Vector3(center.x + direction.x * (size.x * 0.5f + pointerOffset), center.y + direction.y * (size.y * 0.5f + pointerOffset), z);
		Vector3 tail = tip + new Vector3(direction.x, direction.y, 0) * pointerLength;
		pointer.position = (tip + tail) * 0.5f;
		pointer.rotation = Quaternion.AngleAxis(Mathf.Atan2(-direction.y, -direction.x) * Mathf.Rad2Deg, Vector3.forward);

		text.frame = new Rect(text.frame.x, text.frame.y, textWidth, text.frame.height);
		text.text = message;
		float textHeight = DialogContentIconMessageActions.TextHeight(text, textWidth);
		// Horizontally the box is centred on the tail for vertical arrows and starts at the tail
		// on the arrow's side for sideways ones.
		float left = tail.x - textWidth * 0.5f;
		if (direction.x > 0.01f)
		{
			left = tail.x + textMargin;
		}
		else if (direction.x < -0.01f)
		{
			left = tail.x - textMargin - textWidth;
		}
		// The text continues beyond the tail; textBelow hangs it under the tail instead.
		float top = tail.y + textHeight * 0.5f;
		if (textBelow || direction.y < -0.01f)
		{
			top = tail.y - textMargin;
		}
		else if (direction.y > 0.01f)
		{
			top = tail.y + textMargin + textHeight;
		}
		text.transform.position = new Vector3(left, top, z);

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	static Vector2 Direction(PointerAxis pointerAxis, Vector3 center, Camera cam)
	{
		switch (pointerAxis)
		{
			case PointerAxis.Up: return new Vector2(0, 1);
			case PointerAxis.Down: return new Vector2(0, -1);
			case PointerAxis.Left: return new Vector2(-1, 0);
			case PointerAxis.UpLeft: return new Vector2(-1, 1).normalized;
			case PointerAxis.UpRight: return new Vector2(1, 1).normalized;
			case PointerAxis.DownLeft: return new Vector2(-1, -1).normalized;
			case PointerAxis.DownRight: return new Vector2(1, -1).normalized;
			default:
				float screenCenterX = cam != null ? cam.transform.position.x : 0.0f;
				return new Vector2(center.x > screenCenterX ? -1 : 1, 0);
		}
	}
}

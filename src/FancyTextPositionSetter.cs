/*
 * Feeds this object's world position, plus an offset, into the Text2D material's _WorldX and
 * _WorldY floats each frame the transform is flagged as changed.
 */
using UnityEngine;
using ixreLia.UI;

[ExecuteInEditMode]
public class FancyTextPositionSetter : MonoBehaviour {

	public Vector2 additionalTextureOffset;

	private Material _textMaterial;

	void Start () {
		if (GetComponent<Text2D> () != null) {
			// In play mode the material is copied and assigned back, so the floats set in
			// LateUpdate affect only this object; in edit mode the shared material is written
			// directly.
			if (Application.isPlaying) {
				_textMaterial = new Material (GetComponent<Text2D> ().material);
				_textMaterial.name += " (Copy)";
				GetComponent<Text2D> ().material = _textMaterial;
			} else {
				_textMaterial = GetComponent<Text2D> ().material;
			}
		}
	}

	void LateUpdate () {
		if (transform.hasChanged && _textMaterial != null)
		{
			_textMaterial.SetFloat("_WorldX", transform.position.x + additionalTextureOffset.x);
			_textMaterial.SetFloat("_WorldY", transform.position.y + additionalTextureOffset.y);
		}
	}
}

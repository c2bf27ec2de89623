/*
 * Holds an item's icon, button and sprite renderers for CharSelectActions to set, fade and wire,
 * plus the list index it assigns.
 */
using UnityEngine;

using ixreLia.UI;

public class CharSelectItemActions : MonoBehaviour {
	////////////////////////////////////////////////////////////////////////////////

	public SpriteRenderer icon;
	public GUIButton2D button;
	public SpriteRenderer[] allSpriteRenderers;

	[System.NonSerialized]
	public int idInList = -1;

	//////////////////////////////////////////////////////////////////////////////
}

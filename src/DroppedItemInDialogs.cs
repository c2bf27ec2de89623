using System;
using UnityEngine;
using ixreLia.UI;

/// <summary>
/// One reward in the chest and fight reward dialogs: an icon with its count below.
/// </summary>
public class DroppedItemInDialogs : MonoBehaviour
{
	public enum DroppedItemType
	{
		Generic
	}

	public SpriteRenderer icon;
	public Text2D countText;
	public float height = 2.6f;
	public float iconSize = 1.8f;

	public void SetDroppedItemVisualValues(Tuple<DroppedItemType, Sprite, int> item)
	{
		icon.sprite = item.Item2;
		// Icons of any pixel size are fitted into the same square.
		if (item.Item2 != null && item.Item2.pixelsPerUnit > 0)
		{
			float spriteSize = Mathf.Max(item.Item2.textureRect.width, item.Item2.textureRect.height) / item.Item2.pixelsPerUnit;
			if (spriteSize > 0)
			{
				icon.transform.localScale = new Vector3(iconSize / spriteSize, iconSize / spriteSize, 1.0f);
			}
		}
		countText.text = item.Item3 > 1 ? "x" + item.Item3 : string.Empty;
	}
}

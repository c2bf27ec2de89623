/*
 * Shows up to maxDroppedItemCount reward items as instances of the "DroppedItemInDialogs" resource
 * prefab. The items sit in a horizontal row centered under droppedItemsTopCenteredHolder. The
 * reported height grows with the tallest item shown, and the width is fixed.
 */
using UnityEngine;
using ixreLia.UI;

public class DialogContentChestRewardsActions : DialogContentActionsBase
{
	public Transform droppedItemsTopCenteredHolder;
	
	public int maxDroppedItemCount = 3;
	public float distanceBetweenDroppedItemVisuals = 3.0f;

    private float _width;
	private float _height;
	
	private float _additionalHeightForDroppedItems;
	
    public override void SetContentParams(System.Object contentParameters)
    {
        base.SetContentParams(contentParameters);
		
		var droppedItems = GetParameter<System.Collections.Generic.List<System.Tuple<DroppedItemInDialogs.DroppedItemType, Sprite, int>>>(contentParameters, "droppedItems");
		// Only the first maxDroppedItemCount entries are shown, and any further entries are
		// ignored.
		int droppedItemAmount = Mathf.Min(droppedItems.Count, maxDroppedItemCount);
		
		var droppedItemInDialogsPrefab = Resources.Load<GameObject>("DroppedItemInDialogs");
		for (int it = 0; it < droppedItemAmount; ++it)
		{
			// Centers the row on x = 0. With 3 items and a spacing of 3 this gives -3, 0 and 3;
			// with 2 items it gives -1.5 and 1.5.
			float localX = (it - (droppedItemAmount - 1) * 0.5f) * distanceBetweenDroppedItemVisuals;

            GameObject droppedItemInDialogs = Instantiate(droppedItemInDialogsPrefab) as GameObject;
            DroppedItemInDialogs droppedItemInDialogsScript = droppedItemInDialogs.GetComponent<DroppedItemInDialogs>();

            droppedItemInDialogs.transform.parent = droppedItemsTopCenteredHolder;
            // Puts the item's center half its own height below the holder.
            droppedItemInDialogs.transform.localPosition = new Vector3(localX, -droppedItemInDialogsScript.height * 0.5f, 0.0f);
            droppedItemInDialogs.transform.localScale = droppedItemInDialogsPrefab.transform.localScale;
            droppedItemInDialogsScript.SetDroppedItemVisualValues(droppedItems[it]);
			
			// Keeps the tallest item's height, which GetContentHeight adds to its base value.
			_additionalHeightForDroppedItems = Mathf.Max(_additionalHeightForDroppedItems, droppedItemInDialogsScript.height);
		}
    }
	
	public override float GetContentWidth()
	{
		return 7.0f;
	}
	
	public override float GetContentHeight(float maxContentWidth)
	{
		// This is a 0.35 base plus the tallest item, so it returns 0.35 when no items are shown.
		return 0.35f + _additionalHeightForDroppedItems;
	}
}

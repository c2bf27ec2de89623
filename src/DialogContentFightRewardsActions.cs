/*
 * Fills the end-of-fight rewards panel with XP and coin gains after their boost multipliers, a
 * translated breakdown of the coins, and an optional row of dropped items. Items come from the
 * "DroppedItemInDialogs" resource prefab and are centered under droppedItemsTopCenteredHolder, up
 * to maxDroppedItemCount of them. The width is fixed at 7. The height is 1.30 plus the row's
 * height converted into the holder's scale and offset.
 */
using UnityEngine;
using ixreLia.UI;

public class DialogContentFightRewardsActions : DialogContentActionsBase
{
	public Text2D contentXpText2D;
	public Text2D contentXpInfoText2D;
	public Text2D contentCoinsText2D;
	public Text2D contentCoinsInfoText2D;
	public GameObject droppedItemsHolder;
	public Transform droppedItemsTopCenteredHolder;
	
	public int maxDroppedItemCount = 3;
	public float distanceBetweenDroppedItemVisuals = 3.0f;
	
	private float _additionalHeightForDroppedItems;
	
    public override void SetContentParams(System.Object contentParameters)
    {
        base.SetContentParams(contentParameters);
		
		var xp = GetParameter<int>(contentParameters, "xp");
		var xpBoost = GetParameter<float>(contentParameters, "xpBoost");
		var coinsCollected = GetParameter<int>(contentParameters, "coinsCollected");
		var coinsBonus = GetParameter<int>(contentParameters, "coinsBonus");
		var coinsBoost = GetParameter<float>(contentParameters, "coinsBoost");

        // The cast truncates the result: xp 15 with xpBoost 1.5 gives 22.5, shown as "+22".
        contentXpText2D.text = "+" + ((int)(xp * xpBoost));
        // The breakdown line is filled only when a real boost applies, and only then is the XP
        // text moved to the coins text's y. With a boost of 1, the info text and the XP position
        // stay as they were.
        if (!Mathf.Approximately(xpBoost, 1.0f))
        {
            contentXpText2D.gameObject.transform.localPosition = new Vector3(contentXpText2D.gameObject.transform.localPosition.x,
                                                                            contentCoinsText2D.gameObject.transform.localPosition.y,
                                                                            contentXpText2D.gameObject.transform.localPosition.z);
            // For example, xp 15 and boost 1.5 show "15 x1.5", while boost 2 shows "15 x2".
            contentXpInfoText2D.text = string.Format("{0} x{1:0.#}", xp, xpBoost);
        }

        // The bonus is added before the boost is applied: 10 collected, 5 bonus and a boost of 1.2
        // give "+18".
        contentCoinsText2D.text = "+" + ((int)((coinsCollected + coinsBonus) * coinsBoost));
        // The translated template receives the collected and bonus counts. The " xN" suffix is
        // appended only when coinsBoost is not 1.
        contentCoinsInfoText2D.text =
			TranslationManager.instance.GetTranslationStringFormated("DIALOG_GAME_END_COINS_INFO", coinsCollected, coinsBonus)
            + (Mathf.Approximately(coinsBoost, 1.0f) ? string.Empty :
                string.Format(" x{0:0.#}", coinsBoost));


		var droppedItems = GetParameter<System.Collections.Generic.List<System.Tuple<DroppedItemInDialogs.DroppedItemType, Sprite, int>>>(contentParameters, "droppedItems");
		// A null or empty list hides the holder and leaves the extra height at 0.
		if (droppedItems != null && droppedItems.Count > 0)
		{
			droppedItemsHolder.SetActive(true);
				
			int droppedItemAmount = Mathf.Min(droppedItems.Count, maxDroppedItemCount);

			var droppedItemInDialogsPrefab = Resources.Load<GameObject>("DroppedItemInDialogs");
			for (int it = 0; it < droppedItemAmount; ++it)
			{
				// With 3 items and a spacing of 3, the x values are -3, 0 and 3.
				float localX = (it - (droppedItemAmount - 1) * 0.5f) * distanceBetweenDroppedItemVisuals;

				GameObject droppedItemInDialogs = Instantiate(droppedItemInDialogsPrefab) as GameObject;
				DroppedItemInDialogs droppedItemInDialogsScript = droppedItemInDialogs.GetComponent<DroppedItemInDialogs>();
				
				droppedItemInDialogs.transform.parent = droppedItemsTopCenteredHolder;
				droppedItemInDialogs.transform.localPosition = new Vector3(localX, -droppedItemInDialogsScript.height * 0.5f, 0.0f);
				droppedItemInDialogs.transform.localScale = droppedItemInDialogsPrefab.transform.localScale;

				droppedItemInDialogsScript.SetDroppedItemVisualValues(droppedItems[it]);
				
				_additionalHeightForDroppedItems = Mathf.Max(_additionalHeightForDroppedItems, droppedItemInDialogsScript.height);
			}
			// Converts the tallest item's height into content units using the holder's y scale.
			// Then it adds the holder's downward offset. For example, height 2 at scale 0.5 gives
			// 1, and a holder y of -0.3 raises that to 1.3.
			_additionalHeightForDroppedItems *= droppedItemsTopCenteredHolder.localScale.y;
			// Skips the offset when nothing has height, so an empty row adds nothing.
			if (_additionalHeightForDroppedItems != 0.0f)
			{
				_additionalHeightForDroppedItems += -droppedItemsTopCenteredHolder.localPosition.y;
			}
		}
		else
		{
			droppedItemsHolder.SetActive(false);
		}
	}
	
    public override float GetContentWidth()
    {
        return 7.0f;
    }
	
	public override float GetContentHeight(float maxContentWidth)
	{
		return 1.30f + _additionalHeightForDroppedItems;
	}
}

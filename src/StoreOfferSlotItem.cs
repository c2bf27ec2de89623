using System;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// One offer tile in a store row: icon, what is bought, its price on the buy button and the
/// optional corner and sticker texts.
/// </summary>
public class StoreOfferSlotItem : MonoBehaviour
{
	/// <summary>
	/// The tile offering one monster slot; the BuySlot tutorial points at its buy button.
	/// </summary>
	public static StoreOfferSlotItem tutorialInstance = null;

	public SpriteRenderer icon;
	public Text2D captionText;
	public Text2D cornerText;
	public Text2D stickerText;
	public TouchableGameObject buyButton;
	public Text2D buyButtonText;

	[NonSerialized]
	public StoreOffer storeOffer;

	public void UpdateItemContent(StoreOffer offer)
	{
		storeOffer = offer;

		icon.sprite = VisualItemsLoader.LoadStoreIcon(offer.icon);
		captionText.text = offer.getStoreGoods != null ? offer.getStoreGoods.caption : string.Empty;
		cornerText.text = offer.cornerText;
		stickerText.text = offer.stickerText;
		// IAP goods caption with the platform store's localized price.
		buyButtonText.text = offer.forStoreGoods != null ? offer.forStoreGoods.caption : string.Empty;

		if (offer.getStoreGoods is StoreGoodsMonsterSlot && offer.getStoreGoods.amount == 1)
		{
			tutorialInstance = this;
		}
		else if (tutorialInstance == this)
		{
			tutorialInstance = null;
		}
	}

	void OnDestroy()
	{
		if (tutorialInstance == this)
		{
			tutorialInstance = null;
		}
	}
}

/*
 * Shows one crafting recipe row: up to three ingredient icons with owned/needed counts, the result
 * icon, and a craft button styled by whether anything is missing. UpdateItemContent stores the
 * recipe and copies the row's touch and drag handlers onto its child controls. It then hides every
 * ingredient slot and fills the used ones through AssignItemVisuals, which also returns the
 * currency cost of each shortfall. The summed cost picks the button's color and decides whether a
 * currency icon tag follows its label. The static tutorialInstance is claimed by the first row
 * whose recipe meets the crafting tutorial conditions.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;

public class CraftingSlotItem : MonoBehaviour
{
	/// <summary>
	/// Shared by all rows; stays null until a row passes the check at the end of UpdateItemContent,
	/// and nothing here resets it.
	/// </summary>
	public static CraftingSlotItem tutorialInstance = null;

	[SerializeField]
	public SpriteRenderer[] from_icon;

	[SerializeField]
	protected ixreLia.UI.Text2D[] from_text;

	[SerializeField]
	protected GameObject[] from_separators;

	[SerializeField]
	protected SpriteRenderer to_icon;

	[SerializeField]
	public ixreLia.UI.GUIButton2D to_button;

	[SerializeField]
	public ixreLia.UI.GUIButton2D_Text craftButton;

	[SerializeField]
	protected ixreLia.UI.Text2D craftButtonText;

	[SerializeField]
	protected Color enoughItemsColor;

	[SerializeField]
	protected Color notEnoughItemsColor;

	[SerializeField]
	protected Color notEnoughItemsButtonColor;

	[NonSerialized]
	public PersistentDataStructures.Item[] from_item;

	public QuantityFrameController quantityFrame;

	private PersistentDataStructures.Recipe _recipe;

	public PersistentDataStructures.Recipe recipe
	{
		get
		{
			return _recipe;
		}
	}

	/// <summary>
	/// Copies the current delegate values, so clicks and drags on a child reach the same handlers
	/// as the row; later changes to the row's handlers do not reach the children.
	/// </summary>
	private void AssignInputEvents(ixreLia.UI.TouchableGameObject fromTGO, ixreLia.UI.TouchableGameObject toTGO)
	{
		toTGO.onClick = fromTGO.onClick;
		toTGO.sendDragEvents = fromTGO.sendDragEvents;
		toTGO.onDragStart = fromTGO.onDragStart;
		toTGO.onDragMove = fromTGO.onDragMove;
		toTGO.onDragEnd = fromTGO.onDragEnd;
	}

	/// <summary>
	/// Fills one ingredient slot and returns the cost of buying the missing amount. With 2 owned, 5
	/// needed and buyForCurrency 1, the text reads 2/5 in notEnoughItemsColor and the result is 3 ×
	/// priceCurrency1. Any other buyForCurrency value uses priceCurrency2. When enough is owned the
	/// result is 0.
	/// </summary>
	private double AssignItemVisuals(int visualsIndex, PersistentDataStructures.Item item, int neededCount, int buyForCurrency)
	{
		from_item[visualsIndex] = item;
		from_icon[visualsIndex].sprite = VisualItemsLoader.LoadItemIcon(item.icon, item.itemType);
		from_icon[visualsIndex].gameObject.SetActive(true);
		from_separators[visualsIndex].gameObject.SetActive(true);
		int ownedItemCount = item.GetOwnedItemCount();
		double result = 0.0;
		if (neededCount > ownedItemCount)
		{
			from_text[visualsIndex].color = notEnoughItemsColor;
			if (buyForCurrency == 1)
			{
				result = (double)Math.Max(0, neededCount - ownedItemCount) * item.priceCurrency1;
			}
			else
			{
				result = (double)Math.Max(0, neededCount - ownedItemCount) * item.priceCurrency2;
			}
		}
		else
		{
			from_text[visualsIndex].color = enoughItemsColor;
		}
		from_text[visualsIndex].text = string.Format("{0}/{1}", ownedItemCount, neededCount);
		from_text[visualsIndex].gameObject.SetActive(true);
		return result;
	}

	public void UpdateItemContent(PersistentDataStructures.Recipe rec)
	{
		_recipe = rec;
		if (from_item == null)
		{
			from_item = new PersistentDataStructures.Item[from_icon.Length];
		}
		for (int i = 0; i < from_item.Length; i++)
		{
			from_item[i] = null;
		}
		ixreLia.UI.TouchableGameObject component = GetComponent<ixreLia.UI.TouchableGameObject>();
		// Needs at least three entries in from_icon; the reset loop below also indexes from_text
		// and from_separators up to from_icon.Length.
		ixreLia.UI.TouchableGameObject touchableGameObject = from_icon[0].GetComponent<ixreLia.UI.TouchableGameObject>();
		AssignInputEvents(component, touchableGameObject);
		touchableGameObject = from_icon[1].GetComponent<ixreLia.UI.TouchableGameObject>();
		AssignInputEvents(component, touchableGameObject);
		touchableGameObject = from_icon[2].GetComponent<ixreLia.UI.TouchableGameObject>();
		AssignInputEvents(component, touchableGameObject);
		touchableGameObject = to_button.GetComponent<ixreLia.UI.TouchableGameObject>();
		AssignInputEvents(component, touchableGameObject);
		touchableGameObject = craftButton.GetComponent<ixreLia.UI.TouchableGameObject>();
		AssignInputEvents(component, touchableGameObject);
		for (int j = 0; j < from_icon.Length; j++)
		{
			from_icon[j].gameObject.SetActive(false);
			from_text[j].gameObject.SetActive(false);
			from_text[j].text = string.Empty;
			from_separators[j].gameObject.SetActive(false);
		}
		double num = 0.0;
		int num2 = 0;
		if (_recipe.from1_type > -1)
		{
			num2++;
		}
		if (_recipe.from2_type > -1)
		{
			num2++;
		}
		if (_recipe.from3_type > -1)
		{
			num2++;
		}
		// Ingredients are packed to the right: three use slots 0 to 2, two use slots 1 and 2 in
		// recipe order, and one uses slot 2, so slot 0 shows only when all three are present.
		if (num2 == 3)
		{
			num += AssignItemVisuals(0, _recipe.from1, _recipe.from1_count, _recipe.buyForCurrency);
			num += AssignItemVisuals(1, _recipe.from2, _recipe.from2_count, _recipe.buyForCurrency);
			num += AssignItemVisuals(2, _recipe.from3, _recipe.from3_count, _recipe.buyForCurrency);
		}
		if (num2 == 2)
		{
			if (_recipe.from1_type == -1)
			{
				num += AssignItemVisuals(1, _recipe.from2, _recipe.from2_count, _recipe.buyForCurrency);
				num += AssignItemVisuals(2, _recipe.from3, _recipe.from3_count, _recipe.buyForCurrency);
			}
			else if (_recipe.from2_type == -1)
			{
				num += AssignItemVisuals(1, _recipe.from1, _recipe.from1_count, _recipe.buyForCurrency);
				num += AssignItemVisuals(2, _recipe.from3, _recipe.from3_count, _recipe.buyForCurrency);
			}
			else if (_recipe.from3_type == -1)
			{
				num += AssignItemVisuals(1, _recipe.from1, _recipe.from1_count, _recipe.buyForCurrency);
				num += AssignItemVisuals(2, _recipe.from2, _recipe.from2_count, _recipe.buyForCurrency);
			}
		}
		if (num2 == 1)
		{
			if (_recipe.from1_type > -1)
			{
				num += AssignItemVisuals(2, _recipe.from1, _recipe.from1_count, _recipe.buyForCurrency);
			}
			else if (_recipe.from2_type > -1)
			{
				num += AssignItemVisuals(2, _recipe.from2, _recipe.from2_count, _recipe.buyForCurrency);
			}
			else if (_recipe.from3_type > -1)
			{
				num += AssignItemVisuals(2, _recipe.from3, _recipe.from3_count, _recipe.buyForCurrency);
			}
		}
		PersistentDataStructures.Item to = _recipe.to;
		to_icon.sprite = VisualItemsLoader.LoadItemIcon(to.icon, to.itemType);
		// Only Cookie and Drink results show how many of the result item are already owned.
		if (to.itemType == PersistentDataStructures.ItemType.Cookie || to.itemType == PersistentDataStructures.ItemType.Drink)
		{
			quantityFrame.gameObject.SetActive(true);
			quantityFrame.quantity = to.GetOwnedItemCount();
		}
		else
		{
			quantityFrame.gameObject.SetActive(false);
		}
		// Any shortfall cost above the small tolerance marks the recipe as missing ingredients;
		// buyForCurrency 1 appends the soft currency icon, any other value the hard one.
		if (num > 0.0001)
		{
			craftButton.topTextLayerUpColor = notEnoughItemsButtonColor;
			craftButtonText.color = notEnoughItemsButtonColor;
			string translationString = ixreLia.UI.TranslationManager.instance.GetTranslationString("CRAFT");
			translationString += ((_recipe.buyForCurrency != 1) ? " <img>Icons/currencyHard</img>" : " <img>Icons/currencySoft</img>");
			// Keeps the space before the icon tag only if the full label measures narrower than
			// the text frame; otherwise the same label is used without the space.
			if (craftButtonText.frame.width > craftButtonText.textureFont.MeasureStringWidth(translationString, craftButtonText.scaleFactor, craftButtonText.isFixedCharWidth, craftButtonText.charWidth))
			{
				craftButtonText.text = translationString;
			}
			else
			{
				craftButtonText.text = ixreLia.UI.TranslationManager.instance.GetTranslationString("CRAFT") + ((_recipe.buyForCurrency != 1) ? "<img>Icons/currencyHard</img>" : "<img>Icons/currencySoft</img>");
			}
		}
		else
		{
			craftButton.topTextLayerUpColor = enoughItemsColor;
			craftButtonText.color = enoughItemsColor;
			craftButtonText.text = ixreLia.UI.TranslationManager.instance.GetTranslationString("CRAFT");
		}
		// Claims the tutorial row only when NextState passes for Crafting, the CraftCookie step
		// flag is unset, and no row has claimed it yet. The result must also be a cookie owned
		// fewer than 3 times, whose instant action either is not HP or has a negative magnitude.
		if (TutorialManager.instance.NextState(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Crafting) && !FlagsHelper.IsSet(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Crafting.CraftCookie) && _recipe.to.itemType == PersistentDataStructures.ItemType.Cookie && tutorialInstance == null && _recipe.to.GetOwnedItemCount() < 3 && (AllPersistentInfo.instance.allItemCookies[_recipe.to.id].action1_instant.stat != "HP" || AllPersistentInfo.instance.allItemCookies[_recipe.to.id].action1_instant.magnitude < 0f))
		{
			tutorialInstance = this;
		}
	}
}

/*
 * Drives the crafting menu screen. On entry it shows the screen's shared UI objects, rebuilds the
 * per-category recipe lists when the player's max monster level or the recipe data version has
 * grown, and activates a tab. A tab change points currentListRecipes at one of three sorted lists
 * and reinitializes the list controller, whose item clicks come back to OnListItemButtonClick. A
 * click either crafts through the backend or opens an item info dialog whose craft button does the
 * same, and the list is refreshed through the craft callback. While the crafting tutorial is
 * pending, entry forces the cookies tab and runs a chained popup sequence that ends by saving
 * tutorial progress.
 */
using UnityEngine;
using ixreLia.UI;
using System.Collections.Generic;
using System;
using System.Text;
using GameAnalyticsSDK;

public class CraftingScreenActions : MonoBehaviour
{
	/// <summary>
	/// Stays -1 until CraftingOnEnter stamps it with Time.unscaledTime. NonSerialized keeps Unity
	/// from saving an inspector value for it.
	/// </summary>
	[System.NonSerialized]
	public float screenEnterTime = -1;
	public ListController craftingList;
	public TabManager tabManager;

	/// <summary>
	/// Refers to one of the three lists below rather than a copy of it. UpdateRecipesLists clears
	/// and refills those lists in place, so this reference still sees the rebuilt contents.
	/// </summary>
	public List<PersistentDataStructures.Recipe> currentListRecipes;

	/// <summary>
	/// Filled by UpdateRecipesLists according to each recipe's to_type. Recipes of any other type
	/// go into none of the three lists.
	/// </summary>
	protected List<PersistentDataStructures.Recipe> _ingredientRecipes = new List<PersistentDataStructures.Recipe>();
	protected List<PersistentDataStructures.Recipe> _cookieRecipes = new List<PersistentDataStructures.Recipe>();
	protected List<PersistentDataStructures.Recipe> _drinkRecipes = new List<PersistentDataStructures.Recipe>();
	/// <summary>
	/// Starts at 0, so the first rebuild happens only once the max monster level or the recipes
	/// version is above 0.
	/// </summary>
	protected int _prevMaxUserOwnedMonsterLevel;
	/// <summary>
	/// Holds the allRecipesVersion value seen at the last rebuild, compared in the same way as the
	/// level field above.
	/// </summary>
	protected int _prevRecipesVersion;

	/// <summary>
	/// Orders recipes by sortingOrder, then by availableFromLevel, then by id. For example, two
	/// recipes that both have sortingOrder 5, with levels 3 and 1, sort with the level 1 recipe
	/// first.
	/// </summary>
	private class RecipeListSorter : IComparer<PersistentDataStructures.Recipe>
	{
		public int Compare(PersistentDataStructures.Recipe x, PersistentDataStructures.Recipe y)
		{
			int result = x.sortingOrder.CompareTo(y.sortingOrder);
			if (result == 0)
			{
				result = x.availableFromLevel.CompareTo(y.availableFromLevel);
			}
			if (result == 0)
			{
				result = x.id.CompareTo(y.id);
			}
			return result;
		}
	}
	private static readonly RecipeListSorter recipeListSorter = new RecipeListSorter();

	/// <summary>
	/// Keeps recipes that pass IsAvailable at the current max monster level, puts each in a bucket
	/// by its result type and sorts each bucket. When neither tracked value has grown, it does
	/// nothing, so repeated screen entries reuse the existing lists.
	/// </summary>
	protected void UpdateRecipesLists()
	{
		// Either one growing since the last build triggers a rebuild of the lists.
		if (this._prevMaxUserOwnedMonsterLevel < AllPersistentInfo.instance.userInfo.maxMonsterLevel
			|| this._prevRecipesVersion < AllPersistentInfo.instance.allRecipesVersion)
		{
			// The lists are cleared in place, not replaced, so a currentListRecipes that points at
			// one of them stays current.
			this._ingredientRecipes.Clear();
			this._cookieRecipes.Clear();
			this._drinkRecipes.Clear();
			// Recorded before filtering, so the next call compares against the values this rebuild
			// used.
			this._prevMaxUserOwnedMonsterLevel = AllPersistentInfo.instance.userInfo.maxMonsterLevel;
			this._prevRecipesVersion = AllPersistentInfo.instance.allRecipesVersion;

			foreach (PersistentDataStructures.Recipe r in AllPersistentInfo.instance.allRecipes_list)
			{
				if (r.IsAvailable(AllPersistentInfo.instance.userInfo.maxMonsterLevel))
				{
					if (r.to_type == (int)PersistentDataStructures.EntityTypes.Type.Ingredient)
					{
						this._ingredientRecipes.Add(r);
					}
					else if (r.to_type == (int)PersistentDataStructures.EntityTypes.Type.Cookie)
					{
						this._cookieRecipes.Add(r);
					}
					else if (r.to_type == (int)PersistentDataStructures.EntityTypes.Type.Drink)
					{
						this._drinkRecipes.Add(r);
					}
				}
			}

			// Sorting runs once, after every recipe has been placed.
			this._ingredientRecipes.Sort(recipeListSorter);
			this._cookieRecipes.Sort(recipeListSorter);
			this._drinkRecipes.Sort(recipeListSorter);
		}
	}

	/// <summary>
	/// Saves the tab in prevCraftingTab so that the next screen entry reopens it. Tab 0 is
	/// ingredients, 1 is cookies and 2 is drinks. Any other index leaves currentListRecipes as it
	/// was but still reinitializes the list.
	/// </summary>
	public void OnTabChange(int newTab)
	{
		AllPersistentInfo.instance.prevCraftingTab = newTab;
		switch (newTab)
		{
			case 0: // Ingredients
			{
				this.currentListRecipes = this._ingredientRecipes;
				break;
			}
			case 1: // Cookies
			{
				this.currentListRecipes = this._cookieRecipes;
				break;
			}
			case 2: // Drinks
			{
				this.currentListRecipes = this._drinkRecipes;
				break;
			}
		} // switch
		// The list is reinitialized on every tab change, with the count callback and this class's
		// click handler.
		craftingList.InitializeList(CraftingListItemInfo.GetRecipesCount, OnListItemButtonClick);
	}

	/// <summary>
	/// Resolves which slot and which button was touched, then crafts directly or opens the info
	/// dialog. Each path passes updateAction, so the list refreshes after a craft.
	/// </summary>
	public void OnListItemButtonClick(ITouchable sender, TouchAndMouse touch)
	{
		TouchableGameObject tgo = sender as TouchableGameObject;
		if (tgo != null)
		{
			CraftingSlotItem c_s_i = null;
			// Walks up from the touched object through its parents until it finds a
			// CraftingSlotItem, so a click on a nested child still maps to its slot.
			for (var t = tgo.GetComponent<Transform>(); c_s_i == null && t != null; t = t.parent)
			{
				c_s_i = t.GetComponent<CraftingSlotItem>();
			}
			if (c_s_i != null)
			{
				Action updateAction = delegate ()
				{
					this.craftingList.UpdateList();
				};

				// The result button shows the result item together with this slot's own recipe.
				if (sender == c_s_i.to_button)
				{
					this.ItemInfoDialog(c_s_i.recipe.to, c_s_i.recipe, updateAction);
				}
				else if (sender == c_s_i.craftButton)
				{
					BackendCalls.instance.CraftItemFromRecipe(c_s_i.recipe, updateAction);
				}
				else
				{
					// Matches the sender's GameObject against each ingredient icon. Index i pairs
					// from_icon with from_item. If no icon matches, nothing happens.
					for (int i = 0; i < c_s_i.from_icon.Length; i++)
					{
						if (c_s_i.from_icon[i].gameObject == ((MonoBehaviour)sender).gameObject)
						{
							// Passing a null recipe lets ItemInfoDialog choose the ingredient's
							// first available recipe, if it has one.
							this.ItemInfoDialog(c_s_i.from_item[i], null, updateAction);
							break;
						}
					}
				}
			}
			else
			{
				Debug.LogError("CraftingSlotItem script == null");
			}
		}
		else
		{
			Debug.LogError("OnListItemButtonClick(): tgo == null");
		}
	}

	/// <summary>
	/// Joins each used ingredient slot (type above -1) as count followed by an img tag holding the
	/// icon path, with " + " between slots. For example, slot 1 with count 2, slot 2 unused and
	/// slot 3 with count 1 give "2&lt;img&gt;p1&lt;/img&gt; + 1&lt;img&gt;p3&lt;/img&gt;". The
	/// length check keeps a leading separator out when slot 1 is unused. The result is empty when
	/// all three slots are unused.
	/// </summary>
	private string ConstructRecipeString(PersistentDataStructures.Recipe recipe)
	{
		StringBuilder toShow = new StringBuilder();

		if (recipe.from1_type > -1)
		{
			if (toShow.Length > 0)
			{
				toShow.Append(" + ");
			}
			toShow.Append(recipe.from1_count + "<img>" + VisualItemsLoader.GetItemIconResourcePath(recipe.from1) + "</img>");
		}
		if (recipe.from2_type > -1)
		{
			if (toShow.Length > 0)
			{
				toShow.Append(" + ");
			}
			toShow.Append(recipe.from2_count + "<img>" + VisualItemsLoader.GetItemIconResourcePath(recipe.from2) + "</img>");
		}
		if (recipe.from3_type > -1)
		{
			if (toShow.Length > 0)
			{
				toShow.Append(" + ");
			}
			toShow.Append(recipe.from3_count + "<img>" + VisualItemsLoader.GetItemIconResourcePath(recipe.from3) + "</img>");
		}

		return toShow.ToString();
	}

	/// <summary>
	/// Shows an item's icon, name, type and recipe text. When no recipe is passed, the first entry
	/// from GetAvailableRecipesFor is used. When there is none, the item is shown as not craftable.
	/// </summary>
	private void ItemInfoDialog(PersistentDataStructures.Item item, PersistentDataStructures.Recipe recipe = null, Action updateItemVisuals = null)
	{
		List<PersistentDataStructures.Recipe> availableRecipes = PersistentDataStructures.Recipe.GetAvailableRecipesFor(item);
		if (recipe == null && availableRecipes.Count > 0)
		{
			recipe = availableRecipes[0];
		}
		// The confirm (OK) callback only closes the dialog. The cancel slot acts as the craft
		// button.
		DialogsManager.instance.ShowDialog(
			confirmCallback: delegate ()
			{
				return true;
			},
			cancelCallback: delegate ()
			{
				if (recipe != null)
				{
					// Crafts with the chosen recipe and hands updateItemVisuals to the backend as
					// its callback.
					BackendCalls.instance.CraftItemFromRecipe(recipe, updateItemVisuals);
				}
				return true;
			},
			icon: VisualItemsLoader.LoadItemIcon(item),
			title1: item.name,
			title2: TranslationManager.instance.GetTranslationString("ITEM_NAME_" + item.entityType),
			title3: string.Empty,
			descLowAlign: ((string.IsNullOrEmpty(item.description) ? string.Empty : item.description + Environment.NewLine + Environment.NewLine)
			               + (recipe == null
			                  ? TranslationManager.instance.GetTranslationString("ITEM_NOT_CRAFTABLE")
			                  : (availableRecipes.Count > 1
			                     ? TranslationManager.instance.GetTranslationStringFormated("ITEM_MULTIPLE_RECIPES", ConstructRecipeString(recipe), availableRecipes.Count)
			                     : TranslationManager.instance.GetTranslationStringFormated("ITEM_ONE_RECIPE", ConstructRecipeString(recipe)))
			                  )
			              ),
			okButtonText: TranslationManager.instance.GetTranslationString("OK"),
			cancelButtonText: (recipe == null ? string.Empty : TranslationManager.instance.GetTranslationString("CRAFT"))
		);
	}

	/// <summary>
	/// Shows the background, top row, currency bar and crafting screen, selects the top-row
	/// crafting button, refreshes the recipe lists and picks which tab to open.
	/// </summary>
	public void CraftingOnEnter(GlobalGameStateManager sender)
	{
		this.screenEnterTime = Time.unscaledTime;
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().craftingButton.selected = true;
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenCrafting.SetActive(true);
		this.UpdateRecipesLists();

		int tabToActivate = AllPersistentInfo.instance.prevCraftingTab;
		// Arriving from the inventory maps the inventory tab to a crafting tab one index higher.
		// For example, inventory tab 0 opens tab 1, which OnTabChange treats as cookies.
		if (GlobalGameStateManager.instance.stateMachine.PrevState == MenuStates.i.inventory)
		{
			tabToActivate = AllPersistentInfo.instance.prevInventoryTab + 1;
		}
		// The same tutorial check appears again below. Here it forces the cookies tab; there it
		// decides whether the popup sequence starts.
		if (TutorialManager.instance.NextState(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Crafting)
		    && TutorialManager.instance.NextState(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Crafting.CookiesTab))
		{
			tabToActivate = 1;
		}
		this.tabManager.ActivateTab(tabToActivate);

		if (TutorialManager.instance.NextState(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Crafting)
		    && TutorialManager.instance.NextState(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Crafting.CookiesTab))
		{
			// The first popup points at the cookies tab area. Its final argument is the
			// appear-tween duration of tab 1 plus one second.
			TutorialManager.instance.ShowTutorialForArea(
				new Vector3(-0.98f, 2.28f, 0),
				new Vector3(6.642f, 0.825f, 1),
				TutorialPopup.PointerAxis.DownLeft,
				0.1f,
				TranslationManager.instance.GetTranslationString("TUTORIAL_CRAFTING_COOKIES_TAB"),
				3.0f,
				false,
				delegate (GameObject clickedObject1)
				{
					GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.Crafting + ":" + TutorialManager.TutorialStates_Crafting.CookiesTab + ":" + clickedObject1.name);
					// Marks the CookiesTab step in the tutorialStep flags once the first popup is
					// clicked.
					FlagsHelper.Set(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Crafting.CookiesTab);

					// The craft-cookie steps need a slot to have set
					// CraftingSlotItem.tutorialInstance. Without one, the tutorial finishes at
					// once.
					if (CraftingSlotItem.tutorialInstance != null)
					{
						TutorialManager.instance.ShowTutorialForArea(
							CraftingSlotItem.tutorialInstance.transform.position + new Vector3(3.7f, -0.8125f, 0),
							new Vector3(7.4f, 1.625f, 0),
							TutorialPopup.PointerAxis.DownRight,
							1.1f,
							TranslationManager.instance.GetTranslationString("TUTORIAL_CRAFTING_CRAFT_COOKIE1"),
							4.4f,
							false,
							delegate (GameObject clickedObject2)
							{
								GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.Crafting + ":" + TutorialManager.TutorialStates_Crafting.CraftCookie + ":" + clickedObject2.name);
								TutorialManager.instance.ShowTutorialForButtons(
									new List<TouchableGameObject>() { CraftingSlotItem.tutorialInstance.craftButton },
									new Vector3(1.1f, 1.1f, 1),
									TutorialPopup.PointerAxis.DownLeft,
									0.15f,
									TranslationManager.instance.GetTranslationString("TUTORIAL_CRAFTING_CRAFT_COOKIE2"),
									2.85f,
									false,
									delegate (GameObject clickedObject3)
									{
										// Finishing clears the slot reference, resets
										// tutorialStep, logs completion, sets the Crafting
										// progress flag and sends the progress to the backend as a
										// long.
										CraftingSlotItem.tutorialInstance = null;
										TutorialManager.instance.tutorialStep = 0;
										GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.Crafting + ":_Done");
										FlagsHelper.Set(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Crafting);
										BackendCalls.instance.UpdateUserData(null, null, null, null, null, null, null, (long)AllPersistentInfo.instance.userInfo.tutorialProgress, null);
									},
									true,
									0
								);
							},
							true,
							0
						);
					}
					else
					{
						// Same completion steps as the final popup, used when there is no slot to
						// point at.
						CraftingSlotItem.tutorialInstance = null;
						TutorialManager.instance.tutorialStep = 0;
						GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.Crafting + ":_Done");
						FlagsHelper.Set(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Crafting);
						BackendCalls.instance.UpdateUserData(null, null, null, null, null, null, null, (long)AllPersistentInfo.instance.userInfo.tutorialProgress, null);
					}
				},
				true,
				tabManager.tabs[1].GetComponent<UIAppearTweener>().duration + 1.0f
			);
		}
	}

	/// <summary>
	/// Reverses CraftingOnEnter. The tabs are deactivated first, and the crafting button is
	/// deselected before the top row is hidden.
	/// </summary>
	public void CraftingOnExit(GlobalGameStateManager sender)
	{
		this.tabManager.DeactivateTabs();
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().craftingButton.selected = false;
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenCrafting.SetActive(false);
	}
}

/*
 * Handles tapping a treasure chest in the AR scanner. ActionClick checks whether the player owns
 * the chest-opening drink, works out the currency and price when they do not, and shows a dialog
 * whose confirm handler asks the backend to use the item. On an empty result the chest's visuals
 * are removed, its place leaves the visible lists, and ShowChestRewards rolls two or three items,
 * sends them to the backend and shows the reward dialog.
 */
using UnityEngine;
using ixreLia.UI;
using PersistentDataStructures;
using System.Collections.Generic;
using ixreLia.Audio;
using GameAnalyticsSDK;
using MiniJSON;
using static DroppedItemInDialogs;
using System;

public class ARGyroTreasureChestHolderController : ARGyroObjectHolderController
{
    public override void ActionClick(ITouchable sender, TouchAndMouse touch)
    {
        ScannerScreenActions.chosenIndexInAllVisiblePlacesList = chosenIndexInAllVisiblePlacesList;
        // Index 21 of the drinks table is the item consumed to open chests.
        Item chestOpenDrink = AllPersistentInfo.instance.allItemDrinks[21];
        bool haveChestOpenDrink = chestOpenDrink.GetOwnedItemCount() > 0;

        int currencyForItem = 0;
        int coinsAmountForBuing = 0;

        if (!haveChestOpenDrink)
        {
            // Currency defaults to 2 and switches to 1 as soon as any available recipe is bought
            // with currency 1.
            currencyForItem = 2;
            List<Recipe> recipesForDrinkAss = Recipe.GetAvailableRecipesFor(chestOpenDrink);
            for (int i = 0; i < recipesForDrinkAss.Count; i++)
            {
                if (recipesForDrinkAss[i].buyForCurrency == 1)
                {
                    currencyForItem = 1;
                    break;
                }
            }

            // Price is read from the matching currency field and rounded up to a whole amount.
            coinsAmountForBuing = Mathf.CeilToInt((float)(currencyForItem == 1 ? chestOpenDrink.priceCurrency1 : chestOpenDrink.priceCurrency2));
        }
        GameAnalytics.NewDesignEvent("Explore:Chest:Init");
        DialogActionsBase chestDialog = null; 
        // The callbacks read the chestDialog variable when they run, so they see the value
        // assigned from ShowDialogMonster's return.
        chestDialog = DialogsManager.instance.ShowDialogMonster(() => { return true; }, 
                                                                () => {
                                                                    // Dialog actions are cleared first so repeated taps
                                                                    // while the request is pending do nothing, and the
                                                                    // button text changes to the opening message.
                                                                    chestDialog.onAction1 = null;
                                                                    chestDialog.onAction2 = null;
                                                                    chestDialog.onCancel = null;
                                                                    chestDialog.actionButton.GetComponent<GUIButton2D_Text>().topTextLayer.text = TranslationManager.instance.GetTranslationString("OPENING");
                                                                    GameAnalytics.NewDesignEvent("Explore:Chest:Open");
                                                                    BackendCalls.instance.UseConsumableItem(chestOpenDrink.id, chestOpenDrink.itemType, currencyForItem, delegate (string result)
                                                                    {
                                                                        DialogsManager.instance.HideDialog(chestDialog);
                                                                        // A null or empty result is handled as success.
                                                                        if (string.IsNullOrEmpty(result))
                                                                        {
                                                                            MenuScreenToGameObjectLinker.instance.screenCamera.GetComponent<CameraScreenActions>().DeactiveARObjectVisuals(this);
                                                                            if (ScannerScreenActions.chosenIndexInAllVisiblePlacesList >= 0)
                                                                            {
                                                                                // The place is removed from the scanner lists before
                                                                                // the selection is reset to -1.
                                                                                ScannerScreenActions.RemovePlaceFromVisibleLists(ScannerScreenActions.chosenIndexInAllVisiblePlacesList);
                                                                                ScannerScreenActions.chosenIndexInAllVisiblePlacesList = -1;
                                                                            }
                                                                            ShowChestRewards();
                                                                        }
                                                                        else
                                                                        {
                                                                            // NOT OK SITUATION
                                                                        }
                                                                    });
                                                                    // Returns false and leaves hiding the dialog to the
                                                                    // backend result callback, which calls HideDialog.
                                                                    return false;
                                                                }, 
                                                                VisualItemsLoader.LoadMapObjectIcon(((IPlaceContent)ScannerScreenActions.allVisiblePlaces[chosenIndexInAllVisiblePlacesList]).placeObjectId), 
                                                                TranslationManager.instance.GetTranslationString("DIALOG_CHESTOPEN_CAPTION"), 
                                                                TranslationManager.instance.GetTranslationString("DIALOG_CHESTOPEN_SUBCAPTION"), 
                                                                string.Empty, 
                                                                TranslationManager.instance.GetTranslationStringFormated("DIALOG_CHESTOPEN_TEXT", "<img>Items/Drinks/"+chestOpenDrink.icon+"</img>") + (haveChestOpenDrink ? string.Empty : "\n\n" + TranslationManager.instance.GetTranslationString("DIALOG_NO_ITEM_TEXT")),
                                                                TranslationManager.instance.GetTranslationString("CANCEL"), 
                                                                haveChestOpenDrink ? TranslationManager.instance.GetTranslationString("USE_AND_OPEN") : TranslationManager.instance.GetTranslationStringFormated("BUY_AND_OPEN", currencyForItem == 1 ? TranslationManager.instance.adjustTranslationString("$s$") : TranslationManager.instance.adjustTranslationString("$h$"), coinsAmountForBuing), 
                                                                onCancel: DialogsManager.BackButtonAndBackgroundAction.onCancel);
    }

    private void ShowChestRewards()
    {
        AudioManager.instance.PlaySound("ChestReward");

        List<Tuple<DroppedItemType, Sprite, int>> droppedItemsVisual;
        List<Tuple<int, int, int>> itemsToActuallyAdd;
        // Visual tuples hold type, icon and stack size; the add tuples hold item id, a second
        // value and stack size, and the backend receives exactly the add list.
        GenerateDroppedItems(out droppedItemsVisual, out itemsToActuallyAdd);
        BackendCalls.instance.AddConsumableItems(itemsToActuallyAdd);
        // Confirming the reward dialog sets the state message to show the scanner screen.
        DialogsManager.instance.ShowDialogChestReward(() => { GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowScannerScreen; return true; }, null, droppedItemsVisual, TranslationManager.instance.GetTranslationString("NICE"));
    }

    private void GenerateDroppedItems(out List<Tuple<DroppedItemType, Sprite, int>> droppedItemsVisual, out List<Tuple<int, int, int>> itemsToActuallyAdd)
    {
        droppedItemsVisual = new List<Tuple<DroppedItemType, Sprite, int>>();
        // Ends as the highest level among owned monsters, or 1 when none are owned; it bounds
        // every random item id below.
        int lowestMonsterLevel = 1;
        for (int i = 0; i < AllPersistentInfo.instance.userOwnedMonsters_list.Count; i++)
        {
            lowestMonsterLevel = Mathf.Max(lowestMonsterLevel, AllPersistentInfo.instance.userOwnedMonsters_list[i].level);
        }
        itemsToActuallyAdd = new List<Tuple<int, int, int>>();

        // Integer Range excludes the upper bound, so this is 2 or 3: both ingredient blocks always
        // run, and the cookie block only on 3.
        int itemsToGenerate = UnityEngine.Random.Range(2, 4);

        int ingredientItemId_1 = -1;
        int ingredientItemId_2 = -1;
        int ingredientItemId_3 = -1;

        if (itemsToGenerate >= 1)
        {
            int specifiedStackSize = 2;
            //only ingridients
            ingredientItemId_1 = Item.GenerateRandomItemId<ItemIngredient>(lowestMonsterLevel);
            droppedItemsVisual.Add(new Tuple<DroppedItemType, Sprite, int>
                (DroppedItemType.Generic,
                VisualItemsLoader.LoadItemIcon(AllPersistentInfo.instance.allItemIngredients[ingredientItemId_1].icon, ItemType.Ingredient),
                specifiedStackSize));
            itemsToActuallyAdd.Add(new Tuple<int, int, int>(ingredientItemId_1, 1, specifiedStackSize));
        }
        if (itemsToGenerate >= 2)
        {
            //only ingridients
            int i_1 = 0;
            // Redraws up to five times to avoid -1 or a repeat of the first ingredient.
            while ((ingredientItemId_2 == -1 || ingredientItemId_2 == ingredientItemId_1) && i_1 < 5)
            {
                ingredientItemId_2 = Item.GenerateRandomItemId<ItemIngredient>(lowestMonsterLevel);
                i_1++;
            }

            // The counter is incremented after each draw, so the ingredient is kept only when a
            // distinct id came on draws 1 to 4.
            if (i_1 < 5)
            {
                int specifiedStackSize = 2;
                droppedItemsVisual.Add(new Tuple<DroppedItemType, Sprite, int>
                    (DroppedItemType.Generic,
                    VisualItemsLoader.LoadItemIcon(AllPersistentInfo.instance.allItemIngredients[ingredientItemId_2].icon, ItemType.Ingredient),
                    specifiedStackSize));
                itemsToActuallyAdd.Add(new Tuple<int, int, int>(ingredientItemId_2, 1, specifiedStackSize));
            }
        }
        if (itemsToGenerate >= 3)
        {
            int cookieSpecifiedStackSize = 1;
            bool enoughCookieSlots = false;
            // A slot has room if its order entry is -1 or less, or if the stored stack count is at
            // most 3 - 1 = 2, so a stack of 3 is full.
            for (int j = 0; j < AllPersistentInfo.instance.userInfo.cookieSlots; j++)
            {
                int nextCookieBoxPosition = AllPersistentInfo.instance.userOwnedItemCookies_listOrder[j];
                if (nextCookieBoxPosition <= -1)
                {
                    enoughCookieSlots = true;
                    break;
                }
                else if (AllPersistentInfo.instance.userOwnedItemCookies.ContainsKey(nextCookieBoxPosition)
                    && AllPersistentInfo.instance.userOwnedItemCookies[nextCookieBoxPosition].count <= 3 - cookieSpecifiedStackSize)
                {
                    enoughCookieSlots = true;
                    break;
                }
            }

            bool generatedSomething = false;
            if (enoughCookieSlots)
            {
                int cookieItemId = -1;
                // Stops at the first acceptable cookie or after five draws; cookieItemId keeps the
                // last drawn id.
                for (int i_2 = 0; (cookieItemId == -1 || !generatedSomething) && i_2 < 5; i_2++)
                {
                    cookieItemId = Item.GenerateRandomItemId<ItemCookie>(lowestMonsterLevel);
                    // Acceptable means either a cookie not yet owned while used cookie slots are
                    // below the slot count, or an owned one whose count is at most 2.
                    if (!AllPersistentInfo.instance.userOwnedItemCookies.ContainsKey(cookieItemId) && Item.GetUsedSlotsCount(ItemType.Cookie) < AllPersistentInfo.instance.userInfo.cookieSlots //new cookie box
                        || (AllPersistentInfo.instance.userOwnedItemCookies.ContainsKey(cookieItemId) && AllPersistentInfo.instance.userOwnedItemCookies[cookieItemId].count <= 3 - cookieSpecifiedStackSize)) //add to existing cookie box
                    {
                        generatedSomething = true;
                    }
                }
                if (generatedSomething)
                {
                    droppedItemsVisual.Add(new Tuple<DroppedItemType, Sprite, int>
                        (DroppedItemType.Generic,
                        VisualItemsLoader.LoadItemIcon(AllPersistentInfo.instance.allItemCookies[cookieItemId].icon, ItemType.Cookie),
                        cookieSpecifiedStackSize));
                    // The cookie's add tuple carries cookieSpecifiedStackSize * 2, which is 2, as
                    // its middle value, where ingredients carry 1.
                    itemsToActuallyAdd.Add(new Tuple<int, int, int>(cookieItemId, cookieSpecifiedStackSize * 2, cookieSpecifiedStackSize));
                }
            }
            if (!enoughCookieSlots)
            {
                GameAnalytics.NewDesignEvent("Explore:Chest:FullCookieBox");
            }


            // When no cookie could be placed, a third ingredient distinct from the first two is
            // tried instead.
            if ((!enoughCookieSlots || !generatedSomething))
            {
                int i_3 = 0;
                // Same draw limit as the second ingredient: kept only when a distinct id came
                // within the first four draws.
                for (; (ingredientItemId_3 == -1 || ingredientItemId_3 == ingredientItemId_1 || ingredientItemId_3 == ingredientItemId_2) && i_3 < 5; i_3++)
                {
                    ingredientItemId_3 = Item.GenerateRandomItemId<ItemIngredient>(lowestMonsterLevel);
                }

                if (i_3 < 5)
                {
                    //cookie failed, so ingredient
                    int ingredientSpecifiedStackSize = 2;
                    droppedItemsVisual.Add(new Tuple<DroppedItemType, Sprite, int>
                        (DroppedItemType.Generic,
                        VisualItemsLoader.LoadItemIcon(AllPersistentInfo.instance.allItemIngredients[ingredientItemId_3].icon, ItemType.Ingredient),
                        ingredientSpecifiedStackSize));
                    itemsToActuallyAdd.Add(new Tuple<int, int, int>(ingredientItemId_3, 1, ingredientSpecifiedStackSize));
                }
            }
        }
    }
}

/*
 * Shows recipes two per row: row idInList holds recipes idInList*2 and idInList*2+1 from the
 * crafting screen's current list. On the first update it instantiates two slot objects from
 * slotPrefab under the row. Every update then fills the slots that have a recipe and hides any
 * past the end of the list, and GetRecipesCount gives the matching row count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ixreLia.UI;
using UnityEngine;

using PersistentDataStructures;

public class CraftingListItemInfo : ListItemInfo
{	
	/// <summary>
	/// Horizontal distance between the two slots in a row.
	/// </summary>
	private static readonly float _slotHorizontalStep = 7.5f;
	private static readonly int _horizontalSlotCount = 2;
	public GameObject slotPrefab; 
	
	private CraftingSlotItem[] slots = null;
	
	public override void UpdateItemContent()
	{
		// Slots are created once per row object and reused on later updates.
		if (slots == null)
		{
			slots = new CraftingSlotItem[_horizontalSlotCount];
			Vector3 slotPositionOffset = new Vector3(_slotHorizontalStep, 0, 0);
			int startingArrayPosition = idInList * _horizontalSlotCount;
			int objectCountLimit = Mathf.Min(startingArrayPosition + _horizontalSlotCount, recipes.Count);
			for(int i = startingArrayPosition, j = 0; i < startingArrayPosition + _horizontalSlotCount; i++, j++) 
			{
		        GameObject o = (GameObject) Instantiate(
		                            slotPrefab,
		                            this.transform.position + slotPrefab.transform.position + (slotPositionOffset * j),
		                             this.transform.rotation) ;
		        o.transform.parent = this.transform ;
				slots[j] = o.GetComponent<CraftingSlotItem>();
				
				TouchableGameObject parentTGO = GetComponent<TouchableGameObject>();
				TouchableGameObject childTGO = o.GetComponent<TouchableGameObject>();
				// Each slot forwards clicks and drags to the row's own handlers.
				childTGO.onClick = parentTGO.onClick;

				childTGO.sendDragEvents = parentTGO.sendDragEvents;
				childTGO.onDragStart = parentTGO.onDragStart;
				childTGO.onDragMove = parentTGO.onDragMove;
				childTGO.onDragEnd = parentTGO.onDragEnd;

				UIAppearTweener tw = o.GetComponent<UIAppearTweener>();
				if (tw != null)
				{
					tw.initialDelay = idInList / 30f;
					// Negates the start offset for the left slot (even recipe index), so the two
					// slots enter from opposite sides.
					tw.positionOffsetOnStart.x *= i % 2 == 0 ? -1 : 1;
				}
				
				o.SetActive(i < objectCountLimit);
			}
		}
		
		// Recomputed from the current idInList rather than reusing the values from slot creation.
		int arrayPosition = idInList * _horizontalSlotCount;
		int recipeCountLimit = Mathf.Min(arrayPosition + _horizontalSlotCount, recipes.Count);
		for(int i = arrayPosition, j = 0; i < arrayPosition + _horizontalSlotCount; i++, j++) 
		{
			if (i < recipeCountLimit)
			{
				slots[j].UpdateItemContent(recipes[i]);
				slots[j].gameObject.SetActive(true);
			}
			else
			{
				slots[j].gameObject.SetActive(false);				
			}
			
			UIAppearTweener tw = slots[j].gameObject.GetComponent<UIAppearTweener>();
			if (tw != null)
			{
				tw.onlyStartTweenIfTime = MenuScreenToGameObjectLinker.instance.screenCrafting.GetComponent<CraftingScreenActions>().screenEnterTime;
				tw.EnableTweens();
			}
		}
	}
	
	public static IList<Recipe> recipes
	{
		get { return MenuScreenToGameObjectLinker.instance.screenCrafting.GetComponent<CraftingScreenActions>().currentListRecipes; }
	}
	
	public static int GetRecipesCount()
	{
		// Example: 5 recipes give ceil(2.5) = 3 rows, and the third row hides its second slot.
		return Mathf.CeilToInt((float)recipes.Count / (float)_horizontalSlotCount);
	}
}

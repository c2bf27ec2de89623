/*
 * Holds one inventory slot's visuals and the item info it displays, and may raise a one-off
 * tutorial prompt on it. ShowTutorial runs from both OnEnable and Start, and the static
 * _tutorialShown flag, never reset here, limits the prompt to one slot overall. When the prompt
 * finishes, its callback clears tutorialStep and sends an analytics design event. It then sets the
 * HealthRestore progress flag and sends the new progress through BackendCalls.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using ixreLia.UI;
using UnityEngine;

public class InventorySlotItem : MonoBehaviour
{
	private static bool _tutorialShown = false;

	public SpriteRenderer itemIcon;

	public SpriteRenderer companionIcon;

	public GameObject isUsedGO;

	public GameObject amountHolderGO;

	public GameObject infoButtonGO;

	public SpriteRenderer iconShadow;

	public QuantityFrameController quantityFrame;

	public SpriteCut loyaltyBar;

	[NonSerialized]
	public InventoryPopup.ItemSlotInfo itemSlotInfo;

	private void OnEnable()
	{
		ShowTutorial();
	}

	private void ShowTutorial()
	{
		// The prompt appears only when both NextState checks pass for HealthRestore and
		// SelectDrink, and the slot holds a drink whose entry in allItemDrinks has type 1.
		if (TutorialManager.instance.NextState(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.HealthRestore) && TutorialManager.instance.NextState(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_HealthRestore.SelectDrink) && !_tutorialShown && itemSlotInfo.item != null && itemSlotInfo.item.itemType == PersistentDataStructures.ItemType.Drink && AllPersistentInfo.instance.allItemDrinks[itemSlotInfo.item.id].type == 1)
		{
			_tutorialShown = true;
			TutorialManager.instance.ShowTutorialForButtons(new List<TouchableGameObject> { GetComponent<TouchableGameObject>() }, new Vector3(1.2f, 1.2f, 1f), TutorialPopup.PointerAxis.X, 0.7f, TranslationManager.instance.GetTranslationString("TUTORIAL_HEALTHRESTORE_SELECTDRINK"), 3.5f, false, delegate
			{
				TutorialManager.instance.tutorialStep = 0L;
				GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.HealthRestore + ":_Done");
				FlagsHelper.Set(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.HealthRestore);
				BackendCalls.instance.UpdateUserData(null, null, null, null, null, null, null, AllPersistentInfo.instance.userInfo.tutorialProgress, null);
			}, false, GetComponent<UIAppearTweener>().duration + 0.3f);
		}
	}

	private void Start()
	{
		ShowTutorial();
	}

	private void Update()
	{
	}
}

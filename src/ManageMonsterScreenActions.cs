/*
 * Drives a menu screen that shows one monster, either owned by the player or only discovered, and
 * lets the player hire it, release it, open XP drinks or go to its abilities. Callers set
 * monsterId and isOwnedMonster before the state machine calls ManageMonsterOnEnter, which fills
 * the stat texts, XP bar and three ability boxes from that pair and may start a tutorial step.
 * ManageMonsterOnExit hides the same shared screen objects again. Click handlers either open
 * dialogs, call persistent-data methods whose string callback reports success as null or empty, or
 * set stateMessage to switch screens.
 */
using UnityEngine;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using PersistentDataStructures;
using Newtonsoft.Json;
using ixreLia.UI;
using ixreLia.Internal;
using ixreLia.Audio;
using GameAnalyticsSDK;


public class ManageMonsterScreenActions : MonoBehaviour
{
	/// <summary>
	/// Used as a key into userOwnedMonsters when isOwnedMonster is true, and into
	/// userDiscoveredMonsters and allMonsters otherwise; it stays -1 until a caller sets it.
	/// </summary>
	[NonSerialized]
	public int monsterId = -1;
	public GameObject hireButton;
	public Text2D hireButtonText;
	public GameObject releaseButton;
	public GameObject xpBar;
	public SpriteRenderer xpBarFill;
	public Text2D levelText;
	public Text2D xpText;
	public GameObject maxLevelReached;
	public Text2D attackText;
	public Text2D defenceText;
	public Text2D luckText;
	public GameObject ability1Holder;
	public GameObject ability2Holder;
	public GameObject ability3Holder;
	public GameObject abilityPrefab;
	/// <summary>
	/// The three ability box instances are created on the first ManageMonsterOnEnter and reused on
	/// every later entry.
	/// </summary>
	private GameObject ability1Button;
	private GameObject ability2Button;
	private GameObject ability3Button;
	public Transform inventoryPopupAnchor;
	public GameObject xpElements;
	public GameObject inventoryPopupArrow;
	/// <summary>
	/// Built on the first ShowXPInventoryPopup and kept, so XPBarClick can check its visibility to
	/// toggle it.
	/// </summary>
	private InventoryPopup _xpInventory;
	/// <summary>
	/// Chooses the owned or discovered branch in ManageMonsterOnEnter; HireMonsterClick sets it to
	/// true after a successful purchase.
	/// </summary>
	[NonSerialized]
	public bool isOwnedMonster;
	
	
	
	/// <summary>
	/// Works as a toggle: a visible popup is hidden whatever the ownership, but a hidden one is
	/// only opened for an owned monster.
	/// </summary>
	public void XPBarClick(ITouchable sender, TouchAndMouse touch)
	{
		if (_xpInventory != null && _xpInventory.isVisible)
		{
			_xpInventory.HideInventory();
		}
		else
		{
			if (isOwnedMonster)
			{
				ShowXPInventoryPopup();
			}
		}
	}
	
	public void ShowXPInventoryPopup()
	{
		if (_xpInventory == null)
		{
			_xpInventory = DialogsManager.instance.BuildInventoryPopup(inventoryPopupAnchor, InventoryPopup.HorizontalAnchorPoint.Left, InventoryPopup.VerticalAnchorPoint.Bottom, 4.8f, xpElements, inventoryPopupArrow);
		}
		// Skips everything if building the popup gave no instance.
		if (_xpInventory != null)
		{
			List<ItemDrink> itemsGiftExclude = new List<ItemDrink>();
			// The drink at allItemDrinks[31] is kept out of the list once any of its recipes is
			// unlocked at the player's maxMonsterLevel; for example, with recipes from levels 5
			// and 12 and a max level of 7, the level-5 recipe sets the flag. The loop does not
			// stop at the first match, which does not change the result.
			List<Recipe> recipesAvailableToMake = Recipe.GetAvailableRecipesFor(AllPersistentInfo.instance.allItemDrinks[31]);
			bool isLevelToMake = false;
			foreach (Recipe recipe in recipesAvailableToMake)
			{
				if (AllPersistentInfo.instance.userInfo.maxMonsterLevel >= recipe.availableFromLevel)
				{
					isLevelToMake = true;
				}
			}
			if (isLevelToMake)
			{
				itemsGiftExclude.Add(AllPersistentInfo.instance.allItemDrinks[31]);
			}

			// Only drinks that pass IsDrinkXPFilter and are not in itemsGiftExclude are offered.
			DialogsManager.instance.ShowDrinksInventoryPopup(_xpInventory, InventoryPopup.IsDrinkXPFilter, delegate(int itemId, ItemType itemType) {
			}, itemsGiftExclude);
		}
	}
	
	/// <summary>
	/// Click handler for boxes of a monster that is not owned: it shows the ability in an info
	/// dialog with a single OK button, and an empty box does nothing.
	/// </summary>
	public void AbilityInfoClick(ITouchable sender, TouchAndMouse touch)
	{
		Ability ability = sender.gameObject.GetComponent<AbilityBox>().ability;
		if (ability != null)
		{
			DialogsManager.instance.ShowDialogAbilitySwap(() =>
			{
				return true;
			}
			, null, TranslationManager.instance.GetTranslationString("DIALOG_ABILITY_INFO_CAPTION"), ability, null, TranslationManager.instance.GetTranslationString("OK"), string.Empty);
		}
	}
	
	/// <summary>
	/// Click handler for boxes of an owned monster: it hands the ability id (-1 for an empty slot),
	/// the slot number and this monsterId to the abilities screen through its static fields. The
	/// state change is requested last, once those fields are filled.
	/// </summary>
	public void ManageMonsterAbilitiesClick(ITouchable sender, TouchAndMouse touch)
	{
		Ability ability = sender.gameObject.GetComponent<AbilityBox>().ability;
		if (ability != null)
		{
			ManageMonsterAbilitiesScreenActions.currentSelectedAbilityId = ability.id;
		}
		else
		{
			ManageMonsterAbilitiesScreenActions.currentSelectedAbilityId = -1;
		}
		ManageMonsterAbilitiesScreenActions.currentAbilitySlot = sender.gameObject.GetComponent<AbilityBox>().abilitySlot;
		ManageMonsterAbilitiesScreenActions.monsterId = monsterId;
		GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowManageMonsterAbilitiesScreen;
	}
	
	public void ReleaseMonsterClick(ITouchable sender, TouchAndMouse touch)
	{
		// The second delegate does the release; the monster is only dropped after the server-side
		// call returns a null or empty result, and then the screen goes back before the challenge
		// tracker is told which monster was dismissed.
		DialogsManager.instance.ShowDialog(delegate() {
			return true;
		}, delegate() {
			AllPersistentInfo.instance.ReleaseMonster(monsterId, delegate(string result) {
				if (string.IsNullOrEmpty(result))
				{
					AudioManager.instance.PlaySound("Dismiss");
					GlobalGameStateManager.instance.stateMachine.State.GoBack(GlobalGameStateManager.instance);
					ChallengesManager.instance.MonsterDismissed(monsterId);
				}
			});
			return true;
		}, VisualItemsLoader.LoadIcon("warning"), TranslationManager.instance.GetTranslationString("DIALOG_ARE_YOU_SURE"), TranslationManager.instance.GetTranslationString("DIALOG_LET_GO_TEXT"), string.Empty, string.Empty, TranslationManager.instance.GetTranslationString("NO"), TranslationManager.instance.GetTranslationString("YES_LET_IT_GO"), 7.15f, null, false, 1f, DialogsManager.BackButtonAndBackgroundAction.onCancel);
	}
	
	public void HireMonsterClick(ITouchable sender, TouchAndMouse touch)
	{
		// The hire button's collider is turned off for the duration of the purchase so repeated
		// taps cannot send a second request; the callback turns it back on whether the purchase
		// succeeded or not.
		Collider buttonCollider = hireButton.GetComponent<Collider>();
		if (buttonCollider != null)
		{
			buttonCollider.enabled = false;
		}
		AllPersistentInfo.instance.BuyMonster(monsterId, delegate(string result) {
			if (string.IsNullOrEmpty(result))
			{
				// The new owner state is written onto the screen component found through the
				// linker, so the next entry to this screen shows the monster as owned.
				MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().monsterId = this.monsterId;
				MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().isOwnedMonster = true;

				// The coroutine runs on another object's MonoBehaviour, so it does not depend on
				// this component staying active after the screen changes.
				evriniaManagerMonoBehaviour.instance.StartCoroutine(PlaySelfAnimationNextFrame());

				// This lookup relies on the purchase having already added the monster to
				// userOwnedMonsters under monsterId.
				if (ChallengesManager.instance.UserBoughtNewMonster(AllPersistentInfo.instance.userOwnedMonsters[monsterId]))
				{
					ChallengesManager.instance.ShowChallengeCompletedDialog();
				}
				ChallengesManager.instance.MonsterAcquired(AllPersistentInfo.instance.userOwnedMonsters[monsterId],AllPersistentInfo.instance.userInfo.maxMonsterLevel);
				GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowMainScreen;
			}
			if (buttonCollider != null)
			{
				buttonCollider.enabled = true;
			}
		});
	}
	
	IEnumerator PlaySelfAnimationNextFrame()
	{
		// Yielding once means the animation call runs only after the rest of the purchase callback
		// has finished, including the switch to the main screen.
		yield return null;//next frame
		MenuScreenToGameObjectLinker.instance.screenMonster3D.GetComponent<Monster3DScreenActions>().PlaySelfAnimation();
	}
	
	public void ManageMonsterOnEnter(GlobalGameStateManager sender)
	{
		// Each object switched on here is switched off again in ManageMonsterOnExit.
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenMonster3D.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenManageMonster.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.GetComponent<MonsterNameAndHPActions>().SetInfoOfMonster(monsterId, isOwnedMonster);
		
		if (isOwnedMonster)
		{
			// Release is offered only while more than one monster is owned, so the last one cannot
			// be let go.
			releaseButton.SetActive(AllPersistentInfo.instance.userOwnedMonsters_list.Count > 1);
			hireButton.SetActive(false);
			OwnedMonster ownedMonster = AllPersistentInfo.instance.userOwnedMonsters[monsterId];
			xpBar.SetActive(true);
			levelText.text = ownedMonster.level.ToString();
			// Progress is measured within the current level; for example, if level 3 needs 200 XP,
			// level 4 needs 350 and the monster has 260, the text reads 60/150 and the fill is
			// 0.4.
			long xpNumerator = ownedMonster.experience - OwnedMonster.GetNeededXPAtLevel(ownedMonster.level);
			long xpDenominator = OwnedMonster.GetNeededXPAtLevel(ownedMonster.level+1) - OwnedMonster.GetNeededXPAtLevel(ownedMonster.level);
			xpBarFill.material.SetFloat("_FullnessHoriz", (float)xpNumerator / (float)xpDenominator);
			xpText.text = xpNumerator.ToString() + "/" + xpDenominator.ToString();
			maxLevelReached.SetActive(ownedMonster.level >= Monster.MAX_AVAILABLE_LEVEL);
			// Shown stats are the species base values plus the owned monster's own bonuses.
			attackText.text = (ownedMonster.baseMonster.baseAttack + ownedMonster.attack).ToString();
			defenceText.text = (ownedMonster.baseMonster.baseDefence + ownedMonster.defence).ToString();
			luckText.text = (ownedMonster.baseMonster.baseLuck + ownedMonster.luck).ToString();
			MenuScreenToGameObjectLinker.instance.screenMonster3D.GetComponent<Monster3DScreenActions>().ShowMonster(ownedMonster.monsterId, ownedMonster.companionId);

			// set currentUserMonster to the list index of this monster
			for (int i=0; i<AllPersistentInfo.instance.userOwnedMonsters_list.Count; ++i)
			{
				// The first list entry with a matching monsterId wins; if none matches,
				// currentUserMonster keeps its previous value.
				if (AllPersistentInfo.instance.userOwnedMonsters_list[i].monsterId == ownedMonster.monsterId)
				{
					AllPersistentInfo.instance.currentUserMonster = i;
					break;
				}
			}
		}
		else
		{
			releaseButton.SetActive(false);
			hireButton.SetActive(true);
			// The collider is turned back on here in case a previous hire attempt left it off.
			Collider buttonCollider = hireButton.GetComponent<Collider>();
			if (buttonCollider != null)
			{
				buttonCollider.enabled = true;
			}
			DiscoveredMonster discoveredMonster = AllPersistentInfo.instance.userDiscoveredMonsters[monsterId];
			// A nonzero priceCurrency2 takes precedence; for example, prices of 50 in currency 1
			// and 0 in currency 2 show the currency-1 label with 50.
			if (discoveredMonster.baseMonster.priceCurrency2 > 0)
			{
				hireButtonText.text = TranslationManager.instance.GetTranslationStringFormated("HIRE_FOR_CURRENCY", TranslationManager.instance.adjustTranslationString("$h$"), discoveredMonster.baseMonster.priceCurrency2);
			}
			else
			{
				hireButtonText.text = TranslationManager.instance.GetTranslationStringFormated("HIRE_FOR_CURRENCY", TranslationManager.instance.adjustTranslationString("$s$"), discoveredMonster.baseMonster.priceCurrency1);
			}
			xpBar.SetActive(false);
			maxLevelReached.SetActive(false);
			attackText.text = (discoveredMonster.baseMonster.baseAttack).ToString();
			defenceText.text = (discoveredMonster.baseMonster.baseDefence).ToString();
			luckText.text = (discoveredMonster.baseMonster.baseLuck).ToString();
			MenuScreenToGameObjectLinker.instance.screenMonster3D.GetComponent<Monster3DScreenActions>().ShowMonster(discoveredMonster.monsterId, -1);
		}
		if (ability1Button == null)
		{
			// Each new box is placed at its holder's position and parented under it.
			GameObject newObject = (GameObject)Instantiate(abilityPrefab, ability1Holder.transform.position, Quaternion.identity);
			newObject.transform.parent = ability1Holder.transform;
			ability1Button = newObject;
		}
		if (isOwnedMonster)
		{
			int abilityId = AllPersistentInfo.instance.userOwnedMonsters[monsterId].ability1FinalId;
			Ability ability = null;
			// An id of 0 or less counts as an empty slot, so a null ability is passed; the box
			// still opens the abilities screen, with -1 as the selected id.
			if (abilityId > 0)
			{
				ability = AllPersistentInfo.instance.allAbilities[abilityId];
			}
			ability1Button.GetComponent<AbilityBox>().SetInfo(ability, 1, ManageMonsterAbilitiesClick);
		}
		else
		{
			// Monsters that are not owned show the species' default abilities from allMonsters,
			// and their boxes only open the info dialog.
			ability1Button.GetComponent<AbilityBox>().SetInfo(AllPersistentInfo.instance.allAbilities[AllPersistentInfo.instance.allMonsters[monsterId].ability1], 1, AbilityInfoClick);
		}
		if (ability2Button == null)
		{
			GameObject newObject = (GameObject)Instantiate(abilityPrefab, ability2Holder.transform.position, Quaternion.identity);
			newObject.transform.parent = ability2Holder.transform;
			ability2Button = newObject;
		}
		if (isOwnedMonster)
		{
			int abilityId = AllPersistentInfo.instance.userOwnedMonsters[monsterId].ability2FinalId;
			Ability ability = null;
			if (abilityId > 0)
			{
				ability = AllPersistentInfo.instance.allAbilities[abilityId];
			}
			ability2Button.GetComponent<AbilityBox>().SetInfo(ability, 2, ManageMonsterAbilitiesClick);
		}
		else
		{
			ability2Button.GetComponent<AbilityBox>().SetInfo(AllPersistentInfo.instance.allAbilities[AllPersistentInfo.instance.allMonsters[monsterId].ability2], 2, AbilityInfoClick);
		}
		if (ability3Button == null)
		{
			GameObject newObject = (GameObject)Instantiate(abilityPrefab, ability3Holder.transform.position, Quaternion.identity);
			newObject.transform.parent = ability3Holder.transform;
			ability3Button = newObject;
		}
		if (isOwnedMonster)
		{
			int abilityId = AllPersistentInfo.instance.userOwnedMonsters[monsterId].ability3FinalId;
			Ability ability = null;
			if (abilityId > 0)
			{
				ability = AllPersistentInfo.instance.allAbilities[abilityId];
			}
			ability3Button.GetComponent<AbilityBox>().SetInfo(ability, 3, ManageMonsterAbilitiesClick);
		}
		else
		{
			ability3Button.GetComponent<AbilityBox>().SetInfo(AllPersistentInfo.instance.allAbilities[AllPersistentInfo.instance.allMonsters[monsterId].ability3], 3, AbilityInfoClick);
		}
		
		// The tutorial step is considered only for owned monsters, when user data is up to date,
		// and while the ManageMonster tutorial flag is still unset.
		if (isOwnedMonster
			&& AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.UpToDate
			&& !FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.ManageMonster))
		{
			if (TutorialManager.instance.NextState(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_ManageMonster.ClickOnAbility))
			{
				TutorialManager.instance.ShowTutorialForButtons(new List<TouchableGameObject>() { ability1Button.GetComponent<AbilityBox>().button, ability2Button.GetComponent<AbilityBox>().button, ability3Button.GetComponent<AbilityBox>().button }, new Vector3(1.2f, 1.2f, 1f), TutorialPopup.PointerAxis.Left, 1.5f, TranslationManager.instance.GetTranslationString("TUTORIAL_MANAGEMONSTER_CLICKONABILITY"), 7.5f, false, delegate(GameObject clickedObject) {
                    GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.ManageMonster + ":" + TutorialManager.TutorialStates_ManageMonster.ClickOnAbility + ":" + clickedObject.transform.parent.name);
					// Clicking any of the three boxes marks the step; the analytics event ends
					// with the name of the clicked object's parent, which is normally the ability
					// holder.
					FlagsHelper.Set(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_ManageMonster.ClickOnAbility);
				}, true, 0.5f);//true to skip if equal so it can be triggered multiple times until it's done
			}
		}
	}
	
	public void ManageMonsterOnExit(GlobalGameStateManager sender)
	{
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);
		// The animation time is saved before the 3D screen is switched off, while it is still
		// active.
		MenuScreenToGameObjectLinker.instance.screenMonster3D.GetComponent<Monster3DScreenActions>().SaveAnimationTime();
		MenuScreenToGameObjectLinker.instance.screenMonster3D.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenManageMonster.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.SetActive(false);
	}
}

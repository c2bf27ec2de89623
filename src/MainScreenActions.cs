/*
 * Drives the main menu screen: MainOnEnter and MainOnExit switch its panels on and off when the
 * global state manager enters or leaves it, and the click handlers go to the fight flow or the
 * monster management screen, or cycle through the user's monsters. Every monster display reads
 * AllPersistentInfo.instance.currentUserMonster, a position in userOwnedMonsters_list. The
 * prev/next handlers change that shared index and then refresh the name/HP panel and the 3D view
 * with the same entry. On entry it may also request the crafting and health-restore tutorial
 * hints, but only when the user data status is UpToDate.
 */
using UnityEngine;
using System.Collections.Generic;
using ixreLia.UI;

/// <summary>
/// Main screen initializations
/// </summary>
public class MainScreenActions : MonoBehaviour {
	public GameObject ArrowToTop;
	public GameObject ArrowToBottom;
	/// <summary>
	/// Its list is initialized with -1 on every entry to the main screen.
	/// </summary>
	public CharSelectActions CharSelect;
	public SpeechBubble speechBubble;
	
	/// <summary>
	/// With AR or network support, the fight type choice screen is requested through the state
	/// manager. Otherwise the quick fight handler on the fight type select screen is called
	/// directly with the same sender and touch, which skips the choice.
	/// </summary>
	public void GoToScannerClick(ITouchable sender, TouchAndMouse touch){
		
		if (AllPersistentInfo.supportsAR || AllPersistentInfo.supportsNetwork) {
			GlobalGameStateManager.instance.stateMessage=TStateMessage.ShowFightTypeSelectScreen;
		} else {
			//don't need for fight type, will have only training fight (no ar, no network)
			MenuScreenToGameObjectLinker.instance.screenFightTypeSelect.GetComponent<FightTypeSelectScreenActions>().QuickFightClick(sender,touch);
		}
	}
	
	public void GoToManageMonsterClick(ITouchable sender, TouchAndMouse touch){
		
		// Gives the manage screen component the monster at the current list position and marks it
		// as owned before requesting the ShowManageMonsterScreen state.
		MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().monsterId=AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId;
		MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().isOwnedMonster=true;
		GlobalGameStateManager.instance.stateMessage=TStateMessage.ShowManageMonsterScreen;
	}
	
	public void OnPrevMonsterClick(ITouchable sender, TouchAndMouse touch){
		// Steps back and wraps from the first entry to the last: with three monsters, index 0
		// becomes -1 and is reset to 2.
		AllPersistentInfo.instance.currentUserMonster--;
		if(AllPersistentInfo.instance.currentUserMonster<0) 
				AllPersistentInfo.instance.currentUserMonster=AllPersistentInfo.instance.userOwnedMonsters_list.Count-1;
		// Both panels are refreshed from the newly selected list entry so the name/HP panel and
		// the 3D model show the same monster.
		MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.GetComponent<MonsterNameAndHPActions>().SetInfoOfMonster(
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId,true);
		MenuScreenToGameObjectLinker.instance.screenMonster3D.GetComponent<Monster3DScreenActions>().ShowMonster(
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId,
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].companionId);
	}
	
	public void OnNextMonsterClick(ITouchable sender, TouchAndMouse touch){
		AllPersistentInfo.instance.currentUserMonster++;
		// Wraps forward past the end: with three monsters, index 2 becomes 3, which equals Count,
		// so it is reset to 0.
		if(AllPersistentInfo.instance.currentUserMonster>=AllPersistentInfo.instance.userOwnedMonsters_list.Count) 
				AllPersistentInfo.instance.currentUserMonster=0;
		MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.GetComponent<MonsterNameAndHPActions>().SetInfoOfMonster(
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId,true);
		MenuScreenToGameObjectLinker.instance.screenMonster3D.GetComponent<Monster3DScreenActions>().ShowMonster(
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId,
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].companionId);
	}
	
	public void MainOnEnter (GlobalGameStateManager sender) {
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenMain.SetActive(true);
		
		MenuScreenToGameObjectLinker.instance.screenMonster3D.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.SetActive(true);
		// Panels are activated before being filled, and the same current-monster refresh as in the
		// prev/next handlers runs here.
		MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.GetComponent<MonsterNameAndHPActions>().SetInfoOfMonster(
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId,true);
		MenuScreenToGameObjectLinker.instance.screenMonster3D.GetComponent<Monster3DScreenActions>().ShowMonster(
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId,
				AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].companionId);
		
		CharSelect.InitializeList(-1);
		
		if(AllPersistentInfo.userDataStatus==AllPersistentInfo.UserDataStatus.UpToDate){
			// The crafting hint is shown only when NextState returns true both for the overall
			// tutorialProgress at Crafting and for the step flags in tutorialStep. When clicked,
			// its callback sets the Crafting flag in tutorialStep through FlagsHelper.Set.
			if(TutorialManager.instance.NextState<TutorialManager.TutorialStates>(
					ref AllPersistentInfo.instance.userInfo.tutorialProgress,TutorialManager.TutorialStates.Crafting)){
				if(TutorialManager.instance.NextState<TutorialManager.TutorialStates_Crafting>
						(ref TutorialManager.instance.tutorialStep,TutorialManager.TutorialStates_Crafting.Crafting)){
					// Points at the top row's crafting button. The last argument is the duration
					// of that button's parent UIAppearTweener plus one second.
					TutorialManager.instance.ShowTutorialForButtons(
						new List<TouchableGameObject>(){MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().craftingButton},
							new Vector3(1.2f, 1.2f, 1.2f),TutorialPopup.PointerAxis.Down,
						0.3f, TranslationManager.instance.GetTranslationString("TUTORIAL_CRAFTING_CRAFTING"), 3.15f, false, delegate(GameObject clickedObject){
							FlagsHelper.Set<TutorialManager.TutorialStates_Crafting>(ref TutorialManager.instance.tutorialStep,TutorialManager.TutorialStates_Crafting.Crafting);
						},true, MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().craftingButton.GetComponentInParent<UIAppearTweener>().duration+1f);
				}
			}
		}
		// This is checked separately from the crafting block, so both hints may be requested on
		// the same entry when every NextState call returns true.
		if(AllPersistentInfo.userDataStatus==AllPersistentInfo.UserDataStatus.UpToDate){
			if(TutorialManager.instance.NextState<TutorialManager.TutorialStates>(
					ref AllPersistentInfo.instance.userInfo.tutorialProgress,TutorialManager.TutorialStates.HealthRestore)){
				if(TutorialManager.instance.NextState<TutorialManager.TutorialStates_HealthRestore>
						(ref TutorialManager.instance.tutorialStep,TutorialManager.TutorialStates_HealthRestore.ClickOnHPBar)){
					// The monsterId taken from the list entry is then used as a key into
					// userOwnedMonsters, a separate collection, to read health.
					int monsterId=AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].monsterId;
					// The HP bar hint appears only when health is at most 80% of maximum: with
					// maxHealth 100, currentHealth 80 qualifies and 81 does not.
					if(AllPersistentInfo.instance.userOwnedMonsters[monsterId].currentHealth<=(AllPersistentInfo.instance.userOwnedMonsters[monsterId].maxHealth*0.8f)){
						TutorialManager.instance.ShowTutorialForButtons(
							new List<TouchableGameObject>(){MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.GetComponent<MonsterNameAndHPActions>().hpBarButton},
								new Vector3(1.1f, 1.2f, 1f),TutorialPopup.PointerAxis.DownRight,
							0.7f, TranslationManager.instance.GetTranslationString("TUTORIAL_HEALTHRESTORE_CLICKONHPBAR"), 3.9f, false, delegate(GameObject clickedObject){
								FlagsHelper.Set<TutorialManager.TutorialStates_HealthRestore>(ref TutorialManager.instance.tutorialStep,TutorialManager.TutorialStates_HealthRestore.ClickOnHPBar);
							},true, MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.GetComponent<UIAppearTweener>().duration+1f);
					}
				}
			}
		}
		// The loading screen is hidden only when the main screen is reached from the fight state.
		if(GlobalGameStateManager.instance.stateMachine.PrevState==MenuStates.i.fight){
			LoadingScreenManager.instance.HideLoadingScreen(true);
		}
		// Runs on every entry, after the tutorial checks.
		ManageAccountInfoScreenActions.TryAutoSignInToSocialPlatform();
	}
	
	public void MainOnExit (GlobalGameStateManager sender) {
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenMain.SetActive(false);
		// The 3D screen saves its animation time while it is still active, before it is
		// deactivated on the next line. The other panels are only deactivated, mirroring
		// MainOnEnter.
		MenuScreenToGameObjectLinker.instance.screenMonster3D.GetComponent<Monster3DScreenActions>().SaveAnimationTime();
		MenuScreenToGameObjectLinker.instance.screenMonster3D.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.SetActive(false);
	}
}

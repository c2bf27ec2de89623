/*
 * Handles the title screen buttons and its enter and exit hooks. A start click waits behind a
 * loading screen while user data is not available yet, then GoNext picks the next screen by
 * setting GlobalGameStateManager's stateMessage. That is the tutorial monster selection when the
 * user owns no monsters, a first fight when the Fight1 tutorial flag is unset, or the main screen
 * otherwise.
 */
using ixreLia.UI;
using UnityEngine;

public class TitleScreenActions : MonoBehaviour
{
    public void InfoClick(ITouchable sender, TouchAndMouse touch)
    {
        DialogsManager.instance.ShowDialogAbout();
    }

    public void SettingsClick(ITouchable sender, TouchAndMouse touch)
    {
        DialogsManager.instance.ShowDialogSettings();
    }

	public void StartClick(ITouchable sender, TouchAndMouse touch)
	{
		// GoNext goes to the loading screen as its callback, so it runs after loading instead of
		// right away.
		if (AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.NotAvailable)
		{
			LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING_DATA_FROM_SERVER"), GoNext);
		}
		else
		{
			GoNext();
		}
	}
    private void GoNext()
    {
        if (AllPersistentInfo.instance.userOwnedMonsters_list.Count > 0)
        {
            // User chose a monster, showing them the main screen, or continuing challenges tutorial if it's not done yet
            if (FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1))
            {
                // Challenges are topped up before the main screen is shown.
                ChallengesManager.instance.FillToFiveChallenges(false);
                GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowMainScreen;
            }
            else
            {
                // start fight against a monster
                ScannerScreenActions.chosenIndexInAllVisiblePlacesList = -1;
                AllPersistentInfo.instance.fightType = PersistentDataStructures.FightType.RandomPlayer;

                // Selecting the right monster as enemy (to be in line with challenges)
                int currentMonsterId = 1;
                // The enemy is monster 1, or 13 when the user's first owned monster is itself 1.
                if (AllPersistentInfo.instance.userOwnedMonsters_list[0].monsterId == 1)
                {

                    currentMonsterId = 13; // CHALLENGES
                }

                // Builds the enemy with random stats, named after that monster's entry in
                // allMonsters.
                AllPersistentInfo.instance.chosenEnemyMonster = PersistentDataStructures.OwnedMonster.GetRandomStatsOwnedMonster(currentMonsterId, 1, AllPersistentInfo.instance.allMonsters[currentMonsterId].name);
                GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightScreen;
            }
        }
        else
        {
            // User did not choose a monster, showing tutorial creature selection screen
            GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowTutorialSelectMonsterScreen;
        }

    }

    public void TitleOnEnter(GlobalGameStateManager sender)
    {
        // Enter and exit only toggle the title screen object.
        MenuScreenToGameObjectLinker.instance.screenTitle.SetActive(true);
    }

    public void TitleOnExit(GlobalGameStateManager sender)
    {
        MenuScreenToGameObjectLinker.instance.screenTitle.SetActive(false);
    }
}

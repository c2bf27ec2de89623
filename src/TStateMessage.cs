/// <summary>
/// Navigation request posted to GlobalGameStateManager.stateMessage; None (the default) asks for nothing.
/// </summary>
public enum TStateMessage {
	None,
	ReloadingData,
	ShowTitleScreen,
	ShowTutorialSelectMonsterScreen,
	ShowMainScreen,
	ShowChallengesScreen,
	ShowMonstropediaScreen,
	ShowCraftingScreen,
	ShowInventoryScreen,
	ShowScannerScreen,
	ShowCameraScreen,
	ShowFightScreen,
	ShowFightTypeSelectScreen,
	ShowManageMonsterScreen,
	ShowMonsterInfoScreen,
	ShowManageMonsterAbilitiesScreen,
	ShowAccountInfoScreen
}

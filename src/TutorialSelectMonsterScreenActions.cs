/*
 * Fills the monster slots from the three default monster ids when the screen's state is entered,
 * opens a confirmation dialog when a slot is tapped, and on confirmation buys the monster through
 * AllPersistentInfo. Once the purchase reports success, the monster is recorded and the first
 * fight is set up. The _choosing flag ties these steps together: it is set before the purchase
 * starts so taps are ignored meanwhile, and it is cleared on entry or on a failed purchase.
 */
using GameAnalyticsSDK;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;

/// <summary>
/// First run: the player picks one of the three default monsters, hires it and goes straight
/// into the first (tutorial) fight.
/// </summary>
public class TutorialSelectMonsterScreenActions : MonoBehaviour
{
	/// <summary>
	/// Three slots, each touchable with MonsterClick.
	/// </summary>
	public CreatureSlotItem[] monsterSlots;
	public Text2D infoText;

	/// <summary>
	/// True from the moment a purchase is requested until it fails or the screen is entered again;
	/// MonsterClick does nothing while it is set.
	/// </summary>
	private bool _choosing;

	public void TutorialSelectMonsterOnEnter(GlobalGameStateManager sender)
	{
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTutorialSelectMonster.SetActive(true);
		// Clears a flag left set by a successful purchase, so the screen takes taps again when it
		// is entered later.
		_choosing = false;
		infoText.text = TranslationManager.instance.GetTranslationString("TUTORIAL_SELECT_MONSTER");

		int[] defaultMonsterIds = {
			AllPersistentInfo.instance.defaultMonster1Id,
			AllPersistentInfo.instance.defaultMonster2Id,
			AllPersistentInfo.instance.defaultMonster3Id
		};
		for (int i = 0; i < monsterSlots.Length; i++) {
			CreatureSlotItem slot = monsterSlots[i];
			// Slots past the third get -1; for example the fourth slot (i = 3) stays visible only
			// if allMonsters has an entry under -1.
			int monsterId = i < defaultMonsterIds.Length ? defaultMonsterIds[i] : -1;
			slot.gameObject.SetActive(AllPersistentInfo.instance.allMonsters.ContainsKey(monsterId));
			if (!slot.gameObject.activeSelf) {
				continue;
			}
			Monster monster = AllPersistentInfo.instance.allMonsters[monsterId];
			slot.creatureId = monsterId;
			slot.icon.sprite = VisualItemsLoader.LoadMonsterIcon(monsterId, true);
			slot.isOwnedGO.SetActive(false);
			slot.typeIconGO.SetActive(true);
			slot.typeIcon.sprite = VisualItemsLoader.LoadMonsterTypeIcon((TMonsterType)monster.type);
			slot.typeIconBackground.color = VisualItemsLoader.LoadMonsterTypeColor((TMonsterType)monster.type);
		}
	}

	public void TutorialSelectMonsterOnExit(GlobalGameStateManager sender)
	{
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTutorialSelectMonster.SetActive(false);
	}

	/// <summary>
	/// Shows the tapped monster with its stats and asks to choose it.
	/// </summary>
	public void MonsterClick(ITouchable sender, TouchAndMouse touch)
	{
		// The touched object may be a child of the slot, so the slot is searched upward from it.
		CreatureSlotItem slot = sender.gameObject.GetComponentInParent<CreatureSlotItem>();
		if (slot == null || _choosing || !AllPersistentInfo.instance.allMonsters.ContainsKey(slot.creatureId)) {
			return;
		}
		Monster monster = AllPersistentInfo.instance.allMonsters[slot.creatureId];
		// The confirm callback captures this id, so the dialog buys the monster tapped now
		// whatever happens to the slot afterwards.
		int monsterId = monster.id;
		DialogsManager.instance.ShowDialogMonster(() => true, () => {
			ChooseMonster(monsterId);
			return true;
		},
			VisualItemsLoader.LoadMonsterIcon(monsterId, true),
			monster.name,
			TranslationManager.instance.GetTranslationString("DIALOG_FIRST_MONSTER_SUBTITLE"),
			string.Empty,
			TranslationManager.instance.GetTranslationStringFormated("DIALOG_FIRST_MONSTER_TEXT", monster.health, monster.baseAttack, monster.baseDefence, monster.baseLuck),
			TranslationManager.instance.GetTranslationString("CANCEL"),
			TranslationManager.instance.GetTranslationString("DIALOG_FIRST_MONSTER_CHOOSE"));
	}

	void ChooseMonster(int monsterId)
	{
		_choosing = true;
		AllPersistentInfo.instance.BuyMonster(monsterId, delegate(string result) {
			// A non-empty result means the purchase failed; clearing the flag lets the player tap
			// a monster again.
			if (!string.IsNullOrEmpty(result)) {
				_choosing = false;
				return;
			}
			GameAnalytics.NewDesignEvent("Tutorial:SelectMonster:" + AllPersistentInfo.instance.allMonsters[monsterId].analyticsName);
			if (!AllPersistentInfo.instance.userDiscoveredMonsters.ContainsKey(monsterId)) {
				AllPersistentInfo.instance.AddUserDiscoveredMonster(monsterId, null);
			}
			// The owned entry is read by id, so the purchase must already have added it to
			// userOwnedMonsters when this callback runs.
			ChallengesManager.instance.MonsterAcquired(AllPersistentInfo.instance.userOwnedMonsters[monsterId], AllPersistentInfo.instance.userInfo.maxMonsterLevel);
			StartTutorialFight(monsterId);
		});
	}

	/// <summary>
	/// The same first fight the title screen starts: a level 1 opponent, monster 13 against
	/// monster 1 and monster 1 against any other, in line with the first challenges.
	/// </summary>
	static void StartTutorialFight(int chosenMonsterId)
	{
		// Choosing monster 1 gives enemy 13; choosing any other id, e.g. 5, gives enemy 1.
		int enemyMonsterId = chosenMonsterId == 1 ? 13 : 1;
		ScannerScreenActions.chosenIndexInAllVisiblePlacesList = -1;
		AllPersistentInfo.instance.fightType = FightType.RandomPlayer;
		AllPersistentInfo.instance.chosenEnemyMonster = OwnedMonster.GetRandomStatsOwnedMonster(enemyMonsterId, 1, AllPersistentInfo.instance.allMonsters[enemyMonsterId].name);
		// The fight screen opens through the state manager's message rather than by activating it
		// here.
		GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightScreen;
	}
}

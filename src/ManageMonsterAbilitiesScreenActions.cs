/*
 * Runs a screen where the player picks a new ability for one slot of an owned monster. On enter,
 * every ability in the global catalog is sorted into one of four per-type lists, ordered with
 * unlocked abilities first. The static owned-monster reference is also set on enter, and the
 * static lock and in-use checks read it, so they only work between enter and exit. Tab changes
 * point abilityTypeList at one per-type list and reinitialize the list controller. A click shows a
 * warning dialog or a swap dialog, whose second callback calls SwapMonsterAbility and, on success,
 * logs the spend and refreshes the lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManageMonsterAbilitiesScreenActions : MonoBehaviour {

    /// <summary>
    /// List controller that is reinitialized on every tab change and refreshed by UpdateLists.
    /// </summary>
    public ListController typeAbilityList;

	public TextMesh nameTextMesh;
	[System.NonSerialized]
	public TextMeshWrapper nameTextWrapper;
	public TabManager tabManager;
	public ManageAbilitiesInfoBoxController infoBox;
	/// <summary>
	/// Width limit passed to SubstringWithReplacedEnd; a longer display name is cut and ends in
	/// "...".
	/// </summary>
	public float maxVisualNameWidth;

	public SpriteRenderer monsterTypeIconBackground;
	public SpriteRenderer monsterTypeIcon;

	/// <summary>
	/// Static key used both in userOwnedMonsters and in allMonsters, so it must be set before the
	/// screen is entered.
	/// </summary>
	public static int monsterId;

    /// <summary>
    /// Slot index passed unchanged to SwapMonsterAbility.
    /// </summary>
    public static int currentAbilitySlot;
    /// <summary>
    /// An id of zero or less means no ability is selected; a positive id is looked up in
    /// allAbilities for the info box and for the swap dialog's old ability.
    /// </summary>
    public static int currentSelectedAbilityId;

    /// <summary>
    /// Set on enter and nulled on exit; IsAbilityLocked, IsAbilityAlreadyInUse and the sorter all
    /// dereference it without a null check.
    /// </summary>
    private static PersistentDataStructures.OwnedMonster _ownedMonster;

    [System.NonSerialized]
    public List<PersistentDataStructures.Ability> abilityTypeList;
    [System.NonSerialized]
	public float screenEnterTime = -1f;

    /// <summary>
    /// One list per ability type, matching tabs 0 to 3 as Force, Fear, Toxic, Electric; the same
    /// instances are cleared and refilled on each enter.
    /// </summary>
    private List<PersistentDataStructures.Ability> abilityType1List = new List<PersistentDataStructures.Ability>(), abilityType2List = new List<PersistentDataStructures.Ability>(), 
        abilityType3List = new List<PersistentDataStructures.Ability>(), abilityType4List = new List<PersistentDataStructures.Ability>();

    private class AbilityListSorter : IComparer<PersistentDataStructures.Ability> {

        /// <summary>
        ///  Compares two abilities: unlocked before locked, then by level, then by id.
        /// </summary>
        /// <param name="x">The left ability.</param>
        /// <param name="y">The right ability.</param>
        /// <returns>A positive integer if the left is greater than
        /// the right, a negative integer if the right is greater than
        /// the left, and zero if the left is equal to the right.</returns>
        public int Compare(PersistentDataStructures.Ability x, PersistentDataStructures.Ability y) {
            int result;

            // Lock state depends on _ownedMonster, so sorting is only valid after it has been set.
            bool isLockedX = ManageMonsterAbilitiesScreenActions.IsAbilityLocked(x);
            bool isLockedY = ManageMonsterAbilitiesScreenActions.IsAbilityLocked(y);

            // Example: x unlocked and y locked gives -1, so x comes first; two abilities with the
            // same lock state fall through to the level and id tie-breaks.
            if (isLockedX == isLockedY) {
                result = 0;
            } else if (isLockedX == false && isLockedY == true) {
                result = -1;
            } else {
                result = 1;
            }

            if (result == 0) {
                // Uses the raw availableFromLevel, not the type-adjusted level that
                // IsAbilityLocked checks, so the order within a lock group can differ from the
                // actual unlock levels.
                result = x.availableFromLevel.CompareTo(y.availableFromLevel);
            }
            if (result == 0) {
                // Ids break the last tie, which keeps the order stable between entries.
                result = x.id.CompareTo(y.id);
            }
            return result;
        }

    }

    /// <summary>
    /// The base monster's three own abilities are never locked. Any other ability is unlocked once
    /// the owned monster's level reaches the level adjusted for its type. Example: a required level
    /// of 7 is locked at level 6 and unlocked at level 7, because the test is &gt;=.
    /// </summary>
    public static bool IsAbilityLocked(PersistentDataStructures.Ability ability) {
        if (_ownedMonster.baseMonster.ability1 != ability.id && _ownedMonster.baseMonster.ability2 != ability.id
            && _ownedMonster.baseMonster.ability3 != ability.id) {
            if (_ownedMonster.level >= ability.AvailableFromLevelAccordingToMonsterType((PersistentDataStructures.TMonsterType)_ownedMonster.baseMonster.type)) {
                return false;
            } else {
                return true;
            }
        } else {
            return false;
        }
    }

    /// <summary>
    /// A slot with a positive value on the owned monster holds its own ability id. A value of zero
    /// or less falls back to the base monster's ability for that slot. Example: ability1 = 0 and
    /// baseMonster.ability1 = 12 means ability 12 counts as in use.
    /// </summary>
    public static bool IsAbilityAlreadyInUse(PersistentDataStructures.Ability ability) {
        if ((_ownedMonster.ability1 > 0 && _ownedMonster.ability1 == ability.id) ||
            (_ownedMonster.ability1 <= 0 && _ownedMonster.baseMonster.ability1 == ability.id)
            ||
            (_ownedMonster.ability2 > 0 && _ownedMonster.ability2 == ability.id) ||
            (_ownedMonster.ability2 <= 0 && _ownedMonster.baseMonster.ability2 == ability.id)
            ||
            (_ownedMonster.ability3 > 0 && _ownedMonster.ability3 == ability.id) ||
            (_ownedMonster.ability3 <= 0 && _ownedMonster.baseMonster.ability3 == ability.id)
            ) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// A single shared instance is enough because the sorter holds no state of its own.
    /// </summary>
    private static readonly AbilityListSorter abilityListSorter = new AbilityListSorter();

    public void OnTabChange(int newTab) {
        // A tab index outside 0 to 3 leaves abilityTypeList unchanged, but the list is still
        // reinitialized.
        switch (newTab) {
            case 0:
                this.abilityTypeList = this.abilityType1List;
                break;
            case 1:
                this.abilityTypeList = this.abilityType2List;
                break;
            case 2:
                this.abilityTypeList = this.abilityType3List;
                break;
            case 3:
                this.abilityTypeList = this.abilityType4List;
                break;
        }
        this.typeAbilityList.InitializeList(
            AbilitiesListItemInfo.GetItemCount, this.OnAbilityItemClick, 0
        );
    }

    public void OnAbilityItemClick(ixreLia.UI.ITouchable sender, ixreLia.UI.TouchAndMouse touch) {
        // The touch may land on the item itself or on a child of it, so the parent is checked
        // next; if neither has the component, the click is ignored.
        AbilitiesListItemInfo abilityItemInfo = ((MonoBehaviour)sender).GetComponent<AbilitiesListItemInfo>();
        if (abilityItemInfo == null) {
            abilityItemInfo = ((MonoBehaviour)sender).transform.parent.GetComponent<AbilitiesListItemInfo>();
        }
        if (abilityItemInfo != null) {
            PersistentDataStructures.Ability ability = AbilitiesListItemInfo.itemList[abilityItemInfo.idInList];

            // The in-use check runs first, so an ability that is already equipped always shows
            // this dialog and never the locked one.
            if (IsAbilityAlreadyInUse(ability)) {
                DialogsManager.instance.ShowDialog(
                    () => {
                        return true;
                    },
                    null,
                    VisualItemsLoader.LoadIcon("warning"),
                    ixreLia.UI.TranslationManager.instance.GetTranslationString("DIALOG_ABILITY_ALREADY_USED_CAPTION"),
                    ixreLia.UI.TranslationManager.instance.GetTranslationString("DIALOG_ABILITY_ALREADY_USED_DESCRIPTION"),
                    string.Empty,
                    string.Empty,
                    ixreLia.UI.TranslationManager.instance.GetTranslationString("OK"),
                    string.Empty,
                    7.15f
                );
            } else if (IsAbilityLocked(ability)) {
                // The same type-adjusted level that IsAbilityLocked compares against, shown to the
                // player in the message.
                int levelForUnlock = ability.AvailableFromLevelAccordingToMonsterType((PersistentDataStructures.TMonsterType)_ownedMonster.baseMonster.type);

                // A required level above MAX_AVAILABLE_LEVEL gets the unavailable text instead of
                // the locked text; both texts are formatted with the level.
                if (levelForUnlock > PersistentDataStructures.Monster.MAX_AVAILABLE_LEVEL) {
                    DialogsManager.instance.ShowDialog(
                        () => {
                            return true;
                        },
                        null,
                        VisualItemsLoader.LoadIcon("warning"),
                        ixreLia.UI.TranslationManager.instance.GetTranslationString("DIALOG_ABILITY_LOCKED_CAPTION"),
                        ixreLia.UI.TranslationManager.instance.GetTranslationStringFormated("DIALOG_ABILITY_UNAVAILABLE_DESCRIPTION", levelForUnlock),
                        string.Empty,
                        string.Empty,
                        ixreLia.UI.TranslationManager.instance.GetTranslationString("OK"),
                        string.Empty,
                        7.15f
                    );
                } else {
                    DialogsManager.instance.ShowDialog(
                        () => {
                            return true;
                        },
                        null,
                        VisualItemsLoader.LoadIcon("warning"),
                        ixreLia.UI.TranslationManager.instance.GetTranslationString("DIALOG_ABILITY_LOCKED_CAPTION"),
                        ixreLia.UI.TranslationManager.instance.GetTranslationStringFormated("DIALOG_ABILITY_LOCKED_DESCRIPTION", levelForUnlock),
                        string.Empty,
                        string.Empty,
                        ixreLia.UI.TranslationManager.instance.GetTranslationString("OK"),
                        string.Empty,
                        7.15f
                    );
                }

            } else {

                PersistentDataStructures.Ability oldAbility;
                // Stays null when no ability is selected, and is passed as the swap dialog's old
                // ability.
                if (currentSelectedAbilityId > 0) {
                    oldAbility = AllPersistentInfo.instance.allAbilities[currentSelectedAbilityId];
                } else {
                    oldAbility = null;
                }

                string priceText = string.Empty;
                PersistentDataStructures.Monster monster = AllPersistentInfo.instance.allMonsters[monsterId];
                // The price comes from the catalog monster: priceCurrency2 is used when it is
                // positive, otherwise priceCurrency1. Each has its own currency placeholder passed
                // through adjustTranslationString.
                if (monster.priceCurrency2 > 0) {
                    priceText = ixreLia.UI.TranslationManager.instance.GetTranslationStringFormated("ABILITY_MANAGE_LEARN", ixreLia.UI.TranslationManager.instance.adjustTranslationString("$h$") , monster.priceCurrency2);
                } else {
                    priceText = ixreLia.UI.TranslationManager.instance.GetTranslationStringFormated("ABILITY_MANAGE_LEARN", ixreLia.UI.TranslationManager.instance.adjustTranslationString("$s$") , monster.priceCurrency1);
                }

                DialogsManager.instance.ShowDialogAbilitySwap(
                    () => { //global yes
                        return true;
                    },
                    () => { //global no
                        // The swap goes through this second callback. The result string is empty
                        // or null on success; any other result leaves the screen as it is.
                        AllPersistentInfo.instance.SwapMonsterAbility(monsterId, currentAbilitySlot, ability,
                            (result) => {
                                if (string.IsNullOrEmpty(result)) {
                                    
                                    // Coins or Mutagens sink event call
                                    PersistentDataStructures.Monster monster2 = AllPersistentInfo.instance.allMonsters[ManageMonsterAbilitiesScreenActions.monsterId];
                                    if (monster2.priceCurrency2 > 0) {
                                        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Mutagens", monster2.priceCurrency2, "Monster", "ChangeAbility");
                                    } else {
                                        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", monster2.priceCurrency1, "Monster", "ChangeAbility");
                                    }

                                    // The selected id is updated before the lists are refreshed,
                                    // so the refresh sees the new ability.
                                    ManageMonsterAbilitiesScreenActions.currentSelectedAbilityId = ability.id;

                                    // Reaches the screen's component through the linker instead of
                                    // capturing this, then refreshes it only if its list is
                                    // active.
                                    MenuScreenToGameObjectLinker.instance.screenManageMonsterAbilities.GetComponent<ManageMonsterAbilitiesScreenActions>().UpdateLists();

                                    // Sends the game state manager the message to show the
                                    // manage-monster screen after a successful swap.
                                    GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowManageMonsterScreen;
                                }
                            }
                        );
                        return true;
                    },
                    ixreLia.UI.TranslationManager.instance.GetTranslationStringFormated("ABILITY_MANAGE_SWAP_CAPTION"),
                    oldAbility,
                    ability,
                    ixreLia.UI.TranslationManager.instance.GetTranslationStringFormated("CANCEL"),
                    priceText
                );
            }
        }
    }

    public void ManageMonsterAbilitiesOnEnter(GlobalGameStateManager sender) {
        // The screen and its shared top-row objects are shown first, then the data is rebuilt; the
        // order of the steps below matters, see the note before sorting.
        this.screenEnterTime = Time.unscaledTime;
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);

		// Clearing first prevents each re-entry from adding duplicate abilities to the lists.
		this.abilityType1List.Clear();
		this.abilityType2List.Clear();
        this.abilityType3List.Clear();
		this.abilityType4List.Clear();

		foreach (PersistentDataStructures.Ability w in AllPersistentInfo.instance.allAbilities.Values) {
			// Abilities whose type is not one of these four are left out of every tab.
			switch ((PersistentDataStructures.TAbilityType)w.type) {
	        	case PersistentDataStructures.TAbilityType.Force:
	        		this.abilityType1List.Add(w);
	        		break;
	        	case PersistentDataStructures.TAbilityType.Fear:
	        		this.abilityType2List.Add(w);
		       		break;
				case PersistentDataStructures.TAbilityType.Toxic:
					this.abilityType3List.Add(w);
					break;
				case PersistentDataStructures.TAbilityType.Electric:
					this.abilityType4List.Add(w);
					break;
			}
		}

		// Must come before the sorts, because the sorter's lock checks read _ownedMonster.
		_ownedMonster = AllPersistentInfo.instance.userOwnedMonsters[monsterId];


		this.abilityType1List.Sort(ManageMonsterAbilitiesScreenActions.abilityListSorter);
		this.abilityType2List.Sort(ManageMonsterAbilitiesScreenActions.abilityListSorter);
		this.abilityType3List.Sort(ManageMonsterAbilitiesScreenActions.abilityListSorter);
		this.abilityType4List.Sort(ManageMonsterAbilitiesScreenActions.abilityListSorter);

        PersistentDataStructures.Ability selectedAbility = null;
        // With no selected ability, the info box is given null.
        int selectedAbilityId = currentSelectedAbilityId;
        if (selectedAbilityId > 0) {
            selectedAbility = AllPersistentInfo.instance.allAbilities[selectedAbilityId];
        }
        infoBox.ShowAbilityInfo(selectedAbility);

        MenuScreenToGameObjectLinker.instance.screenManageMonsterAbilities.SetActive(true);

		// The wrapper is built only once and reused on later entries.
		if (this.nameTextWrapper == null) {
			this.nameTextWrapper = new TextMeshWrapper(this.nameTextMesh);
		}
        this.nameTextMesh.text = this.nameTextWrapper.SubstringWithReplacedEnd(_ownedMonster.displayName, this.maxVisualNameWidth, "...");

		// Icon and colour both come from the catalog monster's type, not from the owned record.
		this.monsterTypeIcon.sprite = VisualItemsLoader.LoadMonsterTypeIcon((PersistentDataStructures.TMonsterType)AllPersistentInfo.instance.allMonsters[monsterId].type);
		this.monsterTypeIconBackground.color = VisualItemsLoader.LoadMonsterTypeColor((PersistentDataStructures.TMonsterType)AllPersistentInfo.instance.allMonsters[monsterId].type);

        // Opens the screen on the first tab, the Force list.
        this.tabManager.ActivateTab(0);

        // Tutorial
        if (!AllPersistentInfo.instance.userInfo.tutorialProgress.IsSet(TutorialManager.TutorialStates.ManageMonster)) {
            if(TutorialManager.instance.NextState(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_ManageMonster.ExplainLists)) {
                TutorialManager.instance.ShowTutorialForArea(
                    new Vector3(2f, 2.3f, 0f),
                    new Vector3(10.5f, 1f, 1f),
                    TutorialPopup.PointerAxis.Down,
                    0.5f,
                    ixreLia.UI.TranslationManager.instance.GetTranslationString("TUTORIAL_MANAGEMONSTER_EXPLAINLISTS"),
                    3.5f,
                    false,
                    (GameObject clickedObject1) => {

                        // GAevent: Tutorial:ManageMonster:ExplainLists:<clickedObject1.name> - choose tutorial route
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.ManageMonster + ":" + TutorialManager.TutorialStates_ManageMonster.ExplainLists + ":" + clickedObject1.name);


                        // ExplainLists is marked done before NextState is asked for
                        // UnlocksFromLvl.
                        TutorialManager.instance.tutorialStep.Set(TutorialManager.TutorialStates_ManageMonster.ExplainLists); // Mark ExplainLists as done

                        // The flag is checked again at click time, because it may have been set
                        // since the first popup opened.
                        if (!AllPersistentInfo.instance.userInfo.tutorialProgress.IsSet(TutorialManager.TutorialStates.ManageMonster)) {
                            if (TutorialManager.instance.NextState(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_ManageMonster.UnlocksFromLvl)) {
                                TutorialManager.instance.ShowTutorialForArea(
                                    new Vector3(2f, -0.85f, 0f),
                                    new Vector3(10.8f, 5.7f, 1f),
                                    TutorialPopup.PointerAxis.Left,
                                    1.6f,
                                    ixreLia.UI.TranslationManager.instance.GetTranslationString("TUTORIAL_MANAGEMONSTER_UNLOCKSFROMLVL"),
                                    4.5f,
                                    false,
                                    (GameObject clickedObject2) => {
                                        // GAevent: Tutorial:ManageMonster:UnlocksFromLvl:<clickedObject2.name> - strange, but complete tutorial state at the same time
                                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.ManageMonster + ":" + TutorialManager.TutorialStates_ManageMonster.UnlocksFromLvl + ":" + clickedObject2.name);

                                        // Finishing the second step resets the step counter. It
                                        // then logs completion, sets the ManageMonster flag and
                                        // sends the progress to the backend, so the tutorial is
                                        // not shown again.
                                        TutorialManager.instance.tutorialStep = 0; // Reset state

                                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.ManageMonster + ":_Done");
                                        AllPersistentInfo.instance.userInfo.tutorialProgress.Set(TutorialManager.TutorialStates.ManageMonster);
                                        BackendCalls.instance.UpdateUserData(tutorialProgress: AllPersistentInfo.instance.userInfo.tutorialProgress);
                                    },
                                    true,
                                    0f
                                );
                            }
                        };
                    },
                    true,
                    1f
                );
            }
        }

    }



    public void ManageMonsterAbilitiesOnExit(GlobalGameStateManager sender) {
		// Reverses the enter steps by hiding the screen and the shared objects that enter had
		// shown.
		this.infoBox.ClearInfo();
		this.tabManager.DeactivateTabs ();
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenManageMonsterAbilities.SetActive(false);

        // After this, the static lock and in-use checks would dereference null until the next
        // enter.
        _ownedMonster = null;
		
	}

    public void UpdateLists() {
        // Refreshes only while the controller exists and is active in the hierarchy; otherwise
        // nothing happens.
        if (this.typeAbilityList != null && this.typeAbilityList.gameObject.activeInHierarchy) {
            this.typeAbilityList.UpdateList();
        }
    }
}

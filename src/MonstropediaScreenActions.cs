/*
 * Drives the monster encyclopedia menu screen. Entering it shows the shared background, top row,
 * currency bar and the screen itself, then activates the first tab; exiting hides them again. A
 * tab change shows one of two lists and reinitializes it from its item count. Clicking a monster
 * slot is routed by the user's discovered and owned monster dictionaries. It either hands the
 * creature id to the shared manage-monster screen and posts a game state message, or opens a
 * dialog for an undiscovered monster.
 */
using UnityEngine;
using UnityEngine.UI;

using ixreLia;
using ixreLia.UI;
using ixreLia.ServerProxy.DataManager;

public class MonstropediaScreenActions : MonoBehaviour {
    public ListController monstersList;
    public ListController companionsList;

    public TabManager tabManager;

    /// <summary>
    /// Any tab index other than 0 is treated as the companions tab, so a third tab would also show
    /// companions.
    /// </summary>
    public void OnTabChange(int newTab) {
        if (newTab == 0) { // MONSTERS tab clicked
            companionsList.gameObject.SetActive(false);
            monstersList.gameObject.SetActive(true);
            // InitializeList runs on every switch to this tab, not only the first time, with
            // MonsterSlotClick as the slot click handler.
            monstersList.InitializeList(MonstropediaMonsterListItemInfo.ItemCount,
                                        MonsterSlotClick,
                                        0);
        } else { // COMPANIONS tab clicked
            monstersList.gameObject.SetActive(false);
            companionsList.gameObject.SetActive(true);
            // Companion slots are given no click handler.
            companionsList.InitializeList(MonstropediaCompanionsListItemInfo.ItemCount,
                                          null,
                                          0);
        }
    }

    public void MonsterSlotClick(ITouchable sender, TouchAndMouse touch) {
        // The sender must be a MonoBehaviour or the cast throws; a sender without a
        // CreatureSlotItem is ignored.
        CreatureSlotItem creatureItem = ((MonoBehaviour)sender).gameObject.GetComponent<CreatureSlotItem>();
        if (creatureItem != null) {
            // Discovery is checked before ownership, so an owned monster missing from the
            // discovered dictionary still gets the unknown-monster dialog.
            if (AllPersistentInfo.instance.userDiscoveredMonsters.ContainsKey(creatureItem.creatureId)) { // This monster has been discovered
                // The id is written to the manage-monster screen in both discovered cases; the
                // ownership flag then picks between the ShowManageMonsterScreen and
                // ShowMonsterInfoScreen state messages.
                MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().monsterId = creatureItem.creatureId;
                if (AllPersistentInfo.instance.userOwnedMonsters.ContainsKey(creatureItem.creatureId)) { // We own this monster
                    MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().isOwnedMonster = true;
                    GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowManageMonsterScreen;
                } else { // Read-only info about yet unowned monster
                    MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().isOwnedMonster = false;
                    GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowMonsterInfoScreen;
                }
            } else { // Still undiscovered monster
                // The dialog reuses the slot's icon sprite and picks the body text key by
                // AllPersistentInfo.supportsAR; its confirm callback returns true.
                DialogsManager.instance.ShowDialogMonster(() => true,
                                                          null,
                                                          creatureItem.icon.sprite,
                                                          TranslationManager.instance.GetTranslationString("DIALOG_UNKNOWN_MONSTER_HEADER"),
                                                          TranslationManager.instance.GetTranslationString("DIALOG_UNKNOWN_MONSTER_SUBHEADER"),
                                                          string.Empty,
                                                          TranslationManager.instance.GetTranslationString(AllPersistentInfo.supportsAR ? "DIALOG_UNKNOWN_MONSTER_TEXT" : "DIALOG_UNKNOWN_MONSTER_TEXT_SIMPLER"),
                                                          TranslationManager.instance.GetTranslationString("OK"),
                                                          string.Empty,
                                                          0.0f,
                                                          DialogsManager.BackButtonAndBackgroundAction.onCancel,
                                                          false);
            }
        }
    }

    // Make the entire screen visible and active
    public void MonstropediaOnEnter(GlobalGameStateManager sender) {
        MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(true);
        // The top row's Monstropedia button is marked selected while this screen is shown and
        // cleared again in MonstropediaOnExit.
        MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().monstropadiaButton.selected = true;
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenMonstropedia.SetActive(true);
        // Tab 0 is the index OnTabChange treats as the monsters tab.
        tabManager.ActivateTab(0);
    }

    public void MonstropediaOnExit(GlobalGameStateManager sender) {
        // Tabs are deactivated before the screen objects are hidden, the reverse of the enter
        // order.
        tabManager.DeactivateTabs();

        MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().monstropadiaButton.selected = false;
        MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenMonstropedia.SetActive(false);
    }
}

using UnityEngine;
using System.Collections.Generic;
using ixreLia.UI;
using PersistentDataStructures;

/// <summary>
/// Camera state: an AR holder for every place the scanner shows, placed around the player by
/// ARGyroCharacterPositioner; a monster's action starts a GPS fight, a chest's action opens it.
/// </summary>
public class CameraScreenActions : MonoBehaviour
{
    public Transform arObjectsHolder;
    public ARGyroCharacterPositioner characterPositioner;

    private List<ARGyroObjectHolderController> _holders = new List<ARGyroObjectHolderController>();

    public void CameraOnEnter(GlobalGameStateManager sender) {
        BuildARObjectHolders();
        // A chest's rewards look for room in the cookie box by slot order.
        InventoryScreenActions.UpdateOwnedItemListOrder(ItemType.Cookie);

        MenuScreenToGameObjectLinker.instance.screenCamera.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);
    }

    public void CameraOnExit(GlobalGameStateManager sender) {
        MenuScreenToGameObjectLinker.instance.screenCamera.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);

        for (int i = 0; i < _holders.Count; i++) {
            if (_holders[i] != null) {
                Destroy(_holders[i].gameObject);
            }
        }
        _holders.Clear();
        characterPositioner.ARObjects = _holders.ToArray();
    }

    public void BackClick(ITouchable sender, TouchAndMouse touch) {
        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowScannerScreen;
    }

    /// <summary>
    /// Must run before the screen is activated: the positioner reads ARObjects from its first GPS callback on.
    /// </summary>
    private void BuildARObjectHolders() {
        _holders.Clear();
        List<Place> places = ScannerScreenActions.allVisiblePlaces;
        for (int i = 0; places != null && i < places.Count; i++) {
            IPlaceContent content = places[i] as IPlaceContent;
            if (content == null) {
                continue;
            }
            ARGyroObjectHolderController holder;
            GameObject holderObject = VisualItemsLoader.LoadARGyroObjectHolder(content.placeObjectId, out holder);
            holderObject.transform.parent = arObjectsHolder;
            holderObject.SetActive(false);
            holder.globalPosition = new Vector2((float)places[i].lon, (float)places[i].lat);
            holder.chosenIndexInAllVisiblePlacesList = i;

            foreach (GUIButton2D actionButton in holder.actionButtonHolder.transform.GetComponentsInChildren<GUIButton2D>(true)) {
                actionButton.onClick = holder.ActionClick;
            }
            _holders.Add(holder);
        }
        characterPositioner.ARObjects = _holders.ToArray();
    }

    /// <summary>
    /// Talks and/or fights, as its interactionType says, with the monster of the chosen place
    /// (ScannerScreenActions.chosenIndexInAllVisiblePlacesList).
    /// </summary>
    public void InitGPSFight() {
        int index = ScannerScreenActions.chosenIndexInAllVisiblePlacesList;
        if (ScannerScreenActions.allVisiblePlaces == null || index < 0 || index >= ScannerScreenActions.allVisiblePlaces.Count) {
            return;
        }
        Place place = ScannerScreenActions.allVisiblePlaces[index];
        IPlaceContent content = (IPlaceContent)place;
        if (Place.GetPlaceObjectTypeForId(content.placeObjectId) != PlaceObjectType.Monster) {
            return;
        }

        int monsterId = Place.GetPlaceObjectIdWithinTypeRangeForId(content.placeObjectId);
        if (!AllPersistentInfo.instance.userDiscoveredMonsters.ContainsKey(monsterId)) {
            AllPersistentInfo.instance.AddUserDiscoveredMonster(monsterId, null);
        }
        if (content.interactionType != InteractionType.Fight) {
            DialogsManager.instance.ShowDialogConversation(monsterId, content.conversationIdBeforeFight, () => {
                bool completed = ChallengesManager.instance.UserEndedConversation(place);
                if (content.interactionType == InteractionType.DialogFight) {
                    StartGPSFight(place, content, monsterId);
                } else if (completed) {
                    ChallengesManager.instance.ShowChallengeCompletedDialog();
                }
                return true;
            });
            return;
        }
        StartGPSFight(place, content, monsterId);
    }

    private void StartGPSFight(Place place, IPlaceContent content, int monsterId) {
        AllPersistentInfo.instance.fightType = place is GeneratedPlace ? FightType.GPSRandomSpot : FightType.GPSPOISpot;
        AllPersistentInfo.instance.chosenEnemyMonster = OwnedMonster.GetRandomStatsOwnedMonster(monsterId, content.placeObjectLevel, AllPersistentInfo.instance.allMonsters[monsterId].name);
        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightScreen;
    }

    /// <summary>
    /// Takes the holder out of the AR view. Its place leaves ScannerScreenActions.allVisiblePlaces next, so the
    /// indices of the holders after it move down by one.
    /// </summary>
    public void DeactiveARObjectVisuals(ARGyroObjectHolderController holder) {
        int removedIndex = holder.chosenIndexInAllVisiblePlacesList;
        _holders.Remove(holder);
        for (int i = 0; i < _holders.Count; i++) {
            if (_holders[i].chosenIndexInAllVisiblePlacesList > removedIndex) {
                _holders[i].chosenIndexInAllVisiblePlacesList--;
            }
        }
        characterPositioner.ARObjects = _holders.ToArray();

        holder.gameObject.SetActive(false);
        Destroy(holder.gameObject);
    }
}

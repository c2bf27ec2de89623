/*
 * Starts a fight when a monster's action button is tapped: the holder's own place index is copied
 * to the scanner's shared selection, and the selected place's type picks the fight type.
 */
using UnityEngine;
using ixreLia.UI;

public class ARGyroMonsterHolderController : ARGyroObjectHolderController
{
    public override void ActionClick(ITouchable sender, TouchAndMouse touch)
    {
        ScannerScreenActions.chosenIndexInAllVisiblePlacesList = chosenIndexInAllVisiblePlacesList;

        PersistentDataStructures.FightType fightType;
        // The copied index is read back from ScannerScreenActions, so the holder's index must be a
        // valid position in allVisiblePlaces.
        PersistentDataStructures.Place choosenMonsterCard = ScannerScreenActions.allVisiblePlaces[ScannerScreenActions.chosenIndexInAllVisiblePlacesList];
        if (choosenMonsterCard is PersistentDataStructures.GeneratedPlace)
        {
            fightType = PersistentDataStructures.FightType.GPSRandomSpot;
        }
        else
        {
            fightType = PersistentDataStructures.FightType.GPSPOISpot;
        }
		// InitGPSFight is passed as the action, along with the fight type, to the name-and-HP
		// screen's CheckIfCanFightAndDoAction.
		MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.GetComponent<MonsterNameAndHPActions>().CheckIfCanFightAndDoAction(
			MenuScreenToGameObjectLinker.instance.screenCamera.GetComponent<CameraScreenActions>().InitGPSFight, fightType);
    }
}

/*
 * Drives the challenges menu screen for the global game state manager. On enter it shows the
 * background, top row, currency bar and challenges panel, fills the list and shows the generic
 * info. On exit it clears the info box and hides the same objects. A list entry's click passes its
 * stored index to the info box.
 */
using UnityEngine;
using ixreLia.UI;

public class ChallengesScreenActions : MonoBehaviour {

	public ListController challengesList;
	public ChallengesInfoBoxController infoBox;
	#region gui element actions

	public void ListItemClick(ITouchable sender, TouchAndMouse touch)
	{
		ChallengesListItemInfo itemInfo = (sender as TouchableGameObject).gameObject.GetComponent<ChallengesListItemInfo>();
		if (itemInfo != null)
		{
			// idInList is the index that ShowChallengeInfo uses in activeChallenges and in the
			// list items.
			infoBox.ShowChallengeInfo(itemInfo.idInList);
		}
		else
		{
			Debug.LogError("ChallengesListItemInfo script == null");
		}
	}
	
	#endregion gui element actions
	
	#region state manager reactions
	
	public void ChallengesOnEnter(GlobalGameStateManager sender)
	{
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
		
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().challengesButton.selected = true;
		
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);
		
		MenuScreenToGameObjectLinker.instance.screenChallenges.SetActive(true);
		
		// The count comes from ChallengesListItemInfo.GetChallengesCount, and each item's click is
		// routed to ListItemClick.
		challengesList.InitializeList(ChallengesListItemInfo.GetChallengesCount, ListItemClick, 0);
		
		infoBox.ShowGenericInfo();
	}
	
	public void ChallengesOnExit(GlobalGameStateManager sender)
	{
		// Clearing first resets the info box index, so a pending collect cannot act on a hidden
		// screen.
		infoBox.ClearInfo();
		
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
		
		MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().challengesButton.selected = false;
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(false);
		
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);
		
		MenuScreenToGameObjectLinker.instance.screenChallenges.SetActive(false);
	}
	
	#endregion state manager reactions
}

/*
 * Shows details of one active challenge in an info box and lets the player collect a completed
 * challenge's reward. ShowChallengeInfo stores the list index it displays, and ButtonClick works
 * only while that index is 0 or more. ShowGenericInfo and ClearInfo reset the index to -1, so the
 * collect button then does nothing. Collecting adds the reward through AllPersistentInfo's
 * callback. When that succeeds, the challenge is completed, the box and list are redrawn, the
 * top-row attention marker is recomputed and the data is saved.
 */
using UnityEngine;
using ixreLia.UI;
using GameAnalyticsSDK;

public class ChallengesInfoBoxController : MonoBehaviour {

	public SpriteRenderer infoBoxIcon;
	
	public Text2D infoBoxCaption;
	public Text2D infoBoxText;

	public GameObject infoBoxNotCompletedStuff;
	public Text2D infoBoxNotCompletedStatus;
	public Text2D infoBoxNotCompletedReward;
	
	public GameObject infoBoxCompletedStuff;
	public GUIButton2D_Text infoBoxCompletedButton;

	public ListController listToUpdate;

	/// <summary>
	/// Index into ChallengesManager.instance.activeChallenges and into listToUpdate.listItems, or
	/// -1 when no challenge is shown.
	/// </summary>
	private int _challengeIdInList;
	
	public void ButtonClick (ITouchable sender, TouchAndMouse touch) {
		if (_challengeIdInList >= 0)
		{
			//disable Collider so we don't get multiple clicks
			Collider buttonCollider = infoBoxCompletedButton.GetComponent<Collider>();
			if (buttonCollider != null)
			{
				// Stays disabled until the AddCurrencies callback runs. It is re-enabled whether
				// or not the reward was added.
				buttonCollider.enabled = false;
			}
			
			// Index is captured here, so the callback logs and completes the entry that was clicked
			// even if the shown challenge changes before it runs.
			int challengeIdInList = _challengeIdInList;
			PersistentDataStructures.ChallengeSingle challengeToComplete = ChallengesManager.instance.activeChallenges[challengeIdInList].GetChallengeSingle();
			// Only rewardCurrency1 is added. The second currency amount is passed as 0.
			AllPersistentInfo.instance.AddCurrencies(challengeToComplete.rewardCurrency1, 0, (string result) => {
				// The analytics event is sent before the result is checked, so it is logged even
				// when the callback reports an error.
				GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Coins", challengeToComplete.rewardCurrency1, "Challenge", ChallengesManager.instance.activeChallenges[challengeIdInList] is PersistentDataStructures.ChallengeSingle ? "Single" : "Continuous");

				// An empty or null result is treated as success. Any other string skips completion
				// and saving and only restores the button.
				if (string.IsNullOrEmpty(result))
				{
					// A true return switches the box back to generic info. Otherwise the same
					// index is shown again, refreshed after completion.
					if (ChallengesManager.instance.CompleteActiveChallenge(challengeIdInList))
					{
						ShowGenericInfo();
					}
					else
					{
						ShowChallengeInfo(challengeIdInList);
					}
					
					// Redraws the list so the completed entry's changed state is shown.
					listToUpdate.UpdateList(-1);
					
					// The marker stays on while any challenge is completed or still flagged new.
					MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().challengesAttn.SetActive(
						ChallengesManager.instance.HasCompletedChallenges() || ChallengesManager.instance.HasNewChallenges());
				
					AllPersistentInfo.SaveToPlayerPrefs();
				}
				
				if (buttonCollider != null)
				{
					buttonCollider.enabled = true;
				}
				
			});
		}
	}
	
	public void ShowGenericInfo()
	{
		// Setting -1 turns ButtonClick into a no-op until a challenge is shown again.
		_challengeIdInList = -1;
		infoBoxIcon.sprite = VisualItemsLoader.LoadChallengeIcon("default");
		infoBoxCaption.text = TranslationManager.instance.GetTranslationString("CHALLENGES_INFO_CAPTION");
		infoBoxText.text = TranslationManager.instance.GetTranslationString("CHALLENGES_INFO_TEXT");
		infoBoxNotCompletedStuff.SetActive(false);
		infoBoxNotCompletedStatus.text = "";
		infoBoxNotCompletedReward.text = "";
		infoBoxCompletedStuff.SetActive(false);
		infoBoxCompletedButton.topTextLayer.text = "";
	}
	
	public void ClearInfo()
	{
		// Unlike ShowGenericInfo, this leaves infoBoxIcon's sprite unchanged.
		_challengeIdInList = -1;
		infoBoxCaption.text = "";
		infoBoxText.text = "";
		infoBoxNotCompletedStuff.SetActive(false);
		infoBoxNotCompletedStatus.text = "";
		infoBoxNotCompletedReward.text = "";
		infoBoxCompletedStuff.SetActive(false);
		infoBoxCompletedButton.topTextLayer.text = "";
	}
	

	public void ShowChallengeInfo(int challengeIdInList)
	{
		_challengeIdInList = challengeIdInList;
		var challenge = ChallengesManager.instance.activeChallenges[_challengeIdInList];
		var challengeSingle = challenge.GetChallengeSingle();
		var challengeCont = challenge as PersistentDataStructures.ChallengeContinuous;
		
		if (challenge.newlyAdded)
		{
			// The flag is cleared before the marker is recomputed, so HasNewChallenges no longer
			// counts this challenge.
			challenge.newlyAdded = false;
			
			MenuScreenToGameObjectLinker.instance.screenTopRow.GetComponent<TopRowActions>().challengesAttn.SetActive(
				ChallengesManager.instance.HasCompletedChallenges() || ChallengesManager.instance.HasNewChallenges());
			
			ChallengesListItemInfo itemInfo = listToUpdate.listItems[_challengeIdInList].GetComponent<ChallengesListItemInfo>();
			if (itemInfo != null)
			{
				// The entry's marker now stays visible only if the challenge is completed.
				itemInfo.attn.gameObject.SetActive(challenge.IsCompleted());
			}
		}
		
		//-----------------------------------------------
		//common info - icon, caption, description
		
		if (string.IsNullOrEmpty(challengeSingle.caption))
		{
			// With an empty single caption, a continuous challenge falls back to its own caption
			// field.
			if (challengeCont != null)
			{
				infoBoxCaption.text = challengeCont.caption;
			}
			else
			{
				infoBoxCaption.text = challengeSingle.caption;
			}
		}
		else
		{
			infoBoxCaption.text = challengeSingle.caption;
		}
		
		infoBoxIcon.sprite = VisualItemsLoader.LoadChallengeIcon(challengeSingle.icon);
		infoBoxText.text = challengeSingle.description;
		
		//-----------------------------------------------
		//not-completed / completed specific data
		
		if (challengeSingle.IsCompleted() == false)
		{
			// The two sections are exclusive: each branch shows one section and clears the other's
			// texts.
			infoBoxNotCompletedStuff.SetActive(true);
			// Progress shown as a fraction, for example progressCount 3 and targetCount 10 give
			// "3/10".
			infoBoxNotCompletedStatus.text = challengeSingle.progressCount + "/" + challengeSingle.targetCount;
			infoBoxNotCompletedReward.text = TranslationManager.instance.GetTranslationStringFormated("CHALLENGES_REWARD_TEXT", challengeSingle.rewardCurrency1);
			
			infoBoxCompletedStuff.SetActive(false);
			infoBoxCompletedButton.topTextLayer.text = "";
		}
		else
		{
			infoBoxCompletedStuff.SetActive(true);
			infoBoxCompletedButton.topTextLayer.text = TranslationManager.instance.GetTranslationStringFormated("CHALLENGES_COLLECT_TEXT", challengeSingle.rewardCurrency1);
			
			infoBoxNotCompletedStuff.SetActive(false);
			infoBoxNotCompletedStatus.text = "";
			infoBoxNotCompletedReward.text = "";
		}
	}
}

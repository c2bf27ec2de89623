/*
 * Sends the main screen's top-row button clicks to their screens by setting
 * GlobalGameStateManager.stateMessage, and refreshes the challenges attention marker each time the
 * row is enabled.
 */
using ixreLia.UI;
using UnityEngine;

public class TopRowActions : MonoBehaviour
{
	public GUIButton2D challengesButton;
    public GameObject challengesAttn;
    public GUIButton2D monstropadiaButton;
    public GUIButton2D craftingButton;
    public GUIButton2D inventoryButton;

    public void ChallengesClick(ITouchable sender, TouchAndMouse touch)
    {
        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowChallengesScreen;
    }

    public void MonstropediaClick(ITouchable sender, TouchAndMouse touch)
    {
        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowMonstropediaScreen;
    }

    public void CraftingClick(ITouchable sender, TouchAndMouse touch)
    {
        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowCraftingScreen;
    }
    
    
    public void InventoryClick(ITouchable sender, TouchAndMouse touch)
    {
        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowInventoryScreen;
    }

    public void OnEnable()
    {
        // The marker is recomputed only on enable, so changes while the row stays active appear
        // the next time it is enabled.
        challengesAttn.SetActive(ChallengesManager.instance.HasCompletedChallenges() || ChallengesManager.instance.HasNewChallenges());
    }
}

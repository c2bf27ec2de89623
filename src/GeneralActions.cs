/*
 * Handles back navigation for the menu and starts the menu music when the object starts. A back
 * button click always calls GoBack on the current state. The Escape key goes through checks
 * instead. Nothing happens while the Facebook screen is visible. While the loading screen is
 * visible, the key can only hide that screen. Otherwise an open dialog handles the key first, and
 * GoBack runs only when no dialog took it.
 */
using UnityEngine;
using UnityEngine.UI;
using ixreLia.Internal;
using ixreLia.Audio;
using ixreLia.UI;

public class GeneralActions : MonoBehaviour
{

    #region visual controls actions

    //back click
    public void BackClick(ITouchable sender, TouchAndMouse touch)
    {
        //perform state back transition action
        GlobalGameStateManager.instance.stateMachine.State.GoBack(GlobalGameStateManager.instance);
    }

    #endregion

    /// <summary>
    /// Start this instance.
    /// </summary>
    //start
    void Start()
    {
        // Expects an AudioPlayer on the same GameObject, and skips PlaySound when the menu music
        // is already playing.
        AudioPlayer _audioPlayer = GetComponent<AudioPlayer>();
        if (!_audioPlayer.IsPlaying("MenuMusic"))
        {
            _audioPlayer.PlaySound("MenuMusic");
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    //update
    void Update()
    {
        // The key is ignored while the screen blocker overlay is active.
        if(Input.GetKeyUp(KeyCode.Escape) && !ScreenBlockerOverlayController.isScreenBlocked)
        {
            ManageBackButton();
        }
    }

    void ManageBackButton()
    {
        //if facebook screen not visible
        if (FacebookManager.instance.visible == false)
        {
            //if loading screen not visible
            if (LoadingScreenManager.instance.visible == false)
            {
                //handle user back action
                if(!DialogsManager.instance.HandleBackAction())
                     GlobalGameStateManager.instance.stateMachine.State.GoBack(GlobalGameStateManager.instance);
            }
            else
            {
                StateMachine.State<GlobalGameStateManager> stateToChange = null;

                if (AllPersistentInfo.supportsAR || AllPersistentInfo.supportsNetwork)
                    stateToChange = MenuStates.i.fightTypeSelect;
                else
                    stateToChange = MenuStates.i.main; //temporary

                // The loading screen is hidden only on the title state or the fight selection
                // state; ignoreState is passed as true.
                if (GlobalGameStateManager.instance.stateMachine.State == MenuStates.i.title || GlobalGameStateManager.instance.stateMachine.State == stateToChange)
                {
                    LoadingScreenManager.instance.HideLoadingScreen(ignoreState: true);
                }
            }
        }
    }



} //class

/*
 * Handles pausing or leaving a fight from the Escape key, a pause button, the screen-blocker
 * overlay and loss of app focus. While the fight is running, these paths open one pause dialog
 * that freezes Time.timeScale and either quits to a menu or resumes. After the fight has ended,
 * the back action goes straight to the loading screen and the next menu. _dialog holds the open
 * dialog, so only one exists at a time, and both its callbacks clear it and restore the earlier
 * time scale. The focus event is subscribed in Start and removed in OnDestroy, where any open
 * dialog is also cancelled.
 */
using ixreLia.Internal;
using ixreLia.UI;
using UnityEngine;

public class FightBackButtonHandler : MonoBehaviour
{
    public FightManager fightManager;

    private IDialog _dialog;
    /// <summary>
    /// Blocker state from the previous frame, compared in LateUpdate.
    /// </summary>
    private bool _wasScreenBlocked;

    /// <summary>
    /// One key is picked per pause dialog; Random.Range with int bounds excludes the upper bound,
    /// giving indexes 0 to 5.
    /// </summary>
    static string[] allTips = new string[]{"TIP1", "TIP2", "TIP3", "TIP4", "TIP5", "TIP6"};

    public void PauseClick(ITouchable sender, TouchAndMouse touch)
    {
        ManageBackButton();
    }

    private void PauseGame()
    {
        if (_dialog == null)
        {
            // The previous scale is captured, so resuming restores whatever was active rather than
            // assuming 1.
            var prevTimeScale = Time.timeScale;
            Time.timeScale = 0;

            // Fixed when the dialog opens: the quit callback passes this value even if turns
            // advance while the dialog is up.
            bool leavingTooEarly = fightManager.whichTurnX2 <= 2;

            // The first callback quits the fight and picks the next screen; the second resumes.
            // Both clear _dialog so a later pause can open a new one.
            _dialog = DialogsManager.instance.ShowDialog(
                () =>
                {
                    _dialog = null;
                    Time.timeScale = prevTimeScale;
                    fightManager.OnQuitFightInTheMiddle(leavingTooEarly);

                    LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING"), null);
                    // Fight-type select when AR or network is supported, otherwise the main
                    // screen; ManageBackButton uses the same rule.
                    if (AllPersistentInfo.supportsAR || AllPersistentInfo.supportsNetwork)
                    {
                        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightTypeSelectScreen;
                    }
                    else
                    {
                        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowMainScreen;
                    }

                    return true;
                },
                () =>
                {
                    _dialog = null;
                    Time.timeScale = prevTimeScale;
                    return true;
                },
                VisualItemsLoader.LoadIcon("pause"),
                ixreLia.UI.TranslationManager.instance.GetTranslationString("DIALOG_PAUSE_CAPTION"),
                ixreLia.UI.TranslationManager.instance.GetTranslationString(allTips[Random.Range(0, allTips.Length)]),
                string.Empty,
                leavingTooEarly
                    && FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1)
                    && FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight2)
                    ? TranslationManager.instance.GetTranslationString("LEAVING_TOO_EARLY")
                    : string.Empty,
                FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress,
                                     TutorialManager.TutorialStates.Fight1) &&
                FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress,
                                     TutorialManager.TutorialStates.Fight2)
                    ? TranslationManager.instance.GetTranslationString("LEAVE")
                    : string.Empty,
                TranslationManager.instance.GetTranslationString("CONTINUE_FIGHT"),
                7.15f,
                actionOnBackgroundAndBackButton: DialogsManager.BackButtonAndBackgroundAction.onAction);
        }
    }

    private void Update()
    {
        // Escape is ignored while the blocker overlay is up; LateUpdate handles that state.
        if (Input.GetKeyUp(KeyCode.Escape) && !ScreenBlockerOverlayController.isScreenBlocked)
        {
            ManageBackButton();
        }
    }

    private void LateUpdate()
    {
        // Skipped only when the screen was already blocked last frame and a dialog is open.
        // HandleBackAction is evaluated only after the blocker, Facebook and loading-screen checks
        // pass.
        if (!_wasScreenBlocked || _dialog == null)
        {
            if (ScreenBlockerOverlayController.isScreenBlocked
                && !FacebookManager.instance.visible
                && !LoadingScreenManager.instance.visible
                && !DialogsManager.instance.HandleBackAction()
                && fightManager != null
                && fightManager.fightSubState != FightManager.FightStateEnum.Ended)
            {
                PauseGame();
            }
        }

        // Updated after the check, so the next frame compares against this one.
        _wasScreenBlocked = ScreenBlockerOverlayController.isScreenBlocked;
    }

    private void ManageBackButton()
    {
        // Open dialogs get the back action first; only when none consumes it does the fight pause
        // or, once ended, leave.
        if (!FacebookManager.instance.visible && !LoadingScreenManager.instance.visible && !DialogsManager.instance.HandleBackAction())
        {
            if (fightManager != null && fightManager.fightSubState != FightManager.FightStateEnum.Ended)
            {
                PauseGame();
            }
            else
            {
                LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING"), null);

                if (AllPersistentInfo.supportsAR || AllPersistentInfo.supportsNetwork)
                {
                    GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightTypeSelectScreen;
                }
                else
                {
                    GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowMainScreen;
                }
            }
        }
    }

    /// <summary>
    /// activated false means focus was lost or the app paused; a running fight is then paused.
    /// </summary>
    private void OnApplicationFocusOrUnpause(bool activated)
    {
        if (!activated
            && fightManager != null
            && fightManager.fightSubState != FightManager.FightStateEnum.Ended)
        {
            PauseGame();
        }
    }

    private void Start()
    {
        // Removing before adding leaves exactly one subscription.
        evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= OnApplicationFocusOrUnpause;
        evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause += OnApplicationFocusOrUnpause;
    }

    private void OnDestroy()
    {
        evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= OnApplicationFocusOrUnpause;

        // If the object is destroyed with the pause dialog still open, the dialog is hidden and
        // its onCancel callback is invoked directly.
        if (_dialog != null)
        {
            DialogsManager.instance.HideDialog(_dialog);
            _dialog.onCancel();
        }
    }
}

/*
 * Shows and hides the GPS dialogs as the location service status changes, holding one handle each
 * for a failure dialog and a progress dialog in static fields. A Stopped or Failed status closes
 * the progress dialog and opens the failure dialog. Any other status that is not Running closes
 * the failure dialog and opens the progress dialog, after a 15 second wait when the service had
 * been Running. A Running status closes the progress dialog. Both dialogs' buttons return the game
 * to the fight type selection screen and clear their own handle.
 */
using UnityEngine;

using ixreLia.Internal;
using ixreLia.UI;

public static class GPSStatusHandler
{
    /// <summary>
    /// Null when no failure dialog is shown; it is checked before showing one, so repeated Stopped
    /// or Failed statuses do not stack dialogs.
    /// </summary>
    static IDialog _gpsFailDialog;

    static IDialog _progressDialog;

    /// <summary>
    /// Starts as Stopped, so the first status received is compared against Stopped when choosing
    /// whether to delay.
    /// </summary>
    private static GPSWrapper.UnifiedLocationServiceStatus _currLocationStatus = GPSWrapper.UnifiedLocationServiceStatus.Stopped;

    /// <summary>
    /// The delayed progress-dialog display runs on the evriniaManagerMonoBehaviour instance,
    /// because a static class cannot start coroutines itself.
    /// </summary>
    private static Coroutine _coroutine = null;

    static void ShowProgressDialog()
    {
        // The handle is overwritten without a check, so callers show this only when
        // _progressDialog is null.
        _progressDialog = DialogsManager.instance.ShowDialog(
                () => { GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightTypeSelectScreen; _progressDialog = null; return true; },
                null,
                VisualItemsLoader.LoadIcon("compass"),
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_INIT_TITLE"),
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_INIT_SUBTITLE"),
                string.Empty,
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_INIT_TEXT"),
                TranslationManager.instance.GetTranslationString("BACK"),
                string.Empty);

    }

    public static void GPSStatusChanged(GPSWrapper.UnifiedLocationServiceStatus status)
    {
        // Cancels any pending delayed display, so the newest status wins: Running, then
        // Initializing, then Running again within 15 seconds never shows the progress dialog.
        if(_coroutine != null)
        {
            evriniaManagerMonoBehaviour.instance.StopCoroutine(_coroutine);
            _coroutine = null;
        }

        // The previous status decides whether the progress dialog waits: it waits only when
        // leaving Running.
        GPSWrapper.UnifiedLocationServiceStatus prevStatus = _currLocationStatus;
        
        _currLocationStatus = status;

        if (_currLocationStatus == GPSWrapper.UnifiedLocationServiceStatus.Stopped || _currLocationStatus == GPSWrapper.UnifiedLocationServiceStatus.Failed)
        {
            if (_progressDialog != null)
            {
                DialogsManager.instance.HideDialog(_progressDialog);
                _progressDialog = null;
            }
            
            if (_gpsFailDialog == null)
                _gpsFailDialog = DialogsManager.instance.ShowDialog(
                () => { GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightTypeSelectScreen; _gpsFailDialog = null; return true; },
                null,
                VisualItemsLoader.LoadIcon("error"),
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_DISABLED_TITLE"),
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_DISABLED_SUBTITLE"),
                string.Empty,
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_DISABLED_TEXT"),
                TranslationManager.instance.GetTranslationString("OK"),
                string.Empty);

        }
        else
        {
            if (_gpsFailDialog != null)
            {
                DialogsManager.instance.HideDialog(_gpsFailDialog);
                _gpsFailDialog = null;
            }

            if (_currLocationStatus != GPSWrapper.UnifiedLocationServiceStatus.Running)
            {
                if (_progressDialog == null)
                {
                    if (prevStatus == GPSWrapper.UnifiedLocationServiceStatus.Running)
                    {
                        int delay = 1;
                        delay = 15;
                        _coroutine = evriniaManagerMonoBehaviour.instance.StartCoroutine(ExecuteAfterDelay(delay, () => ShowProgressDialog()));
                    }
                    else
                    {
                        ShowProgressDialog();
                    }
                }
                else
                {
                    /* do nothing */
                }
            }
            else if (_progressDialog != null)
            {
                DialogsManager.instance.HideDialog(_progressDialog);
                _progressDialog = null;
            }

        }

    }

    /// <summary>
    /// If the coroutine is stopped during the wait, the callback never runs.
    /// </summary>
    private static System.Collections.IEnumerator ExecuteAfterDelay(float delayInSeconds, System.Action whatToExecute)
    {
        yield return new WaitForSeconds(delayInSeconds);
        whatToExecute();
    }
} 

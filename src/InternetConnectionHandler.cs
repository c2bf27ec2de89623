/*
 * Shows one shared no-internet dialog and dismisses it when connectivity returns. HandleNoInternet
 * opens the dialog unless one is already showing, may start a connectivity check, and stores a
 * callback. On any state other than connected, OnInternetConnectionStatusChanged calls
 * HandleNoInternet. On reconnection it hides the dialog and runs the stored callback once. The two
 * static fields hold this shared state, and the dialog's button handler clears them.
 */
using UnityEngine;

using ixreLia;
using Newtonsoft.Json;


public class InternetConnectionHandler {

    [JsonIgnore]
    static IDialog _internetDialog = null;

    [JsonIgnore]
    static System.Action _whenInternetConnected = null;


    public enum HandleNoInternetType {
        PersistentCheck,
        OnActionCheck,
        AfterFightCheck
    }

    /// <summary>
    /// AfterFightCheck replaces any dialog already shown, so its button leads out of the fight. The
    /// other types leave an open dialog and its stored callback untouched and discard the new
    /// callback.
    /// </summary>
    public static void HandleNoInternet( HandleNoInternetType checkType, System.Action whenInternetConnected = null ) {
        if ( checkType == HandleNoInternetType.AfterFightCheck &&
             _internetDialog != null ) {
            DialogsManager.instance.HideDialog( _internetDialog );
            _internetDialog = null;
        }

        if ( _internetDialog == null ) {
            _whenInternetConnected = whenInternetConnected;

            // PersistentCheck comes from the status-change handler, which already reports a new
            // state, so only the other types start a fresh connectivity check.
            if ( checkType != HandleNoInternetType.PersistentCheck ) {
                ixreLia.Internal.evriniaManagerMonoBehaviour.instance.StartCoroutine( InternetConnectivityManager.instance.CheckConnectionState() );
            }

            string buttonName;
            // Button label rules: QUIT when user data is NotAvailable, otherwise TO_MENU after a
            // fight and OK in other cases; for example, AfterFightCheck with data present gives
            // TO_MENU.
            if ( AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.NotAvailable ) {
                buttonName = "QUIT";
            }
            else {
                if ( checkType == HandleNoInternetType.AfterFightCheck ) {
                    buttonName = "TO_MENU";
                }
                else {
                    buttonName = "OK";
                }
            }

            // The button handler clears the shared state so a later call can show a new dialog.
            // After a fight it shows loading and requests fight-type selection if AR or network is
            // supported, otherwise main. With no user data it quits.
            _internetDialog = DialogsManager.instance.ShowDialog( ()=>{
                _internetDialog = null;
                _whenInternetConnected = null;
                if ( checkType == HandleNoInternetType.AfterFightCheck ) {
                    LoadingScreenManager.instance.ShowLoadingScreen( ixreLia.UI.TranslationManager.instance.GetTranslationString( "LOADING" ), null );
                    if ( AllPersistentInfo.supportsAR || AllPersistentInfo.supportsNetwork ) {
                        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightTypeSelectScreen;
                    }
                    else {
                        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowMainScreen;
                    }
                }

                if ( AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.NotAvailable ) {
                    MenuStates.QuitGame();
                }

                return true;
            }, null, VisualItemsLoader.LoadIcon( "error" ),
                ixreLia.UI.TranslationManager.instance.GetTranslationString( "DIALOG_NO_INTERNET_TITLE" ),
                ixreLia.UI.TranslationManager.instance.GetTranslationString( "DIALOG_NO_INTERNET_SUBTITLE" ), string.Empty, 
                ixreLia.UI.TranslationManager.instance.GetTranslationString( "DIALOG_NO_INTERNET_TEXT" ), 
                ixreLia.UI.TranslationManager.instance.GetTranslationString( buttonName ), string.Empty, 7.15f, null, false, 1f, 
                DialogsManager.BackButtonAndBackgroundAction.onCancel, true );
        }
    }

    public static void OnInternetConnectionStatusChanged( ConnectionState state ) {
        if ( state != ConnectionState.Connected ) {
            HandleNoInternet( HandleNoInternetType.PersistentCheck );
        }
        else {
            // Acts only when a dialog is showing. The callback runs after the dialog is hidden and
            // is then cleared, so it runs once.
            if ( _internetDialog != null ) {
                DialogsManager.instance.HideDialog( _internetDialog );
                _internetDialog = null;
            
                if ( _whenInternetConnected != null ) {
                    _whenInternetConnected();
                    _whenInternetConnected = null;
                }
            }
        }
    }
}

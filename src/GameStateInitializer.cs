/*
 * Runs startup setup when this object wakes. It runs two Android checks on the app and asks the
 * app to quit if either fails, then keeps the screen awake for as long as this object exists.
 * While the global state machine is still in its initial state, it also starts analytics, the
 * loading screen, the persistent data load and Facebook setup. It then requests the title screen
 * and fills shared notification and popup texts from translations.
 */
using UnityEngine;

public class GameStateInitializer : MonoBehaviour {

	public TextureFont textureFont1;
	public TextureFont textureFont2;
	public TextureFont textureFont3;
	public TextureFont textureFont4;

    public Texture2D cursorTexture;

    public void Awake() {
        bool dataNotVerified = !ixreLia.Security.Android.CheckForIntegrity() || !ixreLia.Security.Android.CheckBundleId();

        if ( dataNotVerified ) {
            Application.Quit();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The initial-state guard limits this setup to before the machine's first transition, so
        // later Awake calls skip it.
        if ( GlobalGameStateManager.instance.stateMachine.State == MenuStates.i.initial ) {

            //gameAnalytics
            Instantiate( Resources.Load( "GameAnalytics/GameAnalytics" ) );

            LoadingScreenManager.instance.InitLoadingScreen();

            //start the actual loading
            ixreLia.Internal.evriniaManagerMonoBehaviour.instance.StartCoroutine( AllPersistentInfo.instance.LoadInfo( false ) );

            FacebookManager.instance.InitFacebookManager();

            // Nothing moves here; GlobalGameStateManager's per-frame Update polls the transition
            // guards, and they pick up this message.
            GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowTitleScreen;

            ixreLia.Notifications.Android.notificationTitle = ixreLia.UI.TranslationManager.instance.GetTranslationString( "GAME_TITLE_SHORT" );
            ixreLia.Popups.buttonOkText = ixreLia.UI.TranslationManager.instance.GetTranslationString( "OK" );
            ixreLia.Popups.buttonCancelText = ixreLia.UI.TranslationManager.instance.GetTranslationString( "CANCEL" );
        }
    }

    // Use this for initialization
    public void Start() {
    }

    public void OnDestroy() {
        // Restores the device's own sleep setting, undoing the never-sleep set in Awake.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }
}

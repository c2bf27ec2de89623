using UnityEngine;
using UnityEngine.UI;
using System;
using ixreLia.Internal;
using ixreLia.Audio;
using ixreLia.UI;
using GameAnalyticsSDK;
using ixreLia;

public class FightTypeSelectScreenActions : MonoBehaviour
{
    public bool hardcodedIP;

    static IDialog _dialog = null;

    private GPSWrapper.UnifiedLocationServiceStatus _currLocationStatus = GPSWrapper.UnifiedLocationServiceStatus.Stopped;

    #region visual controls actions

    private void IsActiveLocation(bool result)
    {
        if (result == false)
        {
            DialogsManager.instance.ShowDialog(
                () => { return true; },
                () => { ixreLia.Permissions.CrossPlatform.RequestPermission(ixreLia.Permissions.CrossPlatform.Permissions.ACCESS_FINE_LOCATION); return true; },
                VisualItemsLoader.LoadIcon("warning"),
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_CONSENT_TITLE"),
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_CONSENT_SUBTITLE"),
                string.Empty,
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_CONSENT_TEXT_AGAIN"),
                TranslationManager.instance.GetTranslationString("NO"),
                TranslationManager.instance.GetTranslationString("YES_LOCATION"));
        }
        else
        {
            bool isMockDetected = false;

#if UNITY_EDITOR
            isMockDetected = true;
#endif

            if (isMockDetected && MockLocationChecker.IsMockLocationsEnabled() && MockLocationChecker.IsMockLocationsRunning())
            {
                DialogsManager.instance.ShowDialog(
                () => { return true; },
                null,
                VisualItemsLoader.LoadIcon("error"),
                TranslationManager.instance.GetTranslationString("MOCK_LOCATION_TITLE"),
                TranslationManager.instance.GetTranslationString("MOCK_LOCATION_SUBTITLE"),
                string.Empty,
                TranslationManager.instance.GetTranslationString("MOCK_LOCATION_MESSAGE"),
                TranslationManager.instance.GetTranslationString("OK"),
                string.Empty);
            }
            else
            {
                TryShowScannerScreen();
            }
        }
    }

    public void SeekClick(ITouchable sender, TouchAndMouse touch)
    {
        if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
        {
            InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck);
        }
        else
        {
            IsActiveLocation(ixreLia.Permissions.CrossPlatform.IsPermissionGranted(ixreLia.Permissions.CrossPlatform.Permissions.ACCESS_FINE_LOCATION) != ixreLia.Permissions.BasePermissionsManager.Result.GRANTED && UnityEngine.Input.location.isEnabledByUser == true);
        }
    }

    public void TryShowScannerScreen()
    {
        //accept web editor's location
#if UNITY_WEBGL
        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowScannerScreen;
#else
        GPSWrapper.StartGPS();
        if (_currLocationStatus == GPSWrapper.UnifiedLocationServiceStatus.Failed)
        {
            if (_dialog == null)
                _dialog = DialogsManager.instance.ShowDialog(
                () => { _dialog = null; return true; },
                null,
                VisualItemsLoader.LoadIcon("error"),
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_DISABLED_TITLE"),
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_DISABLED_SUBTITLE"),
                string.Empty,
                TranslationManager.instance.GetTranslationString("DIALOG_GPS_DISABLED_TEXT"),
                TranslationManager.instance.GetTranslationString("OK"),
                string.Empty,
                7.15f,
                null,
                false,
                1f,
                DialogsManager.BackButtonAndBackgroundAction.onCancel,
                true);
        }
        else GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowScannerScreen;
#endif
    }

    public void QuickFightClick(ITouchable sender, TouchAndMouse touch)
    {
        if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
        {
            InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck);
        }
        else
        {
            ScannerScreenActions.chosenIndexInAllVisiblePlacesList = -1;
            MenuScreenToGameObjectLinker.instance.screenMonsterNameAndHP.GetComponent<MonsterNameAndHPActions>().CheckIfCanFightAndDoAction(InitQuickFight, PersistentDataStructures.FightType.RandomPlayer);
        }
    }

    private void InitQuickFight()
    {
        LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING_OPPONENT"));
        AllPersistentInfo.instance.fightType = PersistentDataStructures.FightType.RandomPlayer;
        float monsterProbability = 0.10f;

        if (AllPersistentInfo.supportsAR)
        {
            monsterProbability = 0.33f;
        }

        //check if new user
        int userMaxLevel = 0;
        foreach (PersistentDataStructures.OwnedMonster ownedMonster in AllPersistentInfo.instance.userOwnedMonsters_list)
        {
            if (ownedMonster.level > userMaxLevel)
            {
                userMaxLevel = ownedMonster.level;
            }
        }

        if (AllPersistentInfo.instance.userDiscoveredMonsters_list.Count <= 3 && userMaxLevel <= 2 && AllPersistentInfo.instance.userOwnedMonsters_list.Count <= 1)
        {
            monsterProbability = 0.50f;
        }

        if (UnityEngine.Random.Range(0f, 1f) <= monsterProbability && !AllPersistentInfo.instance.quitFromPreviousFight)
        {
            AllPersistentInfo.instance.chosenEnemyMonster = AllPersistentInfo.instance.GenerateRandomMonster(AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].level);
            GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightScreen;
        }
        else
        {
            AllPersistentInfo.instance.GetOpponentMonster(AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].level, (monster) =>
            {
                TransitionToFightOnLoadScreen(monster);

            }, false);
        }
    }

    public void NetworkFightClick(ITouchable sender, TouchAndMouse touch)
    {
    }

    private void TransitionToFightOnLoadScreen(PersistentDataStructures.OwnedMonster opponentMonster)
    {
        StateMachine.State<GlobalGameStateManager> stateToChange = null;

        if (AllPersistentInfo.supportsAR || AllPersistentInfo.supportsNetwork)
            stateToChange = MenuStates.i.fightTypeSelect;
        else
            stateToChange = MenuStates.i.main; //temporary

        if (GlobalGameStateManager.instance.stateMachine.State == stateToChange && LoadingScreenManager.instance.visible == true)
        {
            AllPersistentInfo.instance.chosenEnemyMonster = opponentMonster;
            GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightScreen;
        }
    }

    public void GPSStatusChanged(GPSWrapper.UnifiedLocationServiceStatus status)
    {
        _currLocationStatus = status;
        if (_currLocationStatus != GPSWrapper.UnifiedLocationServiceStatus.Failed && _currLocationStatus != GPSWrapper.UnifiedLocationServiceStatus.Stopped && _currLocationStatus != GPSWrapper.UnifiedLocationServiceStatus.Initializing && _dialog != null)
        {
            DialogsManager.instance.HideDialog(_dialog);
            DialogsManager.instance.HideDialog(_dialog);
            _dialog = null;
            _dialog = null;
        }
    }

    #endregion
    //on enter
    public void FightTypeSelectOnEnter(GlobalGameStateManager sender)
    {
        MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenFightTypeSelect.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenUserMonsterSelector.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);

        ixreLia.LocationSettings.CrossPlatform.IsActive((bool isActive) => { if (isActive) GPSWrapper.StartGPS(); });
        
        GPSWrapper.onGPSStatusChanged += GPSStatusChanged;

        if (LoadingScreenManager.instance.visible == true)
        {
            LoadingScreenManager.instance.HideLoadingScreen();
        }

        if (sender.stateMachine.PrevState == MenuStates.i.scanner)
        {
            //stop accel-uphills feature
            if (ixreLia.Motion.CrossPlatform.IsFullMotionSupported() || ixreLia.Motion.CrossPlatform.IsPartialMotionSupported())
                ixreLia.Motion.CrossPlatform.Stop();
        }

        if (!TutorialManager.instance.active && UnityEngine.FlagsHelper.IsSet(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight2) &&
            !AllPersistentInfo.instance.userInfo.ratedGPlay && AllPersistentInfo.instance.launchCount > 1 && sender.stateMachine.PrevState == MenuStates.i.fight &&
            AllPersistentInfo.instance.rateOffersCount < 2 && AllPersistentInfo.instance.rateWins > 0 && !AllPersistentInfo.instance.rateDoNotShowDialogThisSession &&
            InternetConnectivityManager.instance.currentState == ConnectionState.Connected)
        {
            DialogsManager.instance.ShowDialog(() => { GameAnalytics.NewDesignEvent("Social:StoreVote:NotVoted_" + (AllPersistentInfo.instance.rateOffersCount + 1).ToString("D2")); AllPersistentInfo.instance.rateOffersCount++; AllPersistentInfo.instance.rateWins = 0; AllPersistentInfo.instance.rateDoNotShowDialogThisSession = true; return true; },
            () =>
            {
                AllPersistentInfo.instance.rateNeedShowThankYou = -2;
                AllPersistentInfo.instance.rateOffersCount = 2;
                AllPersistentInfo.instance.rateWins = 0;
                AllPersistentInfo.instance.SetRated(-2, s =>
                    {
                        GameAnalytics.NewDesignEvent("Social:StoreVote:Voted_" + (AllPersistentInfo.instance.rateOffersCount + 1).ToString("D2"));

                        if (ixreLia.Popups.ShowMarketplaceReview())
                            AllPersistentInfo.instance.ShowRateThankYouDialog();
                    });
                return true;
            },
            VisualItemsLoader.LoadIcon("stars"),
            TranslationManager.instance.GetTranslationString("DIALOG_RATE_TITLE"),
            TranslationManager.instance.GetTranslationStringFormated("DIALOG_RATE_SUBTITLE", "<img>Icons/star</img>"),
            string.Empty,
            string.Empty,
            TranslationManager.instance.GetTranslationString("LATER"),
            TranslationManager.instance.GetTranslationString("DIALOG_RATE_BUTTON_RATE_SIMPLE"));
        }
    }

    //on exit
    public void FightTypeSelectOnExit(GlobalGameStateManager sender)
    {
        MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenFightTypeSelect.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenUserMonsterSelector.GetComponent<UserMonsterSelectorActions>().HideList();
        MenuScreenToGameObjectLinker.instance.screenUserMonsterSelector.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);
        GPSWrapper.onGPSStatusChanged -= GPSStatusChanged;
        GPSWrapper.StopGPS();
    }
}

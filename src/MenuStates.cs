/*
 * Builds the states of a game-wide state machine driven by GlobalGameStateManager and keeps them
 * on a single shared MenuStates reached through i. Each state getter creates its state once, on
 * first access, and caches it. Most states send enter and exit to a screen component found through
 * MenuScreenToGameObjectLinker, share an empty update, and carry a fourth callback that sets the
 * manager's stateMessage to another screen or quits the game. The fight state loads FightScene if
 * needed, waits for it, picks a random enemy when none is chosen, and then starts the fight;
 * leaving it tears the fight down and loads MenuScene. Because states are cached, comparing them
 * by reference, as manageMonster does, only works with states taken from the same instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using StateMachine;
using RestSharp;
using System;
using PersistentDataStructures;
using ixreLia.UI;
using ixreLia.Internal;

public class MenuStates {

#region generalFunctions
	
	public GameObject storage;
		
	/// <summary>
	/// Turns off running in the background, then asks the application to quit; the title state's
	/// fourth callback calls it.
	/// </summary>
	public static void QuitGame() {
		Debug.Log("Quit");
		Application.runInBackground = false;
		Application.Quit();
	}
	
	/// <summary>
	/// Coroutine that waits for asyncOp to finish when one is given, then one more frame, then runs
	/// doAfter. With a null asyncOp only the single frame wait remains, which is the case
	/// StartFight uses when FightScene is already loaded.
	/// </summary>
	IEnumerator WaitUntilAsyncOperationIsDone(AsyncOperation asyncOp, Action doAfter) {
		if (asyncOp != null)
		{
			yield return asyncOp;
		}
		
		// Runs after the load completes as well as when there is nothing to load, so doAfter never
		// runs in the same frame the coroutine started.
		yield return null;
		
		if (doAfter != null)
		{
			doAfter();
		}
	}
#endregion
		
#region singletonStuff
	
	/// <summary>
	/// Filled lazily by i on first access; the class has an implicit public constructor, so
	/// instances made elsewhere would hold their own separate states.
	/// </summary>
	static MenuStates _instance = null;
	
	public static MenuStates i {
		
		get {
			if (_instance == null) {
				_instance = new MenuStates();
			}
			
			return _instance;
		}		
	}
#endregion
	
#region states	
	/// <summary>
	/// Build is called throughout with enter, update, exit, a fourth callback and a state name, in
	/// that order; this state and reloadingData pass null for all four callbacks.
	/// </summary>
	StateMachine.State<GlobalGameStateManager> _initial;
	public StateMachine.State<GlobalGameStateManager> initial {
		get { 
			if (_initial == null)
				_initial = StateMachine.State<GlobalGameStateManager>.Build(null, null, null, null, "initial");	
			
			return _initial;
		}		
	}
	
	StateMachine.State<GlobalGameStateManager> _reloadingData;
	public StateMachine.State<GlobalGameStateManager> reloadingData {
		get { 
			if (_reloadingData == null)
				_reloadingData = StateMachine.State<GlobalGameStateManager>.Build(null, null, null, null,"reloadingData");	
			
			return _reloadingData;
		}		
	}
	
	/// <summary>
	/// Uses only the logging enter and exit handlers below, with no screen attached.
	/// </summary>
	StateMachine.State<GlobalGameStateManager> _initialLoading;
    public StateMachine.State<GlobalGameStateManager> initialLoading {
        get
        {
            if (_initialLoading == null)
                _initialLoading = StateMachine.State<GlobalGameStateManager>.Build(GeneralOnEnter, GeneralOnUpdate, GeneralOnExit, null, "initialLoading");

            return _initialLoading;
        }
    }

    StateMachine.State<GlobalGameStateManager> _title;
    public StateMachine.State<GlobalGameStateManager> title
    {
        get
        {
            // The lambdas look up the screen component at call time, not at build time, so the
            // title screen object must exist in the loaded scene whenever this state is entered or
            // left. The fourth callback quits instead of setting a stateMessage.
            if (_title == null)
                _title = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenTitle.GetComponent<TitleScreenActions>().TitleOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenTitle.GetComponent<TitleScreenActions>().TitleOnExit(sender),
                    sender => QuitGame(),
                    "titleScreenState");

            return _title;
        }
    }

    StateMachine.State<GlobalGameStateManager> _main; 
    public StateMachine.State<GlobalGameStateManager> main
    {
        get {
            // The fourth callback points main back to the title screen.
            if (_main == null) 
                _main = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenMain.GetComponent<MainScreenActions>().MainOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenMain.GetComponent<MainScreenActions>().MainOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowTitleScreen,
                    "mainScreenState");	
            
            return _main;
        }		
    }

    StateMachine.State<GlobalGameStateManager> _challenges;
    public StateMachine.State<GlobalGameStateManager> challenges
    {
        get
        {
            if (_challenges == null)
                _challenges = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenChallenges.GetComponent<ChallengesScreenActions>().ChallengesOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenChallenges.GetComponent<ChallengesScreenActions>().ChallengesOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowMainScreen,
                    "challengesScreenState");	
            
            return _challenges;
        }		
    }
    
    StateMachine.State<GlobalGameStateManager> _monstropedia;
    public StateMachine.State<GlobalGameStateManager> monstropedia
    {
        get
        {
            if (_monstropedia == null)
                _monstropedia = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenMonstropedia.GetComponent<MonstropediaScreenActions>().MonstropediaOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenMonstropedia.GetComponent<MonstropediaScreenActions>().MonstropediaOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowMainScreen,
                    "monstropediaScreenState");	
            
            return _monstropedia;
        }		
    }

    StateMachine.State<GlobalGameStateManager> _crafting;
    public StateMachine.State<GlobalGameStateManager> crafting
    {
        get
        {
            if (_crafting == null)
                _crafting = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenCrafting.GetComponent<CraftingScreenActions>().CraftingOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenCrafting.GetComponent<CraftingScreenActions>().CraftingOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowMainScreen,
                    "craftingScreenState");	
            
            return _crafting;
        }		
    }

    StateMachine.State<GlobalGameStateManager> _inventory;
    public StateMachine.State<GlobalGameStateManager> inventory
    {
        get
        {
            if (_inventory == null)
                _inventory = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenInventory.GetComponent<InventoryScreenActions>().InventoryOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenInventory.GetComponent<InventoryScreenActions>().InventoryOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowMainScreen,
                    "inventoryScreenState");	
            
            return _inventory;
        }		
    }

    StateMachine.State<GlobalGameStateManager> _scanner;

    public StateMachine.State<GlobalGameStateManager> scanner
    {
        get
        {
            // Unlike most screens, the fourth callback here targets the fight type selection
            // screen rather than the main screen.
            if (_scanner == null)
                _scanner = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenScanner.GetComponent<ScannerScreenActions>().ScannerOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenScanner.GetComponent<ScannerScreenActions>().ScannerOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowFightTypeSelectScreen,
                    "scannerScreenState");
            
            return _scanner;
        }		
    }
    
    StateMachine.State<GlobalGameStateManager> _camera;

    public StateMachine.State<GlobalGameStateManager> camera
    {
        get
        {
            // The fourth callback leads from the camera screen to the scanner screen.
            if (_camera == null)
                _camera = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenCamera.GetComponent<CameraScreenActions>().CameraOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenCamera.GetComponent<CameraScreenActions>().CameraOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowScannerScreen,
                    "cameraScreenState");	
            
            return _camera;
        }		
    }

    StateMachine.State<GlobalGameStateManager> _fight;

    public StateMachine.State<GlobalGameStateManager> fight
    {
        get
        {
            if (_fight == null)
                _fight = StateMachine.State<GlobalGameStateManager>.Build(
                    FightOnEnter,
                    GeneralOnUpdate,
                    FightOnExit,
                    obj =>
                    {
                        // The fourth callback picks its target when it runs: with AR or network
                        // support it goes to fight type selection, otherwise straight to the main
                        // screen.
                        if (AllPersistentInfo.supportsAR || AllPersistentInfo.supportsNetwork) {
                            obj.stateMessage = TStateMessage.ShowFightTypeSelectScreen;
                        } else {
                            obj.stateMessage = TStateMessage.ShowMainScreen;
                        }
                    },
                    "fightScreenState");	
            
            return _fight;
        }		
    }

    StateMachine.State<GlobalGameStateManager> _tutorialSelectMonster;

    public StateMachine.State<GlobalGameStateManager> tutorialSelectMonster
    {
        get
        {
            if (_tutorialSelectMonster == null)
                _tutorialSelectMonster = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenTutorialSelectMonster.GetComponent<TutorialSelectMonsterScreenActions>().TutorialSelectMonsterOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenTutorialSelectMonster.GetComponent<TutorialSelectMonsterScreenActions>().TutorialSelectMonsterOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowTitleScreen,
                    "tutorialSelectMonsterState");	
            
            return _tutorialSelectMonster;
        }		
    }

    StateMachine.State<GlobalGameStateManager> _fightTypeSelect;

    public StateMachine.State<GlobalGameStateManager> fightTypeSelect
    {
        get
        {
            if (_fightTypeSelect == null)
                _fightTypeSelect = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenFightTypeSelect.GetComponent<FightTypeSelectScreenActions>().FightTypeSelectOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenFightTypeSelect.GetComponent<FightTypeSelectScreenActions>().FightTypeSelectOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowMainScreen,
                    "fightTypeSelectScreenState");
            
            return _fightTypeSelect;
        }		
    }

    StateMachine.State<GlobalGameStateManager> _manageMonster;
    
    public StateMachine.State<GlobalGameStateManager> manageMonster
    {
        get
        {
            if (_manageMonster == null)
            {
                // Captured by both the enter and the fourth callback, and since Build runs once
                // this one variable lives as long as the cached state. It starts null, which makes
                // the fourth callback choose the main screen.
                StateMachine.State<GlobalGameStateManager> prevState = null;
                _manageMonster = StateMachine.State<GlobalGameStateManager>.Build(
                   sender => {
                        // Arriving from monstropedia or main records that state; arriving from
                        // monsterInfo counts as monstropedia; from any other state prevState keeps
                        // its earlier value. For example main, then manageMonster, then
                        // manageMonsterAbilities, then back to manageMonster leaves prevState as
                        // main, so the fourth callback sets ShowMainScreen. Comparing with
                        // monsterInfo builds that state if it does not exist yet.
                        if (sender.stateMachine.PrevState == monstropedia || sender.stateMachine.PrevState == main )
                            prevState = sender.stateMachine.PrevState;
                        else if (sender.stateMachine.PrevState == monsterInfo)
                            prevState = monstropedia;
                        
                        MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().ManageMonsterOnEnter(sender);
                    },
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().ManageMonsterOnExit(sender),
                    obj => 
                    {
                        if (prevState == monstropedia)
                            obj.stateMessage = TStateMessage.ShowMonstropediaScreen;
                        else
                            obj.stateMessage = TStateMessage.ShowMainScreen;
                    },
                    "manageMonsterScreenState");
            }
            return _manageMonster;
        }		
    }
    
	StateMachine.State<GlobalGameStateManager> _monsterInfo;
    
    public StateMachine.State<GlobalGameStateManager> monsterInfo
    {
        get
        {
            if (_monsterInfo == null)
            {
                // Shares the ManageMonsterScreenActions enter and exit with manageMonster; only
                // the name and the fourth callback, which always targets monstropedia, tell them
                // apart.
                _monsterInfo = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().ManageMonsterOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenManageMonster.GetComponent<ManageMonsterScreenActions>().ManageMonsterOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowMonstropediaScreen,
                    "monsterInfoScreenState");
            }
            return _monsterInfo;
        }		
    }
    

    StateMachine.State<GlobalGameStateManager> _manageMonsterAbilities;
    
    public StateMachine.State<GlobalGameStateManager> manageMonsterAbilities
    {
        get
        {
            if (_manageMonsterAbilities == null)
            {
                // The fourth callback returns to the manage monster screen, whose own callback
                // then relies on the prevState recorded earlier.
                _manageMonsterAbilities = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenManageMonsterAbilities.GetComponent<ManageMonsterAbilitiesScreenActions>().ManageMonsterAbilitiesOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenManageMonsterAbilities.GetComponent<ManageMonsterAbilitiesScreenActions>().ManageMonsterAbilitiesOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowManageMonsterScreen,
                    "manageMonsterAbilitiesScreenState");
            }
            return _manageMonsterAbilities;
        }		
    }
    
    StateMachine.State<GlobalGameStateManager> _accountInfo;
    public StateMachine.State<GlobalGameStateManager> accountInfo
    {
        get
        {
            if (_accountInfo == null)
            {
                // Screen enter and exit come from ManageAccountInfoScreenActions; the fourth
                // callback targets the main screen.
                _accountInfo = StateMachine.State<GlobalGameStateManager>.Build(
                    sender => MenuScreenToGameObjectLinker.instance.screenAccountInfo.GetComponent<ManageAccountInfoScreenActions>().AccountInfoOnEnter(sender),
                    GeneralOnUpdate,
                    sender => MenuScreenToGameObjectLinker.instance.screenAccountInfo.GetComponent<ManageAccountInfoScreenActions>().AccountInfoOnExit(sender),
                    obj => obj.stateMessage = TStateMessage.ShowMainScreen,
                    "accountInfoScreenState");
            }
            return _accountInfo;
        }			
    }
    

#endregion
    
    
#region onStateActions  
    
    
    
	/// <summary>
	/// When user data is not up to date, StartFight is handed to the loading screen manager along
	/// with a translated message instead of being called here; otherwise the fight starts at once.
	/// </summary>
	void FightOnEnter(GlobalGameStateManager sender) {
        
	    if (AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.UpToDate) {
			
            LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING_DATA_FROM_SERVER"), StartFight);
	    } 
		else {
			
			StartFight();
		}
	    	
	}
	
	/// <summary>
	/// Loads FightScene only when it is not already the current level; the loading text depends on
	/// the fight type, with RandomPlayer showing the opponent message and every other type the
	/// general one.
	/// </summary>
	void StartFight() {
        AsyncOperation asyncLoad = null;
        if (Application.loadedLevelName != "FightScene") { 
		
		
            if (AllPersistentInfo.instance.fightType == FightType.RandomPlayer) {
		
                LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING_OPPONENT"), null);
			
            }
            else if (AllPersistentInfo.instance.fightType == FightType.GPSRandomSpot) {
			
                LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING"), null);

			
            }
            else if (AllPersistentInfo.instance.fightType == FightType.GPSPOISpot) {
			
                LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING"), null);
			
            }
            else {
			
                LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING"), null);	
			
            }

            // Starts the scene switch without blocking; asyncLoad stays null when FightScene was
            // already loaded, which the wait coroutine handles.
            asyncLoad = Application.LoadLevelAsync("FightScene");
        }
        		

            // MenuStates is not a MonoBehaviour, so the wait coroutine runs on the
            // evriniaManagerMonoBehaviour instance.
            evriniaManagerMonoBehaviour.instance.StartCoroutine(WaitUntilAsyncOperationIsDone(asyncLoad, () => {
               
                // With no chosen enemy a random one is made at the level of the player's current
                // monster. Random.Range with ints excludes its upper bound, so monsterID is 1 to
                // 32; for example monsterID 7 with a current monster of level 5 gives a level 5
                // enemy named "Mighty " plus allMonsters[7].name.
                if (AllPersistentInfo.instance.chosenEnemyMonster == null) {
                    int monsterID = UnityEngine.Random.Range(1, 33);
			
                    AllPersistentInfo.instance.chosenEnemyMonster = OwnedMonster.GetRandomStatsOwnedMonster(monsterID, AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].level, "Mighty " + AllPersistentInfo.instance.allMonsters[monsterID].name);
                    // Clears the scanner's place selection and forces the fight type to
                    // RandomPlayer, so the analytics dimension set just below records RandomPlayer
                    // for this fallback enemy.
                    ScannerScreenActions.chosenIndexInAllVisiblePlacesList = -1;
                    AllPersistentInfo.instance.fightType = FightType.RandomPlayer;
                }
                // The fight type is reported as the first custom analytics dimension for the
                // fight's duration; FightOnExit resets it to null.
                GameAnalyticsSDK.GameAnalytics.SetCustomDimension01(AllPersistentInfo.instance.fightType.ToString ());
                // Runs only after FightScene is loaded and one more frame has passed, so
                // FightScreenToGameObjectLinker and its FightManager must exist in that scene.
                FightScreenToGameObjectLinker.instance.gameObject.GetComponent<FightManager>().InitializeFight();
                
			
            }));
			
		
	}

	
	/// <summary>
	/// Clears the analytics dimension first, then, when the current level is not MenuScene, runs
	/// the 3D exit and fight unload before loading MenuScene, so both act on the fight objects
	/// before the scene change replaces them.
	/// </summary>
	void FightOnExit(GlobalGameStateManager sender) {

		
        GameAnalyticsSDK.GameAnalytics.SetCustomDimension01 (null);

        if (Application.loadedLevelName != "MenuScene") {
		
            FightScreenToGameObjectLinker.instance.fight3D.GetComponent<Fight3DActions>().Fight3DOnExit();
            FightScreenToGameObjectLinker.instance.gameObject.GetComponent<FightManager>().UnloadFight();

            Application.LoadLevel("MenuScene");			

        }

	}

    #region insignificantOnStateActions
    /// <summary>
    /// Logs the time and the name of the machine's current state, or a NULL marker when the manager
    /// has no state machine yet.
    /// </summary>
    void GeneralOnEnter(GlobalGameStateManager sender) {
        if (sender.stateMachine == null) {
            Debug.Log(Time.time + ": state ENTER [NULL]");
        }
        else {
            Debug.Log(Time.time + ": state ENTER [" + sender.stateMachine.State.ToString() + "]");
        }
    }
	
	/// <summary>
	/// Unlike GeneralOnEnter it does not check stateMachine, so the manager must already have a
	/// state machine when a state using it is left.
	/// </summary>
	void GeneralOnExit(GlobalGameStateManager sender) {
		Debug.Log(Time.time + ": state EXIT [" + sender.stateMachine.State.ToString() + "]");
	}
	
	/// <summary>
	/// Shared empty update for every state built with callbacks, since the screens do their
	/// per-frame work elsewhere or not at all.
	/// </summary>
	void GeneralOnUpdate(GlobalGameStateManager sender) {
	}
    #endregion
	
#endregion
		
}

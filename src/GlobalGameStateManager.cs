/*
 * Holds one persistent menu state machine and drives it from a message that other code sets. The
 * instance accessor finds or creates the manager on a root object that survives scene loads. Awake
 * builds the machine in the initial state and registers the allowed screen-to-screen transitions.
 * Each transition is guarded by a check on the current message, and some also check the user data
 * status. Update steps the machine every frame, so setting stateMessage only requests a change; it
 * takes effect when a transition from the current state has a guard that accepts it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

using ixreLia;
using ixreLia.Internal;

using Newtonsoft.Json;

using GameStateMachine = StateMachine.StateMachine<GlobalGameStateManager>;
using Transition = StateMachine.Transition<GlobalGameStateManager>;

public class GlobalGameStateManager : MonoBehaviour {

    /// <summary>
    /// ReferenceEquals bypasses Unity's overloaded null check, so the lookup below runs only while
    /// this field itself is unassigned.
    /// </summary>
    static GlobalGameStateManager _instance = null;
    public static GlobalGameStateManager instance {
        get {
            if ( object.ReferenceEquals( null, _instance ) ) {
                // The leading slash limits the search to a root-level object with this name.
                GameObject _persistentManagers = GameObject.Find( "/Managers_persistent" );

                if ( _persistentManagers != null ) {
                    _instance = _persistentManagers.GetComponent<GlobalGameStateManager>();
                    // An existing root object is reused; the component is added only if that
                    // object lacks it.
                    if ( _instance == null ) {
                        _instance = _persistentManagers.AddComponent<GlobalGameStateManager>();
                    }
                }
                else {
                    _persistentManagers = new GameObject( "Managers_persistent" );
                    _instance = _persistentManagers.AddComponent<GlobalGameStateManager>();
                }

                // This runs in both branches, so the object and every component on it persist
                // across scene changes.
                GameObject.DontDestroyOnLoad( _persistentManagers );
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set in Awake; other code reads State, and the initializer runs its one-time setup only while
    /// State is initial.
    /// </summary>
    public GameStateMachine stateMachine {  
        get; 
        protected set;
    }

    /// <summary>
    /// The getter is private, so only the transition guards read the message. Nothing here clears
    /// it after a transition, so it keeps matching any guard that tests the same value.
    /// </summary>
    public TStateMessage stateMessage {
        private get;
        set;
    }

    void Awake() {
        // The machine starts in initial, the state the initializer tests to decide whether startup
        // work is still due.
        stateMachine = new GameStateMachine( this, MenuStates.i.initial );

        // Each transition fires from any of its listed source states when its guard returns true.
        // The any-state rules exclude their own target because the message is never cleared. For
        // example, after initial moves to title on ShowTitleScreen, the any-to-title rule skips
        // title, so the machine does not re-enter title.
        stateMachine.AddTransitions( new Transition[] {
            // Initial Transition
            Transition.From( MenuStates.i.initial )
                .To( MenuStates.i.title )
                .When( () => { return TStateMessage.ShowTitleScreen == stateMessage; } ),

            Transition.From( MenuStates.i.initial )
                .To( MenuStates.i.fight )
                .When( () => { return TStateMessage.ShowFightScreen == stateMessage; } ),
			
            Transition.FromAny().Except( MenuStates.i.reloadingData )
                .To( MenuStates.i.reloadingData )
                .When( () => { return TStateMessage.ReloadingData == stateMessage; } ),
            Transition.FromAny().Except( MenuStates.i.title )
                .To( MenuStates.i.title )
                .When( () => { return TStateMessage.ShowTitleScreen == stateMessage; } ),

            Transition.From( MenuStates.i.title ).To( MenuStates.i.tutorialSelectMonster )
                .When( () => {
                    // The tutorial also needs user data marked UpToDate; with any other data
                    // status the message is ignored and the machine stays on title.
                    return ( stateMessage == TStateMessage.ShowTutorialSelectMonsterScreen ) &&
                    ( AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.UpToDate );
                } ),

            Transition.From( MenuStates.i.title, MenuStates.i.tutorialSelectMonster, 
                MenuStates.i.challenges, MenuStates.i.monstropedia, MenuStates.i.crafting, MenuStates.i.inventory, 
                MenuStates.i.fightTypeSelect, MenuStates.i.manageMonster, MenuStates.i.monsterInfo, 
                MenuStates.i.manageMonsterAbilities, MenuStates.i.accountInfo, MenuStates.i.fight )
                .To( MenuStates.i.main )
                .When( () => {
                    // Main accepts any data status except NotAvailable, a weaker condition than
                    // the tutorial rule above, which needs UpToDate.
                    return ( stateMessage == TStateMessage.ShowMainScreen ) &&
                    ( AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.NotAvailable );
                } ),
			
            Transition.From( MenuStates.i.main, MenuStates.i.monstropedia, MenuStates.i.crafting, MenuStates.i.inventory, 
                MenuStates.i.manageMonster, MenuStates.i.monsterInfo, MenuStates.i.manageMonsterAbilities, MenuStates.i.accountInfo )
                .To( MenuStates.i.challenges )
                .When( () => { return TStateMessage.ShowChallengesScreen == stateMessage; } ),
                
            Transition.From( MenuStates.i.main, MenuStates.i.challenges, MenuStates.i.crafting, MenuStates.i.inventory, 
                MenuStates.i.manageMonster, MenuStates.i.monsterInfo, MenuStates.i.manageMonsterAbilities, MenuStates.i.accountInfo )
                .To( MenuStates.i.monstropedia )
                .When( () => { return TStateMessage.ShowMonstropediaScreen == stateMessage; } ),
                
            Transition.From( MenuStates.i.main, MenuStates.i.monstropedia, MenuStates.i.challenges, MenuStates.i.inventory, 
                MenuStates.i.manageMonster, MenuStates.i.monsterInfo, MenuStates.i.manageMonsterAbilities, MenuStates.i.accountInfo )
                .To( MenuStates.i.crafting )
                .When( () => { return TStateMessage.ShowCraftingScreen == stateMessage; } ),
			
            Transition.From( MenuStates.i.main, MenuStates.i.monstropedia, MenuStates.i.challenges, MenuStates.i.crafting, 
                MenuStates.i.manageMonster, MenuStates.i.monsterInfo, MenuStates.i.manageMonsterAbilities, MenuStates.i.accountInfo )
                .To( MenuStates.i.inventory )
                .When( () => { return TStateMessage.ShowInventoryScreen == stateMessage; } ),
                
            Transition.From( MenuStates.i.fightTypeSelect, MenuStates.i.camera, MenuStates.i.accountInfo )
                .To( MenuStates.i.scanner )
                .When( () => { return TStateMessage.ShowScannerScreen == stateMessage; } ),
            Transition.From( MenuStates.i.scanner, MenuStates.i.accountInfo )
                .To( MenuStates.i.camera )
                .When( () => { return TStateMessage.ShowCameraScreen == stateMessage; } ),

            Transition.From( MenuStates.i.camera, MenuStates.i.fightTypeSelect, MenuStates.i.tutorialSelectMonster, MenuStates.i.title )
                .To( MenuStates.i.fight )
                .When( () => { return TStateMessage.ShowFightScreen == stateMessage; } ),

			Transition.From( MenuStates.i.main, MenuStates.i.fight, MenuStates.i.scanner, MenuStates.i.camera, MenuStates.i.accountInfo )
                .To( MenuStates.i.fightTypeSelect )
                .When( () => { return TStateMessage.ShowFightTypeSelectScreen == stateMessage; } ),

			Transition.From( MenuStates.i.main, MenuStates.i.monstropedia, MenuStates.i.monsterInfo, MenuStates.i.manageMonsterAbilities, MenuStates.i.accountInfo )
                .To( MenuStates.i.manageMonster )
                .When( () => { return TStateMessage.ShowManageMonsterScreen == stateMessage; } ),

			//this transition does not contain MenuStates.i.manageMonsterAbilities because weird case when you get to the info for a demon you just added while in that screen
			Transition.From( MenuStates.i.monstropedia, MenuStates.i.accountInfo )
                .To( MenuStates.i.monsterInfo )
                .When( () => { return TStateMessage.ShowMonsterInfoScreen == stateMessage; } ),

			Transition.From( MenuStates.i.manageMonster, MenuStates.i.accountInfo )
                .To( MenuStates.i.manageMonsterAbilities )
                .When( () => { return TStateMessage.ShowManageMonsterAbilitiesScreen == stateMessage; } ),

			Transition.From( MenuStates.i.main, MenuStates.i.challenges, MenuStates.i.monstropedia, MenuStates.i.crafting, 
                MenuStates.i.inventory, MenuStates.i.scanner, MenuStates.i.camera, MenuStates.i.fightTypeSelect, 
                MenuStates.i.manageMonster, MenuStates.i.monsterInfo, MenuStates.i.manageMonsterAbilities )
                .To( MenuStates.i.accountInfo )
                .When( () => { return TStateMessage.ShowAccountInfoScreen == stateMessage; } ),
        } );

        // If either AR or network support is missing, main may go straight to fight. Otherwise
        // fight is reached only from initial, title, the tutorial, camera or fight-type selection.
        if ( !AllPersistentInfo.supportsAR || !AllPersistentInfo.supportsNetwork ) {
            // These are added after the main table, so they extend it rather than replace any
            // rule.
            stateMachine.AddTransitions( new[] {
				//CASE : FIGHT SCREEN FROM MAIN
				Transition.From( MenuStates.i.main ).To( MenuStates.i.fight )
                .When( () => { return TStateMessage.ShowFightScreen == stateMessage; } )
            } );
        }
    }

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        // This is the only place here that steps the machine, giving the guards a chance each
        // frame to see stateMessage and the data status.
        stateMachine.Update();
    }
}

/*
 * Player controlled through the on-screen action selector. The constructor needs
 * FightScreenToGameObjectLinker.instance to be registered; it rounds health and opens the selector
 * screen. DecideWhatToDo then waits frame by frame for a choice, reports it with a fresh critical
 * roll and closes selection. The turn hooks switch the screen between own and enemy turns.
 */
using UnityEngine;
using System;
using System.Collections;
using PersistentDataStructures;


public class PlayerLocal : PlayerGeneral
{
    private UserActionSelectActions userActionSelectActions;

    [NonSerialized]
    public float turnStartTime = 0.0f;
    
    [NonSerialized]
    public float oneTurnTime = 5.0f;


    public PlayerLocal(OwnedMonster monster, int turnId) : base(monster, turnId)
    {
        // Health goes through the clamping setter, so the rounded value also stays within [0,
        // maxHealth].
        currentHealth = Mathf.RoundToInt(currentHealth);

        userActionSelectActions = FightScreenToGameObjectLinker.instance.screenUserActionSelect.GetComponent<UserActionSelectActions>();
        userActionSelectActions.InitializeScreen(this);
        userActionSelectActions.gameObject.SetActive(true);
    }


    public override IEnumerator DecideWhatToDo(Action <int, int, float, float> chosenActionCallback, IPlayer enemy) 
    {
        userActionSelectActions.StartUserActionSelect();

        // TurnTimeVisualEffects reads this and oneTurnTime every frame to fill its timer.
        turnStartTime = Time.time;

        bool limitTime = false;

        if (limitTime)
        {
            while 
            (
                userActionSelectActions.userActionType == 0 
                && 
                (
                    ( Time.time - turnStartTime < oneTurnTime ) 
                    ||
                    ( userActionSelectActions.powerBar.powerBar.activeInHierarchy )
                )
            )
            {
                yield return null;
            }
        }
        else
        {
            // Polls until userActionType leaves 0; the type, ability id and power passed on below
            // are read from the selector.
            while 
            (
                userActionSelectActions.userActionType == 0 
            )
            {
                yield return null;
            }
        }

        float criticalRate = UnityEngine.Random.Range(0.0f, 1.0f);

        chosenActionCallback(userActionSelectActions.userActionType, userActionSelectActions.userAction, userActionSelectActions.userPower, criticalRate);

        // Advanced after the callback has run and before the selector is closed.
        _turnId++;

        userActionSelectActions.EndUserActionSelect();
    }


    public void UpdateCooldownMarkersVisual()
    {
        userActionSelectActions.UpdateCooldownMarkers();
    }


    public override void StartTurn() 
    {

        userActionSelectActions.EndEnemyTurn();
        userActionSelectActions.StartUserTurn();
    }
    public override void EndTurn() 
    {
        userActionSelectActions.EndUserTurn();
        userActionSelectActions.StartEnemyTurn();
    }

    public override void FightEnd(bool win)
    {
        userActionSelectActions.ShowFightEnd(win);
    }
}

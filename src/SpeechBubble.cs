/*
 * Shows a text bubble that pops in and out with scale tweens and can run an action when tapped.
 * Public calls only flip the visible flag. A two-state machine, updated every frame in Update,
 * follows that flag and plays the pop-in or pop-out tween; pop-out deactivates the object when it
 * finishes. Because Update stops on an inactive object, setting visible to true activates the game
 * object first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using ixreLia.UI;
using UnityEngine;

public class SpeechBubble : MonoBehaviour
{
    public Text2D text2D;

    [NonSerialized] private bool _visible;
    private Action _onClick;

    private StateMachine.State<SpeechBubble> visibleState;
    private StateMachine.State<SpeechBubble> invisibleState;

    private GoTween _currentTween;
    /// <summary>
    /// Appear overshoots back to full size in 0.2 s; disappear shrinks x and y to zero in 0.1 s
    /// while z stays 1.
    /// </summary>
    private GoTweenConfig appearConfig = new GoTweenConfig()
        .setEaseType(GoEaseType.BackOut)
        .scale(new Vector3(1f, 1f, 1f), false);
    private GoTweenConfig disappearConfig = new GoTweenConfig()
        .setEaseType(GoEaseType.QuadIn)
        .scale(new Vector3(0f, 0f, 1f), false);

    public string text
    {
        get { return text2D.text; }
        set { text2D.text = value; }
    }

    public bool visible
    {
        get { return _visible; }
        set
        {
            // Setting false only clears the flag; the pop-out happens on the state machine's next
            // update.
            if (_visible != value)
            {
                _visible = value;
                if (_visible)
                {
                    gameObject.SetActive(true); // The state machine only runs while we're active
                }
            }
        }
    }

    public Action onClick
    {
        get { return _onClick; }
    }

    public void ShowSpeech(string text, Action onClick = null, float hideAfterSeconds = -1)
    {
        // No state transition happens while already visible, so the pop-in is replayed here from
        // zero scale to show the new text.
        if (visible)
        {
            // In case new text appears before we've had time to hide older text
            transform.localScale = new Vector3(0f, 0f, 1f);
            PlayPopIn();
        }
        visible = true;
        this.text = text;
        _onClick = onClick;
        // StopAllCoroutines cancels a pending hide timer before the new one starts.
        if (hideAfterSeconds > 0)
        {
            StopAllCoroutines();
            StartCoroutine(HideAfterDelay(hideAfterSeconds));
        }
    }

    private IEnumerator HideAfterDelay(float hideAfterSeconds)
    {
        yield return new WaitForSeconds(hideAfterSeconds);
        HideSpeech();
    }
    
    public void HideSpeech()
    {
        visible = false;
    }

    public void OnBubbleClick(ITouchable sender, TouchAndMouse touch)
    {
        // The bubble is marked hidden before the action runs.
        HideSpeech();
        if (_onClick != null)
        {
            _onClick();
        }
    }


    // StateMachine
    public StateMachine.StateMachine<SpeechBubble> stateMachine { get; protected set; }
    void Awake()
    {
        stateMachine = new StateMachine.StateMachine<SpeechBubble>(this, null);

        visibleState = StateMachine.State<SpeechBubble>.Build(
          (entity) =>
          {
              PlayPopIn();
          }, null, null, null, "visibleState"
          );
        invisibleState = StateMachine.State<SpeechBubble>.Build(
          (entity) =>
          {
              PlayPopOut();
          }, null, null, null, "invisibleState"
          );


        // Each When test reads _visible, so the machine switches state on the first Update after
        // the flag changes.
        stateMachine.AddTransitions(
          StateMachine.Transition<SpeechBubble>.From(invisibleState,null).To(visibleState).When(() => _visible),
          StateMachine.Transition<SpeechBubble>.From(visibleState,null).To(invisibleState).When(() => !_visible)
          );


    }

    private void PlayPopIn()
    {
        // Destroying the running tween first stops the pop-in and pop-out from fighting over the
        // scale.
        if (_currentTween != null)
        {
            _currentTween.destroy();
        }

        _currentTween = new GoTween(transform, 0.2f, appearConfig);
        Go.addTween(_currentTween);
    }

    private void PlayPopOut()
    {
        if (_currentTween != null)
        {
            _currentTween.destroy();
        }

        _currentTween = new GoTween(transform, 0.1f, disappearConfig);
        // Deactivating on completion stops Update and the state machine until visible is set true
        // again.
        _currentTween.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
        {
            gameObject.SetActive(false);
        });
        Go.addTween(_currentTween);
    }


    void Start()
    {

    }

    void Update()
    {
        stateMachine.Update();
    }
}

/*
 * Runs the pre-fight countdown. A coroutine switches on three effect objects in turn with matching
 * sounds, starts the luck roll with the fight's luck values, and may show a tutorial pointer
 * partway through. The effects fire in the order first, third, second. The object turns toward the
 * camera tagged Fight_3D_Camera in Start and destroys itself lifetime seconds after activation.
 * The audio player is optional, and each sound is skipped while it is null.
 */
using System.Collections;
using UnityEngine;
using ixreLia.Audio;
using ixreLia.UI;
using GameAnalyticsSDK;

public class CountdownController : MonoBehaviour
{
    public GameObject firstEffect;
    public GameObject thirdEffect;
    public LuckRollController luckRollController;
    public GameObject secondEffect;

    private AudioPlayer _audioPlayer;
    public AudioPlayer audioPlayer
    {
        get{return _audioPlayer;}
        set{_audioPlayer = value;}
    }

    /// <summary>
    /// The second delay is split into two halves, with the tutorial check in between.
    /// </summary>
    public float lifetime = 5.2f;
    public float firstEffectDelay = 0.5f;
    public float thirdEffectDelay = 2.5f;
    public float secondEffectDelay = 1.5f;

    private void Start()
    {
        // LookRotation points this object's forward axis at the camera. FindGameObjectWithTag
        // returns null when no object has the tag, so the scene must contain a camera tagged
        // Fight_3D_Camera.
        transform.rotation = Quaternion.LookRotation(GameObject.FindGameObjectWithTag("Fight_3D_Camera").transform.position - transform.position);
    }

    public void ActivateEffectsBeforeFight(int player1Luck, int player2Luck, int whoStarts, float player1LuckChanse, float rotationEndValue)
    {
        StartCoroutine(ActivateEffectsWithDelays(player1Luck, player2Luck, whoStarts, player1LuckChanse, rotationEndValue));
        // Destroying the object also stops the coroutine, so any step still pending at lifetime is
        // dropped.
        Destroy(gameObject, lifetime); // Destroy the CountdownGameObject when it is no longer needed.
    }
    
    /// <summary>
    /// Delays add up. With the defaults, the first effect appears at 0.5 s, the third at 3.0 s, the
    /// tutorial check runs at 3.75 s, and the second effect appears at 4.5 s. The default lifetime
    /// outlasts them and the luck roll (3.0 s + 2.1 s); Destroy stops the coroutine when it runs out.
    /// </summary>
    IEnumerator ActivateEffectsWithDelays(int player1Luck, int player2Luck, int whoStarts, float player1LuckChanse, float rotationEndValue)  
    {
        yield return new WaitForSeconds(firstEffectDelay);
        firstEffect.SetActive(true);
        if (_audioPlayer != null)
        {
            _audioPlayer.PlaySound("CountdownFirst");
        }

        yield return new WaitForSeconds(thirdEffectDelay);
        thirdEffect.SetActive(true);
        // The luck roll starts together with the third effect and receives the arguments
        // unchanged.
        luckRollController.Init(player1Luck, player2Luck, whoStarts, player1LuckChanse, rotationEndValue);
        if (_audioPlayer != null)
        {
            _audioPlayer.PlaySound("CountdownThird");
        }

        yield return new WaitForSeconds(secondEffectDelay/2.0f);
        // Because of &&, the LuckRoll step is checked only once the Fight1 progress check passes.
        if (TutorialManager.instance.NextState(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1) &&
            TutorialManager.instance.NextState(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.LuckRoll))
        {
            Camera cam = InputManager.instance.cameraForInputDepth;
            
            // Centers the highlight on the screen middle, converted to world space at depth 0
            // through the input camera and nudged by (0.05, -0.40). pixelWidth/2 is integer
            // division.
            TutorialManager.instance.ShowTutorialForArea(cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth/2, cam.pixelHeight/2, 0)) + new Vector3(0.05f, -0.40f, 0),
                                                new Vector3(5.0f, 5.0f, 0.0f), TutorialPopup.PointerAxis.UpRight,
                                                1.3f, TranslationManager.instance.GetTranslationString("TUTORIAL_FIGHT1_LUCK_ROLL"),
                                                4.85f, true,
                                                (GameObject clickedObject) =>
                                                {
                                                    // Enums concatenated into strings give their names,
                                                    // so the event id reads Tutorial, then the state and
                                                    // step names, then the clicked object's name, joined
                                                    // by colons.
                                                    GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.Fight1 + ":" +
                                                                                 TutorialManager.TutorialStates_Fight1.LuckRoll + ":" +
                                                                                 clickedObject.name);
                                                    FlagsHelper.Set(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.LuckRoll);
                                                });
        }

        yield return new WaitForSeconds(secondEffectDelay/2.0f);
        secondEffect.SetActive(true);

        if (_audioPlayer != null)
        {
            _audioPlayer.PlaySound("CountdownSecond");
        }
    }
}

/*
 * Runs the timing bar that sets an ability's strength. Show shifts the bar's texture by a random
 * offset and freezes the pointer; StartPointer sets it swinging and stores a callback. StopPointer
 * turns the pointer's phase into a power, spawns the matching accuracy popup and returns a
 * strength from -1 to 1. If nothing stops it, LateUpdate stops it after
 * timesToPlayPowerbarAnimation cycles with zero power, calls Hide and invokes the stored callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class PowerBarController : MonoBehaviour 
{
    public GameObject powerBar;
    public GameObject powerBarPointer;
    public Renderer powerBarInsideRenderer;

    public Transform powerBarPointerTranslated;
    public Transform powerBarPointerRotated;

    public GameObject perfectText;
    public GameObject goodText;
    public GameObject weakText;

    public int timesToPlayPowerbarAnimation = 3;



    private float powerBarOffset;

    private Action<int, float> abilityStrengthChosenDelegate;
    private bool waitForAnimationToPlayAndDisable = false;

    private int chosenAbilityId = -1;


    public PowerBarController()
    {
    }


	void Start ()
    {
	}

    void Update()
    { 
    }

    public void Show()
    {
        // The same offset is later subtracted in CalculatePowerValue, moving the full-power zone
        // by up to 0.3.
        powerBarOffset = UnityEngine.Random.Range(-0.3f, 0.3f);
        powerBarInsideRenderer.material.mainTextureOffset = new Vector2(0.0f, -powerBarOffset);

        // Stops a pending DisablePowerBarDelayed from an earlier Hide, so it cannot deactivate the
        // bar just shown.
        StopAllCoroutines();

        powerBar.SetActive(true);
        powerBar.GetComponent<Animator>().Play("in", -1, 0.0f);
        powerBarPointer.GetComponent<Animator>().Play("cycle", -1, 0.0f);
        powerBarPointer.GetComponent<Animator>().speed = 0.0f;
    }

    public void Hide(float delay = 0.5f)
    {
        StartCoroutine(DisablePowerBarDelayed(delay));
    }

    IEnumerator DisablePowerBarDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);

        powerBar.GetComponent<Animator>().Play("out");

        // this is needed because unity is not updating CurrentAnimatorStateInfo.normalizedTime correctly
        yield return null;

        AnimatorStateInfo currAnimatorStateInfo = powerBar.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);

        // Waits for 75% of what remains of the state: a 0.4 s clip at normalized time 0.1 leaves
        // 0.36 s, so the wait is 0.27 s.
        float time = currAnimatorStateInfo.length * (1.0f - Mathf.Clamp01(currAnimatorStateInfo.normalizedTime));

        yield return new WaitForSeconds(time * 0.75f);

        powerBar.SetActive(false);
    }

    public void StartPointer(Action <int, float> currAbilityChosenDelegate, int currChosenAbilityId )
    {
        if (!powerBarPointer.GetComponent<Animator>().enabled)
        {
            powerBarPointer.GetComponent<Animator>().enabled = true;
        }

        powerBarPointer.GetComponent<Animator>().Play("cycle");
        // The random speed varies the swing timing from one attempt to the next.
        powerBarPointer.GetComponent<Animator>().speed = UnityEngine.Random.Range(0.9f, 1.1f);

        abilityStrengthChosenDelegate = currAbilityChosenDelegate;
        chosenAbilityId = currChosenAbilityId;

        waitForAnimationToPlayAndDisable = true;
    }


    /// <summary>
    /// With x = value - offset, power is 0 up to x = 0.25, rises linearly to 1 at x = 0.44, stays 1
    /// until 0.56 and falls back to 0 at 0.75; x = 0.35 gives about 0.53.
    /// </summary>
    private float CalculatePowerValue(float zeroToOneValue, float offset)
    {
        if (zeroToOneValue - offset < 0.5f)
        {
            return Mathf.Clamp01((zeroToOneValue - offset) * 5.263158f - 1.3157895f);
        }
        else
        {
            return Mathf.Clamp01(((1.0f - (zeroToOneValue - offset))) * 5.263158f - 1.3157895f);
        }
    }


    public float StopPointer(float neededPowerValue = -1)
    {
        // -1 means read the pointer; any other value, such as the 0 from LateUpdate, is used as
        // the power directly.
        float calcPower = neededPowerValue;

        if (neededPowerValue == -1)
        {
            // Clearing the flag keeps LateUpdate from auto-stopping after a manual stop.
            waitForAnimationToPlayAndDisable = false;

            powerBarPointer.GetComponent<Animator>().Play("cycle");
            powerBarPointer.GetComponent<Animator>().speed = 0.0f;

            if (powerBarPointer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("cycle"))
            {
                float currNormalizedTimePowerBar = powerBarPointer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime % 1;


                // The phase is folded into a triangle wave: 0 to 0.5 maps to 0 to 1, and 0.5 to 1
                // maps back down, so the pointer scores the same going out and coming back.
                if (currNormalizedTimePowerBar <= 0.5f)
                {
                    calcPower = CalculatePowerValue(currNormalizedTimePowerBar * 2.0f, powerBarOffset);
                }
                else
                {
                    calcPower = CalculatePowerValue((1.0f - currNormalizedTimePowerBar) * 2.0f, powerBarOffset);
                }
            }
            else
            {
                calcPower = 0.0f;
            }
        }


        float rollValue = -powerBarPointerRotated.eulerAngles.z;

        Quaternion rolledRotation = Quaternion.AngleAxis(rollValue, Vector3.forward);
        // The popup keeps roughly 30% of the pointer's tilt, moving 70% of the way toward no
        // rotation.
        rolledRotation = Quaternion.Lerp(rolledRotation, Quaternion.identity, 0.7f);

        GameObject accuracyTextGO = null;

        if ( calcPower >= 0.99999f)
        {
            accuracyTextGO = perfectText;
        }
        else if (calcPower >= 0.15f)
        {
            accuracyTextGO = goodText;
        }
        else
        {
            accuracyTextGO = weakText;
        }


        GameObject accuracyText = Instantiate(accuracyTextGO, powerBarPointerTranslated.position - powerBarPointerRotated.right * 0.6f - Vector3.forward * 0.2f, rolledRotation) as GameObject;

        accuracyText.GetComponent<PowerBarAccuracyTextController>().ShowText();

        // Maps power 0..1 to -1..1: 0.75 gives 0.5, and the zero power of an auto-stop gives -1.
        return (calcPower - 0.5f) * 2.0f;
    }

    public IEnumerator WaitForPerfectValue(Action<bool> callback)
    {
        bool passedOnce = false;
        float previousPower = 0.0f;
        bool success = false;

        // Polls at each frame end while active. Power must first drop once, meaning a peak has
        // passed; then the first full-power reading freezes the pointer and reports true, while
        // deactivation ends the loop with false.
        while (gameObject.activeInHierarchy)
        {
            float currNormalizedTimePowerBar = powerBarPointer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime % 1;

            float powerValue;

            if (currNormalizedTimePowerBar <= 0.5f)
            {
                powerValue = CalculatePowerValue(currNormalizedTimePowerBar * 2.0f, powerBarOffset);
            }
            else
            {
                powerValue = CalculatePowerValue((1.0f - currNormalizedTimePowerBar) * 2.0f, powerBarOffset);
            }

            if (passedOnce)
            {
                if (powerValue >= 0.99999f)
                {
                    success = true;
                    powerBarPointer.GetComponent<Animator>().speed = 0;
                    break;
                }
            }
            else if (powerValue < previousPower)
            {
                passedOnce = true;
            }


            previousPower = powerValue;

            yield return new WaitForEndOfFrame();
        }

        callback(success);
    }

    void LateUpdate()
    {
        if (waitForAnimationToPlayAndDisable)
        {
            if (powerBarPointer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("cycle"))
            {
                if (powerBarPointer.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= timesToPlayPowerbarAnimation)
                {
                    // Cleared first, so this auto-stop runs once per StartPointer.
                    waitForAnimationToPlayAndDisable = false;

                    powerBarPointer.GetComponent<Animator>().Play("cycle", 0, 0.0f);

                    powerBarPointer.GetComponent<Animator>().speed = 0.0f;
                    // Update(0) applies the reset pose at once without advancing time.
                    powerBarPointer.GetComponent<Animator>().Update(0);

                    float finalCorrectedStrength = StopPointer(0);

                    Hide();

                    abilityStrengthChosenDelegate(chosenAbilityId, finalCorrectedStrength);
                }
            }
        }
    }
}

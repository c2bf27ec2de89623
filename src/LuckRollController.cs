/*
 * Shows a luck comparison as a pie chart with an arrow that spins and stops on a preset point.
 * Init writes the two luck numbers, then runs up to three adjustment passes on player 1's share
 * and the landing value, both on a 0–1 scale around the circle. Each pass runs only if the one
 * before changed nothing, so tiny slices stay visible and the arrow stays off slice edges. Init
 * then rotates and cuts out the player 2 zone, starts a scale pop-in/hold/pop-out chain, and
 * tweens rotationFloat, which Update applies to the arrow each frame. OnDestroy stops both chains.
 */
using UnityEngine;
using ixreLia;
using ixreLia.UI;

public class LuckRollController : MonoBehaviour
{
    #region ComponentFields
    public Text2D player1Luck;
    public Text2D player2Luck;
    public GameObject player2LuckZone;
    public GameObject spinArrow;
    #endregion

    /// <summary>
    /// Smallest share shown for a player whose share is exactly 0% or 100%.
    /// </summary>
    private static readonly float absoluteZeroProbability = 0.015f; // 1.5% probability is the lowest you can get
    /// <summary>
    /// Margin kept between the landing value and a slice edge.
    /// </summary>
    private static readonly float minimumBoundaryValue = 0.0175f; // 1.75% probability is the offset from extremes
    /// <summary>
    /// Equals 0.035: the share forced on a slice that is at most this small but not exactly 0 or 1.
    /// </summary>
    private static readonly float minimumPlayerProbability = minimumBoundaryValue*2;

    /// <summary>
    /// Scale pop-in/out chain, rebuilt by each Init.
    /// </summary>
    GoTweenChain tweenChain;
    /// <summary>
    /// Arrow spin chain; once it exists, Update starts driving the arrow.
    /// </summary>
    GoTweenChain spinTweenChain;

    /// <summary>
    /// Arrow rotation with z zeroed, captured in Init; the spin offset is added to this.
    /// </summary>
    Quaternion startingArrowPosition;

    #region PublicProperties
    /// <summary>
    /// Update adds this value straight onto the z euler angle as degrees, and Init tweens it by
    /// name through floatProp up to finalDegrees.
    /// </summary>
    private float _rotationFloat;
    /// <summary>
    /// Rotation of the arrow.
    /// 1 = 360 degrees.
    /// </summary>
    public float rotationFloat {
        get { return _rotationFloat; }
        set { _rotationFloat = value; }
    }
    #endregion

    /// <summary>
    /// Runs only after Init has built the spin chain, and keeps reapplying the value after the
    /// tween ends, which holds the arrow at its final angle.
    /// </summary>
    void Update() {
        if (spinTweenChain != null) {
            Quaternion newArrowRotation = startingArrowPosition;
            newArrowRotation.eulerAngles = new Vector3 (newArrowRotation.eulerAngles.x, newArrowRotation.eulerAngles.y, newArrowRotation.eulerAngles.z + rotationFloat);
            spinArrow.transform.localRotation = newArrowRotation;
        }
    }

    /// <summary>
    /// Destroys both chains so no tween keeps animating this object after it is gone.
    /// </summary>
    void OnDestroy() {
        if (tweenChain != null) {
            tweenChain.destroy();
        }
        if (spinTweenChain != null) {
            spinTweenChain.destroy();
        }
    }

    /// <summary>
    /// player1Area is player 1's share and rotationEndValue is the arrow's landing value, both 0–1
    /// around the circle; whoStarts is only compared with 1.
    /// </summary>
    public void Init (int player1Luck, int player2Luck, int whoStarts, float player1Area, float rotationEndValue) {
        this.player1Luck.text = player1Luck.ToString();
        this.player2Luck.text = player2Luck.ToString();

        // The passes run in order and stop at the first that reports a change. The small-share
        // clamp skips exactly 0 and 1, which the absolute-zero pass takes, and only if neither
        // applies are landing values near edges moved. Example: area 0.02 with whoStarts 1 becomes
        // area 0.035 and landing 0.0175.
        bool valuesChanged = RecalculateVisualsForExtraBigDifference(player1Area, rotationEndValue, whoStarts, out player1Area, out rotationEndValue);
        if (!valuesChanged) {
            valuesChanged = RecalculateVisualsForAbsoluteZero(player1Area, rotationEndValue, out player1Area, out rotationEndValue);
        }

        if (!valuesChanged) {
            // Only the landing value can change in this pass, and its return value is not used.
            RecalculateVisualsForExtremums(player1Area, rotationEndValue, out rotationEndValue);
        }

        // now set the values
        Quaternion newQuaternion = Quaternion.identity;
        // Turns the player 2 zone to 90 − 180·area degrees; with area 0.5 that is 0.
        newQuaternion.eulerAngles = new Vector3(0f,0f,90f-360f*(player1Area/2));
        player2LuckZone.transform.localRotation = newQuaternion;

        // and alter the pie chart
        player2LuckZone.GetComponent<Renderer>().materials[0].SetFloat("_CutoutVal", 1f-player1Area);

        // Starts at zero scale, grows to full size in 0.3 s, holds 1.5 s, then shrinks to (0,0,1)
        // in 0.3 s. Any old chain is destroyed first so repeated Init calls do not stack.
        this.gameObject.transform.localScale = Vector3.zero;
        if (tweenChain != null) {
            tweenChain.destroy();
        }
        tweenChain = new GoTweenChain();
        GoTween tempTween = new GoTween(this.transform, 0.3f, new GoTweenConfig().setEaseType(GoEaseType.BackOut).scale(new Vector3(1f, 1f, 1f)));
        tweenChain.append(tempTween);
        tweenChain.appendDelay(1.5f);
        tempTween = new GoTween(this.transform, 0.3f, new GoTweenConfig().setEaseType(GoEaseType.BackIn).scale(new Vector3(0f, 0f, 1f)));
        tweenChain.append(tempTween);
        tweenChain.play();

        // Tweening arrow position
        newQuaternion = spinArrow.transform.localRotation;
        // Zeroes the arrow's z so every spin is measured from the same base.
        newQuaternion.eulerAngles = new Vector3 (newQuaternion.eulerAngles.x, newQuaternion.eulerAngles.y, 0f);
        spinArrow.transform.localRotation = newQuaternion;

        startingArrowPosition = spinArrow.transform.localRotation;

        if (spinTweenChain != null) {
            spinTweenChain.destroy();
        }
        spinTweenChain = new GoTweenChain();

        spinTweenChain.appendDelay(0f);
        // Angle between the arrow and the zone edge at zone z + 360·area. DeltaAngle gives a value
        // in (−180, 180]; a negative result becomes its absolute value and any other becomes 360
        // minus it, so angleToChange ends in (0, 360].
        float angleToChange = Mathf.DeltaAngle(player2LuckZone.transform.eulerAngles.z + 360f * player1Area, spinArrow.transform.localRotation.eulerAngles.z);
        if (angleToChange < 0) {
            angleToChange *= -1;
        } else {
            angleToChange = 360-angleToChange;
        }

        // Two full turns backward, minus the landing share of a turn, plus the edge angle. For
        // landing values 0–1 this lies in (−1080, −360], and the checks below move it into (−1080,
        // −720]. Example: landing 0.25 with angleToChange 180 gives −630, which is under 720 in
        // size, so it becomes −990.
        float finalDegrees = -720f - rotationEndValue*360f + angleToChange;

        if (Mathf.Abs(finalDegrees) > 1080f) {
            finalDegrees += 360f;
        } else if (Mathf.Abs(finalDegrees) < 720f) {
            finalDegrees -= 360f;
        }
        
        // Reset so the tween runs from 0 to finalDegrees on top of the zeroed base rotation.
        rotationFloat = 0f;
        // floatProp finds the property by this name string, so it must match rotationFloat.
        tempTween = new GoTween(this, 1.1f, new GoTweenConfig().setEaseType(GoEaseType.QuadOut).floatProp("rotationFloat", finalDegrees));
        spinTweenChain.append(tempTween);

        spinTweenChain.play();
    }

    /// <summary>
    /// Handles a share that is tiny but not exactly 0 or 1. The share is raised to 0.035 or lowered
    /// to 0.965, and the landing value is moved off the narrow slice's edges. Returns true whenever
    /// the share is clamped, even if the landing value stays the same.
    /// </summary>
    private bool RecalculateVisualsForExtraBigDifference(float player1Area, float rotationEndValue, int whoStarts, out float newPlayer1Area, out float newRotationEndValue) {
        bool valuesChanged = false;

        newPlayer1Area = player1Area;
        newRotationEndValue = rotationEndValue;

        if (player1Area != 0 && player1Area != 1) {
            if (newPlayer1Area <= minimumPlayerProbability) { // When player2 has bigger chance by at least 2*minimumboundary
                newPlayer1Area = minimumPlayerProbability;
                valuesChanged = true;
                if (whoStarts == 1) { // player 1 starts
                    // Lands in the middle of the 0–0.035 slice, at 0.0175.
                    newRotationEndValue = minimumPlayerProbability/2;
                } else { // player 2 starts
                    // A landing value near the 0/1 edge moves to 0.9825, and one in (0.0175,
                    // 0.0525] moves past the slice edge to 0.0525. Any other value is kept.
                    if (rotationEndValue <= minimumPlayerProbability/2 || rotationEndValue >= 1f - minimumBoundaryValue) { // to the left of range or to the right of range
                        newRotationEndValue = 1f - minimumBoundaryValue; // make it go around the whole circle when player starts
                    } else if (rotationEndValue > minimumPlayerProbability/2 && rotationEndValue <= minimumPlayerProbability + minimumBoundaryValue) {
                        newRotationEndValue = minimumPlayerProbability + minimumBoundaryValue;
                    }
                }
            }
            else if (newPlayer1Area >= 1-minimumPlayerProbability) { // When player1 has bigger chance by at least 2*minimumboundary
                newPlayer1Area = 1-minimumPlayerProbability;
                valuesChanged = true;
                if (whoStarts == 1) { // player 1 starts
                    // A landing value in [0.9475, 0.9825] moves down to 0.9475, and one above
                    // 0.9825 or up to 0.0175 moves to 0.0175.
                    if (rotationEndValue >= 1 - minimumPlayerProbability - minimumBoundaryValue && rotationEndValue <= 1f - minimumPlayerProbability/2) {
                        newRotationEndValue = 1 - minimumPlayerProbability - minimumBoundaryValue;
                    } else if (rotationEndValue > 1f - minimumPlayerProbability/2 || rotationEndValue <= minimumBoundaryValue) { // pins to the right of range || pins to the left of range
                        newRotationEndValue = minimumBoundaryValue;
                    }
                } else { // player 2 starts
                    // Lands in the middle of player 2's 0.035 slice, at 0.9825.
                    newRotationEndValue = 1f - minimumPlayerProbability/2;
                }
            }
        }

        return valuesChanged;
    }

    /// <summary>
    /// For a share of 0 or less, or 1 or more, sets the share to 0.015 or 0.985 so the slice stays
    /// visible. The landing value is then moved out of that slice or off its edges.
    /// </summary>
    private bool RecalculateVisualsForAbsoluteZero(float player1Area, float rotationEndValue, out float newPlayer1Area, out float newRotationEndValue) {
        bool valuesChanged = false;

        newPlayer1Area = player1Area;
        newRotationEndValue = rotationEndValue;

        if (newPlayer1Area >= 1) { // 100%
            newPlayer1Area = 1f-(absoluteZeroProbability);
            valuesChanged = true;
			// A landing value in [0.9675, 0.9925) goes to 0.9675, and one from 0.9925 up or at
			// most 0.0175 goes to 0.0175.
			if (rotationEndValue >= 1 - absoluteZeroProbability - minimumBoundaryValue && rotationEndValue < 1 - absoluteZeroProbability/2) { // pins to the right
				newRotationEndValue = 1f-absoluteZeroProbability - minimumBoundaryValue;
			} else if (rotationEndValue >= 1f-absoluteZeroProbability/2 || rotationEndValue <= minimumBoundaryValue) { // pins to the left
				newRotationEndValue = minimumBoundaryValue;
			}
        }
        else if (newPlayer1Area <= 0) { // 0%
            newPlayer1Area = 0f+(absoluteZeroProbability);
            valuesChanged = true;
			// A landing value below 0.0075 or from 0.9825 up goes to 0.9825, and one in [0.0075,
			// 0.0325] goes to 0.0325.
			if ((rotationEndValue >= 0f && rotationEndValue < absoluteZeroProbability/2) || rotationEndValue >= 1-minimumBoundaryValue) { // to the left of the pin || to the right of the pin
				newRotationEndValue = 1f-minimumBoundaryValue;
			} else if (rotationEndValue >= absoluteZeroProbability/2 && rotationEndValue <= absoluteZeroProbability + minimumBoundaryValue) {
				newRotationEndValue = absoluteZeroProbability + minimumBoundaryValue;
			}
        }

        return valuesChanged;
    }

    /// <summary>
    /// Keeps the landing value at least 0.0175 from the edges at 0/1 and at player1Area, and checks
    /// the 0/1 edges first. Example: with area 0.4, a landing value of 0.39 becomes 0.3825 and 0.41
    /// becomes 0.4175.
    /// </summary>
    private bool RecalculateVisualsForExtremums(float player1Area, float rotationEndValue, out float newRotationEndValue) {
        bool valuesChanged = false;

        newRotationEndValue = rotationEndValue;

        if (rotationEndValue >= 0f && rotationEndValue <= minimumBoundaryValue) {
            newRotationEndValue = minimumBoundaryValue;
            valuesChanged = true;
        } else if (rotationEndValue >= 1f - minimumBoundaryValue) {
            newRotationEndValue = 1f - minimumBoundaryValue;
            valuesChanged = true;
        } else if (rotationEndValue >= player1Area - minimumBoundaryValue && rotationEndValue <= player1Area) {
            newRotationEndValue = player1Area - minimumBoundaryValue;
            valuesChanged = true;
        } else if (rotationEndValue > player1Area && rotationEndValue <= player1Area + minimumBoundaryValue) {
            newRotationEndValue = player1Area + minimumBoundaryValue;
            valuesChanged = true;
        }

        return valuesChanged;
    }
}

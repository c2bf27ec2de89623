/*
 * Builds the decorated header of a fancy dialog on top of DialogActionsBase. It supplies fixed
 * margins and a fixed minimum header width and height. FormatHeader reads the top box colour,
 * decoration, wing style, header text and a rays delay from headerParameters, sizes the content
 * box, colours the header and animates the optional parts. Each animated part runs a short GoTween
 * intro from zero scale; on completion, the intro replaces itself with an endless ping-pong idle
 * tween. The running tween of each part is held in a field, so a later FormatHeader destroys it
 * before starting a new one.
 */
using ixreLia.Audio;
using ixreLia.UI;
using UnityEngine;

// <summary>
// Active when dialog is displayed on screen.
// Implements overriden methods for DialogWithFancyHeader.
// </summary>
public class DialogWithFancyHeaderActions : DialogActionsBase
{
    public Text2D headerText;
    public Text2D headerTextOutline;
    public GameObject[] topBox;
    public Material[] headerTextOutlineMaterial;
    public GameObject[] decoration;
    public GameObject headerVictoryWingLeft;
    public GameObject headerVictoryWingRight;
    public GameObject headerDefeatWingLeft;
    public GameObject headerDefeatWingRight;
    public GameObject headerLevelupUpLeftArrow;
    public GameObject headerLevelupDownLeftArrow;
    public GameObject headerLevelupUpRightArrow;
    public GameObject headerLevelupDownRightArrow;
    public GameObject contentBox;
    public GameObject backgroundRays;

    /// <summary>
    /// The values index both topBox and headerTextOutlineMaterial, so those arrays must follow this
    /// order.
    /// </summary>
    public enum TopBoxType
    {
        Green,
        Blue,
        Yellow
    };

    /// <summary>
    /// Values are offsets in steps of three into decoration, and adding a TopBoxType picks the
    /// colour variant; for example, Rhombus (3) with Yellow (2) uses decoration[5]. None skips
    /// decoration.
    /// </summary>
    public enum DecorationType
    {
        None = -1,
        Star = 0,
        Rhombus = 3,
        UpArrow = 6
    }

    public enum WingsType
    {
        Wings,
        DownBoxes,
        Arrows
    }

    #region METHODS_REALIZING_DialogActionsBase_INTERFACE
    protected static readonly float LeftPart_width = 15.75781f;
    protected static readonly float RightPart_width = 0.8046875f;
    protected static readonly float Header_visual_height = 2.05f;

    protected override float ContentBoxMarginToHeader_width
    {
        get
        {
            return 0.25f;
        }
    }

    protected override float ContentMarginToContentBox_width
    {
        get
        {
            return 0.5f;
        }
    }

    protected override float ContentBottomMarginToContentBox_whenNoButtons_height
    {
        get
        {
            return 0.2f;
        }
    }

    protected override float ContentBottomMarginToContentBox_whenWithButtons_height
    {
        get
        {
            return 1.0f;
        }
    }

    /// <summary>
    /// Fixed, whatever headerParameters holds.
    /// </summary>
    public override float GetHeaderMinWidth(object headerParameters)
    {
        return 10.0f;
    }

    /// <summary>
    /// Fixed at 2.6 whatever the width or parameters, a little taller than Header_visual_height
    /// (2.05), which sets where the content box starts.
    /// </summary>
    public override float GetHeaderHeight(float headerWidth, object headerParameters)
    {
        return 2.6f;
    }

    public override void FormatHeader(float dialogWidth, float headerHeight, object headerParameters)
    {
        var showRaysInSeconds = DialogHelper.GetParameter<float>(headerParameters, "showRaysInSeconds");
        var headerTextString = DialogHelper.GetParameter<string>(headerParameters, "headerText");
        var topBoxType = DialogHelper.GetParameter<TopBoxType>(headerParameters, "topBoxType");
        var decorationType = DialogHelper.GetParameter<DecorationType>(headerParameters, "decorationType");
        var wingsType = DialogHelper.GetParameter<WingsType>(headerParameters, "wingsType");

        // The box is inset by 0.25 on each side: a 12-wide dialog gives an 11.5-wide box starting
        // at x 0.25.
        var contentBoxWidth = dialogWidth - ContentBoxMarginToHeader_width * 2;
        contentBox.transform.localPosition = new Vector3(ContentBoxMarginToHeader_width, -Header_visual_height, contentBox.transform.localPosition.z);
        contentBox.GetComponent<SpriteSliced>().width = contentBoxWidth;
        // The box reaches from under the header visual down to contentVisuals; for example,
        // contentVisuals at y -8 gives a height of 8 - 2.05 = 5.95.
        contentBox.GetComponent<SpriteSliced>().height = -contentVisuals.transform.localPosition.y - Header_visual_height;

        // All top boxes have identical size and only colors are different
        topBox[(int)topBoxType].SetActive(true);

        // Here also only color differs
        headerTextOutline.material = headerTextOutlineMaterial[(int)topBoxType];

        headerText.text = headerTextString;

        if (decorationType != DecorationType.None)
        {
            // A null slot marks a colour and decoration pair with no art; it is logged and left
            // out instead of throwing.
            if (decoration[(int)decorationType + (int)topBoxType] == null)
            {
                Debug.LogWarning("Invalid combination of fancy dialog top box and decoration (" + topBoxType + " and " + decorationType + ")");
            }
            else
            {
                decoration[(int)decorationType + (int)topBoxType].SetActive(true);
            }
        }

        // Any delay of zero or more shows the rays, and a negative value leaves them off; the tiny
        // negative bound lets a zero delay pass despite float rounding. After the delay, the rays
        // scale from 0 to 1 over 0.3 seconds.
        if (showRaysInSeconds > -0.0001f)
        {
            backgroundRays.SetActive(true);
            var tweenConfig = new GoTweenConfig()
            .setDelay(showRaysInSeconds)
            .setEaseType(GoEaseType.SineOut)
            .scale(new Vector3(1, 1, 1), false);
            // Destroying the previous tween stops two tweens from driving the same transform when
            // the header is formatted again.
            if (currentTweenRays != null)
            {
                currentTweenRays.destroy();
            }
            backgroundRays.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
            currentTweenRays = new GoTween(backgroundRays.transform, 0.3f, tweenConfig);
            Go.addTween(currentTweenRays);
        }

        // Wings and DownBoxes share the intro and idle configs; only the objects, the starting
        // rotation and the durations differ.
        if (wingsType == WingsType.Wings || wingsType == WingsType.DownBoxes)
        {
            var leftWingTweenConfig = new GoTweenConfig()
            .setDelay(0.25f)
            .setEaseType(GoEaseType.SineOut)
            .scale(new Vector3(1, 1, 1), false)
            .localRotation(new Vector3(0, 0, 0), false);
            var rightWingTweenConfig = new GoTweenConfig()
            .setDelay(0.25f)
            .setEaseType(GoEaseType.SineOut)
            .scale(new Vector3(-1, 1, 1), false)
            .localRotation(new Vector3(0, 0, 0), false);
            // The idle motion rocks each wing between rest and 7 degrees forever, with the left
            // wing going toward +7 and the right toward -7.
            var idleConfigLeft = new GoTweenConfig()
            .setIterations(-1)
            .setEaseType(GoEaseType.SineInOut)
            .localRotation(new Vector3(0.0f, 0.0f, 7.0f), false);
            idleConfigLeft.loopType = GoLoopType.PingPong;
            var idleConfigRight = new GoTweenConfig()
            .setIterations(-1)
            .setEaseType(GoEaseType.SineInOut)
            .localRotation(new Vector3(0.0f, 0.0f, -7.0f), false);
            idleConfigRight.loopType = GoLoopType.PingPong;

            // As with the rays, old wing tweens are destroyed before new ones are made.
            if (currentTweenLeft != null)
            {
                currentTweenLeft.destroy();
            }
            if (currentTweenRight != null)
            {
                currentTweenRight.destroy();
            }

            if (wingsType == WingsType.Wings)
            {
                // Victory wings start collapsed and turned 90 degrees outward. After a 0.25 second
                // delay they unfold to full scale and 0 degrees in 0.3 seconds.
                headerVictoryWingLeft.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
                headerVictoryWingLeft.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
                currentTweenLeft = new GoTween(headerVictoryWingLeft.transform, 0.3f, leftWingTweenConfig);
                // On completion the field is overwritten with the idle tween, so a later destroy()
                // stops whichever phase is running.
                currentTweenLeft.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
                {
                    currentTweenLeft = new GoTween(headerVictoryWingLeft.transform, 0.3f, idleConfigLeft);
                    Go.addTween(currentTweenLeft);
                });
                headerVictoryWingRight.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -90.0f);
                headerVictoryWingRight.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
                // The right target scale has x at -1, mirroring the left wing's art.
                currentTweenRight = new GoTween(headerVictoryWingRight.transform, 0.3f, rightWingTweenConfig);
                currentTweenRight.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
                {
                    currentTweenRight = new GoTween(headerVictoryWingRight.transform, 0.3f, idleConfigRight);
                    Go.addTween(currentTweenRight);
                });
                headerVictoryWingLeft.SetActive(true);
                headerVictoryWingRight.SetActive(true);
            }
            else
            {
                // Defeat boxes keep their current rotation as the start, grow over 0.2 seconds,
                // then sway on a slower 0.8 second idle cycle.
                headerDefeatWingLeft.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
                currentTweenLeft = new GoTween(headerDefeatWingLeft.transform, 0.2f, leftWingTweenConfig);
                currentTweenLeft.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
                {
                    currentTweenLeft = new GoTween(headerDefeatWingLeft.transform, 0.8f, idleConfigLeft);
                    Go.addTween(currentTweenLeft);
                });
                headerDefeatWingRight.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
                currentTweenRight = new GoTween(headerDefeatWingRight.transform, 0.2f, rightWingTweenConfig);
                currentTweenRight.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
                {
                    currentTweenRight = new GoTween(headerDefeatWingRight.transform, 0.8f, idleConfigRight);
                    Go.addTween(currentTweenRight);
                });
                headerDefeatWingLeft.SetActive(true);
                headerDefeatWingRight.SetActive(true);
            }

            // Both intros are added only after the branch has set them up, so the left and right
            // parts start together.
            Go.addTween(currentTweenLeft);
            Go.addTween(currentTweenRight);
        }
        else if (wingsType == WingsType.Arrows)
        {
            // Arrows have no delay or preset start rotation; each grows and turns to its own angle
            // in 0.2 seconds.
            var leftUpArrowTweenConfig = new GoTweenConfig()
            .setEaseType(GoEaseType.SineOut)
            .scale(new Vector3(1, 1, 1), false)
            .localRotation(new Vector3(0, 0, -45), false);
            var leftDownArrowTweenConfig = new GoTweenConfig()
            .setEaseType(GoEaseType.SineOut)
            .scale(new Vector3(1, 1, 1), false)
            .localRotation(new Vector3(0, 0, -15), false);
            var rightUpArrowTweenConfig = new GoTweenConfig()
            .setEaseType(GoEaseType.SineOut)
            .scale(new Vector3(-1, 1, 1), false)
            .localRotation(new Vector3(0, 0, 45), false);
            var rightDownArrowTweenConfig = new GoTweenConfig()
            .setEaseType(GoEaseType.SineOut)
            .scale(new Vector3(-1, 1, 1), false)
            .localRotation(new Vector3(0, 0, 15), false);
            // Idle offsets are relative to each arrow's position when its idle tween starts, so
            // each arrow bobs 0.18 to 0.23 units along its own diagonal and back.
            var idleConfigUpLeft = new GoTweenConfig()
            .setIterations(-1)
            .setEaseType(GoEaseType.SineInOut)
            .localPosition(new Vector3(0.18f, -0.18f, 0.0f), true);
            idleConfigUpLeft.loopType = GoLoopType.PingPong;
            var idleConfigDownLeft = new GoTweenConfig()
            .setIterations(-1)
            .setEaseType(GoEaseType.SineInOut)
            .localPosition(new Vector3(-0.23f, 0.11f, 0.0f), true);
            idleConfigDownLeft.loopType = GoLoopType.PingPong;
            var idleConfigUpRight = new GoTweenConfig()
            .setIterations(-1)
            .setEaseType(GoEaseType.SineInOut)
            .localPosition(new Vector3(-0.18f, -0.18f, 0.0f), true);
            idleConfigUpRight.loopType = GoLoopType.PingPong;
            var idleConfigDownRight = new GoTweenConfig()
            .setIterations(-1)
            .setEaseType(GoEaseType.SineInOut)
            .localPosition(new Vector3(0.23f, 0.11f, 0.0f), true);
            idleConfigDownRight.loopType = GoLoopType.PingPong;

            // Old arrow tweens are destroyed first, for the same reason as the wings.
            if (currentTweenUpLeft != null) { currentTweenUpLeft.destroy(); }
            if (currentTweenDownLeft != null) { currentTweenDownLeft.destroy(); }
            if (currentTweenUpRight != null) { currentTweenUpRight.destroy(); }
            if (currentTweenDownRight != null) { currentTweenDownRight.destroy(); }

            headerLevelupUpLeftArrow.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
            currentTweenUpLeft = new GoTween(headerLevelupUpLeftArrow.transform, 0.2f, leftUpArrowTweenConfig);
            currentTweenUpLeft.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
            {
                currentTweenUpLeft = new GoTween(headerLevelupUpLeftArrow.transform, 0.3f, idleConfigUpLeft);
                Go.addTween(currentTweenUpLeft);
            });
            headerLevelupDownLeftArrow.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
            currentTweenDownLeft = new GoTween(headerLevelupDownLeftArrow.transform, 0.2f, leftDownArrowTweenConfig);
            currentTweenDownLeft.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
            {
                currentTweenDownLeft = new GoTween(headerLevelupDownLeftArrow.transform, 0.3f, idleConfigDownLeft);
                Go.addTween(currentTweenDownLeft);
            });
            headerLevelupUpRightArrow.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
            currentTweenUpRight = new GoTween(headerLevelupUpRightArrow.transform, 0.2f, rightUpArrowTweenConfig);
            currentTweenUpRight.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
            {
                currentTweenUpRight = new GoTween(headerLevelupUpRightArrow.transform, 0.3f, idleConfigUpRight);
                Go.addTween(currentTweenUpRight);
            });
            headerLevelupDownRightArrow.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
            currentTweenDownRight = new GoTween(headerLevelupDownRightArrow.transform, 0.2f, rightDownArrowTweenConfig);
            currentTweenDownRight.setOnCompleteHandler((AbstractGoTween absractGoTween) =>
            {
                currentTweenDownRight = new GoTween(headerLevelupDownRightArrow.transform, 0.3f, idleConfigDownRight);
                Go.addTween(currentTweenDownRight);
            });
            headerLevelupUpLeftArrow.SetActive(true);
            headerLevelupDownLeftArrow.SetActive(true);
            headerLevelupUpRightArrow.SetActive(true);
            headerLevelupDownRightArrow.SetActive(true);

            Go.addTween(currentTweenUpLeft);
            Go.addTween(currentTweenDownLeft);
            Go.addTween(currentTweenUpRight);
            Go.addTween(currentTweenDownRight);
        }
    }
    #endregion

    #region Tweens_IDLE
    GoTween currentTweenRays;
    GoTween currentTweenLeft;
    GoTween currentTweenRight;
    GoTween currentTweenUpLeft;
    GoTween currentTweenDownLeft;
    GoTween currentTweenUpRight;
    GoTween currentTweenDownRight;
    #endregion
}

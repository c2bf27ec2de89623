/*
 * Fades a Text2D in, holds it, then fades it out through one tween chain for each FadeInOut call.
 */
using UnityEngine;

public class TextFadeOut : MonoBehaviour
{
    public float textVisibleTime = 3f;
    public float textFadeInTime = 2f;
    public float textFadeOutTime = 1f;

    public ixreLia.UI.Text2D text;
    private Color vissibleColor;
    private Color invisibleColor;
    /// <summary>
    /// The color is captured only once because later enables find the text already transparent, and
    /// reading it then would give alpha 0.
    /// </summary>
    private bool colorsTaken;

    /// <summary>
    /// These configs only drive the text color despite their names; FadeInOut refills them on each
    /// call.
    /// </summary>
    private GoTweenConfig _scaleUpConfig = new GoTweenConfig().setEaseType(GoEaseType.BackOut);
    private GoTweenConfig _scaleDownConfig = new GoTweenConfig().setEaseType(GoEaseType.CubicIn);
    private GoTweenChain chainTween;

    /// <summary>
    /// Takes the authored color on the first enable, then starts transparent on every enable. FadeInOut uses the colors
    /// taken here.
    /// </summary>
    private void OnEnable()
    {
        if (!colorsTaken)
        {
            vissibleColor = text.color;
            colorsTaken = true;
        }
        invisibleColor = vissibleColor;
        invisibleColor.a = 0;
        text.color = invisibleColor;
    }

    private void OnDestroy()
    {
        // Only the most recent chain is tracked, so only that chain is destroyed here.
        if (chainTween != null)
        {
            chainTween.destroy();
        }
    }

    public void FadeInOut()
    {
        // Clearing first keeps color properties from piling up across calls on these shared
        // configs.
        _scaleUpConfig.clearProperties();
        _scaleUpConfig.colorProp("color", vissibleColor, false);
        _scaleDownConfig.clearProperties();
        _scaleDownConfig.colorProp("color", invisibleColor, false);

        var tween1 = new GoTween(text, textFadeInTime, _scaleUpConfig);
        var tween2 = new GoTween(text, textFadeOutTime, _scaleDownConfig);

        chainTween = new GoTweenChain();
        // With the defaults: 2 s fade in, 3 s hold, 1 s fade out, about 6 s in total.
        chainTween.append(tween1).appendDelay(textVisibleTime).append(tween2);
        chainTween.autoRemoveOnComplete = true;
        chainTween.play();
    }
}

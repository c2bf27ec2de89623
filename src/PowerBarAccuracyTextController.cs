/*
 * Plays a popup for the power result and then destroys it. A chain scales it up over 0.15 s, holds
 * 0.4 s, then shrinks it to 0.1 while shifting it 1.5 along its right over 0.25 s; alongside, a
 * 0.8 s tween moves it 0.5 right.
 */
using UnityEngine;

public class PowerBarAccuracyTextController : MonoBehaviour 
{
    private int tweensFinished = 0;

    GoTweenConfig _scaleUpConfig = new GoTweenConfig()
        .setEaseType(GoEaseType.BackOut);

    GoTweenConfig _scaleDownConfig = new GoTweenConfig()
        .setEaseType(GoEaseType.CubicIn);

    GoTweenConfig _moveConfig = new GoTweenConfig()
        .setEaseType(GoEaseType.CircOut);


    public PowerBarAccuracyTextController()
    {
    }

    public void ShowText()
    {
        tweensFinished = 0;

        gameObject.SetActive(true);

        // The configs are shared fields, so properties left from an earlier setup are cleared
        // before new ones are added.
        _scaleUpConfig.clearProperties();
        _scaleUpConfig.scale(1f);

        _scaleDownConfig.clearProperties();
        _scaleDownConfig.scale(0.1f);
        _scaleDownConfig.position(transform.right * 1.5f, isRelative: true);

        var scaleUpTween = new GoTween(transform, 0.15f, _scaleUpConfig);
        var scaleDownTween = new GoTween(transform, 0.25f, _scaleDownConfig);
        var chain = new GoTweenChain().append(scaleUpTween).appendDelay(0.4f).append(scaleDownTween);
        chain.autoRemoveOnComplete = true;
        chain.play();

        chain.setOnCompleteHandler(TextFinishedTweening);

        _moveConfig.position(transform.right * 0.5f, isRelative: true);
        var moveTween = new GoTween(transform, 0.8f, _moveConfig, TextFinishedTweening);

        Go.addTween(moveTween);
    }

    void TextFinishedTweening(AbstractGoTween textGoTween)
    {
        tweensFinished++;

        // Destroyed only once both the chain and the move tween have reported completion.
        if (tweensFinished == 2)
        {
            Destroy(gameObject);
        }
    }
}

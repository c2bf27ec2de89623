/*
 * Scales the tweener child in when the object is enabled and out on request, using the Go tweening
 * API. Only one scale tween is tracked in _currentTween, and starting either animation destroys it
 * first. PlayPopOut deactivates the GameObject when its tween completes, so the next enable
 * replays the pop-in.
 */
using UnityEngine;

public class CooldownVisualEffects : MonoBehaviour
{
    [SerializeField]
    protected GameObject tweener;

    GoTween _currentTween;
    /// <summary>
    /// Appear eases with BackOut, which overshoots before settling at scale 1. Disappear shrinks x
    /// and y to 0 and keeps z at 1.
    /// </summary>
    GoTweenConfig appearConfig = new GoTweenConfig().setEaseType(GoEaseType.BackOut).scale(new Vector3(1.0f, 1.0f, 1.0f));
    GoTweenConfig disappearConfig = new GoTweenConfig().setEaseType(GoEaseType.QuadIn).scale(new Vector3(0.0f,0.0f,1.0f));

    public ixreLia.UI.Text2D cooldownText;

    private void OnEnable()
    {
        PlayPopIn();
    }

    private void PlayPopIn()
    {
        if (this._currentTween != null)
        {
            this._currentTween.destroy();
        }

        if (this.tweener != null)
        {
            // A 0.2 s tween on this component with an empty config, not stored in _currentTween,
            // so later calls do not destroy it.
            Go.addTween(new GoTween(this, 0.2f, new GoTweenConfig()));
            this._currentTween = new GoTween(this.tweener.transform, 0.2f, appearConfig);
            Go.addTween(this._currentTween);
        }
    }

    public void PlayPopOut()
    {
        if (this._currentTween != null)
        {
            this._currentTween.destroy();
        }

        if (this.tweener != null)
        {
            Go.to(this, 0.1f, new GoTweenConfig());
            this._currentTween = new GoTween(this.tweener.transform, 0.1f, disappearConfig);
            // Deactivation waits for the shrink to finish, so the scale-out stays visible.
            this._currentTween.setOnCompleteHandler((absractGoTween) => {gameObject.SetActive(false);});
            Go.addTween(this._currentTween);
        }
    }
}

/*
 * Loops a relative position and scale ping-pong on the object while it is enabled and restores its
 * starting transform when it is disabled.
 */
using UnityEngine;

public class TutorialArrowTween : MonoBehaviour
{
    private AbstractGoTween _tween;
    public Vector3 localPositionChange = Vector3.zero;
    public Vector3 localScaleChange = Vector3.zero;
    public float timeScale = 1f;

    private Vector3 _initialPosition = Vector3.zero;
    private Vector3 _initialScale = Vector3.one;

    private void OnEnable()
    {
        EnableTween();
    }

    private void EnableTween()
    {
        // Captured on each enable, so OnDisable returns the arrow to where it stood before the
        // loop began.
        _initialPosition = transform.localPosition;
        _initialScale = transform.localScale;
        // Relative offsets run from the current values for 0.5 s each way, loop indefinitely, and
        // use time-scale-independent updates so the motion continues when Time.timeScale is zero.
        _tween = Go.to(transform, 0.5f, new GoTweenConfig()
            .localPosition(localPositionChange, true)
            .scale(localScaleChange, true)
            .setIterations(-1, GoLoopType.PingPong)
            .setTimeScale(timeScale)
            .setEaseType(GoEaseType.SineInOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    private void OnDisable()
    {
        // The transform is restored only when a live tween was stopped here.
        if (_tween != null && _tween.isValid())
        {
            _tween.destroy();
            transform.localPosition = _initialPosition;
            transform.localScale = _initialScale;
        }
    }
}

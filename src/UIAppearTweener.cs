/*
 * Plays an appear animation on this transform. When the component is enabled, it records the
 * resting local position and scale and builds a GoTweenConfig whose end values are that rest pose,
 * then creates a GoTween. In the creation frame, LateUpdate moves the transform to an offset and
 * scaled start pose, and Update on a later frame hands the tween to Go so it animates back to
 * rest. OnDisable destroys a live tween and restores the rest pose. Objects with an
 * IKeepAtPositioner wait for Camera2DPositioner.onReposition before recording their pose.
 */
using UnityEngine;
using System;

public class UIAppearTweener : MonoBehaviour {


	[Space(5)]	
	public float initialDelay = 0;
	/// <summary>
	/// If not -1, a tween is created only when EnableTweens runs at exactly this unscaled time. It
	/// is reset to -1 by every EnableTweens call that gets past the active check.
	/// </summary>
	[NonSerialized] public float onlyStartTweenIfTime= -1;
	
	public GoEaseType easeType;
    [SerializeField]
    public bool executeAutomatically=true;

	Vector3 _initialPosition = Vector3.zero;
	Vector3 _initialScale = Vector3.one;
	/// <summary>
	/// Time of the last disable. A tween is not recreated if the component is enabled again at
	/// approximately the same unscaled time, such as a disable and enable in one frame.
	/// </summary>
	float _disableTime = -1;
	float _initializeStartTime = -1;
	bool _needsToStart = false;
	float _initialDelay = 0;

	public float duration;
	

	[SerializeField]
	[Space(5)]
	[Header("Position")]
	public Vector3 positionOffsetOnStart = Vector3.zero;
	public Vector3 centerOffset=Vector3.zero;

	GoTweenConfig _tweenConfig = null;
	GoTween _tween = null;
	
	[SerializeField]
	[Space(5)]	
	[Header("Scale")]
	public float scaleFactorOnStart = 1;
    void OnEnable()
    {
        if (!executeAutomatically) { return; }
        EnableTweens();
    }
    /// <summary>
    /// If executeAutomatically is false, the caller must invoke this, and the start pose is applied
    /// here at once instead of in LateUpdate.
    /// </summary>
    public void EnableTweens(){
        if (!gameObject.activeInHierarchy ||!enabled) { return; }
        if (_tweenConfig == null)
        {

            _initialScale = transform.localScale;
            // With an IKeepAtPositioner, recording waits for the reposition callback. Until that
            // callback fires, _tweenConfig stays null and the block below creates no tween.
            if (GetComponent<IKeepAtPositioner>() != null)
            {
                Camera2DPositioner.onReposition += OnReposition;
            }
            else
            {
                OnReposition();
            }
        }
        else {
            // The pose is recorded again if the transform was moved or scaled since the last
            // recording, or if initialDelay changed.
            if (!_initialPosition.Equals(transform.localPosition) || !_initialScale.Equals(transform.localScale) || _initialDelay != initialDelay) {
                _initialScale = transform.localScale;
                OnReposition();
            }
        }
        if (!Mathf.Approximately(_disableTime, Time.unscaledTime) && _tweenConfig != null)
        {
            if (onlyStartTweenIfTime == -1 || onlyStartTweenIfTime == Time.unscaledTime)
            {
				_tween = new GoTween(transform, duration, _tweenConfig);
				_needsToStart = true;
				_initializeStartTime = Time.unscaledTime;
                if (!executeAutomatically)
                {
                    // The start pose scales x and y but keeps z. Example: scaleFactorOnStart 0.5,
                    // centerOffset (2,0,0) and zero positionOffsetOnStart start at rest + (1,0,0).
                    transform.localScale = new Vector3(_initialScale.x * scaleFactorOnStart, _initialScale.y * scaleFactorOnStart, _initialScale.z);
                    transform.localPosition = _initialPosition + positionOffsetOnStart + centerOffset * (1 - scaleFactorOnStart);
                }
            }
        }
        onlyStartTweenIfTime = -1;
    }

	void OnDisable () {
		_disableTime = Time.unscaledTime;
		_needsToStart = false;
		// Only a live tween needs destroying. The rest pose is restored because the tween may have
		// left the transform partway through.
		if (_tween != null && _tween.isValid ()) {
			_tween.destroy();
			transform.localPosition = _initialPosition;
			transform.localScale = _initialScale;
		}
    }

	void LateUpdate() {
        // Runs only in the frame the tween was created, after other scripts' Update, so the start
        // pose is what gets rendered first.
        if (_needsToStart && _initializeStartTime == Time.unscaledTime&&executeAutomatically)
        {
            transform.localScale = new Vector3(_initialScale.x * scaleFactorOnStart, _initialScale.y * scaleFactorOnStart, _initialScale.z);
            transform.localPosition = _initialPosition + positionOffsetOnStart+centerOffset*(1-scaleFactorOnStart);
        }
	}
	
	void Update()
	{
		// Waits until a later frame, so the start pose is shown for one frame before the tween
		// begins moving it.
		if (_needsToStart && _initializeStartTime != Time.unscaledTime) {
			Go.addTween (_tween);
			_needsToStart = false;
		}
	
	}
	
    #region reposition private usage
    public void OnDestroy()
	{
		// Removing a handler that was never added has no effect.
		Camera2DPositioner.onReposition -= OnReposition;
	}
	


	/// <summary>
	/// This is called externally, recalculates position and does orientation immediatelly AND recreates tween for the new position.
	/// Needs to be used after the initial reposition callback, since we can expect that the external users know their own position
	/// </summary>
	public void ExternalRepositionOrScale()
    {
        // With an existing tween, the config is rebuilt around the current pose. Otherwise only
        // the pose and delay are recorded, and any pending start is cancelled.
        if (_tween != null)
        {

            _initialScale = transform.localScale;
            OnReposition();
        }
        else
        {
            _needsToStart = false;
            _initialPosition = transform.localPosition;
            _initialScale = transform.localScale;
            _initialDelay = initialDelay;
        }
    }

	/// <summary>
	/// Reposition, called automatically by parent when parent calls normal reposition
	/// </summary>
	void OnReposition () 
	{
		_needsToStart = false;
		if (_tween != null && _tween.isValid ()) {
			_tween.destroy ();
		}
		// The starting location will be used for tween
		_initialPosition = transform.localPosition;
		// Scale is reset to the recorded rest scale, while position is taken from the transform as
		// it currently stands.
		transform.localScale = _initialScale;
		_initialDelay = initialDelay;
		
		// Definitions
		_tweenConfig = new GoTweenConfig ();		
		_tweenConfig.setDelay(initialDelay);
		// The tween's end values are the recorded rest position and scale, so it runs from the
		// start pose back to them.
		_tweenConfig.addTweenProperty(new Vector3TweenProperty("localPosition", _initialPosition, false));
		_tweenConfig.addTweenProperty(new ScaleTweenProperty(_initialScale, false));
		_tweenConfig.setEaseType(easeType);
	}

	/// <summary>
	/// complete() jumps to the end values before destroying the tween, which leaves the transform
	/// at rest.
	/// </summary>
	public void ForceStopTweening()
	{
		if (_tween != null && _tween.isValid ()) {
			_tween.complete ();
			_tween.destroy();
		}
	}
    #endregion

}

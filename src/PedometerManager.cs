using System;
using UnityEngine;

/// <summary>
/// Counts the player's steps from the device step counter while the game runs in front.
/// </summary>
public class PedometerManager : MonoBehaviour {

	static PedometerManager _instance = null;
	public static PedometerManager instance {
		get {
			if (object.ReferenceEquals(null, _instance)) {
				GameObject persistentManagers = GameObject.Find("/Managers_persistent");
				if (persistentManagers == null) {
					persistentManagers = new GameObject("Managers_persistent");
				}
				_instance = persistentManagers.GetComponent<PedometerManager>();
				if (_instance == null) {
					_instance = persistentManagers.AddComponent<PedometerManager>();
				}
				DontDestroyOnLoad(persistentManagers);
			}
			return _instance;
		}
	}

	public bool isSupported {
		get { return ixreLia.Motion.CrossPlatform.IsStepCounterSupported(); }
	}

	private long _totalSteps;
	private long _totalActiveSteps;
	// Device counter reading the next steps are counted from; -1 until the first reading.
	private long _lastDeviceSteps = -1;
	private bool _counting;
	private Action<long, long> _onStepsChanged;
	private Action<long, int> _onActiveStepsChanged;

	/// <summary>
	/// Continues from the saved totals. onStepsChanged(total, active) follows every change,
	/// onActiveStepsChanged(active, newSteps) too; onNotSupported runs when the device has no step counter.
	/// </summary>
	public void Init(long totalSteps, long totalActiveSteps, Action<long, long> onStepsChanged, Action onNotSupported, Action<long, int> onActiveStepsChanged) {
		_totalSteps = totalSteps;
		_totalActiveSteps = totalActiveSteps;
		_onStepsChanged = onStepsChanged;
		_onActiveStepsChanged = onActiveStepsChanged;
		_lastDeviceSteps = -1;
		_counting = isSupported;
		if (!_counting && onNotSupported != null) {
			onNotSupported();
		}
	}

	void Update() {
		if (!_counting) {
			return;
		}
		long deviceSteps = ixreLia.Motion.CrossPlatform.GetStepCount();
		// A counter that restarted (or the first reading) only sets the baseline.
		if (_lastDeviceSteps < 0 || deviceSteps < _lastDeviceSteps) {
			_lastDeviceSteps = deviceSteps;
			return;
		}
		int newSteps = (int)(deviceSteps - _lastDeviceSteps);
		if (newSteps <= 0) {
			return;
		}
		_lastDeviceSteps = deviceSteps;
		_totalSteps += newSteps;
		_totalActiveSteps += newSteps;
		if (_onStepsChanged != null) {
			_onStepsChanged(_totalSteps, _totalActiveSteps);
		}
		if (_onActiveStepsChanged != null) {
			_onActiveStepsChanged(_totalActiveSteps, newSteps);
		}
	}

	// Steps taken while the game is in the background are not counted.
	void OnApplicationPause(bool paused) {
		_lastDeviceSteps = -1;
	}
}

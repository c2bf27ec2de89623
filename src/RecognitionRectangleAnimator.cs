using UnityEngine;

/// <summary>
/// Wobbles the object around its local origin. X and Y each follow a sine wave whose speed is
/// randomly re-picked after a random wait.
/// </summary>
public class RecognitionRectangleAnimator : MonoBehaviour {


	private float _timeX;
	private float _timeY;

	private float _movementSpeedX = 1.0f;
	private float _movementSpeedY = 1.0f;

	private float _timerX;
	private float _timerY;

	private float _timeToWaitX;
	private float _timeToWaitY;

	// Use this for initialization
	void Start () {
		// A random start phase of up to 10 radians keeps several instances from moving in step.
		_timeX = UnityEngine.Random.Range(0.0f, 10.0f);
		_timeY = UnityEngine.Random.Range(0.0f, 10.0f);

		_timeToWaitX = UnityEngine.Random.Range(1.0f, 5.0f);
		_timeToWaitY = UnityEngine.Random.Range(1.0f, 5.0f);

		_movementSpeedX = UnityEngine.Random.Range(0.1f, 2.0f);
		_movementSpeedY = UnityEngine.Random.Range(0.1f, 2.0f);
	}
	
	// Update is called once per frame
	void Update () {
		_timeX += Time.deltaTime * _movementSpeedX;
		_timeY += Time.deltaTime * _movementSpeedY;

		// The amplitude is 0.1 local units per axis and z is kept. The phase carries on across
		// speed changes, so position never jumps. For example, speed 2 advances 2 radians per
		// second, one cycle in about 3.1 s.
		transform.localPosition = new Vector3(Mathf.Sin(_timeX) * 0.1f, Mathf.Sin(_timeY) * 0.1f, transform.localPosition.z);
	
		_timerX += Time.deltaTime;
		// After 1 to 5 seconds, a new wait and a new speed between 0.1 and 2 are drawn, then the
		// timer restarts. Y follows the same scheme on its own timer.
		if (_timerX >= _timeToWaitX)
		{
			_timeToWaitX = UnityEngine.Random.Range(1.0f, 5.0f);
			_movementSpeedX = UnityEngine.Random.Range(0.1f, 2.0f);
			_timerX = 0;
		}


		_timerY += Time.deltaTime;
		if (_timerY >= _timeToWaitY)
		{
			_timeToWaitY = UnityEngine.Random.Range(1.0f, 5.0f);
			_movementSpeedY = UnityEngine.Random.Range(0.1f, 2.0f);
			_timerY = 0;
		}
	}
}

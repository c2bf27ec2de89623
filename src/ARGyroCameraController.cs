/*
 * Aims a camera GameObject from the device's motion sensors. When full motion support, or partial
 * support with the compass having changed at least once, is reported on enable, each LateUpdate
 * hands the camera to the ixreLia motion layer. Otherwise the camera is steered from buffered
 * accelerometer samples, smoothed against the previous rotation, and yawed toward a closest
 * monster pushed in through GPSCoordinateChanged. The static instance is set in Awake and cleared
 * in OnDestroy, so callers such as the character positioner must test it for null. Motion tracking
 * is started in OnEnable and stopped in OnDisable, only when motion support was detected.
 */
using UnityEngine;
using System.Collections;
using ixreLia.Permissions;

/// <summary>
/// Simple implementation of the gyroscope as a camera controller.
/// Attach this script to a camera and it will be gyro-controlled.
/// </summary>
public class ARGyroCameraController : MonoBehaviour
{
    public GameObject ARCameraObject;

    /// <summary>
    /// Single live controller; the last one to run Awake wins, and OnDestroy sets it back to null.
    /// </summary>
    public static ARGyroCameraController instance = null;

    /// <summary>
    /// Recomputed on every OnEnable; picks the LateUpdate path and decides whether OnDisable must
    /// stop motion tracking.
    /// </summary>
    private bool _isMotionSupported = false;

    private Quaternion _rotationAdjusted = Quaternion.identity;
    /// <summary>
    /// Last rotation written by the accelerometer path; each new sample is slerped from here, so
    /// smoothing carries across frames and across enables.
    /// </summary>
    private Quaternion _rotationPrev = Quaternion.identity;
    private Vector3 _gravityAdjusted = Vector3.zero;
    private Vector3 _eulerAnglesAdjusted = Vector3.zero;

    /// <summary>
    /// State for the InterpolateCameraAngle coroutine: the running flag, the current angle, the
    /// SmoothDampAngle velocity and the goal angle.
    /// </summary>
    private bool _isInterpolatingCameraAngle = false;
    private float _currInterpolatedCameraAngle = 0;
    private GameObject _currClosestMonster = null;
    private float _rotationSpeed;
    private float _targetCameraAngle;

    /// <summary>
    /// When true, LateUpdate leaves the camera untouched; OnEnable resets it to false.
    /// </summary>
    public bool freezeMonsters = false;

    /// <summary>
    /// Set only once the camera permission is granted, so a denied permission is checked again on
    /// the next enable.
    /// </summary>
    private bool fovCalculated = false;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
    }

    private void OnEnable()
    {
        if (!fovCalculated)
        {
            // With camera permission the field of view comes from the webcam applier; without it a
            // fixed 33 degrees is used.
            if (CrossPlatform.IsPermissionGranted(CrossPlatform.Permissions.CAMERA) == ixreLia.Permissions.BasePermissionsManager.Result.GRANTED)
            {
                fovCalculated = true;
                ARCameraObject.GetComponent<Camera>().fieldOfView = WebcamTextureApplier.instance.cameraFOV;
            }
            else
            {
                ARCameraObject.GetComponent<Camera>().fieldOfView = 33f;
            }
        }
        freezeMonsters = false;
        // Same support test the character positioner uses to pick its no-monster warning text.
        _isMotionSupported = ixreLia.Motion.CrossPlatform.IsFullMotionSupported() || (ixreLia.Motion.CrossPlatform.IsPartialMotionSupported() && ixreLia.Motion.CrossPlatform.IsCompassValueChangedOnce());
        if (_isMotionSupported)
        {
            ARCameraObject.transform.rotation = Quaternion.identity;
            // Rotation is reset to identity before motion tracking starts and takes over.
            ixreLia.Motion.CrossPlatform.Start();
        }
        else
        {
            Vector3 gravityThisFrame = Input.acceleration;
            // Gravity z is mirrored, and the camera's up is set opposite to gravity to get an
            // initial tilt from one accelerometer reading.
            gravityThisFrame.z = -gravityThisFrame.z;
            ARCameraObject.transform.up = -gravityThisFrame.normalized;
            // Euler angles are negated and yaw is zeroed, keeping only the tilt.
            Vector3 eulerAnglesX = -ARCameraObject.transform.eulerAngles;
            eulerAnglesX.y = 0;
            if (Screen.orientation == ScreenOrientation.AutoRotation || Screen.orientation == ScreenOrientation.Unknown)
            {
                // The local is fixed to LandscapeLeft, so in AutoRotation or Unknown the roll is
                // always reduced by 90 degrees here.
                ScreenOrientation GyroOrientation = ScreenOrientation.LandscapeLeft;
                if (GyroOrientation == ScreenOrientation.LandscapeLeft)
                    eulerAnglesX.z -= 90;
                else if (GyroOrientation == ScreenOrientation.LandscapeRight)
                    eulerAnglesX.z += 90;
            }
            Quaternion lerpResultX = Quaternion.Euler(eulerAnglesX);
            // Slerp factor is deltaTime times 5; at 60 fps that is about 0.083, so the camera
            // moves roughly 8% of the way from _rotationPrev to the new pose.
            lerpResultX = Quaternion.Slerp(_rotationPrev, lerpResultX, Time.deltaTime * 5.0f);
            ARCameraObject.transform.rotation = lerpResultX;
            _rotationPrev = lerpResultX;
        }
    }

    private void OnDisable()
    {
        // Stops motion tracking only when OnEnable started it.
        if (_isMotionSupported)
        {
            ixreLia.Motion.CrossPlatform.Stop();
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }
	
	// Update is called once per frame
	void Update ()
    {
    }

    void LateUpdate()
    {
        if(!freezeMonsters)
        {
            ScreenOrientation orientation = Screen.orientation;

            if (_isMotionSupported)
            {
                // The camera object is passed by ref together with the current screen orientation.
                ixreLia.Motion.CrossPlatform.RotateAccordingToMotion(ref ARCameraObject, orientation);
            }
            else
            {
                // Replays every accelerometer sample buffered since the last frame in order, each
                // smoothing from the previous result with its own deltaTime.
                for (int i = 0; i < Input.accelerationEventCount; i++)
                {
                    var acceleration = Input.GetAccelerationEvent(i);

                    _gravityAdjusted = acceleration.acceleration;
                    _gravityAdjusted.z = -_gravityAdjusted.z;
                
                    // In LandscapeRight, gravity x and y are negated; the 180 degree roll applied
                    // after the loop completes the flip.
                    if(Screen.orientation == ScreenOrientation.LandscapeRight || orientation == ScreenOrientation.LandscapeRight)
                    {
                        _gravityAdjusted.x = -_gravityAdjusted.x;
                        _gravityAdjusted.y = -_gravityAdjusted.y;
                    }
                    ARCameraObject.transform.up = -_gravityAdjusted.normalized;
                    _eulerAnglesAdjusted = -ARCameraObject.transform.eulerAngles;
                    if (_currClosestMonster != null)
                    {
                        // Yaw faces the closest monster from the origin: a monster at (10, 0, 10)
                        // gives Atan2(10, 10) = 45 degrees.
                        _eulerAnglesAdjusted.y = Mathf.Atan2(_currClosestMonster.transform.position.x, _currClosestMonster.transform.position.z) * Mathf.Rad2Deg;
                    }
                    if (Screen.orientation == ScreenOrientation.AutoRotation || Screen.orientation == ScreenOrientation.Unknown)
                    {
                        if (orientation == ScreenOrientation.LandscapeLeft)
                        {
                            _eulerAnglesAdjusted.z -= 90;
                        }
                        else if (orientation == ScreenOrientation.LandscapeRight)
                        {
                            _eulerAnglesAdjusted.z += 90;
                        }
                    }

                    _rotationAdjusted = Quaternion.Euler(_eulerAnglesAdjusted);

                    _rotationAdjusted = Quaternion.Slerp(_rotationPrev, _rotationAdjusted, acceleration.deltaTime * 5.0f);

                    ARCameraObject.transform.rotation = _rotationAdjusted;

                    // Stored before any LookAt below, so the next sample smooths from the
                    // accelerometer pose rather than the LookAt pose.
                    _rotationPrev = _rotationAdjusted;

                    if (ScannerScreenActions.accelerometerBroken && _currClosestMonster != null)
                    {
                        // With a broken accelerometer flag the camera simply looks at the closest
                        // monster, keeping its current up vector.
                        ARCameraObject.transform.LookAt(_currClosestMonster.transform, ARCameraObject.transform.up);
                    }
                }
			    // Applied once per frame, and only if at least one sample was processed.
			    if(Input.accelerationEventCount > 0 && (Screen.orientation == ScreenOrientation.LandscapeRight || orientation == ScreenOrientation.LandscapeRight))
                {
				    ARCameraObject.transform.Rotate(new Vector3(0, 0, 180), Space.Self);
			    }
		    }
        }
    }

    public void GPSCoordinateChanged(GameObject closestMonster)
    {
        // Used only by the accelerometer path; a null argument leaves the previously stored
        // monster in place.
        if (!_isMotionSupported)
        {
            if (closestMonster != null)
            {
                _currClosestMonster = closestMonster;
                // Re-aims immediately instead of waiting for the next frame.
                LateUpdate();
            }
        }
    }

    IEnumerator InterpolateCameraAngle()
    {
        _isInterpolatingCameraAngle = true;
        while (true)
        {
            // SmoothDampAngle with a one second smooth time, wrapping across 0/360.
            _currInterpolatedCameraAngle = Mathf.SmoothDampAngle(_currInterpolatedCameraAngle, _targetCameraAngle, ref _rotationSpeed, 1.0f);

            // DeltaAngle handles wrap, so 359.995 against a target of 0 counts as 0.005 degrees
            // and ends the loop; the angle is then snapped to the target.
            if (Mathf.Abs(Mathf.DeltaAngle(_currInterpolatedCameraAngle, _targetCameraAngle)) <= 0.01f)
            {
                break;
            }
            yield return null;
        }
        _currInterpolatedCameraAngle = _targetCameraAngle;
        _isInterpolatingCameraAngle = false;
    }
}

/*
 * Places AR objects around the camera from GPS fixes and keeps their on-screen markers in sync.
 * GPSWrapper status and coordinate events are subscribed in OnEnable; each coordinate event, once
 * the status is Running, puts every object in range at its real distance and bearing from the
 * world origin, scales it, toggles its fight and go-closer widgets, and passes the nearest one to
 * ARGyroCameraController. LateUpdate then projects each active object through ARGyroCamera:
 * visible objects get a recognition target on the input-depth camera, and off-screen ones get an
 * arrow clamped to the screen edge. ARObjects must be filled before the first event or frame,
 * since both loops read it directly.
 */
using UnityEngine;
using System;
using ixreLia.UI;

public class ARGyroCharacterPositioner : MonoBehaviour
{
    /// <summary>
    /// Set at runtime, not in the inspector; every entry is read each frame and on each GPS event.
    /// </summary>
    [NonSerialized]
    public ARGyroObjectHolderController[] ARObjects = null;

    public Camera ARGyroCamera;
    public GameObject noMonstersInRangeObject;
    public Text2D noMonstersInRangeText;

    /// <summary>
    /// Starts at Init, so no positions are computed until GPSStatusChanged reports Running.
    /// </summary>
    private GPSWrapper.UnifiedLocationServiceStatus _currLocationStatus = GPSWrapper.UnifiedLocationServiceStatus.Init;

    /// <summary>
    /// When true, LateUpdate leaves all markers as they are; OnEnable resets it.
    /// </summary>
    public bool freezePosition = false;

	// Use this for initialization
	void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
        
    }

    public void GPSCoordinateChanged(double longitude, double latitude, float accuracy)
    {
        if (_currLocationStatus == GPSWrapper.UnifiedLocationServiceStatus.Running)
        {
            // Despite the name, this holds the current object's distance in metres;
            // currTempMinDistance tracks the smallest seen so far.
            float distanceToClosestMonsterInMeters = 999999;
            GameObject closestMonster = null;
            float currTempMinDistance = 999999;

            for (int i = 0; i < ARObjects.Length; i++)
            {
                // Position and rotation are reset before placement, so objects leaving range keep
                // no stale pose.
                ARObjects[i].stuff3D.transform.position = Vector3.zero;
                ARObjects[i].stuff3D.transform.rotation = Quaternion.identity;

                // WorldDistance is multiplied by 1000 and compared against a kilometre radius
                // times 1000, so the result is treated as kilometres.
                distanceToClosestMonsterInMeters = (float)(GPSWrapper.WorldDistance(longitude, latitude, ARObjects[i].globalPosition.x, ARObjects[i].globalPosition.y) * 1000.0);

                if (distanceToClosestMonsterInMeters <= ScannerScreenActions.scannerShortRadiusInKilometers * 1000.0)
                {
                    if (!ARObjects[i].gameObject.activeSelf)
                    {
                        ARObjects[i].gameObject.SetActive(true);
                    }
                    // Yaw is the azimuth plus 180, so minus forward points along the azimuth:
                    // azimuth 90 gives yaw 270, forward (-1, 0, 0), and the object sits on +x at
                    // the full distance.
                    ARObjects[i].stuff3D.transform.eulerAngles = new Vector3(0, (float)GPSWrapper.AzimuthTowards(longitude, latitude, ARObjects[i].globalPosition.x, ARObjects[i].globalPosition.y) + 180f, 0);
                    ARObjects[i].stuff3D.transform.position = -ARObjects[i].stuff3D.transform.forward * distanceToClosestMonsterInMeters;
                    if (ScannerScreenActions.scannerShortRadiusInKilometers > 0)
                    {
                        // Scale grows with distance and is 1 at 0 m: at 10 m it is about -0.44 +
                        // 1.3 + 1.5 = 2.36, and at 100 m about -0.14 + 13 + 1.5 = 14.36.
                        float localScale = -Mathf.Cos(distanceToClosestMonsterInMeters * 0.05f) * 0.5f + distanceToClosestMonsterInMeters * 0.13f + 1.5f;
                        ARObjects[i].stuff3D.transform.localScale = new Vector3(localScale, localScale, localScale);
                    }
                    else
                    {
                        ARObjects[i].stuff3D.transform.localScale = new Vector3(1, 1, 1);
                    }

                    // Strict comparison, so on equal distances the earlier index stays the
                    // closest.
                    if (currTempMinDistance > distanceToClosestMonsterInMeters)
                    {
                        currTempMinDistance = distanceToClosestMonsterInMeters;
                        closestMonster = ARObjects[i].stuff3D;
                    }
                }
                else
                {
                    if (ARObjects[i].gameObject.activeSelf)
                    {
                        ARObjects[i].gameObject.SetActive(false);
                    }
                }

                // Checked for every object, including those just deactivated, using the distance
                // computed above.
                if(distanceToClosestMonsterInMeters <= ScannerScreenActions.cameraPossibleFightDistanceInKilometers * 1000.0)
                {
                    if (!ARObjects[i].actionButtonHolder.activeSelf)
                    {
                        ARObjects[i].actionButtonHolder.SetActive(true);
                    }
					// The action button holder is turned to face the AR camera.
					ARObjects[i].actionButtonHolder.transform.LookAt(ARGyroCamera.transform, Vector3.up);
					
                    if (ARObjects[i].goCloserInfo.activeSelf)
                    {
                        ARObjects[i].goCloserInfo.SetActive(false);
                    }
                }
                else
                {
                    if (ARObjects[i].actionButtonHolder.activeSelf)
                    {
                        ARObjects[i].actionButtonHolder.SetActive(false);
                    }
					if (!ARObjects[i].goCloserInfo.activeSelf)
                    {
                        ARObjects[i].goCloserInfo.SetActive(true);
                    }
				}
            }
            // The camera controller may not exist, so it is only notified when its static instance
            // is set.
            if (ARGyroCameraController.instance != null)
            {
                ARGyroCameraController.instance.GPSCoordinateChanged(closestMonster);
            }
            if (closestMonster == null)
            {
                if (!noMonstersInRangeObject.activeSelf)
                {
                    // Same motion-support test as the camera controller; without motion support
                    // the warning text id is switched before the panel is shown.
                    if (!(ixreLia.Motion.CrossPlatform.IsFullMotionSupported() || (ixreLia.Motion.CrossPlatform.IsPartialMotionSupported() && ixreLia.Motion.CrossPlatform.IsCompassValueChangedOnce())))
                    {
                        noMonstersInRangeText.translationStringId = "CAMERA_WARNING_NOMONSTER";
                    }
                    noMonstersInRangeObject.SetActive(true);
                }
            }
            else if (noMonstersInRangeObject.activeSelf)
            {
                noMonstersInRangeObject.SetActive(false);
            }
        }
        else
        {
            // Any status other than Running hides every AR object.
            for (int i = 0; i < ARObjects.Length; i++)
            {
                if (ARObjects[i].gameObject.activeSelf)
                {
                    ARObjects[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void GPSStatusChanged(GPSWrapper.UnifiedLocationServiceStatus status)
    {
        _currLocationStatus = status;
    }

    public void OnEnable()
    {
        freezePosition = false;
        // Handlers are attached before StartGPS so any events it raises are received; OnDisable
        // detaches them in the same pairs.
        GPSWrapper.onGPSStatusChanged += GPSStatusChanged;
        GPSWrapper.onGPSCoordinateChanged += GPSCoordinateChanged;

        GPSWrapper.StartGPS();
    }

    public void OnDisable()
    {
        GPSWrapper.onGPSStatusChanged -= GPSStatusChanged;
        GPSWrapper.onGPSCoordinateChanged -= GPSCoordinateChanged;
        GPSWrapper.StopGPS();
    }

    public void LateUpdate()
    {
        if (!freezePosition)
        {
            for (int i = 0; i < ARObjects.Length; i++)
            {
                if (ARObjects[i].gameObject.activeSelf)
                {
                    // Marker anchor is 1.32 units times the object's scale above its origin.
                    float effectiveHeightOfMonster = 1.32f * ARObjects[i].stuff3D.transform.localScale.y;

                    Vector3 screenPos = ARGyroCamera.WorldToScreenPoint(ARObjects[i].stuff3D.transform.position + (Vector3.up * effectiveHeightOfMonster));
                    // Objects are placed relative to the world origin, so this magnitude equals
                    // the GPS distance set in GPSCoordinateChanged.
                    float monsterDistance = ARObjects[i].stuff3D.transform.position.magnitude;
                    Vector3 calculatedPos = Vector3.zero;
                    // On screen means in front of the near clip plane and strictly inside the
                    // screen bounds.
                    if (screenPos.z >= ARGyroCamera.nearClipPlane && screenPos.x > 0 && screenPos.y > 0 && screenPos.x < Screen.width && screenPos.y < Screen.height)
                    {
                        if (ARObjects[i].directionArrow.activeSelf)
                        {
                            ARObjects[i].directionArrow.SetActive(false);
                        }
                        if (ARObjects[i].directionArrowDistanceTextObject.activeSelf)
                        {
                            ARObjects[i].directionArrowDistanceTextObject.SetActive(false);
                        }

                        // Screen position, including ARGyroCamera's depth as z, is mapped through
                        // the input-depth camera; the target then keeps its own z.
                        calculatedPos = InputManager.instance.cameraForInputDepth.ScreenToWorldPoint(screenPos);
                        calculatedPos.z = ARObjects[i].recognitionTarget.transform.position.z;
                        ARObjects[i].recognitionTarget.transform.position = calculatedPos;
                        ARObjects[i].recognitionTarget.transform.rotation = Quaternion.identity;
                        // Objects closer than 20 m get no recognition target.
                        if (monsterDistance >= 20f)
                        {
                            if (!ARObjects[i].recognitionTarget.activeSelf)
                            {
                                ARObjects[i].recognitionTarget.SetActive(true);
                            }
                            // With a 0.5 km radius, 100 m gives ((500 / 100) - 1) * 0.2 + 3 = 3.8,
                            // halved to 1.9; at the radius edge the result is 3, halved to 1.5.
                            float commonScale = ((ScannerScreenActions.scannerShortRadiusInKilometers * 1000f / monsterDistance) - 1f) * 0.2f + 3f;
                            commonScale *= 0.5f;

                            ARObjects[i].recognitionTarget.transform.localScale = new Vector3(commonScale, commonScale, ARObjects[i].recognitionTarget.transform.localScale.z);
                            ARObjects[i].recognitionTargetDistanceText.text = Mathf.RoundToInt(monsterDistance) + " m";
                        }
                        else
                        {
                            if (ARObjects[i].recognitionTarget.activeSelf)
                            {
                                ARObjects[i].recognitionTarget.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        if (ARObjects[i].recognitionTarget.activeSelf)
                        {
                            ARObjects[i].recognitionTarget.SetActive(false);
                        }

                        if (!ARObjects[i].directionArrow.activeSelf)
                        {
                            ARObjects[i].directionArrow.SetActive(true);
                        }
                        if (!ARObjects[i].directionArrowDistanceTextObject.activeSelf)
                        {
                            ARObjects[i].directionArrowDistanceTextObject.SetActive(true);
                        }

                        float offsetFromScreenEdges = 2f;

                        // The camera-to-anchor vector loses its component along the camera forward
                        // and is pushed 10 units ahead, so even objects behind the camera project
                        // to a usable screen direction.
                        Vector3 objectPositionInThisCameraSpace = ProjectVectorOnPlane(ARGyroCamera.transform.forward, ARObjects[i].stuff3D.transform.position + Vector3.up * effectiveHeightOfMonster - ARGyroCamera.transform.position);
                        objectPositionInThisCameraSpace += ARGyroCamera.transform.forward * 10;
                        screenPos = ARGyroCamera.WorldToScreenPoint(ARGyroCamera.transform.position + objectPositionInThisCameraSpace);

                        // Screen corners are mapped into world space at the arrow's depth to get
                        // the area the arrow can occupy.
                        float distanceToComputeTheCalcatedPosition = Mathf.Abs(InputManager.instance.cameraForInputDepth.transform.position.z - ARObjects[i].directionArrow.transform.position.z);
                        Vector3 bottomLeft = InputManager.instance.cameraForInputDepth.ScreenToWorldPoint(new Vector3(0, 0, distanceToComputeTheCalcatedPosition));
                        Vector3 topRight = InputManager.instance.cameraForInputDepth.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, distanceToComputeTheCalcatedPosition));

                        // Despite the names, these are the projected point's offsets from screen
                        // centre in pixels.
                        float screenHeightHalf = screenPos.y - Screen.height * 0.5f;
                        float screenWidthHalf = screenPos.x - Screen.width * 0.5f;

                        calculatedPos = (bottomLeft + topRight) * 0.5f;
                        float localScreenHeight = Mathf.Abs(topRight.y - bottomLeft.y);
                        float localScreenWidth = Mathf.Abs(topRight.x - bottomLeft.x);
                        // Compares the direction's slope with the aspect of the rectangle inset by
                        // 2 units: steeper directions, or dx of 0, clamp to the top or bottom
                        // edge, the others to a side edge.
                        if (screenWidthHalf == 0 || Mathf.Abs(screenHeightHalf) / Mathf.Abs(screenWidthHalf) >= (localScreenHeight * 0.5f - offsetFromScreenEdges) / (localScreenWidth * 0.5f - offsetFromScreenEdges))
                        {
                            calculatedPos.y += Mathf.Sign(screenHeightHalf) * (localScreenHeight * 0.5f - offsetFromScreenEdges);
                            // Example with an inset half-height 4 and half-width 8: offsets (100,
                            // 100) have slope 1 >= 0.5, so y moves 4 and x moves 100 * 4 / 100 =
                            // 4.
                            calculatedPos.x += screenWidthHalf * (localScreenHeight * 0.5f - offsetFromScreenEdges) / Mathf.Abs(screenHeightHalf);
                        }
                        else
                        {
                            calculatedPos.x += Mathf.Sign(screenWidthHalf) * (localScreenWidth * 0.5f - offsetFromScreenEdges);
                            calculatedPos.y += screenHeightHalf * (localScreenWidth * 0.5f - offsetFromScreenEdges) / Mathf.Abs(screenWidthHalf);
                        }

                        ARObjects[i].directionArrow.transform.position = calculatedPos;
                        // Arrow roll is the direction angle: 0 degrees points right, 90 up.
                        ARObjects[i].directionArrow.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(screenHeightHalf, screenWidthHalf) * Mathf.Rad2Deg);

                        ARObjects[i].directionArrowDistanceTextObject.transform.position = calculatedPos;
                        ARObjects[i].directionArrowDistanceText.text = Mathf.RoundToInt(monsterDistance) + " m";
                    }
                }
            }
        }
    }

    double LerpAngle(double a, double b, double t)
    {
        // Signed shortest difference in (-180, 180]: a = 350, b = 10 gives Repeat(-340, 360) = 20,
        // so the result is 350 + 20 * t.
        double num = Repeat(b - a, 360.0);
        if (num > 180.0)
        {
            num -= 360.0;
        }
        return a + num * Clamp01(t);
    }

    double Repeat(double t, double length)
    {
        // Floor-based wrap that gives a result in [0, length) for positive length, negative inputs
        // included.
        return t - Math.Floor(t / length) * length;
    }

    double Clamp01(double value)
    {
        if (value < 0)
        {
            return 0;
        }

        if (value > 1)
        {
            return 1;
        }

        return value;
    }

    public Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector)
    {
        // Removes the component along planeNormal, assuming it has unit length as a transform's
        // forward does.
        return vector - Vector3.Dot(vector, planeNormal) * planeNormal;
    }
}

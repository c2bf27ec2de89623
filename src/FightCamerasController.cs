/*
 * Keeps the fight's 2D background camera and 3D camera framing the same content as the screen
 * aspect changes, measured against a 16:9 reference, and shakes both cameras on request. Defaults
 * captured in Awake (orthographic size, field of view, positions and pixel sizes) are the base for
 * every adjustment. Start applies the current aspect, and Update reapplies it whenever a camera's
 * pixel size changes. The shake offsets from the saved positions and restores them at the end.
 */
using UnityEngine;
using System.Collections;

public class FightCamerasController : MonoBehaviour
{
    public Camera background2DCamera;
    public Camera fight3DCamera;

    private float background2DCameraDefaultSize;
    private int background2DCameraPrevPixelWidth;
    private int background2DCameraPrevPixelHeight;
    private Vector3 background2DCameraDefaultPosition;

    private float fight3DCameraDefaultFOV;
    /// <summary>
    /// Stored as float while pixelWidth is int; the comparison in Update converts the int.
    /// </summary>
    private float fight3DCameraPrevPixelWidth;
    private float fight3DCameraPrevPixelHeight;
    private Vector3 fight3DCameraDefaultPosition;

    private float defaultRatio = 16f/9f;

    public void Awake()
    {
        background2DCameraDefaultSize = background2DCamera.orthographicSize;
        background2DCameraPrevPixelWidth = background2DCamera.pixelWidth;
        background2DCameraPrevPixelHeight = background2DCamera.pixelHeight;
        background2DCameraDefaultPosition = background2DCamera.transform.position;

        fight3DCameraDefaultFOV = fight3DCamera.fieldOfView;
        fight3DCameraPrevPixelWidth = fight3DCamera.pixelWidth;
        fight3DCameraPrevPixelHeight = fight3DCamera.pixelHeight;
        fight3DCameraDefaultPosition = fight3DCamera.transform.position;
    }

    public void Start()
    {
        // Cast to float so the pixel sizes are not divided as integers.
        changeViewFor2DCamera((float)background2DCamera.pixelWidth / background2DCamera.pixelHeight);
        changeViewFor3DCamera((float)fight3DCamera.pixelWidth / fight3DCamera.pixelHeight);
    }

    public void Update()
    {
        if (background2DCameraPrevPixelWidth != background2DCamera.pixelWidth || background2DCameraPrevPixelHeight != background2DCamera.pixelHeight)
        {
            background2DCameraPrevPixelWidth = background2DCamera.pixelWidth;
            background2DCameraPrevPixelHeight = background2DCamera.pixelHeight;
            changeViewFor2DCamera((float)background2DCamera.pixelWidth / background2DCamera.pixelHeight);
        }

        if (fight3DCameraPrevPixelWidth != fight3DCamera.pixelWidth || fight3DCameraPrevPixelHeight != fight3DCamera.pixelHeight)
        {
            fight3DCameraPrevPixelWidth = fight3DCamera.pixelWidth;
            fight3DCameraPrevPixelHeight = fight3DCamera.pixelHeight;
            changeViewFor3DCamera((float)fight3DCamera.pixelWidth / fight3DCamera.pixelHeight);
        }
    }

    private void changeViewFor2DCamera(float screenAspect)
    {
        // Screens narrower than 16:9 get a larger size so the horizontal extent is kept; wider
        // screens keep the default. Default 5 at 4:3: 5 / 1.333 * 1.778 = 6.667.
        background2DCamera.orthographicSize = Mathf.Max(background2DCameraDefaultSize, background2DCameraDefaultSize / screenAspect * defaultRatio);
    }

    private void changeViewFor3DCamera(float screenAspect)
    {
        // The ratio is capped at 1, so only narrower screens change. The vertical FOV grows so the
        // half-angle tangent scales by 1/ratio. Default 60° at 4:3: ratio 0.75, tan 30° = 0.577 /
        // 0.75 = 0.770, giving about 75.2°.
        float ratio = Mathf.Min(1.0f, screenAspect / defaultRatio);
        fight3DCamera.fieldOfView = 2 * Mathf.Atan(Mathf.Tan(0.5f * fight3DCameraDefaultFOV * Mathf.Deg2Rad) / ratio) * Mathf.Rad2Deg;
    }

    public void ShakeCameras()
    {
        // Stops any running shake (and any other coroutine on this component), so each call
        // restarts from eight steps.
        StopAllCoroutines();
        StartCoroutine(Shake());
    }

    private IEnumerator Shake()
    {
        // Eight steps 0.05 s apart, about 0.4 s in all. The up offset alternates sign and shrinks
        // with the step count (0.16 down to 0.02 for the 2D camera, 0.048 down to 0.006 for the 3D
        // one). The random factor scales the same amount along the right axis. WaitForSeconds uses
        // scaled time, so the shake halts while Time.timeScale is 0.
        int numberOfShakes = 8;
        while (numberOfShakes > 0)
        {
            var verticlalRandom = Random.Range(-1f, 1f);
            background2DCamera.transform.position = background2DCameraDefaultPosition + background2DCamera.transform.up * 0.02f * ((numberOfShakes % 2) == 0 ? -1f : 1f) * numberOfShakes + background2DCamera.transform.right * 0.02f * numberOfShakes * verticlalRandom;
            fight3DCamera.transform.position = fight3DCameraDefaultPosition + fight3DCamera.transform.up * 0.006f * ((numberOfShakes % 2) == 0 ? -1f : 1f) * numberOfShakes + fight3DCamera.transform.right * 0.006f * numberOfShakes * verticlalRandom;
            yield return new WaitForSeconds(0.05f);
            numberOfShakes--;
        }

        // The cameras return exactly to their saved positions after the last step.
        background2DCamera.transform.position = background2DCameraDefaultPosition;
        fight3DCamera.transform.position = fight3DCameraDefaultPosition;
    }
}

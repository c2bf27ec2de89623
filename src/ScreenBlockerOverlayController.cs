/*
 * Shows a blocking overlay whenever the screen aspect ratio falls outside a supported range, and
 * hides it otherwise. Awake subscribes OnReposition to Camera2DPositioner.onReposition and
 * OnDestroy unsubscribes it. Each call recomputes the static isScreenBlocked flag. While the
 * screen is blocked, it also rescales the overlay, its texts and its touch area to the current
 * ratio and sets the translated explanation text.
 */
using ixreLia.UI;
using UnityEngine;

public class ScreenBlockerOverlayController : MonoBehaviour
{
    public GameObject blockerOverlay;
    public GameObject blockerOverlayTouchable;
    public GameObject blockerOverlayVisual;
    public GameObject blockerOverlayTexts;

    public Text2D explanationText;

    /// <summary>
    /// Static, so every instance shares it; it holds whatever the most recent reposition on any
    /// instance decided.
    /// </summary>
    public static bool isScreenBlocked = false;

    public void Awake()
    {
        Camera2DPositioner.onReposition += OnReposition;
    }

    public void Start()
    {
    }

    public void OnDestroy()
    {
        Camera2DPositioner.onReposition -= OnReposition;
    }

    private void OnReposition()
    {
        if (Screen.width == 0 || Screen.height == 0)
        {
            // In Android N it appears we can crash if we try to calculate this too early
            return;
        }

        float currentRatio = ((float)Screen.width) / ((float)Screen.height);

        // Anything outside these ratios is not supported by the game
        float myMaxRatio = 16f / 3f;
        float myMinRatio = 2f / 5f;

        // The 0.005 margin widens the accepted range slightly: a 16:3 screen (5.333) stays
        // unblocked, and only ratios above about 5.338 or below about 0.395 block.
        if (currentRatio - 0.005f/*To fudge imprecision issues*/ > myMaxRatio || currentRatio + 0.005f/*To fudge imprecision issues*/ < myMinRatio)
        {
            isScreenBlocked = true;

            if (!blockerOverlay.activeInHierarchy) blockerOverlay.SetActive(true);

            // Text shrinks on wide screens and grows on tall ones: ratio 6 gives
            // atan(-6)*pi/1.25+4 ≈ 0.467, scale ≈ 0.68, while ratio 0.3 gives ≈ 3.27, scale ≈
            // 1.81.
            float textScaler = Mathf.Sqrt((Mathf.Atan(-currentRatio) * Mathf.PI) / 1.25f + 4);

            blockerOverlayTexts.transform.localScale = Vector3.one * textScaler;

            Vector3 blockerOverlayTouchableScale = blockerOverlayTouchable.transform.localScale;
            // Touch area height is inversely proportional to the ratio, for example 2.67 at ratio
            // 6 and 53.3 at ratio 0.3, and it also sets the texture tiling below.
            blockerOverlayTouchableScale.y = 16f / currentRatio;
            blockerOverlayTouchable.transform.localScale = blockerOverlayTouchableScale;
            blockerOverlayVisual.GetComponent<Renderer>().material.mainTextureScale = new Vector2(8f, blockerOverlayTouchableScale.y * 0.5f) * Mathf.Sqrt(currentRatio);

            // The whole overlay only grows once the ratio passes 16:9 (1.778): ratio 6 gives
            // 3.375, and tall screens keep a scale of 1.
            blockerOverlay.transform.localScale = Vector3.one * Mathf.Max(1f, currentRatio / ((float)16 / (float)9));

            explanationText.text = TranslationManager.instance.GetTranslationString("SCREENBLOCKER_EXPLANATION_WIDE_HIGH");

        }
        else
        {
            isScreenBlocked = false;
            if (blockerOverlay.activeInHierarchy) blockerOverlay.SetActive(false);
        }
    }
}

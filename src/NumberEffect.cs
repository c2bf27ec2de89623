/*
 * Shows a stat change as a label. SetAndStartNumberEffect builds the text, picks the colour and
 * scale, then starts RiseAndFade. PreSetNumbers records the resting scale once, so every run
 * scales from that base and the end of the fade restores it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Floating number over a fighter after a stat change: it rises and fades, then deactivates
/// itself, which hands a pooled instance back to VisualItemsLoader.
/// </summary>
public class NumberEffect : MonoBehaviour
{
    public TextMesh numberText;
    public GameObject critMarker;

    public float lifetime = 1.2f;
    public float riseDistance = 0.8f;
    public float critScale = 1.5f;
    public float delayedScale = 0.8f;

    public Color damageColor = new Color(0.9f, 0.15f, 0.1f, 1f);
    public Color healColor = new Color(0.2f, 0.85f, 0.2f, 1f);
    public Color buffColor = new Color(0.3f, 0.6f, 1f, 1f);
    public Color debuffColor = new Color(0.75f, 0.3f, 0.85f, 1f);

    private Vector3 _baseScale = Vector3.one;
    private bool _preSet;

    public void PreSetNumbers()
    {
        // The scale at this point becomes the base for all later runs, so this has to run before
        // any run changes the scale.
        _baseScale = transform.localScale;
        _preSet = true;
        numberText.text = string.Empty;
        if (critMarker != null)
        {
            critMarker.SetActive(false);
        }
    }

    public void SetAndStartNumberEffect(string stat, int value, bool isInstant, bool isCrit, bool isPercentage)
    {
        if (!_preSet)
        {
            PreSetNumbers();
        }

        // A value of 12 for ATK as a percentage gives "+12% ATK". A negative value keeps its own
        // minus sign, and zero gets no plus.
        string text = (value > 0 ? "+" : string.Empty) + value + (isPercentage ? "%" : string.Empty);
        if (stat != "HP")
        {
            text += " " + stat;
        }
        numberText.text = text;

        Color color;
        if (stat == "HP")
        {
            color = value < 0 ? damageColor : healColor;
        }
        else
        {
            // A cooldown going up hinders the fighter, so it reads as a debuff.
            bool helps = (stat == "CLD") ? value <= 0 : value >= 0;
            color = helps ? buffColor : debuffColor;
        }
        numberText.color = color;

        // With the default fields, a crit that is not instant gets 1.5 × 0.8 = 1.2 times the base
        // scale.
        float scale = (isCrit ? critScale : 1f) * (isInstant ? 1f : delayedScale);
        transform.localScale = _baseScale * scale;
        if (critMarker != null)
        {
            critMarker.SetActive(isCrit);
        }

        // A run still in progress is stopped, and the new one rises from wherever the old one left
        // the object.
        StopAllCoroutines();
        StartCoroutine(RiseAndFade(color));
    }

    private IEnumerator RiseAndFade(Color color)
    {
        Vector3 start = transform.position;
        float timer = 0f;
        while (timer < lifetime)
        {
            timer += Time.deltaTime;
            float progress = Mathf.Clamp01(timer / lifetime);
            transform.position = start + Vector3.up * (riseDistance * progress);
            // Alpha falls with the square of progress, so halfway through the lifetime it is still
            // 0.75.
            color.a = 1f - progress * progress;
            numberText.color = color;
            yield return null;
        }

        numberText.text = string.Empty;
        transform.localScale = _baseScale;
        gameObject.SetActive(false);
    }
}

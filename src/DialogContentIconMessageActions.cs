using UnityEngine;
using ixreLia.UI;

/// <summary>
/// Content of the general dialogs: an icon on the left with up to two subtitles and a text beside
/// it, and a text under all of them across the whole width.
/// </summary>
public class DialogContentIconMessageActions : DialogContentActionsBase
{
	public SpriteRenderer icon;
	public Text2D title2Text;
	public Text2D title3Text;
	public Text2D descHighAlignText;
	public Text2D descLowAlignText;

	private static readonly float Spacing_width = 0.3f;
	private static readonly float Spacing_height = 0.15f;
	/// <summary>
	/// Beside the icon the texts ask for at most this much width; they wrap past it.
	/// </summary>
	private static readonly float MaxTextBesideIcon_width = 6.0f;

	private float _width;
	private float _iconBoxSize;

	public override void SetContentParams(object contentParameters)
	{
		base.SetContentParams(contentParameters);

		icon.sprite = GetParameter<Sprite>(contentParameters, "icon");
		float iconScale = GetParameter<float>(contentParameters, "iconScale");
		_iconBoxSize = icon.sprite != null ? GetParameter<float>(contentParameters, "iconSize") : 0;
		icon.gameObject.SetActive(icon.sprite != null);
		icon.transform.localScale = new Vector3(iconScale, iconScale, 1.0f);
		icon.transform.localPosition = new Vector3(_iconBoxSize / 2, -_iconBoxSize / 2, icon.transform.localPosition.z);

		float besideIconWidth = 0;
		besideIconWidth = Mathf.Max(besideIconWidth, SetText(title2Text, GetParameter<string>(contentParameters, "title2")));
		besideIconWidth = Mathf.Max(besideIconWidth, SetText(title3Text, GetParameter<string>(contentParameters, "title3")));
		besideIconWidth = Mathf.Max(besideIconWidth, SetText(descHighAlignText, GetParameter<string>(contentParameters, "descHighAlign")));
		SetText(descLowAlignText, GetParameter<string>(contentParameters, "descLowAlign"));

		_width = Mathf.Max(GetParameter<float>(contentParameters, "minWidth"),
			_iconBoxSize + Spacing_width + Mathf.Min(MaxTextBesideIcon_width, besideIconWidth));
	}

	/// <summary>
	/// Returns the unwrapped width of the text; an empty text is hidden.
	/// </summary>
	private float SetText(Text2D text2D, string text)
	{
		text2D.text = text ?? string.Empty;
		text2D.gameObject.SetActive(!string.IsNullOrEmpty(text));
		return string.IsNullOrEmpty(text) ? 0 : TextWidth(text2D);
	}

	public override float GetContentWidth()
	{
		return _width;
	}

	/// <summary>
	/// Lays the texts out top-down for the final width: those beside the icon first, then the low
	/// text below the taller of the icon and them.
	/// </summary>
	public override float GetContentHeight(float maxContentWidth)
	{
		float besideIconX = _iconBoxSize > 0 ? _iconBoxSize + Spacing_width : 0;
		float y = 0;
		y = PlaceText(title2Text, besideIconX, y, maxContentWidth - besideIconX);
		y = PlaceText(title3Text, besideIconX, y, maxContentWidth - besideIconX);
		y = PlaceText(descHighAlignText, besideIconX, y, maxContentWidth - besideIconX);
		y = Mathf.Max(y, _iconBoxSize);
		if (descLowAlignText.gameObject.activeSelf && y > 0)
		{
			y += Spacing_height;
		}
		return PlaceText(descLowAlignText, 0, y, maxContentWidth);
	}

	private float PlaceText(Text2D text2D, float x, float y, float width)
	{
		if (!text2D.gameObject.activeSelf)
		{
			return y;
		}
		text2D.transform.localPosition = new Vector3(x, -y, text2D.transform.localPosition.z);
		text2D.frame = new Rect(text2D.frame.x, text2D.frame.y, width, text2D.frame.height);
		return y + TextHeight(text2D, width) + Spacing_height;
	}

	/// <summary>
	/// Without a font (no art) the size is estimated from the character count.
	/// </summary>
	internal static float TextWidth(Text2D text2D)
	{
		return text2D.textureFont != null ? text2D.MeasureStringWidth() : (text2D.text ?? string.Empty).Length * 0.3f * text2D.scaleFactor;
	}

	internal static float TextHeight(Text2D text2D, float maxWidth)
	{
		if (text2D.textureFont != null)
		{
			return text2D.MeasureStringHeight(maxWidth);
		}
		return Mathf.Max(1, Mathf.CeilToInt(TextWidth(text2D) / Mathf.Max(maxWidth, 0.3f))) * 0.6f * text2D.scaleFactor;
	}
}

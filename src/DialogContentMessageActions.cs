/*
 * Shows a message made of a short left label and a right body text that wraps to the available
 * width. SetContentParams sets both texts and computes a preferred width. GetContentHeight places
 * the right text after the label, gives it the remaining width and measures the wrapped height.
 * SetContentParams must run first because GetContentHeight reads the texts it assigns.
 */
using UnityEngine;
using ixreLia.UI;

public class DialogContentMessageActions : DialogContentActionsBase
{
	public Text2D contentLeftText2D;
	public Text2D contentRightText2D;
	
	private float _width;
	private float _height;
	
    public override void SetContentParams(System.Object contentParameters)
    {
        base.SetContentParams(contentParameters);

		string contentLeftText = GetParameter<string>(contentParameters, "contentLeftText");
		string contentRightText = GetParameter<string>(contentParameters, "contentRightText");
		float minWidth = GetParameter<float>(contentParameters, "minWidth");

        // The right text counts for at most 4.0 toward the width, so long messages wrap instead of
        // widening the dialog, and the result is never below minWidth. For example, a left width
        // of 1.5 and a right width of 10 give 0.25 + 1.5 + 4 = 5.75, and a minWidth of 6 raises
        // that to 6.
        _width = Mathf.Max(minWidth, ContentLeftToContentRightSpacing_width
            + contentLeftText2D.textureFont.MeasureStringWidth(contentLeftText, contentLeftText2D.scaleFactor, false, 0)
            + Mathf.Min(4.0f, contentRightText2D.textureFont.MeasureStringWidth(contentRightText, contentRightText2D.scaleFactor, false, 0)));

        contentLeftText2D.text = contentLeftText;
		contentRightText2D.text = contentRightText;
    }

    private static readonly float ContentLeftToContentRightSpacing_width = 0.25f;
    public override float GetContentWidth()
    {
		return _width;
    }
	
	public override float GetContentHeight(float maxContentWidth)
	{
		// An empty label puts the right text at x = 0 without the spacing.
		if (contentLeftText2D.text != string.Empty)
		{
			contentRightText2D.transform.localPosition = new Vector3(contentLeftText2D.MeasureStringWidth() + ContentLeftToContentRightSpacing_width,
																contentRightText2D.transform.localPosition.y,
																contentRightText2D.transform.localPosition.z);
		}
		else
		{
			contentRightText2D.transform.localPosition = new Vector3(0.0f,
																contentRightText2D.transform.localPosition.y,
																contentRightText2D.transform.localPosition.z);
		}

		// The right text's frame width is the space left after its own x offset.
		contentRightText2D.frame = new Rect(contentRightText2D.frame.x,
		                                    contentRightText2D.frame.y,
		                                    maxContentWidth - contentRightText2D.transform.localPosition.x,
		                                    contentRightText2D.frame.height);

		// The height is measured with wrapping at that frame width.
		_height = contentRightText2D.MeasureStringHeight(contentRightText2D.frame.width);
		
		return _height;
	}
}

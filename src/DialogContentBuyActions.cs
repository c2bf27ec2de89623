/*
 * Lays out one line of dialog text made of two parts: a left Text2D string and a right TextMesh
 * placed directly after it. SetContentParams fills both texts and caches the combined width and
 * the left text's height. GetContentHeight centers both parts horizontally when it is given more
 * room than that width. The size getters only return the cached fields, so SetContentParams must
 * run before them.
 */
using UnityEngine;
using ixreLia.UI;

public class DialogContentBuyActions : DialogContentActionsBase
{
	public Text2D contentLeftText2D;
	public TextMesh contentRightTextMesh;
	private TextMeshWrapper contentRightTextMesh_textWrapper;
	
	private float _width;
	private float _height;
	
    public override void SetContentParams(System.Object contentParameters)
    {
        base.SetContentParams(contentParameters);
		string contentLeftText = GetParameter<string>(contentParameters, "contentLeftText");
		string contentRightText = GetParameter<string>(contentParameters, "contentRightText");

        contentRightTextMesh_textWrapper = new TextMeshWrapper(contentRightTextMesh);
        contentRightTextMesh.text = contentRightText;

        // The left part is measured with its font directly because contentLeftText2D.text is only
        // assigned below. The right part's width comes from the wrapper built just above, after
        // its text has been set.
        _width = contentLeftText2D.textureFont.MeasureStringWidth(contentLeftText, contentLeftText2D.scaleFactor, false, 0)
            + contentRightTextMesh_textWrapper.width;
		
		contentLeftText2D.text = contentLeftText;
        // The right mesh starts at the x where the rendered left text ends.
        contentRightTextMesh.transform.localPosition = new Vector3(contentLeftText2D.MeasureStringWidth(), 
                                                                contentRightTextMesh.transform.localPosition.y,
                                                                contentRightTextMesh.transform.localPosition.z);
		
		_height = contentLeftText2D.MeasureStringHeight();
    }
	
	public override float GetContentWidth()
	{
		return _width;
	}
	
	public override float GetContentHeight(float maxContentWidth)
	{
		// When maxContentWidth is not larger than _width, both texts keep the positions
		// SetContentParams gave them.
		if (maxContentWidth > _width)
		{
			// For example, maxContentWidth 10 and _width 6 give an offset of 2. The positions are
			// assigned rather than added, so repeated calls give the same layout.
			float leftOffset = (maxContentWidth - _width) / 2.00f;
			contentLeftText2D.transform.localPosition = new Vector3(leftOffset,
																contentLeftText2D.transform.localPosition.y,
																contentLeftText2D.transform.localPosition.z);
            contentRightTextMesh.transform.localPosition = new Vector3(contentLeftText2D.MeasureStringWidth() + leftOffset,
																contentRightTextMesh.transform.localPosition.y,
																contentRightTextMesh.transform.localPosition.z);
		}
		
		return _height;
	}
}

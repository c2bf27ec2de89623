/*
 * Adds a top caption to the icon button and recolours it after the base has swapped the icon. Both
 * colours default to white, so the caption stays white until they are set.
 */
using UnityEngine;

namespace ixreLia.UI
{
	/// <summary>Second-layer button with two Text2D captions; the top one is coloured like GUIButton2D_Text's.</summary>
	[AddComponentMenu("ixreLia/GUI Elements/Button 2D Second Layer Text")]
	public class GUIButton2D_SecondLayer_Text : GUIButton2D_SecondLayer
	{
		public Text2D topTextLayer;
		public Text2D bottomTextLayer;
		public Color topTextLayerUpColor = Color.white;
		public Color topTextLayerDownColor = Color.white;

		protected override void SetUpState()
		{
			base.SetUpState();
			if (topTextLayer != null)
				topTextLayer.color = topTextLayerUpColor;
		}

		protected override void SetDownState()
		{
			base.SetDownState();
			if (topTextLayer != null)
				topTextLayer.color = topTextLayerDownColor;
		}
	}
}

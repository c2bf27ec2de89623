using UnityEngine;

namespace ixreLia.UI
{
	/// <summary>Button with a Text2D caption coloured topTextLayerUpColor when up and topTextLayerDownColor when pressed or selected.</summary>
	[AddComponentMenu("ixreLia/GUI Elements/Button 2D Text")]
	public class GUIButton2D_Text : GUIButton2D
	{
		public Text2D topTextLayer;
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

/*
 * Keeps an icon sprite in step with the base button's up and down states. Awake fills any missing
 * sprite from the renderer's current one, and each state override lets the base change first, then
 * swaps and refreshes the icon.
 */
using UnityEngine;

namespace ixreLia.UI
{
	/// <summary>Button with a second sprite layer (an icon) that switches between secondLayerUpSprite and secondLayerDownSprite with the button.</summary>
	[AddComponentMenu("ixreLia/GUI Elements/Button 2D Second Layer")]
	public class GUIButton2D_SecondLayer : GUIButton2D
	{
		public SpriteRenderer secondLayer;
		public Sprite secondLayerUpSprite;
		public Sprite secondLayerDownSprite;

		public override void Awake()
		{
			base.Awake();
			if (secondLayer != null && secondLayerUpSprite == null)
				secondLayerUpSprite = secondLayer.sprite;
			// With no down sprite the icon looks the same in both states. If both sprites are
			// unset and secondLayer has no sprite either, both stay null.
			if (secondLayerDownSprite == null)
				secondLayerDownSprite = secondLayerUpSprite;
		}

		protected override void SetUpState()
		{
			base.SetUpState();
			SetSecondLayer(secondLayerUpSprite);
		}

		protected override void SetDownState()
		{
			base.SetDownState();
			SetSecondLayer(secondLayerDownSprite);
		}

		void SetSecondLayer(Sprite sprite)
		{
			if (secondLayer != null)
			{
				secondLayer.sprite = sprite;
				UpdateSpriteRenderer(secondLayer);
			}
		}
	}
}

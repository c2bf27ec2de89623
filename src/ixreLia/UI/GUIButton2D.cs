/*
 * A touchable 2D button that shows upSprite normally and downSprite while highlighted or selected,
 * with either flag enough to show the down sprite. Awake defaults missing sprites from the
 * renderer's current sprite. After each sprite swap the SpriteCut texture bounds are refreshed,
 * because the new sprite can sit elsewhere in its texture.
 */
using UnityEngine;

namespace ixreLia.UI
{
	[AddComponentMenu("ixreLia/GUI Elements/Button 2D")]
	public class GUIButton2D : TouchableGameObject
	{
		public Sprite upSprite;
		public Sprite downSprite;

		protected SpriteRenderer _spriteRenderer;

		protected bool selected_;

		public override void Awake()
		{
			base.Awake();
			_spriteRenderer = GetComponent<SpriteRenderer>();

			// Without an explicit downSprite the button uses the same sprite in both states.
			if(upSprite == null)
				upSprite = _spriteRenderer.sprite;
			if(downSprite == null)
				downSprite = upSprite;
		}

		/// <summary>
		/// Only acts when the renderer uses the "Sprites/SpriteCut" shader and a SpriteCut
		/// component is present.
		/// </summary>
		public static void UpdateSpriteRenderer(SpriteRenderer sr){
			if(sr.material.shader.name == "Sprites/SpriteCut"){
				var spriteCut = sr.gameObject.GetComponent<SpriteCut>();
				if(spriteCut != null)
				{
					spriteCut.UpdateSpriteInSheedPosition();
				}
			}
		}

		protected virtual void SetUpState()
		{
			if (_spriteRenderer != null) {
				_spriteRenderer.sprite = upSprite;
				UpdateSpriteRenderer (_spriteRenderer);
			}
		}

		protected virtual void SetDownState()
		{
			if (_spriteRenderer != null) {
				_spriteRenderer.sprite = downSprite;
				UpdateSpriteRenderer (_spriteRenderer);
			}
		}

		private void UpdateHighlighted()
		{
			if (_highlighted || selected_)
			{
				SetDownState();
			}
			else
			{
				SetUpState();
			}
		}

		public override bool highlighted
		{
			set
			{
				// Assigning the current value is ignored, so the sprite is swapped only when the
				// state actually changes.
				if (_highlighted != value)
				{
					_highlighted = value;
					UpdateHighlighted();
				}
			}
		}

		public bool selected
		{
			get{ return selected_;}
			set
			{
				if( selected_ != value)
				{
					selected_ = value;
					UpdateHighlighted();
				}	
			}
		}
	}
}

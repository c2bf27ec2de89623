/*
 * Shows an effect as an icon with a text label, visible while the text is non-empty. SetIconText
 * swaps the text and updates the state machine, and RealNeededWidth adds the measured text width.
 */
using UnityEngine;
using ixreLia.UI;

public class ActiveEffects_IconWithTextController : ActiveEffects_IconAbstractController
{
	[SerializeField] protected Text2D text2D;


	public override bool visible
	{
		get{ return text2D.text != string.Empty; }
	}

	public bool SetIconText(string newText)
	{
		if( newText != text2D.text )
		{
			_previousRealNeededWidth = RealNeededWidth();

			text2D.text = newText;

			if( visible )
			{
				gameObject.SetActive(visible);
			}

			stateMachine.Update();

			return true;
		}

		return false;
	}

	protected override float RealNeededWidth()
	{
		if( text2D.text != string.Empty )
			return ICON_WIDTH + SPACING_WIDTH + text2D.MeasureStringWidth();

		return 0f;
	}
}

/*
 * Shows an effect as a row of overlapping copies of one icon, one copy per stack.
 * SetIconStackCount clones baseIconGO only when the list has too few copies and reuses them after
 * that. It switches on as many copies as the count needs and off the rest. It then eases the width
 * change through the inherited widthModifier and updates the shared state machine.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveEffects_IconStackController : ActiveEffects_IconAbstractController
{
	[SerializeField] protected GameObject baseIconGO;

	private int _iconStackCount;
	private List<GameObject> _additionalIconGOs = new List<GameObject>();
	/// <summary>
	/// Horizontal step between neighbouring copies, and the extra width each copy beyond the first
	/// adds.
	/// </summary>
	private static readonly float ADDITIONAL_INCREASE = 0.27f;


	public override bool visible
	{
		get{ return _iconStackCount > 0; }
	}

	public bool SetIconStackCount(int newCount)
	{
		if( newCount != _iconStackCount )
		{
			_previousRealNeededWidth = RealNeededWidth();

			_iconStackCount = newCount;

			// The base icon counts as copy zero, so a count of 3 uses list entries 0 and 1. New
			// clones sit at x offsets 0.27 and 0.54 and z offsets -0.01 and -0.02.
			for( int i = 1; i < _iconStackCount; ++i )
			{
				GameObject additionalIcon = null;
				if( i <= _additionalIconGOs.Count )
				{
					additionalIcon = _additionalIconGOs[i-1];
				}
				else
				{
					additionalIcon = Instantiate(baseIconGO) as GameObject;
					additionalIcon.transform.parent = baseIconGO.transform.parent;
					additionalIcon.transform.localScale = baseIconGO.transform.localScale;
					additionalIcon.transform.localPosition = new Vector3(baseIconGO.transform.localPosition.x + i * ADDITIONAL_INCREASE, baseIconGO.transform.localPosition.y, baseIconGO.transform.localPosition.z - i * 0.01f);

					_additionalIconGOs.Add(additionalIcon);
				}

				additionalIcon.SetActive(true);
			}

			//	Turn off unnecessary icons
			if( _iconStackCount > 0 )
			{
				// Entries from index count-1 onward are surplus; a count of 3 turns off entry 2
				// and later.
				for( int i = Mathf.Max(0, _iconStackCount - 1); i < _additionalIconGOs.Count; ++i )
				{
					_additionalIconGOs[i].SetActive(false);
				}
			}

			if( visible )
			{
				gameObject.SetActive(visible);
			}

			//Container tweening
			if( _previousRealNeededWidth > 0.00001f )
			{
				// Starts at old width minus new width and tweens to zero over 0.1 seconds. Going
				// from 3 to 4 copies starts it at -0.27.
				widthModifier = _previousRealNeededWidth - RealNeededWidth();
				Go.to(this, 0.1f, new GoTweenConfig().floatProp("widthModifier", 0.0f));	//	for the tweening
			}

			stateMachine.Update();

			return true;
		}

		return false;
	}

	protected override float RealNeededWidth()
	{
		if( _iconStackCount > 0 )
			return ICON_WIDTH + SPACING_WIDTH + (_iconStackCount - 1) * ADDITIONAL_INCREASE;
		
		return 0f;
	}
}

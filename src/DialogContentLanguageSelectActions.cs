/*
 * Builds a grid with one language button per entry of TranslationLoader.supportedLanguages, marks
 * the stored language as selected and passes onLanguageSelected to each button. Up to four buttons
 * fit in one row. Five to seven are split over two rows, and the second row is either aligned with
 * the first or shifted by half a column. Width and height are derived from the language count
 * alone. flags is read by the same index as supportedLanguages.
 */
using UnityEngine;
using System.Collections.Generic;
using ixreLia.Internal;

public class DialogContentLanguageSelectActions : DialogContentActionsBase
{
	/// <summary>
	/// These are the x of the first column and the y of the first row. distanceX is the spacing
	/// between columns and row2Y is the y of the second row.
	/// </summary>
	public float firstX;
	public float row1Y;
	public float distanceX = 2.693f;
    public float row2Y = 2.3909f;

    public List<Sprite> flags = new List<Sprite>();
    public Transform parent;

    private System.Action<string> onAction;

    public override void SetContentParams(System.Object contentParameters)
    {
        base.SetContentParams(contentParameters);

        onAction = GetParameter<System.Action<string>>(contentParameters, "onLanguageSelected");

        var languageButtonPrefab = Resources.Load<GameObject>("LanguageButton");
        
        for(var i= 0; i < TranslationLoader.supportedLanguages.Count; i++)
        {
            var languageButton = Instantiate(languageButtonPrefab) as GameObject;
            var languageButtonScript = languageButton.GetComponent<LanguageButton>();
            bool selected = false;
            // A button is selected when the stored language equals the entry's Item2.
            if(AllPersistentInfo.instance.language.Equals(TranslationLoader.supportedLanguages[i].Item2))
            {
                selected = true;
            }

            // The flag sprite is picked by position, so flags must have at least as many entries
            // as supportedLanguages.
            languageButtonScript.Init(selected, TranslationLoader.supportedLanguages[i].Item2, 
                                      TranslationLoader.supportedLanguages[i].Item1, flags[i], onAction);

            languageButton.transform.parent = parent;
            Vector2 position = RepositionElement(i, TranslationLoader.supportedLanguages.Count);
            // The z value is copied from the parent's own local z.
            languageButton.transform.localPosition = new Vector3(position.x, position.y, parent.localPosition.z);
        }
    }
    
    public override float GetContentWidth()
    {
        var baseWidth = 2.221f;
		
		if(TranslationLoader.supportedLanguages.Count <= 4)
		{
			// A single row is one base width plus a step per extra column: 3 languages give 2.221
			// + 2 * 2.693 = 7.607.
			return baseWidth + (TranslationLoader.supportedLanguages.Count - 1) * distanceX;
		}
		else
		{
			// The integer division rounds half the count up to get the widest row. With 5 or 6
			// languages that is 3 columns (7.607), and with 7 it is 4 columns (10.3). This matches
			// how RepositionElement fills the first row.
			return baseWidth + (((TranslationLoader.supportedLanguages.Count + 2 - 1) / 2) - 1) * distanceX;
		}
    }
	
	public override float GetContentHeight(float maxContentWidth)
	{
		// More than four languages means two rows.
		if(TranslationLoader.supportedLanguages.Count > 4)
		{
			return 4.0f;
		}
		else
		{
			return 2.0f;
		}
	}

    ///<summary>
    ///We need to change the positions of the flags to get a good distribution pattern.
    /// </summary>
    /// <returns>Updated positions X|Y.</returns>
    /// <param name="whichElement"> Which element is it.</param>
    /// <param name="howManyElements"> How many elements are the whole.</param>
    Vector2 RepositionElement(int whichElement, int howManyElements)
    {
        float newPositionX = firstX;
        float newPositionY = row1Y;
        // Counts outside 1 to 7 match no case and return (firstX, row1Y).
        switch(howManyElements)
        {
            case 1:
            case 2:
            case 3:
            case 4:
                {
                    newPositionX = FirstLineX(whichElement);
                    break;
                }
            // Five buttons are three on top and two below. Each lower button is shifted half a
            // step so it sits between two upper ones: element 3 lands at firstX + distanceX / 2.
            case 5:
                {
                    if(whichElement <= 2)
                    {
                        newPositionX = FirstLineX(whichElement);
                    }
                    else
                    {
                        //Element with 2 columns (2 elements in second line)
                        newPositionX = SecondLineX(whichElement-3, false);
                        newPositionY = row2Y;
                    }
                    break;
                }
            // Six buttons are three and three, with the second row directly under the first.
            case 6:
                {
                    if(whichElement <= 2)
                    {
                        newPositionX = FirstLineX(whichElement);
                    }
                    else
                    {
                        //Element with 3 columns (3 elements in second line)
                        newPositionX = SecondLineX(whichElement-3, true);
                        newPositionY = row2Y;
                    }
                    break;
                }
            // Seven buttons are four on top and three below, shifted half a step.
            case 7:
                {
                    {
                        if(whichElement <= 3)
                        {
                            newPositionX = FirstLineX(whichElement);
                        }
                        else
                        {
                            //Element with 3 columns (3 elements in second line)
                            newPositionX = SecondLineX(whichElement-4, false);
                            newPositionY = row2Y;
                        }
                        break;
                    }
                }
        }
        return new Vector2(newPositionX, newPositionY);
    }

    /// <summary>
    /// Returns firstX + whichElement * distanceX for 0 to 3, and firstX for any other index.
    /// </summary>
    float FirstLineX(int whichElement)
    {
        float newPositionX = firstX;
        if(whichElement == 0) { newPositionX = firstX; }
        else if(whichElement == 1) { newPositionX = firstX + distanceX; }
        else if(whichElement == 2) { newPositionX = firstX + 2.0f * distanceX; }
        else if(whichElement == 3) { newPositionX = firstX + 3.0f * distanceX; }
        return newPositionX;
    }

    /// <summary>
    /// Gets the second line x.
    /// </summary>
    /// <returns>The second line x.</returns>
    /// <param name="whichElement">Element (local, only in the second line).</param>
    /// <param name="aligned"> If second line as first elements are aligned in the middle.</param>
    float SecondLineX(int whichElement, bool aligned)
    {
        float newPositionX = firstX;
        if(aligned)
        {
            newPositionX = FirstLineX(whichElement);
        }
        else
        {
            // A half-column shift centers a shorter row under the gaps of the first row.
            newPositionX = (distanceX/2.0f) + FirstLineX(whichElement);
        }
        return newPositionX;
    }
}

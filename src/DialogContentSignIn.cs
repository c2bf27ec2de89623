/*
 * Lays out one sign-in option per entry of availableSignInOptions, side by side to the right of
 * the prefab's position, and passes onSignIn to each option. The width is accumulated while the
 * options are placed. GetContentHeight centers the whole content object when more width is
 * available and returns the fixed option height. The option order follows the set's enumeration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogContentSignIn : DialogContentActionsBase
{
    public GameObject signInOptionPrefab;

    protected float contentWidth_;

    protected static readonly float signInOptionOuterSideMargin = 0.4f;
    protected static readonly float signInOptionSpaceInBetween = 0.9f;

    public override void SetContentParams(object contentParameters)
    {
        base.SetContentParams(contentParameters);

        var availableSignInOptions = GetParameter<HashSet<AllPersistentInfo.SignInOptions>>(contentParameters, "availableSignInOptions");
        var onSignIn = GetParameter<Action<AllPersistentInfo.SignInOptions, Action<bool>>>(contentParameters, "onSignIn");

        // The running x cursor starts at the outer margin.
        contentWidth_ = signInOptionOuterSideMargin;

        foreach (var signInOption in availableSignInOptions)
        {
            var signInOptionGO = Instantiate(signInOptionPrefab) as GameObject;
        
            signInOptionGO.transform.parent = transform;
            signInOptionGO.transform.localPosition =
                new Vector3(signInOptionPrefab.transform.localPosition.x + contentWidth_,
                            signInOptionPrefab.transform.localPosition.y,
                            signInOptionPrefab.transform.localPosition.z
                            );
            
            signInOptionGO.GetComponent<SignInOptionController>().SetSignInOption(
                signInOption, onSignIn, "Dialogs");

            // The cursor advances past this option and one gap.
            contentWidth_ += signInOptionSpaceInBetween + SignInOptionController.width;
        }

        // Removes the last gap and adds the right margin. Two options of width w give 0.4 + 2 *
        // (0.9 + w) - 0.9 + 0.4 = 1.7 + 2w, and an empty set gives -0.1.
        contentWidth_ += -signInOptionSpaceInBetween + signInOptionOuterSideMargin;
    }

    public override float GetContentWidth()
    {
        return contentWidth_;
    }

    public override float GetContentHeight(float maxContentWidth)
    {
        if (maxContentWidth > contentWidth_)
        {
            // The offset is added to the current x, so every call with spare width moves the
            // content further right.
            gameObject.transform.localPosition = new Vector3(
                gameObject.transform.localPosition.x + (maxContentWidth - contentWidth_)/2.0f,
                gameObject.transform.localPosition.y,
                gameObject.transform.localPosition.z);
        }

        return SignInOptionController.height;
    }
}

/*
 * Sets up one sign-in option tile for Facebook, Game Center or Google Play, showing either a
 * sign-in button or an already-signed-in label. SetSignInOption stores the option and a sign-in
 * callback, loads the icon sprites, works out the initial signed-in state and can move every
 * renderer to one sorting layer. A button click hands the option and UpdateSignInStatus to the
 * stored callback, which reports the result back through it to refresh the tile.
 */
using System;
using ixreLia;
using ixreLia.UI;
using UnityEngine;

public class SignInOptionController : MonoBehaviour
{
    public SpriteRenderer signInOptionIcon;
    public Text2D signInOptionText;
    public Text2D alreadySignedInText;
    public GUIButton2D_SecondLayer_Text signInButton;

    public static readonly float width = 3.4f;
    public static readonly float height = 3f;

    private AllPersistentInfo.SignInOptions _signInOption;
    /// <summary>
    /// Receives the option plus a completion callback that takes the sign-in result.
    /// </summary>
    private Action<AllPersistentInfo.SignInOptions, Action<bool>> _onSignIn;

    public void SetSignInOption(AllPersistentInfo.SignInOptions signInOption, Action<AllPersistentInfo.SignInOptions, Action<bool>> onSignIn, string sortingLayerName = null)
    {
        _signInOption = signInOption;
        _onSignIn = onSignIn;

        // These stay empty for any other option, and then the whole visual setup below is skipped.
        string iconTextureName = string.Empty;
        string iconTextureDownName = string.Empty;
        bool alreadySignedIn = false;
        if (_signInOption == AllPersistentInfo.SignInOptions.Facebook)
        {
            iconTextureName = "SignIn/SignInIconFacebook";
            iconTextureDownName = "SignIn/SignInIconFacebook_down";
            // Facebook counts as signed in only when the SDK reports a login and a Facebook id is
            // stored for the user.
            alreadySignedIn = FacebookManager.instance.IsLoggedIn() && !string.IsNullOrEmpty(AllPersistentInfo.instance.userInfo.facebookId);      // Will probably still be true at this point
        }
        else if (_signInOption == AllPersistentInfo.SignInOptions.GameCenter)
        {
            iconTextureName = "SignIn/SignInIconGameCenter";
            iconTextureDownName = "SignIn/SignInIconGameCenter_down";
            // Game Center and Google Play can only be reported signed in when they are the active
            // social platform; otherwise the sign-in button is shown.
            if (SocialPlatformManager.Platform() == SocialPlatformManager.SocialPlatform.GameCenter)
            {
                alreadySignedIn = SocialPlatformManager.IsLoggedIn();
            }
        }
        else if (_signInOption == AllPersistentInfo.SignInOptions.GooglePlay)
        {
            iconTextureName = "SignIn/SignInIconGooglePlay";
            iconTextureDownName = "SignIn/SignInIconGooglePlay_down";
            if (SocialPlatformManager.Platform() == SocialPlatformManager.SocialPlatform.GooglePlay)
            {
                alreadySignedIn = SocialPlatformManager.IsLoggedIn();
            }
        }

        if (!string.IsNullOrEmpty(iconTextureName))
        {
            // Null keeps every renderer on its current layer; the button's sprite and its top text
            // layer move together so they keep drawing in the same order.
            if (sortingLayerName != null)
            {
                signInOptionIcon.sortingLayerName = sortingLayerName;
                signInOptionText.sortingLayerName = sortingLayerName;
                alreadySignedInText.sortingLayerName = sortingLayerName;
                signInButton.GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName;
                signInButton.topTextLayer.sortingLayerName = sortingLayerName;
            }

            signInOptionIcon.sprite = VisualItemsLoader.LoadIcon(iconTextureName);
            signInOptionText.text = ManageAccountInfoScreenActions.SignInOptionName(_signInOption);

            // The up sprite reuses the icon just loaded, and the pressed look comes from the
            // "_down" variant.
            signInButton.secondLayerUpSprite = signInOptionIcon.sprite;
            signInButton.secondLayerDownSprite = VisualItemsLoader.LoadIcon(iconTextureDownName);

            UpdateSignInStatus(alreadySignedIn);
        }

    }

    /// <summary>
    /// Unity's overloaded equality makes a destroyed component compare equal to null, so a late
    /// result does nothing. Otherwise, exactly one of the label and the button ends up active.
    /// </summary>
    private void UpdateSignInStatus(bool signInResult)
    {
        // This callback may come in after this object has been destroyed
        if (this != null)
        {
            if (signInResult)
            {
                alreadySignedInText.gameObject.SetActive(true);
                signInButton.gameObject.SetActive(false);
            }
            else
            {
                signInButton.gameObject.SetActive(true);
                alreadySignedInText.gameObject.SetActive(false);
            }
        }
    }

    public void SignInClick(ITouchable sender, TouchAndMouse touch)
    {
        // Clicks before SetSignInOption has supplied a callback are ignored.
        if (_onSignIn != null)
        {
            _onSignIn(_signInOption, UpdateSignInStatus);
        }
    }
}

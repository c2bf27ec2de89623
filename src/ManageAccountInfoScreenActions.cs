using System;
using System.Collections;
using ixreLia;
using ixreLia.Internal;
using ixreLia.UI;
using UnityEngine;

/// <summary>
/// The player's account screen: portrait, name, sign-in to Facebook and the social platform,
/// and the tabs with the leaderboards and the Facebook friends. Also the game-wide sign-in state
/// (events, automatic sign-in) and the full data reload.
/// </summary>
public class ManageAccountInfoScreenActions : MonoBehaviour
{
	public SpriteRenderer portraitSpriteRenderer;
	/// <summary>
	/// Touchable with NameClick: the first tap starts typing, the next (or Enter) saves.
	/// </summary>
	public Text2D nameText;
	public Text2D nameInfoText;
	public GameObject signInButton;
	public GameObject signOutButton;
	public TabManager tabManager;
	/// <summary>
	/// The content of each tab of tabManager, in the same order.
	/// </summary>
	public GameObject[] tabContents;
	public FacebookFriendsDataHolder facebookFriends;

	public event Action<string> onNameChanged;
	public static event Action<bool> onSocialPlatformLogin;
	public static event Action onSocialPlatformLogout;

	private static Texture2D _userPortraitTex;
	private static bool _autoSignInTried;

	private bool _editingName;
	private bool _savingName;
	private string _editedName = string.Empty;

	/// <summary>
	/// The Facebook picture once loaded, else the default portrait.
	/// </summary>
	public static Texture2D userPortraitTex {
		get {
			if (_userPortraitTex == null) {
				_userPortraitTex = Resources.Load<Texture2D>("Icons/portraitDefault");
			}
			return _userPortraitTex;
		}
	}

	public static string SignInOptionName(AllPersistentInfo.SignInOptions option)
	{
		switch (option) {
			case AllPersistentInfo.SignInOptions.Facebook:
				return "Facebook";
			case AllPersistentInfo.SignInOptions.GooglePlay:
				return "Google Play";
			case AllPersistentInfo.SignInOptions.GameCenter:
				return "Game Center";
		}
		return string.Empty;
	}

	#region Screen
	public void AccountInfoOnEnter(GlobalGameStateManager sender)
	{
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);
		MenuScreenToGameObjectLinker.instance.screenAccountInfo.SetActive(true);

		_editingName = false;
		nameInfoText.gameObject.SetActive(false);
		ShowName();
		RefreshSignIn();

		foreach (GameObject tabContent in tabContents) {
			tabContent.SetActive(false);
		}
		tabManager.onTabChange = OnTabChange;
		tabManager.DeactivateTabs();
		tabManager.ActivateTab(0);
	}

	public void AccountInfoOnExit(GlobalGameStateManager sender)
	{
		_editingName = false;
		tabManager.DeactivateTabs();
		MenuScreenToGameObjectLinker.instance.screenBackground.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopRow.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);
		MenuScreenToGameObjectLinker.instance.screenAccountInfo.SetActive(false);
	}

	public void OnTabChange(int newTab)
	{
		for (int i = 0; i < tabContents.Length; i++) {
			tabContents[i].SetActive(i == newTab);
		}
	}

	void OnEnable()
	{
		onSocialPlatformLogin += OnSocialPlatformLoginChanged;
		onSocialPlatformLogout += RefreshSignIn;
	}

	void OnDisable()
	{
		onSocialPlatformLogin -= OnSocialPlatformLoginChanged;
		onSocialPlatformLogout -= RefreshSignIn;
	}

	void OnSocialPlatformLoginChanged(bool success)
	{
		RefreshSignIn();
	}

	/// <summary>
	/// Portrait and the sign-in/out buttons: sign-in while an option is still open, sign-out
	/// while signed in anywhere.
	/// </summary>
	void RefreshSignIn()
	{
		Texture2D portrait = userPortraitTex;
		float portraitSize = portraitSpriteRenderer.sprite != null ? portraitSpriteRenderer.sprite.bounds.size.x : 1f;
		portraitSpriteRenderer.sprite = Sprite.Create(portrait, new Rect(0f, 0f, portrait.width, portrait.height), new Vector2(0.5f, 0.5f), portrait.width / portraitSize);

		bool facebook = FacebookManager.instance.IsLoggedIn();
		bool socialPlatform = SocialPlatformManager.IsLoggedIn();
		bool anyOpen = false;
		foreach (AllPersistentInfo.SignInOptions option in AllPersistentInfo.instance.availableSignInOptions) {
			anyOpen |= option == AllPersistentInfo.SignInOptions.Facebook ? !facebook : !socialPlatform;
		}
		signInButton.SetActive(anyOpen);
		signOutButton.SetActive(facebook || socialPlatform);
	}

	/// <summary>
	/// The account screen of the loaded menu, or null.
	/// </summary>
	static ManageAccountInfoScreenActions screen {
		get {
			MenuScreenToGameObjectLinker linker = MenuScreenToGameObjectLinker.instance;
			return linker != null && linker.screenAccountInfo != null ? linker.screenAccountInfo.GetComponent<ManageAccountInfoScreenActions>() : null;
		}
	}
	#endregion

	#region Name
	void ShowName()
	{
		string displayName = AllPersistentInfo.instance.userInfo.displayName;
		if (_editingName) {
			nameText.text = _editedName + "_";
		} else if (string.IsNullOrEmpty(displayName)) {
			nameText.text = TranslationManager.instance.GetTranslationString("ACCOUNT_NO_NAME");
		} else {
			nameText.text = displayName;
		}
	}

	public void NameClick(ITouchable sender, TouchAndMouse touch)
	{
		if (_savingName) {
			return;
		}
		if (_editingName) {
			ConfirmName();
			return;
		}
		_editingName = true;
		_editedName = AllPersistentInfo.instance.userInfo.displayName ?? string.Empty;
		nameInfoText.gameObject.SetActive(true);
		nameInfoText.text = TranslationManager.instance.GetTranslationString("ACCOUNT_NAME_HINT");
		ShowName();
	}

	/// <summary>
	/// While the name is edited, the keys typed this frame change it: backspace deletes, Enter
	/// saves.
	/// </summary>
	void Update()
	{
		if (!_editingName) {
			return;
		}
		string typed = Input.inputString;
		if (string.IsNullOrEmpty(typed)) {
			return;
		}
		foreach (char c in typed) {
			if (c == '\b') {
				if (_editedName.Length > 0) {
					_editedName = _editedName.Substring(0, _editedName.Length - 1);
				}
			} else if (c == '\n' || c == '\r') {
				ConfirmName();
				return;
			} else if (!char.IsControl(c)) {
				_editedName += c;
			}
		}
		ShowName();
	}

	/// <summary>
	/// "" when the name may be used, else the message why not: it must not be blank and may have
	/// at most MONSTER_NAME_MAX_LENGHT characters.
	/// </summary>
	public static string CheckName(string name)
	{
		if (string.IsNullOrEmpty(name)) {
			return TranslationManager.instance.GetTranslationString("ACCOUNT_NAME_EMPTY");
		}
		if (name.Length > AllPersistentInfo.MONSTER_NAME_MAX_LENGHT) {
			return TranslationManager.instance.GetTranslationStringFormated("ACCOUNT_NAME_TOO_LONG", AllPersistentInfo.MONSTER_NAME_MAX_LENGHT);
		}
		return string.Empty;
	}

	void ConfirmName()
	{
		string newName = _editedName.Trim();
		string error = CheckName(newName);
		if (error != string.Empty) {
			nameInfoText.text = error;
			return;
		}
		_editingName = false;
		nameInfoText.gameObject.SetActive(false);
		if (newName == AllPersistentInfo.instance.userInfo.displayName) {
			ShowName();
			return;
		}
		if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected) {
			ShowName();
			InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck);
			return;
		}
		_savingName = true;
		nameText.text = newName;
		BackendCalls.instance.UpdateUserData(newName, null, null, null, null, null, null, null, delegate(string result) {
			if (string.IsNullOrEmpty(result)) {
				AllPersistentInfo.instance.userInfo.displayName = newName;
			}
			// The screen may be gone (scene reloaded) by the time the server answers.
			if (this == null) {
				return;
			}
			_savingName = false;
			ShowName();
			if (string.IsNullOrEmpty(result)) {
				if (onNameChanged != null) {
					onNameChanged(newName);
				}
			} else {
				nameInfoText.gameObject.SetActive(true);
				nameInfoText.text = TranslationManager.instance.GetTranslationString("ACCOUNT_NAME_NOT_SAVED");
			}
		});
	}
	#endregion

	#region Sign-in
	public void SignInClick(ITouchable sender, TouchAndMouse touch)
	{
		DialogsManager.instance.ShowDialogSignIn(AllPersistentInfo.instance.availableSignInOptions, SignIn);
	}

	public void SocialPlatformSignInClick(ITouchable sender, TouchAndMouse touch)
	{
		SignIn((AllPersistentInfo.SignInOptions)SocialPlatformManager.Platform(), null);
	}

	public void FacebookSignInClick(ITouchable sender, TouchAndMouse touch)
	{
		SignIn(AllPersistentInfo.SignInOptions.Facebook, null);
	}

	public void SignOutClick(ITouchable sender, TouchAndMouse touch)
	{
		if (FacebookManager.instance.IsLoggedIn()) {
			FacebookManager.instance.LogOut();
			_userPortraitTex = null;
			ShowPortraitAndFriends();
		}
		if (SocialPlatformManager.IsLoggedIn()) {
			SocialPlatformManager.Logout();
			AllPersistentInfo.instance.socialPlatformsAutoSignInStatus = (int)AllPersistentInfo.SocialPlatformsAutoSignInStatus.DontTry;
			if (onSocialPlatformLogout != null) {
				onSocialPlatformLogout();
			}
		}
		RefreshSignIn();
	}

	/// <summary>
	/// Signs in with one option; onResult (may be null) gets whether it worked.
	/// </summary>
	static void SignIn(AllPersistentInfo.SignInOptions option, Action<bool> onResult)
	{
		if (option == AllPersistentInfo.SignInOptions.Facebook) {
			FacebookManager.instance.LogIn(success => {
				if (success) {
					OnFacebookLogin();
				}
				if (onResult != null) {
					onResult(success);
				}
			});
		} else if ((int)option == (int)SocialPlatformManager.Platform()) {
			SocialPlatformManager.Login(success => {
				if (success) {
					AllPersistentInfo.instance.socialPlatformsAutoSignInStatus = (int)AllPersistentInfo.SocialPlatformsAutoSignInStatus.AlwaysTry;
				}
				SocialPlatformLoginDone(success);
				if (onResult != null) {
					onResult(success);
				}
			});
		} else if (onResult != null) {
			onResult(false);
		}
	}

	/// <summary>
	/// Signs in to the social platform without being asked: on first runs once (a refusal is not
	/// asked again), after a successful sign-in on every start, never after the player signed out.
	/// </summary>
	public static void TryAutoSignInToSocialPlatform()
	{
		if (_autoSignInTried || SocialPlatformManager.Platform() == SocialPlatformManager.SocialPlatform.None || SocialPlatformManager.IsLoggedIn()) {
			return;
		}
		var status = (AllPersistentInfo.SocialPlatformsAutoSignInStatus)AllPersistentInfo.instance.socialPlatformsAutoSignInStatus;
		if (status == AllPersistentInfo.SocialPlatformsAutoSignInStatus.DontTry) {
			return;
		}
		_autoSignInTried = true;
		SocialPlatformManager.Login(success => {
			if (success) {
				AllPersistentInfo.instance.socialPlatformsAutoSignInStatus = (int)AllPersistentInfo.SocialPlatformsAutoSignInStatus.AlwaysTry;
			} else if (status == AllPersistentInfo.SocialPlatformsAutoSignInStatus.TryOnce) {
				AllPersistentInfo.instance.socialPlatformsAutoSignInStatus = (int)AllPersistentInfo.SocialPlatformsAutoSignInStatus.DontTry;
			}
			SocialPlatformLoginDone(success);
		});
	}

	static void SocialPlatformLoginDone(bool success)
	{
		if (success) {
			SocialPlatformLeaderboards.SendAllScores(true, true);
		}
		if (onSocialPlatformLogin != null) {
			onSocialPlatformLogin(success);
		}
	}

	/// <summary>
	/// After a Facebook log-in (also one kept from an earlier run): links the Facebook id to the
	/// player and takes the Facebook picture as portrait.
	/// </summary>
	internal static void OnFacebookLogin()
	{
		ixreLia.Facebook.FBUserInfo facebookUser = AllPersistentInfo.instance.facebookUserInfo;
		if (facebookUser == null) {
			return;
		}
		if (AllPersistentInfo.instance.userInfo.facebookId != facebookUser.id) {
			AllPersistentInfo.instance.userInfo.facebookId = facebookUser.id;
			BackendCalls.instance.UpdateUserData(null, facebookUser.id, null, null, null, null, null, null, null);
		}
		if (facebookUser.HasValidPicture()) {
			evriniaManagerMonoBehaviour.instance.StartCoroutine(LoadPortrait(facebookUser.picture.data.url));
		}
		ShowPortraitAndFriends();
	}

	static IEnumerator LoadPortrait(string url)
	{
		WWW www = new WWW(url);
		while (!www.isDone) {
			yield return null;
		}
		if (string.IsNullOrEmpty(www.error)) {
			_userPortraitTex = www.texture;
			ShowPortraitAndFriends();
		}
	}

	/// <summary>
	/// Redraws the portrait in the top bar and on the account screen and reloads the friends tab.
	/// </summary>
	static void ShowPortraitAndFriends()
	{
		MenuScreenToGameObjectLinker linker = MenuScreenToGameObjectLinker.instance;
		if (linker != null && linker.screenTopCurrency != null) {
			linker.screenTopCurrency.GetComponent<TopCurrencyActions>().UpdateProfilePicture(userPortraitTex);
		}
		ManageAccountInfoScreenActions accountScreen = screen;
		if (accountScreen != null && accountScreen.gameObject.activeInHierarchy) {
			accountScreen.RefreshSignIn();
			FacebookFriendsDataHolder friends = accountScreen.facebookFriends;
			if (friends != null && friends.gameObject.activeInHierarchy) {
				// Disabling unloads the old page; enabling loads the friends while logged in.
				friends.gameObject.SetActive(false);
				friends.gameObject.SetActive(true);
			}
		}
	}
	#endregion

	/// <summary>
	/// Reloads the game's data from the server and the menu in the current language: the
	/// reloading state, a new menu scene, the title screen, then the load with fresh user data.
	/// </summary>
	public static IEnumerator ReloadAllData()
	{
		LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING"));
		AllPersistentInfo.SaveToPlayerPrefs();
		AllPersistentInfo.userDataStatus = AllPersistentInfo.UserDataStatus.NotAvailable;
		TranslationLoader.SetTranslation(AllPersistentInfo.instance.language, true);

		GlobalGameStateManager.instance.stateMessage = TStateMessage.ReloadingData;
		while (GlobalGameStateManager.instance.stateMachine.State != MenuStates.i.reloadingData) {
			yield return null;
		}
		Application.LoadLevel("MenuScene");
		GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowTitleScreen;
		while (GlobalGameStateManager.instance.stateMachine.State != MenuStates.i.title) {
			yield return null;
		}
		yield return evriniaManagerMonoBehaviour.instance.StartCoroutine(AllPersistentInfo.instance.LoadInfo(true));
	}
}

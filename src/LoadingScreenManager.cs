using System;
using ixreLia.UI;
using UnityEngine;

/// <summary>
/// Full-screen loading overlay that blocks input. A callback given when showing it runs when the
/// loading it waits for is over, i.e. when it is hidden with the user data up to date.
/// </summary>
public class LoadingScreenManager : MonoBehaviour
{
	GameObject _loadingScreen;
	Text2D _text;
	Action _onLoaded;

	static LoadingScreenManager _instance = null;
	public static LoadingScreenManager instance {
		get {
			if (object.ReferenceEquals(null, _instance)) {
				var root = GameObject.Find("/LoadingScreenManager");
				if (root == null) {
					root = new GameObject("LoadingScreenManager");
				}
				_instance = root.GetComponent<LoadingScreenManager>();
				if (_instance == null) {
					_instance = root.AddComponent<LoadingScreenManager>();
				}
				DontDestroyOnLoad(root);
			}
			return _instance;
		}
	}

	public bool visible {
		get { return _loadingScreen != null && _loadingScreen.activeSelf; }
	}

	/// <summary>
	/// Builds the overlay from the LoadingScreen prefab, hidden.
	/// </summary>
	public void InitLoadingScreen()
	{
		if (_loadingScreen != null) {
			return;
		}
		_loadingScreen = (GameObject)Instantiate(Resources.Load<GameObject>("LoadingScreen"));
		_loadingScreen.name = "LoadingScreen";
		_loadingScreen.transform.parent = transform;
		_text = _loadingScreen.GetComponentInChildren<Text2D>();
		_loadingScreen.SetActive(false);
	}

	public void ShowLoadingScreen(string text, Action onShown = null)
	{
		InitLoadingScreen();
		DialogsManager.PlaceInFrontOfCamera(_loadingScreen.transform, DialogsManager.FindUICamera(), 1.0f);
		if (_text != null) {
			_text.text = text;
		}
		if (onShown != null) {
			_onLoaded += onShown;
		}
		_loadingScreen.SetActive(true);
	}

	/// <summary>
	/// Without ignoreState the overlay stays while a callback still waits for the user data.
	/// ignoreState hides it at once and drops the waiting callback (the player gave up waiting).
	/// </summary>
	public void HideLoadingScreen(bool ignoreState = false)
	{
		if (ignoreState) {
			_onLoaded = null;
		} else if (_onLoaded != null && AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.UpToDate) {
			return;
		}
		if (_loadingScreen != null) {
			_loadingScreen.SetActive(false);
		}
		var onLoaded = _onLoaded;
		_onLoaded = null;
		if (onLoaded != null) {
			onLoaded();
		}
	}

	void Update()
	{
		// Data that arrived before anybody hid the overlay still releases a waiting callback.
		if (_onLoaded != null && visible && AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.UpToDate) {
			HideLoadingScreen();
		}
	}

	void OnLevelWasLoaded(int level)
	{
		if (visible) {
			DialogsManager.PlaceInFrontOfCamera(_loadingScreen.transform, DialogsManager.FindUICamera(), 1.0f);
		}
	}
}

using System;
using System.Collections.Generic;
using Facebook.Unity;
using ixreLia.Facebook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The Facebook SDK behind the game: initialisation, log-in and out, the player's Graph profile
/// (kept in AllPersistentInfo.facebookUserInfo) and pages of the player's friends.
/// </summary>
public class FacebookManager : MonoBehaviour
{
	static readonly List<string> readPermissions = new List<string>() { "public_profile", "user_friends" };

	/// <summary>
	/// True while a Facebook window (the log-in) is over the game; the back key is then Facebook's.
	/// </summary>
	public bool visible { get; private set; }

	bool _initializing;

	static FacebookManager _instance = null;
	public static FacebookManager instance {
		get {
			if (object.ReferenceEquals(null, _instance)) {
				var root = GameObject.Find("/FacebookManager");
				if (root == null) {
					root = new GameObject("FacebookManager");
				}
				_instance = root.GetComponent<FacebookManager>();
				if (_instance == null) {
					_instance = root.AddComponent<FacebookManager>();
				}
				DontDestroyOnLoad(root);
			}
			return _instance;
		}
	}

	/// <summary>
	/// Starts the SDK once. A session the SDK kept from an earlier run is taken up again.
	/// </summary>
	public void InitFacebookManager()
	{
		if (FB.IsInitialized || _initializing) {
			return;
		}
		_initializing = true;
		FB.Init(() => {
			_initializing = false;
			if (IsLoggedIn()) {
				LoadUserInfo(success => {
					if (success) {
						ManageAccountInfoScreenActions.OnFacebookLogin();
					}
				});
			}
		});
	}

	public bool IsLoggedIn()
	{
		return FB.IsInitialized && FB.IsLoggedIn;
	}

	/// <summary>
	/// Shows Facebook's log-in; onResult(true) once the player is logged in and their profile is
	/// loaded, false when the log-in is cancelled or fails.
	/// </summary>
	public void LogIn(Action<bool> onResult)
	{
		if (!FB.IsInitialized) {
			InitFacebookManager();
		}
		visible = true;
		FB.LogInWithReadPermissions(readPermissions, result => {
			visible = false;
			if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || !IsLoggedIn()) {
				if (onResult != null) {
					onResult(false);
				}
				return;
			}
			LoadUserInfo(onResult);
		});
	}

	public void LogOut()
	{
		if (FB.IsInitialized) {
			FB.LogOut();
		}
		AllPersistentInfo.instance.facebookUserInfo = null;
	}

	void LoadUserInfo(Action<bool> onResult)
	{
		FB.API("/me?fields=id,name,picture.type(large)", HttpMethod.GET, result => {
			FBUserInfo userInfo = null;
			if (result != null && string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult)) {
				try {
					userInfo = JsonConvert.DeserializeObject<FBUserInfo>(result.RawResult);
				} catch (JsonException e) {
					Debug.LogWarning("Facebook profile: " + e.Message);
				}
			}
			if (userInfo != null && !string.IsNullOrEmpty(userInfo.id)) {
				AllPersistentInfo.instance.facebookUserInfo = userInfo;
			} else {
				userInfo = null;
			}
			if (onResult != null) {
				onResult(userInfo != null);
			}
		});
	}

	/// <summary>
	/// One page of count friends who play the game. pagingToken is a cursor of an earlier page:
	/// with loadNextPage the page after it, else the page before it. A failed request gives an
	/// empty list and no paging.
	/// </summary>
	public void GetFriends(int count, Action<List<FBUserInfo>, FBPaging> onFriends, string pagingToken, bool loadNextPage)
	{
		string query = "/me/friends?fields=id,name,picture&limit=" + count;
		if (!string.IsNullOrEmpty(pagingToken)) {
			query += (loadNextPage ? "&after=" : "&before=") + Uri.EscapeDataString(pagingToken);
		}
		FB.API(query, HttpMethod.GET, result => {
			List<FBUserInfo> friends = new List<FBUserInfo>();
			FBPaging paging = null;
			if (result != null && string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult)) {
				try {
					JObject page = JObject.Parse(result.RawResult);
					if (page["data"] is JArray data) {
						friends = data.ToObject<List<FBUserInfo>>();
					}
					// Graph nests the cursors: paging.cursors.before/after beside paging.previous/next.
					if (page["paging"] is JObject graphPaging) {
						paging = new FBPaging();
						paging.before = (string)graphPaging.SelectToken("cursors.before");
						paging.after = (string)graphPaging.SelectToken("cursors.after");
						paging.previous = (string)graphPaging["previous"];
						paging.next = (string)graphPaging["next"];
					}
				} catch (JsonException e) {
					Debug.LogWarning("Facebook friends: " + e.Message);
				}
			}
			if (onFriends != null) {
				onFriends(friends, paging);
			}
		});
	}
}

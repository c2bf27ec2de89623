/*
 * Shows one page of the user's Facebook friends as pooled LeaderboardEntry rows. It loads the
 * first page when enabled while logged in and clears everything when disabled. LoadFriends hides
 * the paging buttons, recycles the current rows and asks FacebookManager for a page. The callback
 * fills the rows, starts picture downloads and stores the paging tokens that the next and previous
 * buttons pass back to LoadFriends. During a request the login button serves as a loading label,
 * and it is hidden once the page arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ixreLia;
using ixreLia.UI;
using ixreLia.Internal;
using ixreLia.Facebook;
using System;

public class FacebookFriendsDataHolder : MonoBehaviour
{
	public ManageAccountInfoScreenActions manageAccountInfoScreenActions;
	public GUIButton2D loginButton;
	public Text2D loginButtonText;
	public Collider loginButtonCollider;
	public Transform friendEntryParent;
	public GUIButton2D previousPage;
	public GUIButton2D nextPage;
	/// <summary>
	/// Page size passed to GetFriends.
	/// </summary>
	public int howManyFriendsToLoad = 7;

	/// <summary>
	/// Rows move from the used list to the unused list in ClearFriendEntries and back when a page
	/// is shown. This class never destroys them.
	/// </summary>
	private List<LeaderboardEntry> notUsedFriendEntries = new List<LeaderboardEntry>();
	private List<LeaderboardEntry> usedFriendEntries = new List<LeaderboardEntry>();
	/// <summary>
	/// Tracked so that ClearFriendEntries can stop downloads before their rows are reused.
	/// </summary>
	private List<Coroutine> runningCoroutines = new List<Coroutine>();
	private string previousPageToken = string.Empty;
	private string nextPageToken = string.Empty;

	void OnEnable()
	{
		if (FacebookManager.instance.IsLoggedIn())
		{
			this.LoadFriends(string.Empty);
		}
	}

	void OnDisable()
	{
		this.UnloadFriends();
	}

	/// <summary>
	/// pagingToken and loadNextPage are passed straight through to GetFriends. An empty token
	/// requests the first page.
	/// </summary>
	public void LoadFriends(string pagingToken = "", bool loadNextPage = false)
	{
		this.loginButton.gameObject.SetActive(true);
		this.loginButtonText.text = TranslationManager.instance.GetTranslationString("LOADING");
		this.loginButtonCollider.enabled = false;
		this.previousPage.gameObject.SetActive(false);
		this.nextPage.gameObject.SetActive(false);
		// Rows are recycled before the request, so the pool is ready when the callback runs.
		this.ClearFriendEntries();
		FacebookManager.instance.GetFriends(this.howManyFriendsToLoad, (friends,paging) => {
			if (friends.Count > 0)
			{
				float itemPosY = 0;
				GameObject refFriendEntry = (GameObject)Resources.Load("FriendEntry");
				foreach (FBUserInfo userInfo in friends)
				{
					LeaderboardEntry facebookEntryScr = null;
					// Takes a row from the pool first and instantiates a new one from the
					// FriendEntry resource only when the pool is empty.
					if (this.notUsedFriendEntries.Count == 0)
					{
						// create new friend entry
						GameObject friendEntry = (GameObject)Instantiate(refFriendEntry, refFriendEntry.transform.localPosition, refFriendEntry.transform.rotation);
						friendEntry.transform.parent = this.friendEntryParent;
						facebookEntryScr = friendEntry.GetComponent<LeaderboardEntry>();
					}
					else
					{
						// reuse existent
						facebookEntryScr = this.notUsedFriendEntries[0];
						this.notUsedFriendEntries.Remove(facebookEntryScr);
					}
					this.usedFriendEntries.Add(facebookEntryScr);
					facebookEntryScr.gameObject.SetActive(true);
					Vector3 posF = facebookEntryScr.localPosition;
					posF.y = itemPosY;
					facebookEntryScr.transform.localPosition = posF;
					// Rows stack downward by 0.32. The first sits at y 0, the second at -0.32 and
					// the third at -0.64.
					itemPosY -= 0.32f;
					facebookEntryScr.userName.text = userInfo.name;

					// Passes true only for the row whose id matches the logged-in user's Facebook
					// id.
					if (userInfo.id == AllPersistentInfo.instance.userInfo.facebookId)
					{
						facebookEntryScr.UpdateEntry(true);
					}
					else
					{
						facebookEntryScr.UpdateEntry(false);
					}

					if (userInfo.HasValidPicture())
					{
						// The download coroutine runs on evriniaManagerMonoBehaviour.instance, not
						// on this component. Each handle is kept so that it can be stopped later.
						Coroutine downloadCoroutine = evriniaManagerMonoBehaviour.instance.StartCoroutine(
							this.DownloadPicture(userInfo.picture.data.url, delegate(Texture2D texture) {
								if (facebookEntryScr != null && facebookEntryScr.userIcon != null)
								{
									facebookEntryScr.userIconTexture = texture;
									// Sprite with translated size
									float x_size = facebookEntryScr.userIcon.sprite.bounds.size.x;
									// Pixels per unit is the texture width divided by the old
									// sprite's width, so the new sprite keeps that world width.
									// For example, a 100-pixel texture replacing a 0.5-unit sprite
									// gives 200, so the new sprite is 0.5 units wide.
									Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f,0.5f), texture.width / x_size);
									facebookEntryScr.userIcon.sprite = sp;
								}
							})
						);
						this.runningCoroutines.Add(downloadCoroutine);
					}
				}
			}

			if (paging != null)
			{
				// Next
				if (paging.after != null
				    && paging.next != null
				    && !paging.after.Equals(string.Empty)
				    && !paging.next.Equals(string.Empty))
				{
					this.nextPage.gameObject.SetActive(true);
					this.nextPageToken = paging.after;
				}
				else
				{
					this.nextPage.gameObject.SetActive(false);
					this.nextPageToken = string.Empty;
				}
				// Previous
				if (paging.before != null
				    && paging.previous != null
				    && !paging.before.Equals(string.Empty)
				    && !paging.previous.Equals(string.Empty))
				{
					this.previousPage.gameObject.SetActive(true);
					this.previousPageToken = paging.before;
				}
				else
				{
					this.previousPage.gameObject.SetActive(false);
					this.previousPageToken = string.Empty;
				}
			}
			else
			{
				this.nextPage.gameObject.SetActive(false);
				this.previousPage.gameObject.SetActive(false);
				this.previousPageToken = string.Empty;
				this.nextPageToken = string.Empty;
			}

			// Restores the login label and collider disabled at the start, then hides the button
			// now that the page has loaded.
			this.loginButtonText.text = TranslationManager.instance.GetTranslationString("LOG_IN");
			this.loginButtonCollider.enabled = true;
			this.loginButton.gameObject.SetActive(false);
		}, pagingToken, loadNextPage);
	}

	private void UnloadFriends()
	{
		// Paging information
		this.previousPage.gameObject.SetActive(false);
		this.nextPage.gameObject.SetActive(false);
		this.previousPageToken = string.Empty;
		this.nextPageToken = string.Empty;
		// Remove items
		this.loginButton.gameObject.SetActive(true);
		this.loginButtonText.text = TranslationManager.instance.GetTranslationString("LOG_IN");
		this.loginButtonCollider.enabled = true;
		this.ClearFriendEntries();
	}

	private void ClearFriendEntries()
	{
		// Stopping the downloads first means no late callback can assign a texture to a row that
		// is being recycled.
		foreach (Coroutine coroutine in this.runningCoroutines)
		{
			if (evriniaManagerMonoBehaviour.instance != null && coroutine != null)
			{
				evriniaManagerMonoBehaviour.instance.StopCoroutine(coroutine);
			}
		}
		this.runningCoroutines.Clear();
		foreach (LeaderboardEntry friendEntry in this.usedFriendEntries)
		{
			if (friendEntry != null)
			{
				friendEntry.ClearData();
			}
			friendEntry.gameObject.SetActive(false);
			this.notUsedFriendEntries.Add(friendEntry);
		}
		this.usedFriendEntries.Clear();
	}

	private IEnumerator DownloadPicture(string imagePath, Action<Texture2D> callbackAfterDownload)
	{
		// Polls the request once per frame until it finishes, then hands its texture to the
		// callback.
		WWW www = new WWW(imagePath);
		while (!www.isDone)
		{
			yield return null;
		}

		if (callbackAfterDownload != null)
		{
			callbackAfterDownload(www.texture);
		}
	}

	public void NextPage_ButtonClick(ixreLia.UI.ITouchable sender, TouchAndMouse touch)
	{
		// Next passes true as loadNextPage. Previous uses the default false.
		this.LoadFriends(this.nextPageToken, true);
	}

	public void PreviousPage_ButtonClick(ixreLia.UI.ITouchable sender, TouchAndMouse touch)
	{
		this.LoadFriends(this.previousPageToken);
	}
}

/*
 * Shows one leaderboard screen: a logged-out prompt with the player's local score, or pages of
 * online scores fetched through SocialPlatformManager and drawn as pooled entry objects. Enable,
 * login, toggle and paging events all go through StartDataLoad, which runs LoadData as a
 * coroutine; the request callback hands results to OnLeaderboardDataCollected, which chooses
 * between a private-profile prompt, the score rows or a failure view. Whether the regional or
 * global board is shown, and whether it starts at the top or around the player, is read from
 * per-type flags in AllPersistentInfo, so every method re-reads those flags instead of caching
 * them. UnloadData and ClearLeaderboardEntries return entries to the pool and stop pending work
 * before a new load.
 */
using UnityEngine;
using System.Collections;

using ixreLia;
using ixreLia.UI;
using ixreLia.Internal;
using System.Security.Cryptography;

using GooglePlayGames.BasicApi.SavedGame;
using Facebook;

using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Drives one leaderboard screen. Loads run as coroutines on evriniaManagerMonoBehaviour.instance,
/// not on this object, so disabling this screen does not stop them. UnloadData and
/// ClearLeaderboardEntries stop them explicitly.
/// </summary>
public class LeaderboardDataHolder : MonoBehaviour
{
    [Header("Basic Info")]
    public ManageAccountInfoScreenActions manageAccountInfoScreenActions;
	/// <summary>
	/// Page size passed to both the first-page and the next/previous-page score requests.
	/// </summary>
	public int howManyEntriesToLoad = 7;
    /// <summary>
    /// Chooses the global leaderboard ID in Awake and which pair of AllPersistentInfo flags
    /// (global/regional, top/user-centered) every method reads.
    /// </summary>
    public SocialPlatformLeaderboards.LeaderboardType leaderboardType;
    /// <summary>
    /// Supplies the locally stored score shown in the single entry used when logged out, on failure
    /// or when the player's profile is private.
    /// </summary>
    public LocalLeaderboardAbstractImplementation localLeaderboardScoreImplementation;

    [Header("Login")]
    public GUIButton2D loginButton;
    public Text2D loginInfoText;

    [Header("Buttons, Labels, ...")]
    public GUIButton2D_Text showMoreButton;
	public Collider showMoreButtonCollider;
    public GUIButton2D previousPage;
	public Collider previousPageCollider;
    public GUIButton2D nextPage;
	public Collider nextPageCollider;
    public GUIButton2D retryButton;
    public GUIButton2D makePublicButton;
    public GUIButton2D_SecondLayer topScoresButton;
	public Collider topScoresButtonCollider;
	public GUIButton2D_SecondLayer globalScoresButton;
	public Collider globalScoresButtonCollider;
    public Text2D leaderboardCaptionLabel;
	public Text2D globalRegionalTextLabel;
	public Transform leaderboardEntryParent;

    [Header("Colors")]
    public Color enabledItemColor = Color.white;
    public Color disabledItemColor;

    [Header("Sprites")]
    public Sprite leaderboardStart_Top_img;
    public Sprite leaderboardStart_Top_down_img;
    public Sprite leaderboardStart_UserCentered_img;
    public Sprite leaderboardStart_UserCentered_down_img;
    
	public Sprite leaderboard_Global_img;
	public Sprite leaderboard_Global_down_img;
	public Sprite leaderboard_Region_img;
	public Sprite leaderboard_Region_down_img;

    /// <summary>
    /// Set in Awake from leaderboardType; stays null for any type other than the two handled there.
    /// </summary>
    private string _leaderboardID_Global;
    /// <summary>
    /// Null or empty when the player has no region, which hides the global/regional toggle and
    /// forces the global flag on.
    /// </summary>
    private string _leaderboardID_Region;
    /// <summary>
    /// Loaded from Resources once in Awake and instantiated only when the pool of unused entries is
    /// empty.
    /// </summary>
    private GameObject leaderboardEntryPrefab;
    /// <summary>
    /// Picture-wait coroutines started on evriniaManagerMonoBehaviour.instance, kept so
    /// ClearLeaderboardEntries can stop them before their rows are reused.
    /// </summary>
    private List<Coroutine> runningCoroutines = new List<Coroutine>();
	/// <summary>
	/// The entry that shows the player's own local score; UnloadData returns it to the pool and
	/// sets it back to null.
	/// </summary>
	private LeaderboardEntry localLeaderboardEntry;
    /// <summary>
    /// Pool of hidden entries ready for reuse; LoadLeaderboardEntry takes from index 0 and creates
    /// a new object only when this is empty.
    /// </summary>
    private List<LeaderboardEntry> notUsedLeaderboardEntries = new List<LeaderboardEntry>();
    /// <summary>
    /// Entries currently shown; ClearLeaderboardEntries moves all of them back to
    /// notUsedLeaderboardEntries.
    /// </summary>
    private List<LeaderboardEntry> usedLeaderboardEntries = new List<LeaderboardEntry>();

    /// <summary>
    /// Token of the newest score request; a callback whose captured copy differs from this belongs
    /// to a superseded load and is ignored.
    /// </summary>
    private string _currentLoadDataCallbackGUID;
    /// <summary>
    /// Counts failed callbacks since the last fresh load; reset to 0 only when LoadData runs with
    /// errorOnPreviousTry false.
    /// </summary>
    private int faultyTries = 0;// To prevent endless loops in LoadData
    /// <summary>
    /// The running LoadData coroutine, stopped before a new one starts so only one load drives the
    /// view at a time.
    /// </summary>
    private Coroutine loadDataCoroutine;

    /// <summary>
    /// Set when the app loses focus while the make-public button is visible; the next focus event
    /// consumes it and reloads.
    /// </summary>
    private bool forceReloadData = false;


    /// <summary>
    /// Resolves the leaderboard IDs for this screen's type and decides once whether the
    /// global/regional toggle is offered.
    /// </summary>
    private void Awake()
    {
        // Resolved by name from a Resources folder; every row and the local entry are copies of
        // this one prefab.
        leaderboardEntryPrefab = Resources.Load("LeaderboardEntry") as GameObject;

        switch(leaderboardType)
        {
            case SocialPlatformLeaderboards.LeaderboardType.monstersDefeated:
                _leaderboardID_Global = SocialPlatformLeaderboards.leaderboard_monsters_defeated;
                break;
            case SocialPlatformLeaderboards.LeaderboardType.experience:
                _leaderboardID_Global = SocialPlatformLeaderboards.leaderboard_experience;
                break;
        }

        // Filter leaderboardID by Region
        if (!string.IsNullOrEmpty(AllPersistentInfo.instance.userInfo.region))
        {
            // The regional ID is derived from the global one plus the stored region, so it depends
            // on leaderboardType being handled in the switch above.
            _leaderboardID_Region = SocialPlatformLeaderboards.GetRegionLeaderboardID(_leaderboardID_Global, AllPersistentInfo.instance.userInfo.region);
        }

        // Forcing the global flag here means later code that picks the regional ID when the flag
        // is false only does so when a regional ID was derived.
        if (string.IsNullOrEmpty(_leaderboardID_Region))// If there is no region just show global scores.
        {
            this.globalScoresButton.gameObject.SetActive(false);
            if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
            {
                AllPersistentInfo.instance.experience_globalScores = true;
            }
            else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
            {
                AllPersistentInfo.instance.monstersDefeated_globalScores = true;
            }
        }
        else
        {
            this.globalScoresButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Single entry point for loads: errorOnPreviousTry true keeps the retry counter and delays 0.2
    /// seconds, and loadNextPage null loads the first page while true/false moves forward/back.
    /// </summary>
    private void StartDataLoad(bool errorOnPreviousTry, bool? loadNextPage = null)
    {
        // Stopping the previous coroutine first keeps an older load from running alongside the new
        // one; callbacks it already issued are filtered by the GUID token instead.
        if (evriniaManagerMonoBehaviour.instance != null && loadDataCoroutine != null)
        {
            evriniaManagerMonoBehaviour.instance.StopCoroutine(loadDataCoroutine);
            loadDataCoroutine = null;
        }
        loadDataCoroutine = evriniaManagerMonoBehaviour.instance.StartCoroutine(LoadData(errorOnPreviousTry, loadNextPage));
    }

    /// <summary>
    /// Subscribes to login, logout, name-change and focus events, then either loads online scores
    /// or shows the logged-out state with the local score.
    /// </summary>
    private void OnEnable()
    {
        ManageAccountInfoScreenActions.onSocialPlatformLogin += this.OnSocialPlatformLogin;
        ManageAccountInfoScreenActions.onSocialPlatformLogout += this.OnSocialPlatformLogout;

        manageAccountInfoScreenActions.onNameChanged += this.OnNameChanged;

        // Subscribed on the shared manager, so OnDisable must remove the same handler or it keeps
        // firing after this screen is hidden.
        evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause += OnApplicationFocusOrUnpause;
        if (SocialPlatformManager.IsLoggedIn())
        {
            StartDataLoad(false);
        }
        else
        {
            UnloadData();
            LoggedOutView();
            // Logged-out state: one row at y 0 with the stored display name and local score,
            // marked as the player's own entry but not connected.
            localLeaderboardEntry = this.LoadLeaderboardEntry(leaderboardEntryPrefab, 0f, AllPersistentInfo.instance.userInfo.displayName, this.localLeaderboardScoreImplementation.GetScore(), true, false);
        }
    }

    /// <summary>
    /// Mirrors OnEnable's subscriptions and stops all loads, so a hidden screen neither reacts to
    /// events nor keeps pending callbacks that change the view.
    /// </summary>
    private void OnDisable()
    {
        ManageAccountInfoScreenActions.onSocialPlatformLogin -= this.OnSocialPlatformLogin;
        ManageAccountInfoScreenActions.onSocialPlatformLogout -= this.OnSocialPlatformLogout;
        manageAccountInfoScreenActions.onNameChanged -= this.OnNameChanged;
        evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= OnApplicationFocusOrUnpause;

        UnloadData();
    }

    /// <summary>
    /// Reloads after the app comes back to the foreground if it was left while the make-public
    /// prompt was shown, which covers returning from the profile app opened by
    /// MakePublic_ButtonClick.
    /// </summary>
    void OnApplicationFocusOrUnpause(bool activated)
    {
        // Unity's overloaded equality reports a destroyed component as null, so the handler
        // removes itself from the shared event in that case.
        if (this == null)// The object(Gameobject) was destroyed
        {
            evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= OnApplicationFocusOrUnpause;
            Debug.LogWarning("OnApplicationFocusOrUnpause in LeaderboardDataHolder");
        }
        if (activated == true)//We are back over facebook or some times also in UNITY !WATCH OUT!
        {
            if(this.forceReloadData == true)
            {
                this.forceReloadData = false;
                if (SocialPlatformManager.IsLoggedIn())
                {
                    UnloadData();
                    StartDataLoad(false);
                }
            }
        }
        else// We are going to UNITY -> Facebook(or some other reason like: loading scene)
        {
            // The flag is only armed while the private-profile prompt is on screen; other focus
            // losses do not cause a reload.
            if(makePublicButton.gameObject.activeInHierarchy == true)
            {
                this.forceReloadData = true;
            }
        }
    }

    /// <summary>
    /// Login events come from a static event, so every enabled leaderboard screen reacts to the
    /// same login.
    /// </summary>
    private void OnSocialPlatformLogin(bool success)
    {
        if (success == true)
        {
            StartDataLoad(false);
        }
        else
        {
            // On failure the logged-out view stays as it was and only the message text changes to
            // name the sign-in option.
            this.loginInfoText.text = TranslationManager.instance.GetTranslationStringFormated("LEADERBOARDS_LOGIN_FAILED", ManageAccountInfoScreenActions.SignInOptionName((AllPersistentInfo.SignInOptions)SocialPlatformManager.Platform()));
        }
    }

    /// <summary>
    /// Same steps as the logged-out branch of OnEnable: stop loads, return entries, show the
    /// sign-in prompt and the local score row.
    /// </summary>
    private void OnSocialPlatformLogout()
    {
        UnloadData();
        LoggedOutView();
        localLeaderboardEntry = this.LoadLeaderboardEntry(leaderboardEntryPrefab, 0f, AllPersistentInfo.instance.userInfo.displayName, this.localLeaderboardScoreImplementation.GetScore(), true, false);
    }

    /// <summary>
    /// Only the local row is renamed; rows from online data keep the names returned by the
    /// platform.
    /// </summary>
    private void OnNameChanged(string newName)
    {
        if (localLeaderboardEntry != null)
        {
            localLeaderboardEntry.userName.text = newName;
        }
    }

    /// <summary>
    /// Requests one page of scores and lets the callback either retry through StartDataLoad or pass
    /// the result to OnLeaderboardDataCollected; the coroutine itself ends after sending the
    /// request.
    /// </summary>
    private IEnumerator LoadData(bool errorOnPreviousTry, bool? loadNextPage = null)
    {
        // A fresh load shows the loading state and returns all current rows to the pool; a retry
        // skips both, so the loading view stays up across retries.
        if (errorOnPreviousTry == false)
        {
            faultyTries = 0;
            // 1. Show a loading message
            LoadingView();

            //Unload old leaderboard templates
            this.ClearLeaderboardEntries();
        }
        else
        {
            // The 0.2 second pause spaces out retries; with the limit below that is at most 11
            // retries after the first attempt.
            yield return new WaitForSeconds(0.2f);
        }

        // 2. Wait for an answer.

        bool globalScores = false;
        if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
        {
            globalScores = AllPersistentInfo.instance.experience_globalScores;
        }
        else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
        {
            globalScores = AllPersistentInfo.instance.monstersDefeated_globalScores;
        }
        // Flag true picks the global board; false picks the regional one, which Awake guarantees
        // exists when the flag can be false.
        string leaderboardID = globalScores ? _leaderboardID_Global : _leaderboardID_Region;

        // With an empty ID no request is sent and the screen stays in the loading state.
        if (leaderboardID.Equals(string.Empty) == false)
        {
            // Paging requests pass firstPage false to OnLeaderboardDataCollected, so the
            // private-profile check below only applies to the first page.
            if (loadNextPage != null)
            {
                // Special Buttons (nextPage, previousPage) clicked. Always load the correct page!
                bool loadedDataCallback = false;
                // A new token for each request; older requests still in flight then fail the
                // comparison in their callbacks.
                _currentLoadDataCallbackGUID = Guid.NewGuid().ToString();
                string _guid = _currentLoadDataCallbackGUID;
                SocialPlatformManager.GetNextScorePage(leaderboardID, howManyEntriesToLoad, (bool)loadNextPage,
                                                               (IScore[] data, string title, ulong aproxRowCount, bool errorRetrievingData, bool isDataValid) =>
                {
                    // loadedDataCallback makes the callback handle at most one answer per request,
                    // and the token check drops answers after a newer load has started.
                    if (!loadedDataCallback && _currentLoadDataCallbackGUID == _guid)
                    {
                        loadedDataCallback = true;
                        if (data == null || errorRetrievingData == true)
                        {
                            // Example: faultyTries runs 0, 1, ... 10 through eleven retries; when
                            // the eleventh retry also fails the counter is 11, this test fails and
                            // the failure view is shown.
                            if (faultyTries <= 10)
                            {
                                faultyTries++;
                                // Passing loadNextPage through makes the retry ask for the same
                                // page direction as the failed request.
                                StartDataLoad(true, loadNextPage);
                                return;
                            }
                        }
                        // Reached only after retries are used up or with good data; null data
                        // routes to the failure view in OnLeaderboardDataCollected.
                        if (data == null || errorRetrievingData == true)
                        {
                            OnLeaderboardDataCollected(null, null, 0, false, false);
                        }
                        else
                        {
                            OnLeaderboardDataCollected(data, title, aproxRowCount, isDataValid, false);
                        }
                    }
                });
            }
            else
            {
                // Loading normal page
                bool loadedDataCallback = false;
                _currentLoadDataCallbackGUID = Guid.NewGuid().ToString();
                string _guid = _currentLoadDataCallbackGUID;

                // Top-scores mode starts at rank 1; otherwise the page is centered on the player,
                // and this flag also decides the private-profile check later.
                bool topScores = false;
                if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
                {
                    topScores = AllPersistentInfo.instance.experience_topScores;
                }
                else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
                {
                    topScores = AllPersistentInfo.instance.monstersDefeated_topScores;
                }

                // First-page request over all users and all time; the retry below passes
                // loadNextPage, which is null on this path, so a retry loads the first page again.
                SocialPlatformManager.GetScores(leaderboardID, topScores, howManyEntriesToLoad,
                                                            UserScope.Global, TimeScope.AllTime,
                                                            (IScore[] data, string title, ulong aproxRowCount, bool errorRetrievingData, bool isDataValid) =>
                {
                    if (!loadedDataCallback && _currentLoadDataCallbackGUID == _guid)
                    {
                        loadedDataCallback = true;
                        if (data == null || errorRetrievingData == true)
                        {
                            if (faultyTries <= 10)
                            {
                                faultyTries++;
                                StartDataLoad(true, loadNextPage);
                                return;
                            }
                        }
                        if (data == null || errorRetrievingData == true)
                        {
                            // firstPage is true on this path only, which enables the
                            // private-profile prompt when the player is missing from a
                            // user-centered page.
                            OnLeaderboardDataCollected(null, null, 0, false, true);
                        }
                        else
                        {
                            OnLeaderboardDataCollected(data, title, aproxRowCount, isDataValid, true);
                        }
                    }
                });
            }
        }

        yield return null;
    }

    /// <summary>
    /// Turns a page of scores into rows, or shows the failure view when data is null or marked
    /// invalid; user profiles are looked up first, so the rows are built inside that callback.
    /// </summary>
    private void OnLeaderboardDataCollected(IScore[] data, string title, ulong aproxRowCount, bool isDataValid, bool firstPage)
    {
        if (data != null && isDataValid)
        {
            float yPosition = 0f;

            // Profiles are fetched for all scores at once; the dictionary's order is the order in
            // which rows are stacked downward.
            SocialPlatformManager.GetUsersForScores(data, (Dictionary<IScore, IUserProfile> usersAndScores) =>
            {
                if (data == null)
                {
                    Debug.LogWarning("Leaderboards: Data already null: Something unexpected happened");
                    // Show no leaderboard results...
                    if (loginInfoText != null && retryButton != null && loginButton != null)
                    {
                        LoggedOutView();
                        localLeaderboardEntry = this.LoadLeaderboardEntry(leaderboardEntryPrefab, 0f, AllPersistentInfo.instance.userInfo.displayName, this.localLeaderboardScoreImplementation.GetScore(), true, false);
                        loginInfoText.text = TranslationManager.instance.GetTranslationStringFormated("LEADERBOARD_DOWNLOAD_FAILED", ManageAccountInfoScreenActions.SignInOptionName((AllPersistentInfo.SignInOptions)SocialPlatformManager.Platform()));

                        retryButton.gameObject.SetActive(true);
                        loginButton.gameObject.SetActive(false);
                        makePublicButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Only a user-centered page is expected to contain the player, so only then is
                    // their absence checked.
                    bool addLocalScore = false;

                    if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
                    {
                        addLocalScore = !AllPersistentInfo.instance.experience_topScores;
                    }
                    else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
                    {
                        addLocalScore = !AllPersistentInfo.instance.monstersDefeated_topScores;
                    }

                    // Starting at true means top-scores pages never take the private-profile
                    // branch.
                    bool localScoreEntryFound = true;
                    if (addLocalScore == true)
                    {
                        localScoreEntryFound = false;
                        foreach (KeyValuePair<IScore, IUserProfile> entry in usersAndScores)
                        {
                            if (entry.Key.userID == Social.localUser.id)
                            {
                                localScoreEntryFound = true;
                                break;
                            }
                        }
                    }
                    
                    // A user-centered first page without the player is treated as a private
                    // profile: only the local score row, no paging, and the make-public button.
                    if (localScoreEntryFound == false && firstPage == true)
                    {
                        // Placed at y 0 while the page's own rows are not drawn in this branch.
                        localLeaderboardEntry = this.LoadLeaderboardEntry(leaderboardEntryPrefab, 0f, AllPersistentInfo.instance.userInfo.displayName, this.localLeaderboardScoreImplementation.GetScore(), true, false);

						nextPage.gameObject.SetActive(false);
						previousPage.gameObject.SetActive(false);
                        LoggedInView();
                        ChangeButtonImage_LeaderboardStart();
                        ChangeButtonImage_Globality();
                        loginInfoText.gameObject.SetActive(true);
                        loginInfoText.text = TranslationManager.instance.GetTranslationStringFormated("LEADERBOARDS_PRIVATE_PROFILE", ManageAccountInfoScreenActions.SignInOptionName((AllPersistentInfo.SignInOptions)SocialPlatformManager.Platform()));
                        makePublicButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        // Each row is placed 0.353 units below the previous one: y 0, -0.353,
                        // -0.706 and so on.
                        foreach (KeyValuePair<IScore, IUserProfile> entry in usersAndScores)
                        {
                            // Null-safe reads pass a null name or score to the row when the
                            // profile or score is missing.
                            string username = entry.Value != null ? entry.Value.userName : null;
                            string formattedValue = entry.Key != null ? entry.Key.formattedValue : null;
                            bool myEntry = true;
                            if (entry.Key.userID == Social.localUser.id)// This is my entry
                            {
                                myEntry = true;
                            }
                            else
                            {
                                if (entry.Value != null && entry.Value.isFriend)
                                {
                                    myEntry = false;
                                }
                                else
                                {
                                    myEntry = false;
                                }
                            }

                            // Passing connected true and the rank lets LoadLeaderboardEntry show
                            // name and icon for the player's own row and for ranks below 100.
                            LeaderboardEntry leaderboardEntryScr = this.LoadLeaderboardEntry(leaderboardEntryPrefab, yPosition,
                                                                                              username, formattedValue,
                                                                                              myEntry, true, entry.Key.rank, aproxRowCount);

                            // Load image or use cache

                            yPosition -= 0.353f;
                            // An image already present is applied right away; otherwise a
                            // coroutine waits for it to arrive.
                            if (entry.Value != null && entry.Value.image != null)
                            {
                                // The placeholder sprite's width in world units sets the scale of
                                // the new picture.
                                float initialImageSize = leaderboardEntryScr.userIcon.sprite.bounds.size.x;
                                // pixelsPerUnit is image width divided by the placeholder width,
                                // so the new sprite keeps the same on-screen size; example: a 96
                                // px image over a 0.3 unit placeholder gives 320, and 96 / 320 =
                                // 0.3 units.
                                Sprite newImage = Sprite.Create(entry.Value.image, new Rect(0, 0, entry.Value.image.width, entry.Value.image.height), new Vector2(0.5f, 0.5f), entry.Value.image.width / initialImageSize);
                                leaderboardEntryScr.userIcon.sprite = newImage;
                            }
                            else
                            {
                                // Wrapped in a one-element array because WaitPics and
                                // ArePicturesLoaded work on arrays of profiles.
                                IUserProfile[] myProfilesArray = new IUserProfile[] { entry.Value };
                                Coroutine startedCoroutine = evriniaManagerMonoBehaviour.instance.StartCoroutine(this.WaitPics(myProfilesArray, (IUserProfile[] profiles) =>
                                {
                                    if (profiles != null)
                                    {
                                        if (profiles.Length > 0)
                                        {
                                            if (profiles[0] != null)
                                            {
                                                if (leaderboardEntryScr != null)
                                                {
                                                    if (leaderboardEntryScr.userIcon != null)
                                                    {
                                                        if (leaderboardEntryScr.userIcon.sprite != null)
                                                        {
                                                            float initialImageSize = leaderboardEntryScr.userIcon.sprite.bounds.size.x;
                                                            Sprite newImage = Sprite.Create(profiles[0].image, new Rect(0, 0, profiles[0].image.width, profiles[0].image.height), new Vector2(0.5f, 0.5f), profiles[0].image.width / initialImageSize);
                                                            leaderboardEntryScr.userIcon.sprite = newImage;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }));
                                // Tracked so ClearLeaderboardEntries can stop the wait before this
                                // row object is reused for another player.
                                runningCoroutines.Add(startedCoroutine);
                            }



                        }



                        // Paging availability is asked for the board that was just shown, chosen
                        // by the same flag that picked the request ID.
                        bool globalScores = false;
                        if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
                        {
                            globalScores = AllPersistentInfo.instance.experience_globalScores;
                        }
                        else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
                        {
                            globalScores = AllPersistentInfo.instance.monstersDefeated_globalScores;
                        }

                        // Re-enabling color and collider undoes what LoadingView dimmed when the
                        // button was already visible.
                        if (globalScores && SocialPlatformManager.IsNextPageAvailable(_leaderboardID_Global) ||
                            (!globalScores && SocialPlatformManager.IsNextPageAvailable(_leaderboardID_Region)))
                        {
                            nextPage.gameObject.SetActive(true);
                            nextPage.GetComponent<SpriteRenderer>().color = enabledItemColor;
                            nextPageCollider.enabled = true;
                        }
                        else
                        {
                            nextPage.gameObject.SetActive(false);
                        }

                        // Same check for the backward direction; a hidden button needs no color
                        // reset because LoadingView only dims active ones.
                        if ((globalScores && SocialPlatformManager.IsPreviousPageAvailable(_leaderboardID_Global)) ||
                            (!globalScores && SocialPlatformManager.IsPreviousPageAvailable(_leaderboardID_Region)))
                        {
                            previousPage.gameObject.SetActive(true);
                            previousPage.GetComponent<SpriteRenderer>().color = enabledItemColor;
					        previousPageCollider.enabled = true;
                        }
                        else
                        {
                            previousPage.gameObject.SetActive(false);
                        }

                        // Called after paging so the logged-in view sets its own buttons; the
                        // button images then follow the current flags.
                        LoggedInView();
                        ChangeButtonImage_LeaderboardStart();
                        ChangeButtonImage_Globality();
                    }
                }
            });
        }
        else
        {
            if (loginInfoText != null && retryButton != null && loginButton != null)
            {
                LoggedOutView();
                localLeaderboardEntry = this.LoadLeaderboardEntry(leaderboardEntryPrefab, 0f, AllPersistentInfo.instance.userInfo.displayName, this.localLeaderboardScoreImplementation.GetScore(), true, false);
                loginInfoText.text = TranslationManager.instance.GetTranslationStringFormated("LEADERBOARD_DOWNLOAD_FAILED", ManageAccountInfoScreenActions.SignInOptionName((AllPersistentInfo.SignInOptions)SocialPlatformManager.Platform()));

                retryButton.gameObject.SetActive(true);
                loginButton.gameObject.SetActive(false);
                makePublicButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Takes an entry from the pool or creates one, records it as used, places it at yPosition and
    /// fills it; the returned entry is the caller's handle to that row.
    /// </summary>
    private LeaderboardEntry LoadLeaderboardEntry(GameObject leaderboardEntryPrefab, float yPosition, string username, string userScore, bool myEntry, bool connected, int? rank = null, ulong? rankCount = null)
    {
        LeaderboardEntry leaderboardEntryScr = null;
        // New objects are parented under leaderboardEntryParent so they sit in the list's
        // transform.
        if (notUsedLeaderboardEntries.Count == 0)
        {
            GameObject cachedObject = Instantiate(leaderboardEntryPrefab, leaderboardEntryPrefab.transform.localPosition, leaderboardEntryPrefab.transform.rotation) as GameObject;
            cachedObject.transform.parent = leaderboardEntryParent;

            leaderboardEntryScr = cachedObject.GetComponent<LeaderboardEntry>();
        }
        else
        { 
            // Reuse takes the first pooled entry; it was cleared and hidden when it went back to
            // the pool.
            leaderboardEntryScr = notUsedLeaderboardEntries[0];
            if (notUsedLeaderboardEntries.Contains(leaderboardEntryScr))
            {
                notUsedLeaderboardEntries.Remove(leaderboardEntryScr); 
            }
        }

        // The Contains check keeps an entry from appearing twice in the used list.
        if (usedLeaderboardEntries.Contains(leaderboardEntryScr) == false)
        {
            usedLeaderboardEntries.Add(leaderboardEntryScr);
        }

        leaderboardEntryScr.gameObject.SetActive(true);
        // Only y changes; x and z keep the entry's existing local position.
        Vector3 localPos = leaderboardEntryScr.localPosition;
        localPos.y = yPosition;
        leaderboardEntryScr.transform.localPosition = localPos;
        // && binds before ||, so name and icon show for the connected player's own row or any rank
        // under 100; example: rank 42 shows, rank 150 of another player hides, and the logged-out
        // local row (not connected, no rank) hides.
        bool showUserIconAndName = connected == true && myEntry == true || (rank != null && rank < 100);
        leaderboardEntryScr.SetNameNScore(username, userScore, showUserIconAndName, rank, rankCount);
        leaderboardEntryScr.UpdateEntry(myEntry);
        return leaderboardEntryScr;
    }

    /// <summary>
    /// Stops the running load, returns the local row and all other rows to the pool and shows the
    /// logged-out view; callers that stay logged in call StartDataLoad right after.
    /// </summary>
    private void UnloadData()
    {
        if (evriniaManagerMonoBehaviour.instance != null && loadDataCoroutine != null)
        {
            evriniaManagerMonoBehaviour.instance.StopCoroutine(loadDataCoroutine);
            loadDataCoroutine = null;
        }

		// The local row is taken out of the used list here so ClearLeaderboardEntries below does
		// not add it to the pool a second time.
		if (localLeaderboardEntry != null) 
		{
			localLeaderboardEntry.ClearData ();
			localLeaderboardEntry.gameObject.SetActive (false);
			if (!notUsedLeaderboardEntries.Contains (localLeaderboardEntry)) 
			{
				notUsedLeaderboardEntries.Add (localLeaderboardEntry);
			}
			if (usedLeaderboardEntries.Contains (localLeaderboardEntry)) 
			{
				usedLeaderboardEntries.Remove (localLeaderboardEntry);
			}
			localLeaderboardEntry = null;
		}

        // Shown before a reload so the screen never keeps controls for the old board; LoadData
        // then switches to the loading view.
        LoggedOutView();

        // Also stops picture-wait coroutines that would otherwise write into pooled rows.
        this.ClearLeaderboardEntries();
    }

    /// <summary>
    /// Hides all online controls and shows the sign-in prompt; it does nothing when any of the
    /// checked references is missing.
    /// </summary>
    private void LoggedOutView()
    {
        if (loginButton != null && loginInfoText != null && retryButton != null && globalRegionalTextLabel != null && showMoreButton != null && previousPage != null && nextPage != null && topScoresButton != null && globalScoresButton != null)
        {
            // With no platform there is nothing to sign in to, so the button and text are hidden
            // although the text is still set below.
            if (SocialPlatformManager.Platform() == SocialPlatformManager.SocialPlatform.None)
            {
                loginButton.gameObject.SetActive(false);
                loginInfoText.gameObject.SetActive(false);
            }
            else
            {
                loginButton.gameObject.SetActive(true);
                loginInfoText.gameObject.SetActive(true);
            }
            loginInfoText.text = TranslationManager.instance.GetTranslationStringFormated("LEADERBOARDS_SIGN_IN_INFO", ManageAccountInfoScreenActions.SignInOptionName((AllPersistentInfo.SignInOptions)SocialPlatformManager.Platform()));

            retryButton.gameObject.SetActive(false);
            globalRegionalTextLabel.gameObject.SetActive(false);
            showMoreButton.gameObject.SetActive(false);
            previousPage.gameObject.SetActive(false);
            nextPage.gameObject.SetActive(false);
            topScoresButton.gameObject.SetActive(false);
            globalScoresButton.gameObject.SetActive(false);
            makePublicButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the controls for a loaded board and undoes the dimming and disabled colliders from
    /// LoadingView.
    /// </summary>
    private void LoggedInView()
    {
        loginButton.gameObject.SetActive(false);
        loginInfoText.gameObject.SetActive(false);
        retryButton.gameObject.SetActive(false);
        globalRegionalTextLabel.gameObject.SetActive(true);
        showMoreButton.gameObject.SetActive(true);
        showMoreButton.topTextLayer.color = enabledItemColor;
        showMoreButtonCollider.enabled = true;
        topScoresButton.gameObject.SetActive(true);
        topScoresButton.secondLayer.color = enabledItemColor;
        topScoresButtonCollider.enabled = true;

        // The global/regional toggle only appears when a regional board exists for this player.
        if (String.IsNullOrEmpty(_leaderboardID_Region) == false)
        {
            globalScoresButton.gameObject.SetActive(true);
            globalScoresButton.secondLayer.color = enabledItemColor;
            globalScoresButtonCollider.enabled = true;
        }

        makePublicButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the controls of the loaded view but dims them and turns off their colliders, so no new
    /// request can start while one is pending.
    /// </summary>
    private void LoadingView()
    {
        loginButton.gameObject.SetActive(false);
        loginInfoText.gameObject.SetActive(true);
        loginInfoText.text = TranslationManager.instance.GetTranslationStringFormated("LOADING", ManageAccountInfoScreenActions.SignInOptionName((AllPersistentInfo.SignInOptions)SocialPlatformManager.Platform()));

        retryButton.gameObject.SetActive(false);
        globalRegionalTextLabel.gameObject.SetActive(true);
        showMoreButton.gameObject.SetActive(true);
        showMoreButton.topTextLayer.color = disabledItemColor;
        showMoreButtonCollider.enabled = false;
        // Paging buttons are dimmed only if already visible; their visibility is decided after the
        // data arrives.
        if (previousPage.gameObject.activeInHierarchy == true)
        {
            previousPage.GetComponent<SpriteRenderer>().color = disabledItemColor;
			previousPageCollider.enabled = false;
        }
        if (nextPage.gameObject.activeInHierarchy == true)
        {
            nextPage.GetComponent<SpriteRenderer>().color = disabledItemColor;
			nextPageCollider.enabled = false;
        }
        topScoresButton.gameObject.SetActive(true);
        topScoresButton.secondLayer.color = disabledItemColor;
        topScoresButtonCollider.enabled = false;

        // The toggle is shown only with a regional board, matching LoggedInView.
        if (String.IsNullOrEmpty(_leaderboardID_Region)==false)
        {
            globalScoresButton.gameObject.SetActive(true);
            globalScoresButton.secondLayer.color = disabledItemColor;
            globalScoresButtonCollider.enabled = false;
        }

        makePublicButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops picture-wait coroutines first, then hides and clears every used row and returns it to
    /// the pool.
    /// </summary>
    private void ClearLeaderboardEntries()
    {
        // Stopping before the rows are cleared keeps a late picture from landing on a row that is
        // about to show another player.
        foreach (Coroutine coroutine in runningCoroutines)
        {
            if (evriniaManagerMonoBehaviour.instance != null && coroutine != null)
            {
                evriniaManagerMonoBehaviour.instance.StopCoroutine(coroutine);
            }
        }
        runningCoroutines.Clear();
        // Entries are added to the pool without a Contains check, which is why UnloadData removes
        // the local row from the used list first.
        foreach (LeaderboardEntry child in usedLeaderboardEntries)
        {
            if (child != null)
            {
                child.ClearData();
                child.gameObject.SetActive(false);
                this.notUsedLeaderboardEntries.Add(child);
            }
        }
        usedLeaderboardEntries.Clear();
    }

    /// <summary>
    /// Polls once per frame until every profile in the array has an image, then hands the array to
    /// the callback.
    /// </summary>
    private IEnumerator WaitPics(IUserProfile[] profiles, Action<IUserProfile[]> callback)
    {
		if (profiles != null)
		{
			foreach (IUserProfile profile in profiles)
			{
				if (profile != null)
				{
					string fixItAnyway = profile.userName;//BUG to get that whole shebang working
					fixItAnyway = profile.id;//BUG to get that whole shebang working
				}
				else
				{
					Debug.LogWarning("WaitPics!!!:NULL FOR SOME REASON 1");
				}
			}
		}
		else
		{
			Debug.LogWarning("Leaderboard profiles[] are null 1");
		}

		// A null profile keeps ArePicturesLoaded false, so this loop runs until
		// ClearLeaderboardEntries stops the coroutine; a null array ends it at once.
		while (!ArePicturesLoaded(profiles))
		{
			yield return null;
		}

		// The callback runs on the frame all images are present and receives the same array it was
		// given.
		if (callback != null)
		{
			callback.Invoke(profiles);
		}
    }
    

    /// <summary>
    /// Returns true if all profile pictures are loaded (not null)
    /// </summary>
    /// <param name="profiles"></param>
    /// <returns></returns>
    private bool ArePicturesLoaded(IUserProfile[] profiles)
    {
		// A null array counts as loaded; a null profile or a missing image counts as not loaded.
		if (profiles != null)
		{
			foreach (IUserProfile profile in profiles)
			{
				if (profile != null)
				{
					if (profile.image == null)
						return false;
				}
				else
				{
					Debug.LogWarning("ArePicturesLoaded!!!:PROFILE OR IMAGE NULL FOR SOME REASON 1");
					return false;
				}
			}
			return true;
		}
		else
		{
			Debug.LogWarning("Leaderboard profiles[] are null 2");
			return true;
		}
    }

    /// <summary>
    /// Reads the top-scores flag for this type; true gives the start-at-top sprites, false the
    /// user-centered ones, for the normal, pressed and released states.
    /// </summary>
    void ChangeButtonImage_LeaderboardStart()
    {
        bool globalScores = false;
        if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
        {
            globalScores = AllPersistentInfo.instance.experience_topScores;
        }
        else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
        {
            globalScores = AllPersistentInfo.instance.monstersDefeated_topScores;
        }

        // Each sprite is assigned only when it differs, so repeated calls after every load leave
        // unchanged sprites alone.
        if (globalScores == true)
        {
            if (topScoresButton.secondLayer.sprite != leaderboardStart_Top_img)
            {
                topScoresButton.secondLayer.sprite = leaderboardStart_Top_img;
            }
            if (topScoresButton.secondLayerDownSprite != leaderboardStart_Top_down_img)
            {
                topScoresButton.secondLayerDownSprite = leaderboardStart_Top_down_img;
            }
            if (topScoresButton.secondLayerUpSprite != leaderboardStart_Top_img)
            {
                topScoresButton.secondLayerUpSprite = leaderboardStart_Top_img;
            }
        }
        else
        {
            if (topScoresButton.secondLayer.sprite != leaderboardStart_UserCentered_img)
            {
                topScoresButton.secondLayer.sprite = leaderboardStart_UserCentered_img;
            }
            if (topScoresButton.secondLayerDownSprite != leaderboardStart_UserCentered_down_img)
            {
                topScoresButton.secondLayerDownSprite = leaderboardStart_UserCentered_down_img;
            }
            if (topScoresButton.secondLayerUpSprite != leaderboardStart_UserCentered_img)
            {
                topScoresButton.secondLayerUpSprite = leaderboardStart_UserCentered_img;
            }
        }
    }

    /// <summary>
    /// Sets the toggle sprites and the label text from the global flag: the global caption, or the
    /// translated name of the player's region.
    /// </summary>
    void ChangeButtonImage_Globality()
    {
        bool globalScores = false;
        if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
        {
            globalScores = AllPersistentInfo.instance.experience_globalScores;
        }
        else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
        {
            globalScores = AllPersistentInfo.instance.monstersDefeated_globalScores;
        }

        // Label text is compared first and written only when it changes.
        if (globalScores)
        {
            if (globalScoresButton.secondLayer.sprite != leaderboard_Global_img)
            {
                globalScoresButton.secondLayer.sprite = leaderboard_Global_img;
            }
            if (globalScoresButton.secondLayerDownSprite != leaderboard_Global_down_img)
            {
                globalScoresButton.secondLayerDownSprite = leaderboard_Global_down_img;
            }
            if (globalScoresButton.secondLayerUpSprite != leaderboard_Global_img)
            {
                globalScoresButton.secondLayerUpSprite = leaderboard_Global_img;
            }
            if (!globalRegionalTextLabel.text.Equals(ixreLia.UI.TranslationManager.instance.GetTranslationString("LEADERBOARDS_GLOBAL")))
            {
                globalRegionalTextLabel.text = ixreLia.UI.TranslationManager.instance.GetTranslationString("LEADERBOARDS_GLOBAL");
            }
        }
        else
        {
            if (globalScoresButton.secondLayer.sprite != leaderboard_Region_img)
            {
                globalScoresButton.secondLayer.sprite = leaderboard_Region_img;
            }
            if (globalScoresButton.secondLayerDownSprite != leaderboard_Region_down_img)
            {
                globalScoresButton.secondLayerDownSprite = leaderboard_Region_down_img;
            }
            if (globalScoresButton.secondLayerUpSprite != leaderboard_Region_img)
            {
                globalScoresButton.secondLayerUpSprite = leaderboard_Region_img;
            }

            // The translation key is built from the region in upper case with dots turned into
            // underscores; example: a region "eu.west" gives "REGION_EU_WEST".
            string regionString = AllPersistentInfo.instance.userInfo.region.ToUpper();
            regionString = regionString.Replace(".", "_");

            string regionString2 = ixreLia.UI.TranslationManager.instance.GetTranslationString("REGION_" + regionString);
            if (!globalRegionalTextLabel.text.Equals(regionString2))
            {
                globalRegionalTextLabel.text = regionString2;
            }
        }
    }

    /// <summary>
    /// Opens the platform's own leaderboard UI for whichever board the global flag selects.
    /// </summary>
    public void ShowMore_ButtonClick(ITouchable sender, TouchAndMouse touch)
    {
        // Filter leaderboardID by Region
        if (!string.IsNullOrEmpty(AllPersistentInfo.instance.userInfo.region))
        {
            // The regional ID is recomputed here, so a region stored after Awake is used by this
            // button.
            _leaderboardID_Region = SocialPlatformLeaderboards.GetRegionLeaderboardID(_leaderboardID_Global, AllPersistentInfo.instance.userInfo.region);
        }

        bool globalScores = false;
        if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
        {
            globalScores = AllPersistentInfo.instance.experience_globalScores;
        }
        else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
        {
            globalScores = AllPersistentInfo.instance.monstersDefeated_globalScores;
        }

        SocialPlatformManager.ShowLeaderboardUI(globalScores ? _leaderboardID_Global : _leaderboardID_Region);
    }

    /// <summary>
    /// Flips the global/regional flag for this type, so the choice is kept in AllPersistentInfo,
    /// then reloads the first page.
    /// </summary>
    public void LeaderboardGlobality_ButtonClick(ITouchable sender, TouchAndMouse touch)
    {
        if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
        {
            AllPersistentInfo.instance.experience_globalScores = !AllPersistentInfo.instance.experience_globalScores;
        }
        else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
        {
            AllPersistentInfo.instance.monstersDefeated_globalScores = !AllPersistentInfo.instance.monstersDefeated_globalScores;
        }
        // UnloadData shows the logged-out view briefly; LoadData replaces it with the loading
        // view.
        UnloadData();
        StartDataLoad(false);
    }

    /// <summary>
    /// Flips between top scores and user-centered for this type and reloads from the first page.
    /// </summary>
    public void LeaderboardStart_ButtonClick(ITouchable sender, TouchAndMouse touch)
    {
        if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
        {
            AllPersistentInfo.instance.experience_topScores = !AllPersistentInfo.instance.experience_topScores;
        }
        else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
        {
            AllPersistentInfo.instance.monstersDefeated_topScores = !AllPersistentInfo.instance.monstersDefeated_topScores;
        }
        UnloadData();
        StartDataLoad(false);
    }

    /// <summary>
    /// Asks for the next page only when the platform reports one for the current board; the load
    /// keeps the current rows until LoadData clears them.
    /// </summary>
    public void NextPage_ButtonClick(ITouchable sender, TouchAndMouse touch)
    {
        bool globalScores = false;
        if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
        {
            globalScores = AllPersistentInfo.instance.experience_globalScores;
        }
        else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
        {
            globalScores = AllPersistentInfo.instance.monstersDefeated_globalScores;
        }

        // && binds before ||, so this reads as global-and-available or regional-and-available.
        if (globalScores && SocialPlatformManager.IsNextPageAvailable(_leaderboardID_Global) ||
            (!globalScores && SocialPlatformManager.IsNextPageAvailable(_leaderboardID_Region)))
        {
            StartDataLoad(false, true);
        }
    }

    /// <summary>
    /// Backward counterpart of NextPage_ButtonClick, passing false as the page direction.
    /// </summary>
    public void PreviousPage_ButtonClick(ITouchable sender, TouchAndMouse touch)
    {
        bool globalScores = false;
        if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.experience)
        {
            globalScores = AllPersistentInfo.instance.experience_globalScores;
        }
        else if (leaderboardType == SocialPlatformLeaderboards.LeaderboardType.monstersDefeated)
        {
            globalScores = AllPersistentInfo.instance.monstersDefeated_globalScores;
        }

        if (globalScores && SocialPlatformManager.IsPreviousPageAvailable(_leaderboardID_Global) ||
            (!globalScores && SocialPlatformManager.IsPreviousPageAvailable(_leaderboardID_Region)))
        {
            StartDataLoad(false, false);
        }
    }

    /// <summary>
    /// Starts a fresh load, which resets the retry counter and shows the loading view.
    /// </summary>
    public void Retry_ButtonClick(ITouchable sender, TouchAndMouse touch)
    {
        StartDataLoad(false);
    }
    
    /// <summary>
    /// Opens the external profile app; OnApplicationFocusOrUnpause reloads when the app comes back
    /// while this prompt is shown.
    /// </summary>
    public void MakePublic_ButtonClick(ITouchable sender, TouchAndMouse touch)
    {
        ShowPlayGamesProfile();
    }

    /// <summary>
    /// Uses Android JNI to get the current activity and its package manager, then starts the launch
    /// intent of the Play Games app.
    /// </summary>
    private static void ShowPlayGamesProfile()
    {
        // These calls outside the try block need the Android player; on other platforms they are
        // not guarded here.
        AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject launchIntent = null;
        try
        {
            // A failure in either Java call inside the try is caught and only logged, so the
            // leaderboard screen stays as it is.
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage","com.google.android.play.games");
            currentActivity.Call("startActivity",launchIntent);
        }
        catch(Exception ex)
        {
            Debug.Log("exception"+ex.Message);
        }
    }
}

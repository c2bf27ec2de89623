/*
 * Keeps one lazily loaded object that holds both the game catalogs (monsters, abilities, items,
 * recipes, store offers, challenges) and the player's state, saved as encrypted JSON in
 * PlayerPrefs. Each collection is serialized as a list, and a matching dictionary keyed by id is
 * rebuilt from it after loading. LoadInfo waits for a connection and sends the cached catalog
 * versions to the backend. HandleGenericData then replaces the catalogs that came back and queues
 * follow-up steps in _whatToLoad, which CallNext runs one at a time. Player actions check the
 * connection and funds, and they change local state before or after the backend replies, undoing
 * optimistic changes on failure. Focus loss saves and arms notifications, and regaining focus can
 * trigger a full reload.
 */
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ixreLia;
using ixreLia.Audio;
using ixreLia.Facebook;
using ixreLia.Internal;
using ixreLia.UI;
using UnityEngine;

public class AllPersistentInfo
{
	/// <summary>
	/// SaveToPlayerPrefs writes data only while this is UpToDate. LoadFromPlayerPrefs sets
	/// MayBeOutdated when the cache has owned and discovered monsters. HandleGenericData sets
	/// NotAvailable before a reload or a user-data download, and its last queued step sets
	/// UpToDate.
	/// </summary>
	public enum UserDataStatus
	{
		NotAvailable,
		MayBeOutdated,
		UpToDate
	}

	/// <summary>
	/// Values are implicit, so DontTry is 0, TryOnce is 1 and AlwaysTry is 2. The saved int
	/// socialPlatformsAutoSignInStatus defaults to 1, which is TryOnce.
	/// </summary>
	public enum SocialPlatformsAutoSignInStatus
	{
		DontTry,
		TryOnce,
		AlwaysTry
	}

	/// <summary>
	/// Numbering starts at 1, so a zero value matches no option.
	/// </summary>
	public enum SignInOptions
	{
		Facebook = 1,
		GooglePlay,
		GameCenter
	}

	/// <summary>
	/// The constructor fills this with Facebook and GooglePlay only. It is never written to the
	/// save.
	/// </summary>
	[NonSerialized]
	[JsonIgnore]
	public HashSet<SignInOptions> availableSignInOptions;

	/// <summary>
	/// Has three states. Null means not loaded, or reset by NullifyInstance. False means
	/// LoadFromPlayerPrefs is running. True means loaded. The instance getter uses the non-null
	/// "false" state to catch access during loading.
	/// </summary>
	[JsonIgnore]
	public static bool? isInstanceLoaded;

	[JsonIgnore]
	public static UserDataStatus userDataStatus;

	/// <summary>
	/// The constructor and every focus regain reset this to false. LoadFromPlayerPrefs restores the
	/// full-screen setting only when it is true.
	/// </summary>
	[JsonIgnore]
	public static bool isWin10DesktopMode;

	[JsonIgnore]
	public static bool supportsNetwork;

	/// <summary>
	/// Kept as spelled. Nothing in this class reads it.
	/// </summary>
	[NonSerialized]
	[JsonIgnore]
	public static readonly int MONSTER_NAME_MAX_LENGHT = 50;

	/// <summary>
	/// Respawn delay in seconds: 86400 is 24 hours. GetClosePOIPlaces adds it to the time a place
	/// was defeated.
	/// </summary>
	[NonSerialized]
	[JsonIgnore]
	public static readonly int POI_PLACE_RESPAWN_TIME = 86400;

	/// <summary>
	/// Threshold in seconds: 1200 is 20 minutes. On focus regain, a gap since the last save longer
	/// than this triggers LoadInfo.
	/// </summary>
	[NonSerialized]
	[JsonIgnore]
	public static readonly long RELOAD_INFO_FROM_BACKEND_WHEN_IN_BACKGROUND_MORE_THAN = 1200L;

	[JsonIgnore]
	public static bool supportsAR = true;

	/// <summary>
	/// Compared with the backend's minClientVersion, sent to analytics as the build, and used as
	/// the middle part of FormattedVersion.
	/// </summary>
	[JsonIgnore]
	public static readonly int thisClientVersion = 21;

	/// <summary>
	/// Key into allOtherItems whose prices gate Scan. Scan_internal buys the literal item id 2, so
	/// the two only agree while this stays 2.
	/// </summary>
	public static readonly int SCAN_PRICE_ID = 2;

	/// <summary>
	/// Uses the last dot-separated part of Application.version, but only when there are at least
	/// three parts; otherwise it uses "0". For example, "3.4.17" gives "1.21.17" and "3.4" gives
	/// "1.21.0".
	/// </summary>
	public static string FormattedVersion()
	{
		string result = "0";
		string[] array = Application.version.Split('.');
		if (array.Length > 2)
		{
			result = array[array.Length - 1];
		}
		return string.Format("1.{0}.{1}", thisClientVersion, result);
	}

	/// <summary>
	/// A dictionary keyed by ability id that is serialized directly. The version field below it
	/// uses -1 for "nothing cached", so the backend sends the full set.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "allAbilities")]
	public Dictionary<int, PersistentDataStructures.Ability> allAbilities = new Dictionary<int, PersistentDataStructures.Ability>();

	[JsonPropertyAttribute(PropertyName = "allAbilitiesVersion")]
	public int allAbilitiesVersion = -1;

	/// <summary>
	/// Not serialized. LoadFromPlayerPrefs rebuilds it from allMonsters_list, and HandleGenericData
	/// fills both together. The other dictionary and _list pairs in this class follow the same
	/// rule, so any code that changes one of a pair must change the other too.
	/// </summary>
	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.Monster> allMonsters;

	[JsonPropertyAttribute(PropertyName = "allMonsters_list")]
	public List<PersistentDataStructures.Monster> allMonsters_list;

	[JsonPropertyAttribute(PropertyName = "allMonstersVersion")]
	public int allMonstersVersion = -1;

	[JsonIgnore]
	public readonly int fightBackgroundsCount = 3;

	/// <summary>
	/// HandleGenericData drops downloaded monsters whose id is above 40. LoadInfo forces a
	/// re-download whenever the cached list does not hold exactly 40 entries.
	/// </summary>
	[JsonIgnore]
	public readonly int monsterVisualsCount = 40;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.Companion> allCompanions;

	[JsonPropertyAttribute(PropertyName = "allCompanions_list")]
	public List<PersistentDataStructures.Companion> allCompanions_list;

	[JsonPropertyAttribute(PropertyName = "allCompanionsVersion")]
	public int allCompanionsVersion = -1;

	/// <summary>
	/// Companions are not downloaded. HandleGenericData creates ids 1 through 20 locally, each
	/// named "Companion #" plus its id.
	/// </summary>
	[JsonIgnore]
	public readonly int companionVisualsCount = 20;

	[JsonIgnore]
	public readonly int maxCookieSlotsCount = 14;

	[JsonIgnore]
	public readonly int maxDrinkSlotsCount = 14;

	/// <summary>
	/// Coins that SetRated grants when its monsterId is 0. The coin thank-you dialog shows this
	/// value.
	/// </summary>
	[JsonIgnore]
	public readonly int rateCurrency1 = 250;

	[JsonPropertyAttribute(PropertyName = "allOtherItems")]
	public Dictionary<int, PersistentDataStructures.OtherItem> allOtherItems = new Dictionary<int, PersistentDataStructures.OtherItem>();

	[JsonPropertyAttribute(PropertyName = "allOtherItemsVersion")]
	public int allOtherItemsVersion = -1;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.ItemIngredient> allItemIngredients;

	[JsonPropertyAttribute(PropertyName = "allItemIngredients_list")]
	public List<PersistentDataStructures.ItemIngredient> allItemIngredients_list;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.ItemCookie> allItemCookies;

	[JsonPropertyAttribute(PropertyName = "allItemCookies_list")]
	public List<PersistentDataStructures.ItemCookie> allItemCookies_list;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.ItemDrink> allItemDrinks;

	[JsonPropertyAttribute(PropertyName = "allItemDrinks_list")]
	public List<PersistentDataStructures.ItemDrink> allItemDrinks_list;

	/// <summary>
	/// One version covers ingredients, cookies and drinks together. HandleGenericData replaces all
	/// three when the ingredients section carries a positive version.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "allItemsVersion")]
	public int allItemsVersion = -1;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.Recipe> allRecipes;

	[JsonPropertyAttribute(PropertyName = "allRecipes_list")]
	public List<PersistentDataStructures.Recipe> allRecipes_list;

	[JsonPropertyAttribute(PropertyName = "allRecipesVersion")]
	public int allRecipesVersion = -1;

	/// <summary>
	/// Keyed by the offers list type, which is cast from each list's int offersListType.
	/// Dictionary.Add needs each type to appear only once in allStoreOffers_list.
	/// </summary>
	[JsonIgnore]
	public Dictionary<PersistentDataStructures.StoreOffersListType, PersistentDataStructures.StoreOffersList> allStoreOffers;

	/// <summary>
	/// Filled by the LoadIAPsInfo store callback. When several offers share a product id, the first
	/// one found is kept. CheckForUnfulfilledConsumables walks these values.
	/// </summary>
	[JsonIgnore]
	public Dictionary<string, PersistentDataStructures.StoreOffer> allIAPs_productId_to_StoreOffer = new Dictionary<string, PersistentDataStructures.StoreOffer>();

	[JsonPropertyAttribute(PropertyName = "allStoreOffers_list")]
	public List<PersistentDataStructures.StoreOffersList> allStoreOffers_list;

	[JsonPropertyAttribute(PropertyName = "allStoreOffersVersion")]
	public int allStoreOffersVersion = -1;

	/// <summary>
	/// Both slot price lists are replaced wholesale by every general-data response.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "cookieSlotPrices")]
	public List<PersistentDataStructures.UserCurrencies> cookieSlotPrices;

	[JsonPropertyAttribute(PropertyName = "drinkSlotPrices")]
	public List<PersistentDataStructures.UserCurrencies> drinkSlotPrices;

	/// <summary>
	/// Backing values for the private save_currency properties, which are what the JSON holds.
	/// SaveToPlayerPrefs copies currency1 and currency2 in here before it serializes, so the live
	/// amounts are in the IntWithOnChange objects.
	/// </summary>
	[JsonIgnore]
	private int _save_currency1;

	[JsonIgnore]
	private int _save_currency2;

	/// <summary>
	/// Created in the constructor before deserialization assigns save_currency1 and save_currency2.
	/// Their setters therefore find these objects and push the loaded amounts into them.
	/// </summary>
	[JsonIgnore]
	public IntWithOnChange currency1;

	[JsonIgnore]
	public IntWithOnChange currency2;

	/// <summary>
	/// An index into userOwnedMonsters_list, not a monster id. ReleaseMonster resets it to 0 when
	/// it goes out of range. BuyMonster_internal points it at the new monster's position after
	/// sorting.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "currentUserMonster")]
	public int currentUserMonster;

	/// <summary>
	/// Keyed by monsterId, so the player holds at most one monster of each kind. Adding the same
	/// monsterId twice throws.
	/// </summary>
	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.OwnedMonster> userOwnedMonsters;

	[JsonPropertyAttribute(PropertyName = "userOwnedMonsters_list")]
	public List<PersistentDataStructures.OwnedMonster> userOwnedMonsters_list;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.DiscoveredMonster> userDiscoveredMonsters;

	[JsonPropertyAttribute(PropertyName = "userDiscoveredMonsters_list")]
	public List<PersistentDataStructures.DiscoveredMonster> userDiscoveredMonsters_list;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.OwnedCompanion> userOwnedCompanions;

	[JsonPropertyAttribute(PropertyName = "userOwnedCompanions_list")]
	public List<PersistentDataStructures.OwnedCompanion> userOwnedCompanions_list;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemIngredient>> userOwnedItemIngredients;

	[JsonPropertyAttribute(PropertyName = "userOwnedItemIngredients_list")]
	public List<PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemIngredient>> userOwnedItemIngredients_list;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemCookie>> userOwnedItemCookies;

	[JsonPropertyAttribute(PropertyName = "userOwnedItemCookies_list")]
	public List<PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemCookie>> userOwnedItemCookies_list;

	[JsonPropertyAttribute(PropertyName = "userOwnedItemCookies_listOrder")]
	public List<int> userOwnedItemCookies_listOrder;

	[JsonIgnore]
	public Dictionary<int, PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemDrink>> userOwnedItemDrinks;

	[JsonPropertyAttribute(PropertyName = "userOwnedItemDrinks_list")]
	public List<PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemDrink>> userOwnedItemDrinks_list;

	[JsonPropertyAttribute(PropertyName = "userOwnedItemDrinks_listOrder")]
	public List<int> userOwnedItemDrinks_listOrder;

	/// <summary>
	/// The fields from here to luckRollStopValue and hasConnection are not saved, so they start at
	/// their defaults every session.
	/// </summary>
	[JsonIgnore]
	public PersistentDataStructures.OwnedMonster chosenEnemyMonster;

	[JsonIgnore]
	public bool remotePlayerIsReady;

	[JsonIgnore]
	public float luckRollStopValue;

	[JsonIgnore]
	public bool hasConnection;

	/// <summary>
	/// Built with a null argument. HandleGenericData treats an empty deviceId as a first-time user,
	/// and several calls require deviceId to be non-null.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "userInfo")]
	public PersistentDataStructures.UserInfo userInfo = new PersistentDataStructures.UserInfo(null);

	[JsonPropertyAttribute(PropertyName = "previousDeviceId")]
	public string previousDeviceId = string.Empty;

	/// <summary>
	/// HandleGenericData sets these from the first three entries of allMonsters_list on every
	/// successful general-data response.
	/// </summary>
	[JsonIgnore]
	public int defaultMonster1Id = -1;

	[JsonIgnore]
	public int defaultMonster2Id = -1;

	[JsonIgnore]
	public int defaultMonster3Id = -1;

	/// <summary>
	/// The three point impacts are saved, so cached values apply until HandleGenericData overwrites
	/// them from the backend.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "defencePointImpact")]
	public float defencePointImpact = 0.009f;

	[JsonPropertyAttribute(PropertyName = "attackPointImpact")]
	public float attackPointImpact = 0.01f;

	[JsonPropertyAttribute(PropertyName = "luckPointImpact")]
	public float luckPointImpact = 0.01f;

	[JsonPropertyAttribute(PropertyName = "prevChallengesUpdateTimestamp")]
	public long prevChallengesUpdateTimestamp;

	[JsonIgnore]
	public float restoreHealthPriceModifier = 1.5f;

	[JsonIgnore]
	public float restoreHealthPerSecond = 0.5f;

	/// <summary>
	/// Although readonly, the constructor reassigns both product strings to their lowercase forms,
	/// so at runtime they read as lowercase.
	/// </summary>
	[JsonIgnore]
	public readonly string MB_COINS_2000 = "MB_COINS_2000";

	[JsonIgnore]
	public readonly string MB_SLOT_1 = "MB_SLOT_1";

	[JsonPropertyAttribute(PropertyName = "facebookUserInfo")]
	public FBUserInfo facebookUserInfo;

	/// <summary>
	/// LoadFromPlayerPrefs changes Loaded to OnDisk and Downloading to Missing. As a result, no
	/// tile starts a session in either of those states.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "allCachedMapTiles")]
	public Dictionary<string, MapTilesLoader.MapTileInfo> allCachedMapTiles;

	[JsonIgnore]
	public PersistentDataStructures.FightType fightType = PersistentDataStructures.FightType.RandomPlayer;

	[JsonIgnore]
	public int whoStarts = 1;

	[JsonIgnore]
	public int backgroundID = -1;

	[JsonIgnore]
	public string externalIPAddress = string.Empty;

	[JsonIgnore]
	public int chosenEnemyIndexInGeneratedMonstersList = -1;

	/// <summary>
	/// Weights out of a total of 10 used by GenerateRandomPlaceObjectId. A monster is placed on 8
	/// of 10 rolls and a treasure chest on 2 of 10.
	/// </summary>
	[JsonIgnore]
	public readonly int chanceToGenerateMonsterInMap = 8;

	[JsonIgnore]
	public readonly int chanceToGenerateTreasureChestInMap = 2;

	/// <summary>
	/// Queue of load steps. Each step must call CallNext when it finishes, either directly or from
	/// a backend callback, or the chain stops. LoadInfo empties it before it requests data.
	/// </summary>
	private List<Action> _whatToLoad = new List<Action>();

	/// <summary>
	/// Handle to the running HandleGenericData coroutine. LoadInfo stops it so that two runs never
	/// overlap. HandleGenericData clears it when it ends.
	/// </summary>
	private Coroutine _genericDataUpdateCoroutine;

	[JsonPropertyAttribute(PropertyName = "gpsUsageConsent")]
	public bool gpsUsageConsent;

	[JsonPropertyAttribute(PropertyName = "previousStoreTab")]
	public int previousStoreTab;

	[JsonPropertyAttribute(PropertyName = "prevInventoryTab")]
	public int prevInventoryTab;

	[JsonPropertyAttribute(PropertyName = "prevCraftingTab")]
	public int prevCraftingTab;

	[JsonPropertyAttribute(PropertyName = "allGeneratedPlaces")]
	public List<PersistentDataStructures.GeneratedPlace> allGeneratedPlaces = new List<PersistentDataStructures.GeneratedPlace>();

	/// <summary>
	/// Maps a place id to the time it was defeated. GetClosePOIPlaces removes an entry once its
	/// 24-hour respawn has passed.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "allDefeatedPOIPlaces")]
	public Dictionary<string, DateTime> allDefeatedPOIPlaces = new Dictionary<string, DateTime>();

	[JsonPropertyAttribute(PropertyName = "monstersDefeated_topScores")]
	public bool monstersDefeated_topScores;

	[JsonPropertyAttribute(PropertyName = "monstersDefeated_globalScores")]
	public bool monstersDefeated_globalScores;

	[JsonPropertyAttribute(PropertyName = "experience_topScores")]
	public bool experience_topScores;

	[JsonPropertyAttribute(PropertyName = "experience_globalScores")]
	public bool experience_globalScores;

	/// <summary>
	/// Challenge definitions from the backend. "[]" counts as present, and only a null or empty
	/// value makes LoadInfo request them again.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "allChallengesJSON")]
	public string allChallengesJSON = "[]";

	[JsonPropertyAttribute(PropertyName = "allChallengesVersion")]
	public int allChallengesVersion = -1;

	/// <summary>
	/// Text storage for the four challenge properties below. Their setters, used during
	/// deserialization, only store the text. LoadFromPlayerPrefs then passes that text to
	/// ChallengesManager.
	/// </summary>
	[JsonIgnore]
	public string _allChallengesIdJSON = "[]";

	[JsonIgnore]
	public string _allChallengesProgressJSON = "[]";

	[JsonIgnore]
	public string _activeChallengesIdJSON = "[]";

	[JsonIgnore]
	public string _activeChallengesProgressJSON = "[]";

	[JsonPropertyAttribute(PropertyName = "language")]
	public string language;

	[JsonPropertyAttribute(PropertyName = "socialPlatformsAutoSignInStatus")]
	public int socialPlatformsAutoSignInStatus = 1;

	/// <summary>
	/// Increased by one on each load. When it reaches 2 and the player has not rated, the rating
	/// counters are reset.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "launchCount")]
	public int launchCount;

	[JsonPropertyAttribute(PropertyName = "generalNotifications")]
	public bool generalNotifications = true;

	[JsonPropertyAttribute(PropertyName = "locationNotifications")]
	public bool locationNotifications = true;

	[JsonPropertyAttribute(PropertyName = "lastTimeInFullScreen")]
	public bool lastTimeInFullScreen;

	[JsonPropertyAttribute(PropertyName = "rateWins")]
	public int rateWins;

	[JsonPropertyAttribute(PropertyName = "rateOffersCount")]
	public int rateOffersCount;

	[JsonPropertyAttribute(PropertyName = "rateDoNotShowDialogThisSession")]
	public bool rateDoNotShowDialogThisSession;

	[JsonPropertyAttribute(PropertyName = "quitFromPreviousFight")]
	public bool quitFromPreviousFight;

	[JsonPropertyAttribute(PropertyName = "defaultPlayerName")]
	public string defaultPlayerName = string.Empty;

	/// <summary>
	/// UTC ticks of the last save, as read back from the JSON. Each serialization updates it
	/// through the getter of _timestampWhenWasPlayerPrefsWritten. OnApplicationFocusOrUnpause
	/// measures time away against it.
	/// </summary>
	[JsonIgnore]
	public long timestampWhenWasPlayerPrefsWritten;

	/// <summary>
	/// Created once by LoadFromPlayerPrefs from the local time, formatted to milliseconds, and kept
	/// from then on.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "deviceInstanceId")]
	public string deviceInstanceId;

	/// <summary>
	/// Read by ShowRateThankYouDialog. 0 shows the coin dialog, a positive value is a monster id
	/// for the monster dialog, -2 shows a plain thank-you, and -1 shows nothing. Each dialog sets
	/// it back to -1.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "rateNeedShowThankYou")]
	public int rateNeedShowThankYou = -1;

	[JsonIgnore]
	private Coroutine ipAddressCoroutine;

	[JsonIgnore]
	private Coroutine JSONFromIpAddressCoroutine;

	/// <summary>
	/// Sent unchanged to GetGeneralData. Nothing in this class changes it.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "prevUserDataUpdateTimestamp")]
	public long prevUserDataUpdateTimestamp = -1L;

	/// <summary>
	/// Has no field of its own. Reads and writes go straight to AudioManager.instance, so loading
	/// pushes the saved volume into the audio manager, and that manager must exist by then.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "soundFXVolume")]
	public float soundFXVolume
	{
		get
		{
			return AudioManager.instance.soundVolume;
		}
		set
		{
			AudioManager.instance.soundVolume = value;
		}
	}

	[JsonPropertyAttribute(PropertyName = "musicVolume")]
	public float musicVolume
	{
		get
		{
			return AudioManager.instance.musicVolume;
		}
		set
		{
			AudioManager.instance.musicVolume = value;
		}
	}

	/// <summary>
	/// The getter re-serializes the ids of ChallengesManager's allChallenges on every read. Saving
	/// therefore records the live challenges, and HandleGenericData reads it to pass the current
	/// ids into ReconstructAll.
	/// </summary>
	[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "allChallengesIdJSON")]
	public string allChallengesIdJSON
	{
		get
		{
			_allChallengesIdJSON = PersistentDataStructures.ChallengeBase.SerializeIdList(ref ChallengesManager.instance.allChallenges);
			return _allChallengesIdJSON;
		}
		set
		{
			_allChallengesIdJSON = value;
		}
	}

	/// <summary>
	/// Same pattern as the id property: each read re-serializes progress from allChallenges. The
	/// final false here differs from the true used for active challenges.
	/// </summary>
	[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "allChallengesProgressJSON")]
	public string allChallengesProgressJSON
	{
		get
		{
			_allChallengesProgressJSON = PersistentDataStructures.ChallengeBase.SerializeProgressList(ref ChallengesManager.instance.allChallenges, false);
			return _allChallengesProgressJSON;
		}
		set
		{
			_allChallengesProgressJSON = value;
		}
	}

	/// <summary>
	/// Re-serializes the ids of ChallengesManager's activeChallenges on every read. The setter only
	/// stores the text for LoadFromPlayerPrefs.
	/// </summary>
	[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "activeChallengesIdJSON")]
	public string activeChallengesIdJSON
	{
		get
		{
			_activeChallengesIdJSON = PersistentDataStructures.ChallengeBase.SerializeIdList(ref ChallengesManager.instance.activeChallenges);
			return _activeChallengesIdJSON;
		}
		set
		{
			_activeChallengesIdJSON = value;
		}
	}

	/// <summary>
	/// Re-serializes progress of the active challenges on every read, passing true as the final
	/// argument.
	/// </summary>
	[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "activeChallengesProgressJSON")]
	public string activeChallengesProgressJSON
	{
		get
		{
			_activeChallengesProgressJSON = PersistentDataStructures.ChallengeBase.SerializeProgressList(ref ChallengesManager.instance.activeChallenges, true);
			return _activeChallengesProgressJSON;
		}
		set
		{
			_activeChallengesProgressJSON = value;
		}
	}

	/// <summary>
	/// A private JSON property whose getter stamps the current UTC ticks. Every serialization
	/// therefore records the time of writing. On load, the setter restores the time of the previous
	/// write.
	/// </summary>
	[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "timestampWhenWasPlayerPrefsWritten")]
	private long _timestampWhenWasPlayerPrefsWritten
	{
		get
		{
			timestampWhenWasPlayerPrefsWritten = DateTimeOffset.UtcNow.UtcTicks;
			return timestampWhenWasPlayerPrefsWritten;
		}
		set
		{
			timestampWhenWasPlayerPrefsWritten = value;
		}
	}

	/// <summary>
	/// The setter also updates currency1 once it exists. This is how a loaded save reaches the live
	/// value, because the constructor has already created currency1.
	/// </summary>
	[JsonPropertyAttribute(PropertyName = "save_currency1")]
	private int save_currency1
	{
		get
		{
			return _save_currency1;
		}
		set
		{
			_save_currency1 = value;
			if (currency1 != null)
			{
				currency1.intValue = _save_currency1;
			}
		}
	}

	[JsonPropertyAttribute(PropertyName = "save_currency2")]
	private int save_currency2
	{
		get
		{
			return _save_currency2;
		}
		set
		{
			_save_currency2 = value;
			if (currency2 != null)
			{
				currency2.intValue = _save_currency2;
			}
		}
	}

	/// <summary>
	/// Loads from PlayerPrefs on first access. While loading, isInstanceLoaded is false rather than
	/// null, so any access to this getter from inside the constructor or LoadFromPlayerPrefs throws
	/// instead of recursing. After NullifyInstance, the next access loads again.
	/// </summary>
	[JsonIgnore]
	public static AllPersistentInfo instance
	{
		get
		{
			if (_instance == null)
			{
				if (isInstanceLoaded.HasValue)
				{
					throw new InvalidOperationException("Don't try accessing AllPersistentInfo.instance while initializing!");
				}
				isInstanceLoaded = false;
				_instance = LoadFromPlayerPrefs();
				isInstanceLoaded = true;
			}
			return _instance;
		}
	}

	[JsonIgnore]
	private static AllPersistentInfo _instance;

	/// <summary>
	/// Used by Newtonsoft.Json as the constructor, so it runs before any saved values are applied.
	/// It creates every collection and both currency objects, subscribes to events, sets up
	/// analytics and social sign-in, and limits the sign-in options.
	/// </summary>
	[JsonConstructor]
	private AllPersistentInfo()
	{
		MB_COINS_2000 = MB_COINS_2000.ToLower();
		MB_SLOT_1 = MB_SLOT_1.ToLower();
		currency1 = new IntWithOnChange();
		currency2 = new IntWithOnChange();
		// Removing the static handler before adding it keeps exactly one subscription, even when
		// several instances are built. LoadFromPlayerPrefs can construct twice when it falls back
		// to defaults.
		InternetConnectivityManager.instance.onChange -= InternetConnectionHandler.OnInternetConnectionStatusChanged;
		InternetConnectivityManager.instance.onChange += InternetConnectionHandler.OnInternetConnectionStatusChanged;
		userOwnedMonsters = new Dictionary<int, PersistentDataStructures.OwnedMonster>();
		userOwnedMonsters_list = new List<PersistentDataStructures.OwnedMonster>();
		userDiscoveredMonsters = new Dictionary<int, PersistentDataStructures.DiscoveredMonster>();
		userDiscoveredMonsters_list = new List<PersistentDataStructures.DiscoveredMonster>();
		userOwnedCompanions = new Dictionary<int, PersistentDataStructures.OwnedCompanion>();
		userOwnedCompanions_list = new List<PersistentDataStructures.OwnedCompanion>();
		userOwnedItemIngredients = new Dictionary<int, PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemIngredient>>();
		userOwnedItemIngredients_list = new List<PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemIngredient>>();
		userOwnedItemCookies = new Dictionary<int, PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemCookie>>();
		userOwnedItemCookies_list = new List<PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemCookie>>();
		userOwnedItemCookies_listOrder = new List<int>();
		userOwnedItemDrinks = new Dictionary<int, PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemDrink>>();
		userOwnedItemDrinks_list = new List<PersistentDataStructures.OwnedItem<PersistentDataStructures.ItemDrink>>();
		userOwnedItemDrinks_listOrder = new List<int>();
		allMonsters = new Dictionary<int, PersistentDataStructures.Monster>();
		allMonsters_list = new List<PersistentDataStructures.Monster>();
		allCompanions = new Dictionary<int, PersistentDataStructures.Companion>();
		allCompanions_list = new List<PersistentDataStructures.Companion>();
		allAbilities = new Dictionary<int, PersistentDataStructures.Ability>();
		allOtherItems = new Dictionary<int, PersistentDataStructures.OtherItem>();
		allItemIngredients = new Dictionary<int, PersistentDataStructures.ItemIngredient>();
		allItemIngredients_list = new List<PersistentDataStructures.ItemIngredient>();
		allItemCookies = new Dictionary<int, PersistentDataStructures.ItemCookie>();
		allItemCookies_list = new List<PersistentDataStructures.ItemCookie>();
		allItemDrinks = new Dictionary<int, PersistentDataStructures.ItemDrink>();
		allItemDrinks_list = new List<PersistentDataStructures.ItemDrink>();
		allRecipes = new Dictionary<int, PersistentDataStructures.Recipe>();
		allRecipes_list = new List<PersistentDataStructures.Recipe>();
		allStoreOffers = new Dictionary<PersistentDataStructures.StoreOffersListType, PersistentDataStructures.StoreOffersList>();
		allStoreOffers_list = new List<PersistentDataStructures.StoreOffersList>();
		// Every instance subscribes here. NullifyInstance, the finalizer, and the stale-instance
		// check in OnApplicationFocusOrUnpause remove the handler.
		evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause += OnApplicationFocusOrUnpause;
		// The build and the custom dimension are set before Initialize is called.
		GA_Wrapper.SetBuild(thisClientVersion.ToString());
		GameAnalytics.SetCustomDimension01(null);
		GA_Wrapper.Initialize("YOUR_GAMEANALYTICS_GAME_KEY", "YOUR_GAMEANALYTICS_SECRET_KEY");
		isWin10DesktopMode = false;
		availableSignInOptions = new HashSet<SignInOptions>();
		availableSignInOptions.Add(SignInOptions.Facebook);
		availableSignInOptions.Add(SignInOptions.GooglePlay);
		SocialPlatformManager.Init();
	}

	/// <summary>
	/// Removes this instance's focus handler when the object is finalized.
	/// </summary>
	~AllPersistentInfo()
	{
		evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= OnApplicationFocusOrUnpause;
	}

	/// <summary>
	/// Removes the first queued step and runs it. Steps chain by calling CallNext themselves, so an
	/// empty queue simply ends the chain.
	/// </summary>
	private void CallNext()
	{
		if (_whatToLoad.Count > 0)
		{
			Action next = _whatToLoad[0];
			_whatToLoad.RemoveAt(0);
			next();
		}
	}

	/// <summary>
	/// A coroutine that refreshes everything from the backend. It marks empty caches with version
	/// -1 so those come back in full. It stops any earlier HandleGenericData, empties the queue,
	/// waits for a connection, then sends the cached versions. The reply starts HandleGenericData
	/// on evriniaManagerMonoBehaviour, because this class cannot run coroutines itself.
	/// </summary>
	public IEnumerator LoadInfo(bool forceUserDataRedownload)
	{
		// Besides an empty cache, any monster count other than monsterVisualsCount forces a full
		// download. For example, 38 cached monsters reset the version to -1.
		if (allMonsters.Count == 0 || allMonsters_list.Count == 0 || allMonsters_list.Count != monsterVisualsCount)
		{
			allMonstersVersion = -1;
		}
		if (allAbilities.Count == 0)
		{
			allAbilitiesVersion = -1;
		}
		if (allOtherItems.Count == 0)
		{
			allOtherItemsVersion = -1;
		}
		if (allItemIngredients.Count == 0)
		{
			allItemsVersion = -1;
		}
		if (allRecipes.Count == 0)
		{
			allRecipesVersion = -1;
		}
		if (allStoreOffers.Count == 0)
		{
			allStoreOffersVersion = -1;
		}
		if (string.IsNullOrEmpty(allChallengesJSON))
		{
			allChallengesVersion = -1;
		}
		if (_genericDataUpdateCoroutine != null)
		{
			evriniaManagerMonoBehaviour.instance.StopCoroutine(_genericDataUpdateCoroutine);
			_genericDataUpdateCoroutine = null;
		}
		_whatToLoad.Clear();
		// Waits for one full connectivity check, then polls every frame until the state is
		// Connected. There is no time limit, so this can wait forever while offline.
		yield return evriniaManagerMonoBehaviour.instance.StartCoroutine(InternetConnectivityManager.instance.CheckConnectionState());
		while (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
		{
			yield return null;
		}
		BackendAPI.instance.GetGeneralData(allMonstersVersion, allAbilitiesVersion, allOtherItemsVersion, allItemsVersion, allRecipesVersion, allStoreOffersVersion, allChallengesVersion, prevUserDataUpdateTimestamp, delegate(PersistentDataStructures.GeneralDataResponse response)
		{
			_genericDataUpdateCoroutine = evriniaManagerMonoBehaviour.instance.StartCoroutine(HandleGenericData(response, forceUserDataRedownload));
		});
	}

	/// <summary>
	/// Registers every distinct IAP product id found in the store offers as Consumable, starts the
	/// purchase platform and asks it for the items it has. For each offer whose product came back,
	/// the callback attaches the native item and maps the product id to that offer. If the callback
	/// receives null, nothing is attached.
	/// </summary>
	private void LoadIAPsInfo()
	{
		Dictionary<string, object> iapSettings = new Dictionary<string, object>();
		string googlePlayKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
		iapSettings.Add("GooglePlayKey", googlePlayKey);
		iapSettings.Add("SaveLoadPurchasesKey", "YOUR_SAVE_LOAD_PURCHASES_KEY");
		Dictionary<string, ixreLia.IAPs.IAPType> productTypes = new Dictionary<string, ixreLia.IAPs.IAPType>();
		foreach (PersistentDataStructures.StoreOffersList offersList in allStoreOffers_list)
		{
			foreach (PersistentDataStructures.StoreOffer item in offersList.items)
			{
				PersistentDataStructures.StoreGoodsIAP forStoreGoods;
				// The as cast skips offers that are not IAP goods. ContainsKey stops a second
				// offer with the same product id from making Add throw.
				if ((forStoreGoods = item.forStoreGoods as PersistentDataStructures.StoreGoodsIAP) != null && !productTypes.ContainsKey(forStoreGoods.productId))
				{
					productTypes.Add(forStoreGoods.productId, ixreLia.IAPs.IAPType.Consumable);
				}
			}
		}
		Dictionary<string, ixreLia.IAPs.IAPItem> allIAPs = new Dictionary<string, ixreLia.IAPs.IAPItem>();
		ixreLia.IAPs.CrossPlatform.Init(productTypes, iapSettings);
		ixreLia.IAPs.CrossPlatform.GetAvailableItems(delegate(List<ixreLia.IAPs.IAPItem> allAvailableItems)
		{
			if (allAvailableItems != null)
			{
				foreach (ixreLia.IAPs.IAPItem availableItem in allAvailableItems)
				{
					allIAPs.Add(availableItem.id, availableItem);
				}
				foreach (PersistentDataStructures.StoreOffersList offersList in allStoreOffers_list)
				{
					foreach (PersistentDataStructures.StoreOffer offer in offersList.items)
					{
						PersistentDataStructures.StoreGoodsIAP forStoreGoods2;
						ixreLia.IAPs.IAPItem value;
						if ((forStoreGoods2 = offer.forStoreGoods as PersistentDataStructures.StoreGoodsIAP) != null && allIAPs.TryGetValue(forStoreGoods2.productId, out value))
						{
							forStoreGoods2.nativeItem = value;
							if (!allIAPs_productId_to_StoreOffer.ContainsKey(forStoreGoods2.productId))
							{
								allIAPs_productId_to_StoreOffer.Add(forStoreGoods2.productId, offer);
							}
						}
					}
				}
			}
		});
	}

	/// <summary>
	/// Runs only while connected, with a known deviceId, and while the store dialog is closed. It
	/// asks the platform about each mapped consumable. A resultCode of 0 sends BuyStoreOffer with
	/// the purchased item, so the backend delivers the goods.
	/// </summary>
	private void CheckForUnfulfilledConsumables()
	{
		if (InternetConnectivityManager.instance.currentState == ConnectionState.Connected && userInfo.deviceId != null && !DialogsManager.instance.IsDialogStoreVisible())
		{
			foreach (PersistentDataStructures.StoreOffer value in allIAPs_productId_to_StoreOffer.Values)
			{
				// A per-iteration copy of the offer for the IsPurchased callback.
				PersistentDataStructures.StoreOffer so_forClosure = value;
				PersistentDataStructures.StoreGoodsIAP storeGoodsIAP = value.forStoreGoods as PersistentDataStructures.StoreGoodsIAP;
				// Assumes nativeItem was attached. LoadIAPsInfo only maps offers after it has set
				// nativeItem.
				if (storeGoodsIAP.nativeItem.type == ixreLia.IAPs.IAPType.Consumable)
				{
					ixreLia.IAPs.CrossPlatform.IsPurchased(storeGoodsIAP.productId, delegate(string receipt, int resultCode, ixreLia.IAPs.IAPPurchasedItem purchasedItem)
					{
						if (resultCode == 0)
						{
							BackendCalls.instance.BuyStoreOffer(so_forClosure, null, true, purchasedItem);
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// Static fallback when backend calls fail. In any connection state except NotConnected, it
	/// shows a dialog whose only action quits. When NotConnected and the data is not UpToDate, it
	/// restarts LoadInfo, which waits for a connection.
	/// </summary>
	public static void HandleTotalFail()
	{
		if (InternetConnectivityManager.instance.currentState != ConnectionState.NotConnected)
		{
			DialogsManager.instance.ShowDialog(delegate
			{
				MenuStates.QuitGame();
				return true;
			}, null, VisualItemsLoader.LoadIcon("error"), TranslationManager.instance.GetTranslationString("DIALOG_BACKEND_FAIL_TITLE"), TranslationManager.instance.GetTranslationString("DIALOG_BACKEND_FAIL_SUBTITLE"), string.Empty, TranslationManager.instance.GetTranslationString("DIALOG_BACKEND_FAIL_TEXT"), TranslationManager.instance.GetTranslationString("QUIT"), string.Empty, 7.15f, null, false, 1f, DialogsManager.BackButtonAndBackgroundAction.onCancel, true);
		}
		else if (userDataStatus != UserDataStatus.UpToDate)
		{
			evriniaManagerMonoBehaviour.instance.StartCoroutine(instance.LoadInfo(false));
		}
	}

	/// <summary>
	/// Shown when the backend requires a newer client. One button quits, the other opens the
	/// marketplace and then quits, so the session ends either way.
	/// </summary>
	public void HandleOldClientVersion()
	{
		DialogsManager.instance.ShowDialog(delegate
		{
			MenuStates.QuitGame();
			return true;
		}, delegate
		{
			Popups.ShowMarketplace();
			MenuStates.QuitGame();
			return true;
		}, VisualItemsLoader.LoadIcon("error"), TranslationManager.instance.GetTranslationString("DIALOG_OLD_VERSION_CAPTION"), string.Empty, string.Empty, TranslationManager.instance.GetTranslationString("DIALOG_OLD_VERSION_TEXT"), TranslationManager.instance.GetTranslationString("QUIT"), TranslationManager.instance.GetTranslationString("UPDATE_GAME"), 7.15f, null, false, 1f, DialogsManager.BackButtonAndBackgroundAction.onCancel, true);
	}

	/// <summary>
	/// Shows a backend message as a blocking dialog. The second button is labelled READ_MORE only
	/// when a link is given; it opens that link and then quits.
	/// </summary>
	public void HandleCustomMessageFromBackend(string messageStr, string linkStr)
	{
		DialogsManager.instance.ShowDialog(delegate
		{
			MenuStates.QuitGame();
			return true;
		}, delegate
		{
			Application.OpenURL(linkStr);
			MenuStates.QuitGame();
			return true;
		}, VisualItemsLoader.LoadIcon("warning"), TranslationManager.instance.GetTranslationString("NOTICE"), string.Empty, string.Empty, messageStr, TranslationManager.instance.GetTranslationString("QUIT"), string.IsNullOrEmpty(linkStr) ? string.Empty : TranslationManager.instance.GetTranslationString("READ_MORE"), 7.15f, null, false, 1f, DialogsManager.BackButtonAndBackgroundAction.onCancel, true);
	}

	/// <summary>
	/// Applies a general-data reply. A version gate and a blocking message stop processing early.
	/// Otherwise the reply updates impacts and catalogs and tracks whether anything changed; a
	/// change reloads the menu scene. It then queues either a light refresh or a user-data
	/// download, followed by a final step that marks the data UpToDate.
	/// </summary>
	private IEnumerator HandleGenericData(PersistentDataStructures.GeneralDataResponse response, bool forceUserDataRedownload)
	{
		// Stores the server clock offset in ticks. If the server is 5,000 ticks ahead, timeDelta
		// is 5000, and GenerateRandomMonsterId subtracts it from server-based timestamps before
		// comparing them with the local clock.
		PersistentDataStructures.TimeDelta.timeDelta = response.t - DateTimeOffset.UtcNow.UtcTicks;
		if (response.minClientVersion > thisClientVersion)
		{
			HandleOldClientVersion();
		}
		else if (!string.IsNullOrEmpty(response.blockingMessage))
		{
			HandleCustomMessageFromBackend(response.blockingMessage, response.blockingLink);
		}
		else
		{
			defencePointImpact = response.defencePointImpact;
			attackPointImpact = response.attackPointImpact;
			luckPointImpact = response.luckPointImpact;
			bool needsHardUpdate = false;
			// Monsters, items, recipes, store offers and challenges are replaced whenever their
			// version is positive. Abilities and other items are replaced only when their version
			// is higher than the cached one. Any replacement sets needsHardUpdate.
			if (response.monstersInfo.version > 0)
			{
				needsHardUpdate = true;
				allMonsters.Clear();
				allMonsters_list.Clear();
				allMonstersVersion = response.monstersInfo.version;
				for (int i = 0; i < response.monstersInfo.items.Count; i++)
				{
					// Only ids up to monsterVisualsCount are kept. For example, id 41 is dropped
					// from both the list and the dictionary.
					if (response.monstersInfo.items[i].id <= monsterVisualsCount)
					{
						allMonsters_list.Add(response.monstersInfo.items[i]);
						allMonsters.Add(response.monstersInfo.items[i].id, response.monstersInfo.items[i]);
					}
				}
			}
			// Reads the first three monster entries, so at least three monsters must be cached or
			// delivered; otherwise list indexing throws here.
			defaultMonster1Id = allMonsters_list[0].id;
			defaultMonster2Id = allMonsters_list[1].id;
			defaultMonster3Id = allMonsters_list[2].id;
			// Companions are rebuilt locally on every reply, whatever the backend sent.
			allCompanions.Clear();
			allCompanions_list.Clear();
			for (int i = 1; i <= companionVisualsCount; i++)
			{
				PersistentDataStructures.Companion companion = new PersistentDataStructures.Companion();
				companion.id = i;
				companion.name = "Companion #" + i;
				allCompanions_list.Add(companion);
				allCompanions.Add(companion.id, companion);
			}
			if (response.abilitiesInfo.version > allAbilitiesVersion)
			{
				needsHardUpdate = true;
				allAbilities.Clear();
				allAbilitiesVersion = response.abilitiesInfo.version;
				for (int i = 0; i < response.abilitiesInfo.items.Count; i++)
				{
					allAbilities.Add(response.abilitiesInfo.items[i].id, response.abilitiesInfo.items[i]);
				}
			}
			if (response.otherItemsInfo.version > allOtherItemsVersion)
			{
				needsHardUpdate = true;
				allOtherItems.Clear();
				allOtherItemsVersion = response.otherItemsInfo.version;
				for (int i = 0; i < response.otherItemsInfo.items.Count; i++)
				{
					allOtherItems.Add(response.otherItemsInfo.items[i].id, response.otherItemsInfo.items[i]);
				}
			}
			if (response.itemIngredientsInfo.version > 0)
			{
				needsHardUpdate = true;
				allItemsVersion = response.itemIngredientsInfo.version;
				allItemIngredients.Clear();
				allItemIngredients_list.Clear();
				for (int i = 0; i < response.itemIngredientsInfo.items.Count; i++)
				{
					allItemIngredients_list.Add(response.itemIngredientsInfo.items[i]);
					allItemIngredients.Add(response.itemIngredientsInfo.items[i].id, response.itemIngredientsInfo.items[i]);
				}
				// Cookies and drinks are replaced under the ingredients version. Their own
				// sections are read only inside this branch.
				allItemCookies.Clear();
				allItemCookies_list.Clear();
				for (int i = 0; i < response.itemCookiesInfo.items.Count; i++)
				{
					allItemCookies_list.Add(response.itemCookiesInfo.items[i]);
					allItemCookies.Add(response.itemCookiesInfo.items[i].id, response.itemCookiesInfo.items[i]);
				}
				allItemDrinks.Clear();
				allItemDrinks_list.Clear();
				for (int i = 0; i < response.itemDrinksInfo.items.Count; i++)
				{
					allItemDrinks_list.Add(response.itemDrinksInfo.items[i]);
					allItemDrinks.Add(response.itemDrinksInfo.items[i].id, response.itemDrinksInfo.items[i]);
				}
			}
			if (response.recipesInfo.version > 0)
			{
				needsHardUpdate = true;
				allRecipesVersion = response.recipesInfo.version;
				allRecipes.Clear();
				allRecipes_list.Clear();
				for (int i = 0; i < response.recipesInfo.items.Count; i++)
				{
					allRecipes_list.Add(response.recipesInfo.items[i]);
					allRecipes.Add(response.recipesInfo.items[i].id, response.recipesInfo.items[i]);
				}
			}
			if (response.storeOffersInfo.version > 0)
			{
				needsHardUpdate = true;
				allStoreOffersVersion = response.storeOffersInfo.version;
				allStoreOffers.Clear();
				allStoreOffers_list.Clear();
				for (int i = 0; i < response.storeOffersInfo.items.Count; i++)
				{
					allStoreOffers_list.Add(response.storeOffersInfo.items[i]);
					allStoreOffers.Add((PersistentDataStructures.StoreOffersListType)response.storeOffersInfo.items[i].offersListType, response.storeOffersInfo.items[i]);
				}
			}
			// Runs on every reply with whatever allStoreOffers_list holds now, whether or not the
			// offers changed.
			LoadIAPsInfo();
			if (response.challengesVersion > 0)
			{
				needsHardUpdate = true;
				allChallengesVersion = response.challengesVersion;
				allChallengesJSON = response.challengesJSON;
				// Gives the new definitions together with ids and progress re-serialized from
				// ChallengesManager, so reconstruction receives the state held before this update.
				ChallengesManager.instance.ReconstructAll(allChallengesJSON, allChallengesIdJSON, allChallengesProgressJSON);
				ChallengesManager.instance.ReconstructActive(activeChallengesIdJSON, activeChallengesProgressJSON);
			}
			cookieSlotPrices = response.cookieSlotPrices;
			drinkSlotPrices = response.drinkSlotPrices;
			if (needsHardUpdate)
			{
				// A missing deviceId marks a player the backend has not yet registered.
				bool firstTimeUser = string.IsNullOrEmpty(userInfo.deviceId);
				userDataStatus = UserDataStatus.NotAvailable;
				// The scene reload is skipped only for a first-time user already on the title
				// screen. Otherwise it shows a loading screen, moves to ReloadingData, waits for
				// that state, reloads MenuScene, then requests the title and waits for it. Each
				// wait yields one frame at a time.
				if (!firstTimeUser || GlobalGameStateManager.instance.stateMachine.State != MenuStates.i.title)
				{
					LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING"), null);
					GlobalGameStateManager.instance.stateMessage = TStateMessage.ReloadingData;
					while (GlobalGameStateManager.instance.stateMachine.State != MenuStates.i.reloadingData)
					{
						yield return null;
					}
					Application.LoadLevel("MenuScene");
					GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowTitleScreen;
					while (GlobalGameStateManager.instance.stateMachine.State != MenuStates.i.title)
					{
						yield return null;
					}
				}
			}
			// Light refresh: runs only when the backend reports the user data as current, the
			// caller did not force a download, and no catalog changed. It queues the IP/region
			// update and pedometer start-up. The pedometer callbacks store totals in userInfo and
			// pass step differences to the challenges.
			if (response.userDataUpToDate && !forceUserDataRedownload && !needsHardUpdate)
			{
				_whatToLoad.Add(delegate
				{
					instance.UpdateExternalIpAndRegion();
					PedometerManager.instance.Init(instance.userInfo.totalSteps, instance.userInfo.totalActiveSteps, delegate(long total, long active)
					{
						instance.userInfo.totalSteps = total;
						instance.userInfo.totalActiveSteps = active;
					}, null, delegate(long active, int stepDifference)
					{
						ChallengesManager.instance.UserPedometerCheck(stepDifference);
					});
					CallNext();
				});
			}
			else if (!string.IsNullOrEmpty(userInfo.deviceId))
			{
				// Otherwise, for a registered player, it returns to the title screen if needed and
				// queues GetUserData, whose callback applies the user info and continues the
				// chain. A first-time user whose data is not current gets neither step.
				userDataStatus = UserDataStatus.NotAvailable;
				if (GlobalGameStateManager.instance.stateMachine.State != MenuStates.i.title)
				{
					GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowTitleScreen;
					while (GlobalGameStateManager.instance.stateMachine.State != MenuStates.i.title)
					{
						yield return null;
					}
				}
				_whatToLoad.Add(delegate
				{
					BackendAPI.instance.GetUserData(null, null, null, null, null, null, null, delegate(PersistentDataStructures.UserDataResponse userDataResponse)
					{
						BackendCalls.instance.Callback_GetUserInfo_initial(userDataResponse);
						CallNext();
					});
				});
			}
			// Always queued last. Setting UpToDate here is what lets SaveToPlayerPrefs write
			// again, and it also checks for pending consumables and hides the loading screen.
			_whatToLoad.Add(delegate
			{
				userDataStatus = UserDataStatus.UpToDate;
				CheckForUnfulfilledConsumables();
				LoadingScreenManager.instance.HideLoadingScreen(false);
				CallNext();
			});
			// Starts the chain. Later steps run from their predecessors' CallNext calls, often in
			// backend callbacks after this coroutine has finished.
			CallNext();
		}
		// Waits one frame before clearing the handle. Queued steps may still be running through
		// callbacks at that point.
		yield return null;
		_genericDataUpdateCoroutine = null;
	}

	/// <summary>
	/// Adds the amounts locally before the request is sent. When the reply carries both totals (-1
	/// means absent), the server values replace the local ones. The callback reports an empty
	/// result whatever the reply said.
	/// </summary>
	public void AddCurrencies(int addCurrency1, int addCurrency2, Action<string> onResult = null)
	{
		if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
		{
			InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck, null);
			if (onResult != null)
			{
				onResult("no internet");
			}
			return;
		}
		currency1.intValue += addCurrency1;
		currency2.intValue += addCurrency2;
		BackendAPI.instance.AddUserCurrencies(addCurrency1, addCurrency2, delegate(PersistentDataStructures.CurrenciesWithMessage response)
		{
			if (response.currency1 > -1 && response.currency2 > -1)
			{
				currency1.intValue = response.currency1;
				currency2.intValue = response.currency2;
			}
			if (onResult != null)
			{
				onResult(string.Empty);
			}
		});
	}

	/// <summary>
	/// Removal happens only in the backend callback, which does not check the reply. When offline,
	/// onResult is never called. For example, with three owned monsters and currentUserMonster 2,
	/// any release leaves two, so the index resets to 0.
	/// </summary>
	public void ReleaseMonster(int monsterId, Action<string> onResult)
	{
		if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
		{
			InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck, null);
		}
		else
		{
			BackendAPI.instance.RemoveUserOwnedMonster(monsterId, delegate
			{
				// Looking up the dictionary first requires the monster to be owned, or the indexer
				// throws.
				userOwnedMonsters_list.Remove(userOwnedMonsters[monsterId]);
				userOwnedMonsters.Remove(monsterId);
				if (currentUserMonster >= userOwnedMonsters_list.Count)
				{
					currentUserMonster = 0;
				}
				GameAnalytics.NewDesignEvent(string.Format("Monstropedia:Monster:Release:{0}", instance.allMonsters[monsterId].analyticsName));
				if (onResult != null)
				{
					onResult(string.Empty);
				}
			});
		}
	}

	/// <summary>
	/// Names the monster on the client, buys it, and takes the currency totals from the reply. On
	/// "ok" it adds the owned monster, re-sorts through BackendCalls, and selects the new monster's
	/// position as current. On failure it shows the shortage dialog that matches the message and
	/// passes the message on.
	/// </summary>
	private void BuyMonster_internal(int monsterId, Action<string> onResult)
	{
		string name = instance.allMonsters[monsterId].name;
		string monsterName = PersistentDataStructures.NameGenerator.GetFullName(null, name);
        PersistentDataStructures.BuyItem offer = new PersistentDataStructures.BuyItem("monster", monsterId, 1, monsterName);
		BackendAPI.instance.BuyItem(offer, delegate(PersistentDataStructures.CurrenciesWithMessage response)
		{
			if (response.currency1 > -1 && response.currency2 > -1)
			{
				currency1.intValue = response.currency1;
				currency2.intValue = response.currency2;
			}
			if (response.message == "ok")
			{
				PersistentDataStructures.OwnedMonster om = new PersistentDataStructures.OwnedMonster(userInfo.deviceId);
				om.monsterId = monsterId;
				om.displayName = monsterName;
				userOwnedMonsters_list.Add(om);
				userOwnedMonsters.Add(monsterId, om);
				BackendCalls.instance.SortUserOwnedMonstersList();
				for (int i = 0; i < userOwnedMonsters_list.Count; i++)
				{
					if (userOwnedMonsters_list[i].monsterId == monsterId)
					{
						currentUserMonster = i;
						break;
					}
				}
				// The analytics sink uses the hard currency ("Mutagens") when the monster has a
				// hard price, and coins otherwise.
				if (om.baseMonster.priceCurrency2 > 0)
				{
					GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Mutagens", om.baseMonster.priceCurrency2, "Monster", "Hire");
				}
				else
				{
					GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Coins", om.baseMonster.priceCurrency1, "Monster", "Hire");
				}
				GameAnalytics.NewDesignEvent(string.Format("Monstropedia:Monster:Hire:{0}", om.baseMonster.analyticsName));
				if (onResult != null)
				{
					onResult(string.Empty);
				}
			}
			else
			{
				if (response.message == "not enough")
				{
					DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.SoftCurency);
				}
				else if (response.message == "not enough hard")
				{
					DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.HardCurrency);
				}
				if (onResult != null)
				{
					onResult(response.message);
				}
			}
		});
	}

	/// <summary>
	/// Checks in order: connection, a free slot, then funds. With 3 slots and 3 owned monsters it
	/// stops at "no slots". For a price of 100 coins and 5 hard with a balance of 50 and 2, the
	/// hard shortfall wins: "not enough hard".
	/// </summary>
	public void BuyMonster(int monsterId, Action<string> onResult)
	{
		if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
		{
			InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck, null);
			if (onResult != null)
			{
				onResult("no internet");
			}
		}
		else if (instance.userInfo.monsterSlots <= instance.userOwnedMonsters.Count)
		{
			DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.MonsterSlots);
			if (onResult != null)
			{
				onResult("no slots");
			}
		}
		else if (instance.currency1.intValue >= instance.allMonsters[monsterId].priceCurrency1 && instance.currency2.intValue >= instance.allMonsters[monsterId].priceCurrency2)
		{
			BuyMonster_internal(monsterId, onResult);
		}
		else if (instance.currency2.intValue < instance.allMonsters[monsterId].priceCurrency2)
		{
			DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.HardCurrency);
			if (onResult != null)
			{
				onResult("not enough hard");
			}
		}
		else
		{
			DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.SoftCurency);
			if (onResult != null)
			{
				onResult("not enough");
			}
		}
	}

	/// <summary>
	/// The price comes from the monster at ManageMonsterAbilitiesScreenActions.monsterId, not from
	/// the monsterId argument. A monster with a hard price is charged in hard currency only,
	/// otherwise in coins. Slots 1 to 3 map to the matching ability argument; any other slot does
	/// nothing and never calls onResult.
	/// </summary>
	public void SwapMonsterAbility(int monsterId, int abilitySlot, PersistentDataStructures.Ability ability, Action<string> onResult)
	{
		if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
		{
			InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck, null);
			if (onResult != null)
			{
				onResult("no internet");
			}
			return;
		}
		PersistentDataStructures.Monster monster = instance.allMonsters[ManageMonsterAbilitiesScreenActions.monsterId];
		if ((monster.priceCurrency2 > 0 && instance.currency2.intValue >= monster.priceCurrency2) || (monster.priceCurrency2 <= 0 && instance.currency1.intValue >= monster.priceCurrency1))
		{
			switch (abilitySlot)
			{
			case 1:
				instance.UpdateUserOwnedMonster(monsterId, null, null, null, null, null, ability.id, null, null, null, null, null, onResult);
				break;
			case 2:
				instance.UpdateUserOwnedMonster(monsterId, null, null, null, null, null, null, ability.id, null, null, null, null, onResult);
				break;
			case 3:
				instance.UpdateUserOwnedMonster(monsterId, null, null, null, null, null, null, null, ability.id, null, null, null, onResult);
				break;
			}
			return;
		}
		if (monster.priceCurrency2 > 0)
		{
			DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.HardCurrency);
		}
		else
		{
			DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.SoftCurency);
		}
		if (onResult != null)
		{
			onResult("not enough");
		}
	}

	/// <summary>
	/// Gets nearby places and walks the list backwards so that RemoveAt never skips an entry.
	/// Places never defeated are kept. A place defeated 25 hours ago is kept and its entry
	/// forgotten. A place defeated 23 hours ago is removed from the result.
	/// </summary>
	private List<PersistentDataStructures.POIPlace> GetClosePOIPlaces(double currLat, double currLon)
	{
		List<PersistentDataStructures.POIPlace> list = new List<PersistentDataStructures.POIPlace>();
		POIDataProviderLocal.POIDataProvider.GetNearPoints(currLat, currLon, ref list);
		for (int i = list.Count - 1; i >= 0; i--)
		{
			DateTime defeatedTime;
			bool wasDefeated = allDefeatedPOIPlaces.TryGetValue(list[i].id, out defeatedTime);
			if (!wasDefeated || defeatedTime.AddSeconds(POI_PLACE_RESPAWN_TIME).ToUniversalTime() < DateTime.UtcNow)
			{
				if (wasDefeated)
				{
					allDefeatedPOIPlaces.Remove(list[i].id);
				}
			}
			else
			{
				list.RemoveAt(i);
			}
		}
		return list;
	}

	/// <summary>
	/// Buys other item 2 and applies the currency totals from the reply. On "ok", places are
	/// computed, geofenced and returned only when onResult is given. On failure the message is
	/// passed on first, then the matching shortage dialog is shown.
	/// </summary>
	private void Scan_internal(double currLat, double currLon, Action<string, List<PersistentDataStructures.POIPlace>> onResult)
	{
		PersistentDataStructures.BuyItem offer = new PersistentDataStructures.BuyItem("other", 2, 1, null);
		BackendAPI.instance.BuyItem(offer, delegate(PersistentDataStructures.CurrenciesWithMessage response)
		{
			if (response.currency1 > -1 && response.currency2 > -1)
			{
				currency1.intValue = response.currency1;
				currency2.intValue = response.currency2;
			}
			if (response.message == "ok")
			{
				if (onResult != null)
				{
					GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Coins", instance.allOtherItems[SCAN_PRICE_ID].priceCurrency1, "Explore", "MapScan");
					List<PersistentDataStructures.POIPlace> list = GetClosePOIPlaces(currLat, currLon);
					GeofenceManager.instance.AddPOIGeofences(list, currLat, currLon);
					onResult(string.Empty, list);
				}
			}
			else
			{
				if (onResult != null)
				{
					onResult(response.message, null);
				}
				if (response.message == "not enough")
				{
					DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.SoftCurency);
				}
				else if (response.message == "not enough hard")
				{
					DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.HardCurrency);
				}
			}
		});
	}

	/// <summary>
	/// Uses the same check order as BuyMonster, against the prices of allOtherItems[SCAN_PRICE_ID].
	/// A hard-currency shortfall is reported before a coin shortfall, and each failure calls
	/// onResult before showing its dialog.
	/// </summary>
	public void Scan(double currLat, double currLon, Action<string, List<PersistentDataStructures.POIPlace>> onResult)
	{
		if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
		{
			InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck, null);
			if (onResult != null)
			{
				onResult("no internet", null);
			}
		}
		else if (instance.currency1.intValue >= instance.allOtherItems[SCAN_PRICE_ID].priceCurrency1 && instance.currency2.intValue >= instance.allOtherItems[SCAN_PRICE_ID].priceCurrency2)
		{
			Scan_internal(currLat, currLon, onResult);
		}
		else if (instance.currency2.intValue < instance.allOtherItems[SCAN_PRICE_ID].priceCurrency2)
		{
			if (onResult != null)
			{
				onResult("not enough hard", null);
			}
			DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.HardCurrency);
		}
		else
		{
			if (onResult != null)
			{
				onResult("not enough", null);
			}
			DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.SoftCurency);
		}
	}

	/// <summary>
	/// Adds the monster locally only after "ok". onResult is called only on success. An id that is
	/// already present makes the dictionary Add throw.
	/// </summary>
	public void AddUserDiscoveredMonster(int monsterId, Action<string> onResult)
	{
		BackendAPI.instance.AddUserDiscoveredMonster(monsterId, delegate(PersistentDataStructures.SimpleResponse response)
		{
			if (response.message == "ok")
			{
				PersistentDataStructures.DiscoveredMonster discoveredMonster = new PersistentDataStructures.DiscoveredMonster();
				discoveredMonster.monsterId = monsterId;
				userDiscoveredMonsters_list.Add(discoveredMonster);
				userDiscoveredMonsters.Add(monsterId, discoveredMonster);
				GameAnalytics.NewDesignEvent(string.Format("Monstropedia:Monster:Discover:{0}", instance.allMonsters[monsterId].analyticsName));
				if (onResult != null)
				{
					onResult(string.Empty);
				}
			}
		});
	}

	/// <summary>
	/// Experience and abilities change before the request and are put back if it fails. Attack,
	/// defence and luck change only after "ok". Name, companion and health are only sent. For
	/// example, with maxMonsterLevel 5 and om.level 6 after the added experience, it becomes 6; on
	/// failure it returns to 5.
	/// </summary>
	public void UpdateUserOwnedMonster(int monsterId, int? addExperience = null, int? attack = null, int? defence = null, int? luck = null, string displayname = null, int? ability1 = null, int? ability2 = null, int? ability3 = null, int? companionid = null, float? currenthealth = null, DateTime? currenthealthsettime = null, Action<string> onResult = null)
	{
		PersistentDataStructures.OwnedMonster om = userOwnedMonsters[monsterId];
		int wasMaxMonsterLevel = 0;
		if (addExperience.HasValue)
		{
			om.experience += addExperience.Value;
			userInfo.totalUserXp += addExperience.Value;
			wasMaxMonsterLevel = userInfo.maxMonsterLevel;
			userInfo.maxMonsterLevel = Math.Max(userInfo.maxMonsterLevel, om.level);
		}
		// Each saved ability is restored only when its argument had a value, so the -1 here is
		// never written back.
		int tmpAbility1 = -1;
		if (ability1.HasValue)
		{
			tmpAbility1 = om.ability1;
			om.ability1 = ability1.Value;
		}
		int tmpAbility2 = -1;
		if (ability2.HasValue)
		{
			tmpAbility2 = om.ability2;
			om.ability2 = ability2.Value;
		}
		int tmpAbility3 = -1;
		if (ability3.HasValue)
		{
			tmpAbility3 = om.ability3;
			om.ability3 = ability3.Value;
		}
		BackendAPI.instance.UpdateUserOwnedMonster(monsterId, addExperience, attack, defence, luck, displayname, ability1, ability2, ability3, companionid, currenthealth, currenthealthsettime, delegate(PersistentDataStructures.CurrenciesWithMessage response)
		{
			if (response.message == "ok")
			{
				if (attack.HasValue)
				{
					om.attack = attack.Value;
				}
				if (defence.HasValue)
				{
					om.defence = defence.Value;
				}
				if (luck.HasValue)
				{
					om.luck = luck.Value;
				}
				if (response.currency1 > -1 && response.currency2 > -1)
				{
					currency1.intValue = response.currency1;
					currency2.intValue = response.currency2;
				}
				// Logs one spend and one chosen-ability event for each changed slot, using the
				// monster's price in the same currency rule as SwapMonsterAbility.
				Action<int> action = delegate(int abilityId)
				{
					PersistentDataStructures.Monster monster = instance.allMonsters[monsterId];
					if (monster.priceCurrency2 > 0)
					{
						GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Mutagens", monster.priceCurrency2, "Monster", "ChangeAbility");
					}
					else
					{
						GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Coins", monster.priceCurrency1, "Monster", "ChangeAbility");
					}
					GameAnalytics.NewDesignEvent(string.Format("Monstropedia:Monster:AbilityChosen:{0}", instance.allAbilities[abilityId].analyticsName));
				};
				if (ability1.HasValue)
				{
					action(ability1.Value);
				}
				if (ability2.HasValue)
				{
					action(ability2.Value);
				}
				if (ability3.HasValue)
				{
					action(ability3.Value);
				}
				if (onResult != null)
				{
					onResult(string.Empty);
				}
			}
			else
			{
				if (addExperience.HasValue)
				{
					om.experience -= addExperience.Value;
					userInfo.totalUserXp -= addExperience.Value;
					userInfo.maxMonsterLevel = wasMaxMonsterLevel;
				}
				if (ability1.HasValue)
				{
					om.ability1 = tmpAbility1;
				}
				if (ability2.HasValue)
				{
					om.ability2 = tmpAbility2;
				}
				if (ability3.HasValue)
				{
					om.ability3 = tmpAbility3;
				}
				if (onResult != null)
				{
					onResult(response.message);
				}
				if (response.message == "not enough")
				{
					DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.SoftCurency);
				}
				else if (response.message == "not enough hard")
				{
					DialogsManager.instance.ShowNotEnoughDialog(PersistentDataStructures.StoreOffersListType.HardCurrency);
				}
			}
		});
	}

	/// <summary>
	/// A weighted draw among monsters whose generateFromUserLevel is no higher than the given
	/// level. For weights 10 and 20 with a bonus of 5, the total is 15 + 20 = 35: rolls 1 to 15
	/// pick the first and 16 to 35 the second. With no eligible monster the total is 0, Range(1, 1)
	/// returns 1, and id 1 comes back.
	/// </summary>
	public int GenerateRandomMonsterId(int maxUserOwnedMonsterLevel)
	{
		int drinkBonus = 0;
		// The bonus applies only while drink 51 is active, meaning its timestamp minus the server
		// offset is later than the local time. paramDouble is truncated to an int.
		if (instance.userInfo.activeDrinkId == 51 && instance.userInfo.activeDrinkTimestamp - PersistentDataStructures.TimeDelta.timeDelta > DateTime.UtcNow.Ticks)
		{
			drinkBonus = (int)instance.allItemDrinks[instance.userInfo.activeDrinkId].paramDouble;
		}
		int totalChance = 0;
		for (int i = 0; i < instance.allMonsters_list.Count; i++)
		{
			if (instance.allMonsters_list[i].generateFromUserLevel <= maxUserOwnedMonsterLevel)
			{
				// Only weights below 15 receive the drink bonus; larger weights stay as they are.
				totalChance = ((instance.allMonsters_list[i].chanceToGenerate >= 15) ? (totalChance + instance.allMonsters_list[i].chanceToGenerate) : (totalChance + (instance.allMonsters_list[i].chanceToGenerate + drinkBonus)));
			}
		}
		int monsterId = 1;
		// Unity's int Range excludes its upper bound, so the +1 makes rolls run from 1 to
		// totalChance inclusive.
		int roll = UnityEngine.Random.Range(1, totalChance + 1);
		int cumulativeChance = 0;
		for (int j = 0; j < instance.allMonsters_list.Count; j++)
		{
			if (instance.allMonsters_list[j].generateFromUserLevel <= maxUserOwnedMonsterLevel)
			{
				cumulativeChance = ((instance.allMonsters_list[j].chanceToGenerate >= 15) ? (cumulativeChance + instance.allMonsters_list[j].chanceToGenerate) : (cumulativeChance + (instance.allMonsters_list[j].chanceToGenerate + drinkBonus)));
				if (roll <= cumulativeChance)
				{
					monsterId = instance.allMonsters_list[j].id;
					break;
				}
			}
		}
		return monsterId;
	}

	/// <summary>
	/// Rolls 1 to 10. A roll of 1 to 8 places a random monster, and 9 or 10 places treasure chest
	/// 1. Each result is turned into a place object id for its type.
	/// </summary>
	public int GenerateRandomPlaceObjectId(int maxUserOwnedMonsterLevel)
	{
		int totalChance = 0;
		totalChance += chanceToGenerateMonsterInMap;
		totalChance += chanceToGenerateTreasureChestInMap;
		int placeObjectId = 1;
		int roll = UnityEngine.Random.Range(1, totalChance + 1);
		int cumulativeChance = 0;
		cumulativeChance += chanceToGenerateMonsterInMap;
		if (roll <= cumulativeChance)
		{
			placeObjectId = PersistentDataStructures.Place.GetPlaceObjectIdForTypeAndIdWithinTypeRange(PersistentDataStructures.PlaceObjectType.Monster, GenerateRandomMonsterId(maxUserOwnedMonsterLevel));
			return placeObjectId;
		}
		cumulativeChance += chanceToGenerateTreasureChestInMap;
		if (roll <= cumulativeChance)
		{
			placeObjectId = PersistentDataStructures.Place.GetPlaceObjectIdForTypeAndIdWithinTypeRange(PersistentDataStructures.PlaceObjectType.TreasureChest, 1);
			return placeObjectId;
		}
		return placeObjectId;
	}

	/// <summary>
	/// Uses userInfo.maxMonsterLevel to decide which monsters can appear, and the level argument
	/// for the random stats. The name is the base name with "Mighty " in front.
	/// </summary>
	public PersistentDataStructures.OwnedMonster GenerateRandomMonster(int level)
	{
		int monsterId = instance.GenerateRandomMonsterId(instance.userInfo.maxMonsterLevel);
		PersistentDataStructures.OwnedMonster randomStatsOwnedMonster = PersistentDataStructures.OwnedMonster.GetRandomStatsOwnedMonster(monsterId, level, "Mighty " + instance.allMonsters[monsterId].name);
		return randomStatsOwnedMonster;
	}

	/// <summary>
	/// Waits up to 5 seconds of unscaled time, so it is unaffected by the time scale. If the
	/// backend has not answered by then, it claims the shared flag and delivers a generated
	/// monster.
	/// </summary>
	private IEnumerator GetOpponentMonster_timeouter(int level, Action<PersistentDataStructures.OwnedMonster> onResult)
	{
		float waitedTime = 0f;
		while (waitedTime < 5f && !GetOpponentMonster_done)
		{
			yield return null;
			waitedTime += Time.unscaledDeltaTime;
		}
		if (!GetOpponentMonster_done)
		{
			GetOpponentMonster_done = true;
			if (onResult != null)
			{
				onResult(GenerateRandomMonster(level));
			}
		}
	}

	/// <summary>
	/// Shared between the timer and the backend callback, so whichever finishes first delivers a
	/// result and the other does nothing.
	/// </summary>
	private bool GetOpponentMonster_done = true;

	/// <summary>
	/// A first call resets the flag and starts the 5-second timer. A retry skips both, so it shares
	/// the original window. A reply arriving after the flag is set is ignored, and a null reply is
	/// replaced by a generated monster.
	/// </summary>
	public void GetOpponentMonster(int level, Action<PersistentDataStructures.OwnedMonster> onResult = null, bool isRetry = false)
	{
		if (!isRetry)
		{
			GetOpponentMonster_done = false;
			evriniaManagerMonoBehaviour.instance.StartCoroutine(GetOpponentMonster_timeouter(level, onResult));
		}
		BackendAPI.instance.GetOpponentMonster(level, delegate(PersistentDataStructures.OwnedMonster response)
		{
			if (!GetOpponentMonster_done)
			{
				GetOpponentMonster_done = true;
				if (response != null)
				{
					if (onResult != null)
					{
						onResult(response);
					}
				}
				else if (onResult != null)
				{
					onResult(GenerateRandomMonster(level));
				}
			}
		});
	}

	/// <summary>
	/// monsterId 0 grants rateCurrency1 coins, a positive id adds that monster as discovered, and a
	/// negative id only sends the request. Both grants are made up front and undone if the reply is
	/// not "ok". ratedCurrentPlatform is set whatever the reply.
	/// </summary>
	public void SetRated(int monsterId, Action<string> onResult = null)
	{
		if (InternetConnectivityManager.instance.currentState != ConnectionState.Connected)
		{
			InternetConnectionHandler.HandleNoInternet(InternetConnectionHandler.HandleNoInternetType.OnActionCheck, null);
			return;
		}
		if (monsterId == 0)
		{
			currency1.intValue += rateCurrency1;
		}
		else if (monsterId > 0)
		{
			PersistentDataStructures.DiscoveredMonster discoveredMonster = new PersistentDataStructures.DiscoveredMonster();
			discoveredMonster.monsterId = monsterId;
			userDiscoveredMonsters_list.Add(discoveredMonster);
			userDiscoveredMonsters.Add(monsterId, discoveredMonster);
		}
		BackendAPI.instance.SetRated(monsterId, delegate(PersistentDataStructures.SimpleResponse response)
		{
			userInfo.ratedCurrentPlatform = true;
			if (response.message == "ok")
			{
				if (monsterId == 0)
				{
					GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Coins", rateCurrency1, "Social", "Rate");
				}
				if (onResult != null)
				{
					onResult(string.Empty);
				}
			}
			else
			{
				if (monsterId == 0)
				{
					currency1.intValue -= rateCurrency1;
				}
				else if (monsterId > 0)
				{
					PersistentDataStructures.DiscoveredMonster value;
					if (userDiscoveredMonsters.TryGetValue(monsterId, out value))
					{
						userDiscoveredMonsters_list.Remove(value);
						userDiscoveredMonsters.Remove(monsterId);
					}
				}
				if (onResult != null)
				{
					onResult(response.message);
				}
			}
		});
	}

	/// <summary>
	/// Raises the slot count locally and refreshes the character list when the main menu is
	/// showing. If the reply is not "ok", the count is reduced by the same amount and the list is
	/// refreshed with -1.
	/// </summary>
	public void AddSlots(int count, Action<string> onResult = null)
	{
		userInfo.monsterSlots += count;
		if (GlobalGameStateManager.instance.stateMachine.State == MenuStates.i.main)
		{
			MenuScreenToGameObjectLinker.instance.screenMain.GetComponent<MainScreenActions>().CharSelect.UpdateList(userInfo.monsterSlots);
		}
		BackendAPI.instance.AddSlots(1, delegate(PersistentDataStructures.SimpleResponse response)
		{
			if (response.message == "ok")
			{
				if (onResult != null)
				{
					onResult(string.Empty);
				}
			}
			else
			{
				userInfo.monsterSlots -= count;
				if (GlobalGameStateManager.instance.stateMachine.State == MenuStates.i.main)
				{
					MenuScreenToGameObjectLinker.instance.screenMain.GetComponent<MainScreenActions>().CharSelect.UpdateList(-1);
				}
				if (onResult != null)
				{
					onResult(response.message);
				}
			}
		});
	}

	/// <summary>
	/// If this is not the current instance, it drops its own subscription and logs a warning, but
	/// still carries on. Losing focus saves, arms notifications, chooses the geofence background
	/// mode, and stops the IP coroutines. Regaining focus cleans up notifications, checks the
	/// clock, and reloads or checks pending purchases.
	/// </summary>
	private void OnApplicationFocusOrUnpause(bool activated)
	{
		if (_instance != null && _instance != this)
		{
			evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= OnApplicationFocusOrUnpause;
			Debug.LogWarning("OnApplicationFocusOrUnpause in AllPersistentInfo");
		}
		if (!activated)
		{
			SaveToPlayerPrefs();
			if (SystemNotificationManager.IsNotificationsSupported() && generalNotifications)
			{
				SystemNotificationManager.RegisterNotificationBroadcastReceiver();
				SystemNotificationManager.CreateNotificationForIdleUser();
				SystemNotificationManager.CreateNotificationForMonsterResurections();
			}
			// The background geofence service stays enabled only with location notifications on
			// and fine-location permission granted; otherwise it is stopped.
			if (locationNotifications && ixreLia.Permissions.CrossPlatform.IsPermissionGranted(ixreLia.Permissions.CrossPlatform.Permissions.ACCESS_FINE_LOCATION) == ixreLia.Permissions.BasePermissionsManager.Result.GRANTED)
			{
				ixreLia.Geofencing.CrossPlatform.EnableGeofenceBackgroundService();
			}
			else
			{
				ixreLia.Geofencing.CrossPlatform.StopGeofenceBackgroundService();
			}
			if (ipAddressCoroutine != null)
			{
				evriniaManagerMonoBehaviour.instance.StopCoroutine(ipAddressCoroutine);
				ipAddressCoroutine = null;
			}
			if (JSONFromIpAddressCoroutine != null)
			{
				evriniaManagerMonoBehaviour.instance.StopCoroutine(JSONFromIpAddressCoroutine);
				JSONFromIpAddressCoroutine = null;
			}
			return;
		}
		isWin10DesktopMode = false;
		ShowRateThankYouDialog();
		if (SystemNotificationManager.IsNotificationsSupported())
		{
			SystemNotificationManager.ClearAllVisibleNotifications();
			SystemNotificationManager.DeleteNotificationForIdleUser();
			if (userOwnedMonsters_list != null)
			{
				SystemNotificationManager.DeleteNotificationForMonsterResurections(userOwnedMonsters_list);
			}
			SystemNotificationManager.RemoveBadgeNumber();
		}
		LaunchParamChecker.CheckForLaunchParams();
		// The service is started and then disabled again while the app is in front, the same order
		// LoadFromPlayerPrefs uses.
		ixreLia.Geofencing.CrossPlatform.StartGeofenceBackgroundService();
		ixreLia.Geofencing.CrossPlatform.DisableGeofenceBackgroundService();
		// Time since the last save. If the save was at T and now is T+1500 seconds, 1500 exceeds
		// 1200 and a reload follows. If now is T-700 seconds, the value is below -600, so the
		// clock went back more than 10 minutes and the quit-only dialog appears.
		TimeSpan timeSpan = new TimeSpan(DateTimeOffset.UtcNow.UtcTicks - timestampWhenWasPlayerPrefsWritten);
		if (timeSpan.TotalSeconds < -600.0)
		{
			DialogsManager.instance.ShowDialog(delegate
			{
				userDataStatus = UserDataStatus.MayBeOutdated;
				MenuStates.QuitGame();
				return true;
			}, null, VisualItemsLoader.LoadIcon("warning"), TranslationManager.instance.GetTranslationString("DIALOG_TIME_CHEAT_TITLE"), TranslationManager.instance.GetTranslationString("DIALOG_TIME_CHEAT_TEXT"), string.Empty, string.Empty, TranslationManager.instance.GetTranslationString("QUIT"), string.Empty, 7.15f, null, false, 1f, DialogsManager.BackButtonAndBackgroundAction.onCancel, true);
		}
		// A reload needs more than 30 seconds since start, a previous save, data that is UpToDate,
		// a registered player, and a long enough gap. When the data is UpToDate but any other
		// condition fails, it only checks for unfulfilled consumables.
		if (Time.realtimeSinceStartup > 30f && timestampWhenWasPlayerPrefsWritten != 0L && userDataStatus == UserDataStatus.UpToDate && userInfo.deviceId != null && timeSpan.TotalSeconds > (double)RELOAD_INFO_FROM_BACKEND_WHEN_IN_BACKGROUND_MORE_THAN)
		{
			evriniaManagerMonoBehaviour.instance.StartCoroutine(LoadInfo(false));
		}
		else if (userDataStatus == UserDataStatus.UpToDate)
		{
			CheckForUnfulfilledConsumables();
		}
	}

	/// <summary>
	/// Shows at most one dialog, chosen by the code in rateNeedShowThankYou, then sets the code to
	/// -1 so the dialog is not shown twice.
	/// </summary>
	public void ShowRateThankYouDialog()
	{
		if (rateNeedShowThankYou == 0)
		{
			DialogsManager.instance.ShowDialog(delegate
			{
				return true;
			}, null, VisualItemsLoader.LoadIcon("buy"), TranslationManager.instance.GetTranslationString("DIALOG_THANK_YOU_RATE_TITLE"), string.Empty, string.Empty, TranslationManager.instance.GetTranslationStringFormated("DIALOG_THANK_YOU_RATE_TEXT_CURRENCY", instance.rateCurrency1), TranslationManager.instance.GetTranslationString("OK"), string.Empty, 7.15f, null, false, 1f, DialogsManager.BackButtonAndBackgroundAction.onCancel, false);
			rateNeedShowThankYou = -1;
		}
		else if (rateNeedShowThankYou > 0)
		{
			// A positive code is a monster id. It selects both the icon and the name taken from
			// allMonsters.
			DialogsManager.instance.ShowDialogMonster(delegate
			{
				return true;
			}, null, VisualItemsLoader.LoadMonsterIcon(rateNeedShowThankYou, true), TranslationManager.instance.GetTranslationString("DIALOG_THANK_YOU_RATE_TITLE"), TranslationManager.instance.GetTranslationString("DIALOG_NEW_MONSTER_CAPTION"), string.Empty, TranslationManager.instance.GetTranslationStringFormated("DIALOG_NEW_MONSTER_SUBCAPTION", instance.allMonsters[rateNeedShowThankYou].name), TranslationManager.instance.GetTranslationString("OK"), string.Empty, 0f, DialogsManager.BackButtonAndBackgroundAction.onCancel, false);
			rateNeedShowThankYou = -1;
		}
		else if (rateNeedShowThankYou == -2)
		{
			DialogsManager.instance.ShowDialog(delegate
			{
				return true;
			}, null, VisualItemsLoader.LoadIcon("like"), TranslationManager.instance.GetTranslationString("DIALOG_THANK_YOU_RATE_TITLE"), TranslationManager.instance.GetTranslationStringFormated("DIALOG_THANK_YOU_RATE_TEXT_SIMPLE", "<img>Icons/IconSmallHeart</img>"), string.Empty, string.Empty, TranslationManager.instance.GetTranslationString("OK"), string.Empty, 7.15f, null, false, 1f, DialogsManager.BackButtonAndBackgroundAction.onCancel, false);
			rateNeedShowThankYou = -1;
		}
	}

	/// <summary>
	/// A chain of coroutines: get the public IP and store it, fetch location JSON, and read the
	/// country code. If the code is empty, a second fetch is tried with the false flags. When the
	/// resulting region differs from userInfo.region, the region is updated on the backend and, on
	/// success, all leaderboard scores are resent.
	/// </summary>
	public void UpdateExternalIpAndRegion()
	{
		ipAddressCoroutine = evriniaManagerMonoBehaviour.instance.StartCoroutine(IPAdressStuff.GetPublicIP(delegate(string ipAdress)
		{
			ipAddressCoroutine = null;
			externalIPAddress = ipAdress;
			// The handles are kept so that OnApplicationFocusOrUnpause can stop whichever request
			// is running when focus is lost.
			JSONFromIpAddressCoroutine = evriniaManagerMonoBehaviour.instance.StartCoroutine(IPAdressStuff.GetJSONFromIPAdress(ipAdress, delegate(string json)
			{
				JSONFromIpAddressCoroutine = null;
				string countryCode = IPAdressStuff.ExtractCountryCode(json, true);
				if (countryCode.Equals(string.Empty))
				{
					JSONFromIpAddressCoroutine = evriniaManagerMonoBehaviour.instance.StartCoroutine(IPAdressStuff.GetJSONFromIPAdress(ipAdress, delegate(string secondary_json)
					{
						JSONFromIpAddressCoroutine = null;
						countryCode = IPAdressStuff.ExtractCountryCode(secondary_json, false);
						if (!countryCode.Equals(string.Empty) && userInfo.region != IPAdressStuff.CountryCodeToRegion(countryCode))
						{
							BackendCalls.instance.UpdateUserData(null, null, null, null, null, null, IPAdressStuff.CountryCodeToRegion(countryCode), null, delegate(string result)
							{
								if (string.IsNullOrEmpty(result))
								{
									SocialPlatformLeaderboards.SendAllScores(false, true);
								}
							});
						}
					}, false, 0f));
				}
				else if (userInfo.region != IPAdressStuff.CountryCodeToRegion(countryCode))
				{
					BackendCalls.instance.UpdateUserData(null, null, null, null, null, null, IPAdressStuff.CountryCodeToRegion(countryCode), null, delegate(string result)
					{
						if (string.IsNullOrEmpty(result))
						{
							SocialPlatformLeaderboards.SendAllScores(false, true);
						}
					});
				}
			}, true, 0f));
		}, 0f));
	}

	/// <summary>
	/// Reads and decrypts the saved JSON, or uses the default when none exists, and deserializes
	/// it. It then repairs and rebuilds derived state: tile statuses, id dictionaries, language,
	/// geofence notification setup, the cached-user check, launch counters, challenge migration and
	/// generated ids.
	/// </summary>
	private static AllPersistentInfo LoadFromPlayerPrefs()
	{
		string defaultJson = "{\"currentUserMonster\":0,\"gpsUsageConsent\":false,\"soundFXVolume\":1.0,\"musicVolume\":1.0,\"allCachedMapTiles\":{},\"userChallenges\":[],\"previousDeviceId\":\"\"}";
		string json = PlayerPrefs.GetString("prefs", "---none---");
		AllPersistentInfo allPersistentInfo = null;
		try
		{
			// The sentinel separates a missing key from saved data. SaveToPlayerPrefs always
			// stores encrypted text, so only the saved path is decrypted.
			if (json == "---none---")
			{
				json = defaultJson;
			}
			else
			{
				json = EncryptionPlugin.Decrypt(json);
			}
			allPersistentInfo = PersistentDataStructures.SerializationHelper.DeserializeObject<AllPersistentInfo>(json);
		}
		catch (Exception ex)
		{
			Debug.LogError("Bad player prefs data. Using default." + ex.Message);
			json = defaultJson;
			allPersistentInfo = PersistentDataStructures.SerializationHelper.DeserializeObject<AllPersistentInfo>(json);
		}
		foreach (MapTilesLoader.MapTileInfo tileInfo in allPersistentInfo.allCachedMapTiles.Values)
		{
			if (tileInfo.status == MapTilesLoader.MapTileStatus.Loaded)
			{
				tileInfo.status = MapTilesLoader.MapTileStatus.OnDisk;
			}
			else if (tileInfo.status == MapTilesLoader.MapTileStatus.Downloading)
			{
				tileInfo.status = MapTilesLoader.MapTileStatus.Missing;
			}
		}
		// Rebuilds every dictionary from its saved list. Add requires the ids in each list to be
		// distinct.
		for (int i = 0; i < allPersistentInfo.allMonsters_list.Count; i++)
		{
			allPersistentInfo.allMonsters.Add(allPersistentInfo.allMonsters_list[i].id, allPersistentInfo.allMonsters_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.allItemIngredients_list.Count; i++)
		{
			allPersistentInfo.allItemIngredients.Add(allPersistentInfo.allItemIngredients_list[i].id, allPersistentInfo.allItemIngredients_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.allItemCookies_list.Count; i++)
		{
			allPersistentInfo.allItemCookies.Add(allPersistentInfo.allItemCookies_list[i].id, allPersistentInfo.allItemCookies_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.allItemDrinks_list.Count; i++)
		{
			allPersistentInfo.allItemDrinks.Add(allPersistentInfo.allItemDrinks_list[i].id, allPersistentInfo.allItemDrinks_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.allRecipes_list.Count; i++)
		{
			allPersistentInfo.allRecipes.Add(allPersistentInfo.allRecipes_list[i].id, allPersistentInfo.allRecipes_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.allStoreOffers_list.Count; i++)
		{
			allPersistentInfo.allStoreOffers.Add((PersistentDataStructures.StoreOffersListType)allPersistentInfo.allStoreOffers_list[i].offersListType, allPersistentInfo.allStoreOffers_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.userOwnedMonsters_list.Count; i++)
		{
			allPersistentInfo.userOwnedMonsters.Add(allPersistentInfo.userOwnedMonsters_list[i].monsterId, allPersistentInfo.userOwnedMonsters_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.userDiscoveredMonsters_list.Count; i++)
		{
			allPersistentInfo.userDiscoveredMonsters.Add(allPersistentInfo.userDiscoveredMonsters_list[i].monsterId, allPersistentInfo.userDiscoveredMonsters_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.userOwnedItemIngredients_list.Count; i++)
		{
			allPersistentInfo.userOwnedItemIngredients.Add(allPersistentInfo.userOwnedItemIngredients_list[i].itemId, allPersistentInfo.userOwnedItemIngredients_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.userOwnedItemCookies_list.Count; i++)
		{
			allPersistentInfo.userOwnedItemCookies.Add(allPersistentInfo.userOwnedItemCookies_list[i].itemId, allPersistentInfo.userOwnedItemCookies_list[i]);
		}
		for (int i = 0; i < allPersistentInfo.userOwnedItemDrinks_list.Count; i++)
		{
			allPersistentInfo.userOwnedItemDrinks.Add(allPersistentInfo.userOwnedItemDrinks_list[i].itemId, allPersistentInfo.userOwnedItemDrinks_list[i]);
		}
		// Only a missing language is derived from the system language, using a fixed index into
		// supportedLanguages. Unlisted languages use entry 0.
		if (allPersistentInfo.language == null)
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.English:
				allPersistentInfo.language = TranslationLoader.supportedLanguages[0].Item2;
				break;
			case SystemLanguage.Spanish:
				allPersistentInfo.language = TranslationLoader.supportedLanguages[1].Item2;
				break;
			case SystemLanguage.German:
				allPersistentInfo.language = TranslationLoader.supportedLanguages[2].Item2;
				break;
			case SystemLanguage.Russian:
				allPersistentInfo.language = TranslationLoader.supportedLanguages[3].Item2;
				break;
			case SystemLanguage.Italian:
				allPersistentInfo.language = TranslationLoader.supportedLanguages[4].Item2;
				break;
			case SystemLanguage.French:
				allPersistentInfo.language = TranslationLoader.supportedLanguages[5].Item2;
				break;
			case SystemLanguage.Lithuanian:
				allPersistentInfo.language = TranslationLoader.supportedLanguages[6].Item2;
				break;
			default:
				allPersistentInfo.language = TranslationLoader.supportedLanguages[0].Item2;
				break;
			}
		}
		// Any stored language that matches no Item2 in supportedLanguages falls back to entry 0,
		// so an unknown code is replaced before SetTranslation runs.
		bool languageSupported = false;
		foreach (System.Tuple<string, string, string> supportedLanguage in TranslationLoader.supportedLanguages)
		{
			if (supportedLanguage.Item2 == allPersistentInfo.language)
			{
				languageSupported = true;
			}
		}
		if (!languageSupported)
		{
			allPersistentInfo.language = TranslationLoader.supportedLanguages[0].Item2;
		}
		TranslationLoader.SetTranslation(allPersistentInfo.language, true);
		// Encodes the notification icon as PNG in memory and passes it with translated toast texts
		// to the geofencing service. The service is started around this call and disabled
		// afterwards.
		Sprite sprite = VisualItemsLoader.LoadMonsterIconForNotification(GeofenceManager.geofenceNameUnidentified);
		byte[] buffer = sprite.texture.EncodeToPNG();
		Stream icon = new MemoryStream(buffer);
		ixreLia.Geofencing.CrossPlatform.StartGeofenceBackgroundService();
		ixreLia.Geofencing.CrossPlatform.SetSharedGeofenceInformation("mb_notify_icon_small", "Monster Buster", icon, GeofenceManager.geofenceNameUnidentified + ".png", TranslationManager.instance.GetTranslationString("GEOFENCE_TOAST_NO"), TranslationManager.instance.GetTranslationString("GEOFENCE_TOAST_ONE"), TranslationManager.instance.GetTranslationString("GEOFENCE_TOAST_TWO"), TranslationManager.instance.GetTranslationString("GEOFENCE_TOAST_MORE"));
		ixreLia.Geofencing.CrossPlatform.DisableGeofenceBackgroundService();
		// Cached user data is kept only when the owned and discovered monster lists and
		// dictionaries are all non-empty; that marks it MayBeOutdated. Otherwise all four are
		// cleared, and userDataStatus keeps its default, NotAvailable.
		if (allPersistentInfo.userOwnedMonsters.Count > 0 && allPersistentInfo.userOwnedMonsters_list.Count > 0 && allPersistentInfo.userDiscoveredMonsters.Count > 0 && allPersistentInfo.userDiscoveredMonsters_list.Count > 0)
		{
			userDataStatus = UserDataStatus.MayBeOutdated;
		}
		else
		{
			allPersistentInfo.userOwnedMonsters.Clear();
			allPersistentInfo.userOwnedMonsters_list.Clear();
			allPersistentInfo.userDiscoveredMonsters.Clear();
			allPersistentInfo.userDiscoveredMonsters_list.Clear();
		}
		allPersistentInfo.launchCount++;
		// On the second launch, a player who has not rated gets both rating counters reset.
		if (allPersistentInfo.launchCount == 2 && !allPersistentInfo.userInfo.ratedCurrentPlatform)
		{
			allPersistentInfo.rateWins = 0;
			allPersistentInfo.rateOffersCount = 0;
		}
		allPersistentInfo.rateDoNotShowDialogThisSession = false;
		if (isWin10DesktopMode)
		{
			if (allPersistentInfo.lastTimeInFullScreen)
			{
				Screen.fullScreen = true;
			}
			else
			{
				Screen.fullScreen = false;
			}
		}
		if (string.IsNullOrEmpty(allPersistentInfo.allChallengesJSON))
		{
			allPersistentInfo.allChallengesJSON = "[]";
		}
		// Migration case: progress was saved but no id list. The ids are rebuilt from the
		// definitions before reconstruction.
		bool challengesMigrated = false;
		if (string.IsNullOrEmpty(allPersistentInfo._allChallengesIdJSON) || allPersistentInfo._allChallengesIdJSON == "[]")
		{
			if (!string.IsNullOrEmpty(allPersistentInfo._allChallengesProgressJSON) && !(allPersistentInfo._allChallengesProgressJSON == "[]"))
			{
				PersistentDataStructures.ChallengeBase.DeserializeList<PersistentDataStructures.ChallengeBase>(allPersistentInfo.allChallengesJSON, ref ChallengesManager.instance.allChallenges);
				allPersistentInfo._allChallengesIdJSON = PersistentDataStructures.ChallengeBase.SerializeIdList(ref ChallengesManager.instance.allChallenges);
				challengesMigrated = true;
			}
		}
		ChallengesManager.instance.ReconstructAll(allPersistentInfo.allChallengesJSON, allPersistentInfo._allChallengesIdJSON, allPersistentInfo._allChallengesProgressJSON);
		ChallengesManager.instance.ReconstructActive(allPersistentInfo._activeChallengesIdJSON, allPersistentInfo._activeChallengesProgressJSON);
		// After a migration, active challenges receive unique timestamps by bumping duplicates.
		// For example, 100, 100, 101 becomes 100, 101, 102. A registered player also has a step
		// queued that shows the loading screen, uploads the challenges and continues the chain.
		if (challengesMigrated)
		{
			HashSet<long> usedTimestamps = new HashSet<long>();
			foreach (PersistentDataStructures.ChallengeBase challenge in ChallengesManager.instance.activeChallenges)
			{
				while (usedTimestamps.Contains(challenge.timestamp))
				{
					challenge.timestamp++;
				}
				usedTimestamps.Add(challenge.timestamp);
			}
			if (allPersistentInfo.userInfo.deviceId != null)
			{
				allPersistentInfo._whatToLoad.Add(delegate
				{
					LoadingScreenManager.instance.ShowLoadingScreen(TranslationManager.instance.GetTranslationString("LOADING"), null);
					BackendCalls.instance.UpdateChallenges(delegate
					{
						allPersistentInfo.CallNext();
					});
				});
			}
		}
		// Generated once from the local time and then kept, because it is saved with everything
		// else.
		if (string.IsNullOrEmpty(allPersistentInfo.deviceInstanceId))
		{
			allPersistentInfo.deviceInstanceId = DateTime.Now.ToString("yyMMddhhmmssfff");
		}
		if (string.IsNullOrEmpty(allPersistentInfo.defaultPlayerName))
		{
			allPersistentInfo.defaultPlayerName = PersistentDataStructures.NameGenerator.GetFullName(null, null);
		}
		return allPersistentInfo;
	}

	/// <summary>
	/// Serializes only when an instance exists and its data is UpToDate; otherwise it just flushes
	/// PlayerPrefs. Currencies are copied to the backing fields first. Serializing also triggers
	/// the getters that re-serialize challenges and stamp the save time.
	/// </summary>
	public static void SaveToPlayerPrefs()
	{
		if (_instance != null && userDataStatus == UserDataStatus.UpToDate)
		{
			_instance._save_currency1 = _instance.currency1.intValue;
			_instance._save_currency2 = _instance.currency2.intValue;
			PlayerPrefs.SetString("prefs", EncryptionPlugin.Encrypt(PersistentDataStructures.SerializationHelper.SerializeObject(_instance)));
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Requires a loaded instance, because it reads _instance without a check. Resetting
	/// isInstanceLoaded to null makes the next access to instance load again instead of throwing.
	/// </summary>
	public static void NullifyInstance()
	{
		evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= _instance.OnApplicationFocusOrUnpause;
		isInstanceLoaded = null;
		_instance = null;
	}
}

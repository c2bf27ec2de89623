using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ixreLia;
using ixreLia.Internal;
using PersistentDataStructures;
using RestSharp;
using UnityEngine;

/// <summary>
/// The game server's calls: each one posts a Request&lt;T&gt; as JSON to serverUrl + call name, checks
/// the Response&lt;T&gt; hash and answers on the main thread. A call that fails ends in
/// AllPersistentInfo.HandleTotalFail once the connection has been checked again, but one that could
/// not reach the server while the data is up to date is sent again when the connection is back.
/// </summary>
public class BackendAPI
{
	/// <summary>
	/// Setting: environment variable GAME_SERVER_URL, default the local server.
	/// </summary>
	public static string serverUrl {
		get {
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(url)) {
				url = "http://127.0.0.1:5080/";
			}
			return url.EndsWith("/") ? url : url + "/";
		}
	}

	static BackendAPI _instance;
	public static BackendAPI instance {
		get {
			if (_instance == null) {
				_instance = new BackendAPI();
			}
			return _instance;
		}
	}

	static RestClient _client;
	static string _clientUrl;
	// Calls go one after another, so their answers (each carrying the currencies) arrive in the order sent.
	static Task lastCall = Task.CompletedTask;

	static RestClient client {
		get {
			string url = serverUrl;
			if (_client == null || _clientUrl != url) {
				_client = new RestClient(new RestClientOptions(url) { Timeout = TimeSpan.FromSeconds(20) });
				_clientUrl = url;
			}
			return _client;
		}
	}

	/// <summary>
	/// A plain GET for the connectivity and IP lookups; a failed request gives an unsuccessful response.
	/// </summary>
	internal static Task<RestResponse> Get(string url) {
		return client.ExecuteAsync(new RestRequest(url, Method.Get));
	}

	public void GetGeneralData(int monstersVersion, int abilitiesVersion, int otherItemsVersion, int itemsVersion, int recipesVersion, int storeOffersVersion, int challengesVersion, long prevUserDataUpdateTimestamp, Action<GeneralDataResponse> onResponse) {
		Send("GetGeneralData", new GeneralDataRequest(monstersVersion, abilitiesVersion, otherItemsVersion, itemsVersion, recipesVersion, storeOffersVersion, challengesVersion, prevUserDataUpdateTimestamp), onResponse);
	}

	/// <summary>
	/// The arguments are accepted as callers pass them (all null); the server answers for the sending device.
	/// </summary>
	public void GetUserData(object p1, object p2, object p3, object p4, object p5, object p6, object p7, Action<UserDataResponse> onResponse) {
		Send("GetUserData", new Empty(), onResponse);
	}

	public void AddUserCurrencies(int addCurrency1, int addCurrency2, Action<CurrenciesWithMessage> onResponse) {
		UserCurrencies add = new UserCurrencies();
		add.currency1 = addCurrency1;
		add.currency2 = addCurrency2;
		Send("AddUserCurrencies", add, onResponse);
	}

	public void RemoveUserOwnedMonster(int monsterId, Action<SimpleResponse> onResponse) {
		Send("RemoveUserOwnedMonster", new BuyItem("monster", monsterId, 1), onResponse);
	}

	/// <summary>
	/// Types: "monster", "other", "offer", "recipe" (crafting), "slot" (id = ItemBoxType).
	/// </summary>
	public void BuyItem(BuyItem offer, Action<CurrenciesWithMessage> onResponse) {
		Send("BuyItem", offer, onResponse);
	}

	public void AddUserDiscoveredMonster(int monsterId, Action<SimpleResponse> onResponse) {
		Send("AddUserDiscoveredMonster", new BuyItem("monster", monsterId, 1), onResponse);
	}

	public void UpdateUserOwnedMonster(int monsterId, int? addExperience, int? attack, int? defence, int? luck, string displayname, int? ability1, int? ability2, int? ability3, int? companionid, float? currenthealth, DateTime? currenthealthsettime, Action<CurrenciesWithMessage> onResponse) {
		OwnedMonsterUpdate update = new OwnedMonsterUpdate();
		update.monsterId = monsterId;
		update.addExperience = addExperience;
		update.attack = attack;
		update.defence = defence;
		update.luck = luck;
		update.displayName = displayname;
		update.ability1 = ability1;
		update.ability2 = ability2;
		update.ability3 = ability3;
		update.companionId = companionid;
		update.currentHealth = currenthealth;
		update.currentHealthSetTime = currenthealthsettime;
		Send("UpdateUserOwnedMonster", update, onResponse);
	}

	/// <summary>
	/// Answers null when the server has no opponent or cannot be reached; the caller then makes one.
	/// </summary>
	public void GetOpponentMonster(int level, Action<OwnedMonster> onResponse) {
		Send("GetOpponentMonster", new BuyItem("level", level, 1), onResponse, delegate {
			onResponse(null);
		});
	}

	/// <summary>
	/// monsterId 0 rewards coins, a positive id that monster's discovery, -2 nothing.
	/// </summary>
	public void SetRated(int monsterId, Action<SimpleResponse> onResponse) {
		Send("SetRated", new BuyItem("monster", monsterId, 1), onResponse);
	}

	public void AddSlots(int count, Action<SimpleResponse> onResponse) {
		Send("AddSlots", new BuyItem("monsterSlot", 0, count), onResponse);
	}

	public void UpdateUserData(UserInfoUpdate update, Action<SimpleResponse> onResponse) {
		Send("UpdateUserData", update, onResponse);
	}

	public void UpdateUserChallenges(UserChallenges challenges, Action<SimpleResponse> onResponse) {
		Send("UpdateUserChallenges", challenges, onResponse);
	}

	/// <summary>
	/// The store receipt of a paid offer; str is the offer id.
	/// </summary>
	public void ValidateIAP(IAPValidationData data, Action<CurrenciesWithMessage> onResponse) {
		Send("ValidateIAP", data, onResponse);
	}

	/// <summary>
	/// Uses one item (type "ingredient", "cookie" or "drink"); paramStr is the currency to buy it
	/// with when none is owned ("0" none, "1" soft, "2" hard).
	/// </summary>
	public void UseItem(BuyItem item, Action<CurrenciesWithMessage> onResponse) {
		Send("UseItem", item, onResponse);
	}

	public void AddUserItems(List<BuyItem> items, Action<SimpleResponse> onResponse) {
		Send("AddUserItems", items, onResponse);
	}

	void Send<TReq, TResp>(string call, TReq payload, Action<TResp> onResponse, Action onFail = null) {
		// A new install names itself with its first own call; until then it only reads the catalogue.
		if (!(payload is GeneralDataRequest) && AllPersistentInfo.isInstanceLoaded == true && string.IsNullOrEmpty(AllPersistentInfo.instance.userInfo.deviceId)) {
			AllPersistentInfo.instance.userInfo.deviceId = Guid.NewGuid().ToString("N");
		}
		// Built on the main thread: the envelope reads AllPersistentInfo, and the queue object must exist.
		string body = SerializationHelper.SerializeObject(new Request<TReq>(payload));
		evriniaManagerMonoBehaviour queue = evriniaManagerMonoBehaviour.instance;
		RestRequest request = new RestRequest(call, Method.Post);
		request.AddStringBody(body, DataFormat.Json);
		RestClient restClient = client;
		lastCall = lastCall.ContinueWith(previous => restClient.ExecuteAsync(request)).Unwrap().ContinueWith(task => {
			// Read on the main thread too: the answer's setters read AllPersistentInfo.
			evriniaManagerMonoBehaviour.StaticQueueEvent(delegate {
				Response<TResp> response = null;
				string error = null;
				try {
					if (task.IsFaulted || !task.Result.IsSuccessful) {
						error = task.IsFaulted ? task.Exception.GetBaseException().Message : task.Result.StatusCode + " " + task.Result.ErrorMessage;
					} else {
						response = SerializationHelper.DeserializeObject<Response<TResp>>(task.Result.Content);
						if (response == null || !response.IsHashValid()) {
							error = "bad answer";
							response = null;
						}
					}
				} catch (Exception e) {
					error = e.Message;
				}
				if (response != null) {
					if (response.prevUpdateTimestamp > 0 && AllPersistentInfo.isInstanceLoaded == true) {
						AllPersistentInfo.instance.prevUserDataUpdateTimestamp = response.prevUpdateTimestamp;
					}
					onResponse(response.theObject);
				} else {
					Debug.LogError("BackendAPI." + call + " failed: " + error);
					if (onFail != null) {
						onFail();
					} else {
						queue.StartCoroutine(FailAfterCheck(() => Send(call, payload, onResponse)));
					}
				}
			}, null);
		});
	}

	static System.Collections.IEnumerator FailAfterCheck(Action sendAgain) {
		yield return evriniaManagerMonoBehaviour.instance.StartCoroutine(InternetConnectivityManager.instance.CheckConnectionState());
		if (InternetConnectivityManager.instance.currentState != ConnectionState.NotConnected || AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.UpToDate) {
			AllPersistentInfo.HandleTotalFail();
			yield break;
		}
		while (InternetConnectivityManager.instance.currentState != ConnectionState.Connected) {
			yield return null;
		}
		sendAgain();
	}
}

using System;
using System.Collections;
using System.Threading.Tasks;
using ixreLia;
using ixreLia.Internal;
using RestSharp;
using UnityEngine;

/// <summary>
/// Whether the game server can be reached. CheckConnectionState asks the server; while it cannot be
/// reached the check repeats every few seconds, and onChange tells each change of state.
/// </summary>
public class InternetConnectivityManager
{
	const float RECHECK_SECONDS = 5f;

	static InternetConnectivityManager _instance;
	public static InternetConnectivityManager instance {
		get {
			if (_instance == null) {
				_instance = new InternetConnectivityManager();
			}
			return _instance;
		}
	}

	ConnectionState _currentState = ConnectionState.Initializing;
	public ConnectionState currentState {
		get { return _currentState; }
	}

	public event Action<ConnectionState> onChange;

	bool _checking;
	bool _recheckPending;

	/// <summary>
	/// Connected when the server answers its ping, LimitedAccess when something else answers,
	/// NotConnected when nothing does. A check already running is waited for, not repeated.
	/// </summary>
	public IEnumerator CheckConnectionState() {
		if (_checking) {
			while (_checking) {
				yield return null;
			}
			yield break;
		}
		_checking = true;
		ConnectionState state = ConnectionState.NotConnected;
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			Task<RestResponse> ping = BackendAPI.Get(BackendAPI.serverUrl + "ping");
			while (!ping.IsCompleted) {
				yield return null;
			}
			if (!ping.IsFaulted && ping.Result.ResponseStatus == ResponseStatus.Completed) {
				state = ping.Result.IsSuccessful && ping.Result.Content == "ok" ? ConnectionState.Connected : ConnectionState.LimitedAccess;
			}
		}
		_checking = false;
		SetState(state);
		if (state != ConnectionState.Connected && !_recheckPending) {
			_recheckPending = true;
			evriniaManagerMonoBehaviour.instance.StartCoroutine(RecheckLater());
		}
	}

	IEnumerator RecheckLater() {
		yield return new WaitForSeconds(RECHECK_SECONDS);
		_recheckPending = false;
		yield return evriniaManagerMonoBehaviour.instance.StartCoroutine(CheckConnectionState());
	}

	void SetState(ConnectionState state) {
		if (state != _currentState) {
			_currentState = state;
			if (onChange != null) {
				onChange(state);
			}
		}
	}
}

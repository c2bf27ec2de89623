using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp;
using UnityEngine;

/// <summary>
/// Public IP and country lookups for the regional leaderboards. The services live under the URL of
/// the setting GAME_IP_SERVICE_URL (default: the game server): "ip" answers the caller's address,
/// "geoip/{ip}" (primary) and "ipinfo/{ip}" (secondary) answer JSON with the country.
/// </summary>
public static class IPAdressStuff
{
	static string serviceUrl {
		get {
			string url = Environment.GetEnvironmentVariable("GAME_IP_SERVICE_URL");
			if (string.IsNullOrEmpty(url)) {
				return BackendAPI.serverUrl;
			}
			return url.EndsWith("/") ? url : url + "/";
		}
	}

	/// <summary>
	/// onIp gets the address, or an empty string when the lookup fails.
	/// </summary>
	public static IEnumerator GetPublicIP(Action<string> onIp, float delaySeconds) {
		string answer = null;
		yield return Fetch(serviceUrl + "ip", delaySeconds, text => answer = text);
		onIp(answer.Trim());
	}

	public static IEnumerator GetJSONFromIPAdress(string ip, Action<string> onJson, bool primaryService, float delaySeconds) {
		string answer = null;
		yield return Fetch(serviceUrl + (primaryService ? "geoip/" : "ipinfo/") + Uri.EscapeDataString(ip ?? string.Empty), delaySeconds, text => answer = text);
		onJson(answer);
	}

	static IEnumerator Fetch(string url, float delaySeconds, Action<string> onText) {
		if (delaySeconds > 0f) {
			yield return new WaitForSeconds(delaySeconds);
		}
		Task<RestResponse> request = BackendAPI.Get(url);
		while (!request.IsCompleted) {
			yield return null;
		}
		onText(!request.IsFaulted && request.Result.IsSuccessful && request.Result.Content != null ? request.Result.Content : string.Empty);
	}

	/// <summary>
	/// The two-letter code in upper case ("country_code" of the primary service, "country" of the
	/// secondary), or an empty string.
	/// </summary>
	public static string ExtractCountryCode(string json, bool primaryService) {
		try {
			JObject answer = JObject.Parse(json);
			string code = (string)answer[primaryService ? "country_code" : "country"];
			if (!string.IsNullOrEmpty(code) && code.Trim().Length == 2) {
				return code.Trim().ToUpperInvariant();
			}
		} catch (Exception) {
		}
		return string.Empty;
	}

	static readonly string[] regionCountries = {
		"eu:AD,AL,AT,BA,BE,BG,BY,CH,CY,CZ,DE,DK,EE,ES,FI,FO,FR,GB,GI,GR,HR,HU,IE,IS,IT,LI,LT,LU,LV,MC,MD,ME,MK,MT,NL,NO,PL,PT,RO,RS,RU,SE,SI,SK,SM,UA,VA,XK",
		"na:AG,BB,BS,BZ,CA,CR,CU,DM,DO,GD,GT,HN,HT,JM,KN,LC,MX,NI,PA,PR,SV,TT,US,VC",
		"sa:AR,BO,BR,CL,CO,EC,GY,PE,PY,SR,UY,VE",
		"as:AE,AF,AM,AZ,BD,BH,BN,BT,CN,GE,HK,ID,IL,IN,IQ,IR,JO,JP,KG,KH,KR,KW,KZ,LA,LB,LK,MM,MN,MO,MV,MY,NP,OM,PH,PK,PS,QA,SA,SG,SY,TH,TJ,TM,TR,TW,UZ,VN,YE",
		"oc:AU,FJ,NZ,PG,SB,TO,VU,WS",
	};

	static Dictionary<string, string> _regionOf;

	/// <summary>
	/// The leaderboard region of a country: eu, na, sa, as, oc, or af for the rest; empty for no country.
	/// </summary>
	public static string CountryCodeToRegion(string countryCode) {
		if (string.IsNullOrEmpty(countryCode)) {
			return string.Empty;
		}
		if (_regionOf == null) {
			_regionOf = new Dictionary<string, string>();
			foreach (string line in regionCountries) {
				string[] parts = line.Split(':');
				foreach (string country in parts[1].Split(',')) {
					_regionOf[country] = parts[0];
				}
			}
		}
		string region;
		return _regionOf.TryGetValue(countryCode.ToUpperInvariant(), out region) ? region : "af";
	}
}

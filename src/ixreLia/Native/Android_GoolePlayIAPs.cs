/*
 * Sends billing requests to the Java plugin and turns its JSON answers into typed events. Each
 * request method returns its id at once. Because the events are static and every subscriber sees
 * every answer, a caller matches that id against the last argument of the event it subscribed to.
 * Ids count up from 1 per instance. Handlers treat text that is not a JSON object as an empty
 * object and a missing response as BILLING_RESPONSE_RESULT_ERROR, so an event is still raised,
 * with nulls where fields are absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ixreLia.IAPs;

namespace ixreLia.Native
{
	/// <summary>
	/// Bridge to the Google Play billing Java plugin. Each request gets an id; the plugin answers
	/// later through UnitySendMessage to this object's On*Finished handlers with a JSON answer that
	/// echoes the id, and the handlers raise the matching *FinishedEvent. Where the game does not
	/// run as an Android package there is no billing service: every request is answered, on the
	/// next frame and through the same handlers, with BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE.
	/// </summary>
	public class Android_GoolePlayIAPs : MonoBehaviour
	{
		/// <summary>
		/// Google Play billing response codes as the answers carry them; handlers pass them on
		/// unchanged.
		/// </summary>
		public const int BILLING_RESPONSE_RESULT_OK = 0;
		public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
		public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;
		public const int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4;
		public const int BILLING_RESPONSE_RESULT_ERROR = 6;
		public const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7;
		public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

		/// <summary>
		/// Used in every fallback answer, including each per-purchase message of a consume.
		/// </summary>
		const string BillingUnavailableMessage = "Billing service unavailable on device";

		/// <summary>(response, message, requestId)</summary>
		public static event Action<int, string, string> startSetupFinishedEvent;
		/// <summary>(response, message, SKU details, owned purchases, requestId)</summary>
		public static event Action<int, string, List<GooglePlayItem>, List<GooglePlayPurchase>, string> queryInventoryFinishedEvent;
		/// <summary>(response, message, purchase or null, requestId)</summary>
		public static event Action<int, string, GooglePlayPurchase, string> launchPurchaseFlowFinishedEvent;
		/// <summary>(purchases, response per purchase, message per purchase, requestId)</summary>
		public static event Action<List<GooglePlayPurchase>, List<int>, List<string>, string> consumeAsyncFinishedEvent;

		static Android_GoolePlayIAPs _instance;
		/// <summary>
		/// Lives on the root object the Java plugin sends its answers to.
		/// </summary>
		public static Android_GoolePlayIAPs instance {
			// Looks only among root objects for this exact name, then reuses a component already
			// there or adds one, and keeps the object across scene loads. The requests pass this
			// object's name to the plugin so its answers reach it. As this creates Unity objects,
			// the first access must run on the main thread.
			get {
				if (_instance == null) {
					var root = GameObject.Find("/Android_GoolePlayIAPs");
					if (root == null) {
						root = new GameObject("Android_GoolePlayIAPs");
					}
					_instance = root.GetComponent<Android_GoolePlayIAPs>();
					if (_instance == null) {
						_instance = root.AddComponent<Android_GoolePlayIAPs>();
					}
					DontDestroyOnLoad(root);
				}
				return _instance;
			}
		}

		AndroidJavaClass _jc;
		AndroidJavaClass jc {
			get {
				if (_jc == null) _jc = new AndroidJavaClass("com.ixrelia.iaps.GooglePlayIAPs");
				return _jc;
			}
		}

		static bool isAndroid {
			get { return Application.platform == RuntimePlatform.Android; }
		}

		int _lastRequestId;

		string NextRequestId() {
			// Incremented before use, so the first id is "1"; past int.MaxValue it wraps to a
			// negative id in the default unchecked context.
			_lastRequestId++;
			return _lastRequestId.ToString();
		}

		public string startSetup(string base64EncodedPublicKey) {
			string requestId = NextRequestId();
			if (isAndroid) {
				jc.CallStatic("startSetup", gameObject.name, requestId, base64EncodedPublicKey);
			} else {
				// Off Android the id is still returned before the answer arrives, because
				// AnswerUnavailable defers it a frame, so the caller can record the id first.
				AnswerUnavailable(OnStartSetupFinished, requestId, null);
			}
			return requestId;
		}

		public string queryInventoryAsync(bool querySkuDetails, string[] moreItemSkus, string[] moreSubsSkus) {
			string requestId = NextRequestId();
			if (isAndroid) {
				jc.CallStatic("queryInventoryAsync", gameObject.name, requestId, querySkuDetails, moreItemSkus, moreSubsSkus);
			} else {
				AnswerUnavailable(OnQueryInventoryFinished, requestId, null);
			}
			return requestId;
		}

		public string launchPurchaseFlow(string sku, string developerPayload) {
			return LaunchPurchaseFlow(sku, GooglePlayItem.ITEM_TYPE_INAPP, developerPayload);
		}

		public string launchSubscriptionPurchaseFlow(string sku, string developerPayload) {
			return LaunchPurchaseFlow(sku, GooglePlayItem.ITEM_TYPE_SUBS, developerPayload);
		}

		/// <summary>
		/// Shared by both purchase flows; only the item type sent, "inapp" or "subs", differs.
		/// </summary>
		string LaunchPurchaseFlow(string sku, string itemType, string developerPayload) {
			string requestId = NextRequestId();
			if (isAndroid) {
				jc.CallStatic("launchPurchaseFlow", gameObject.name, requestId, sku, itemType, developerPayload);
			} else {
				AnswerUnavailable(OnLaunchPurchaseFlowFinished, requestId, null);
			}
			return requestId;
		}

		public string consumeAsync(GooglePlayPurchase[] purchases) {
			string requestId = NextRequestId();
			// Purchases are turned into JSON before the platform check so the fallback answer can
			// echo them; an empty array gives empty lists in the answer.
			var purchasesJson = new string[purchases.Length];
			for (int i = 0; i < purchases.Length; i++) {
				purchasesJson[i] = purchases[i].ToJson();
			}
			if (isAndroid) {
				jc.CallStatic("consumeAsync", gameObject.name, requestId, purchasesJson);
			} else {
				AnswerUnavailable(OnConsumeAsyncFinished, requestId, purchasesJson);
			}
			return requestId;
		}

		public void dispose() {
			if (isAndroid) jc.CallStatic("dispose");
		}

		/// <summary>
		/// The answer a device without billing gives, delivered next frame as the plugin would.
		/// </summary>
		void AnswerUnavailable(Action<string> handler, string requestId, string[] purchasesJson) {
			// Builds the same fields the plugin's answer has, then encodes it so the handler
			// parses it exactly like a real answer.
			var answer = new Hashtable();
			answer["requestId"] = requestId;
			answer["response"] = BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE;
			answer["message"] = BillingUnavailableMessage;
			// Only a consume passes purchases, and each gets one response and one message, so for
			// two purchases responses is [3, 3]. A purchase JSON that is not an object is added as
			// null, and Purchases later skips it.
			if (purchasesJson != null) {
				var purchases = new ArrayList();
				var responses = new ArrayList();
				var messages = new ArrayList();
				foreach (var purchaseJson in purchasesJson) {
					purchases.Add(MiniJSONExt.HashtableFromJson(purchaseJson));
					responses.Add(BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE);
					messages.Add(BillingUnavailableMessage);
				}
				answer["purchases"] = purchases;
				answer["responses"] = responses;
				answer["messages"] = messages;
			}
			StartCoroutine(DeliverNextFrame(handler, IAPs.MiniJSON.JsonEncode(answer)));
		}

		IEnumerator DeliverNextFrame(Action<string> handler, string json) {
			// Waits one frame, so the handler runs after the request method has returned.
			yield return null;
			handler(json);
		}

		// Message handlers called by the Java plugin (UnitySendMessage) with a JSON answer.

		/// <summary>{"requestId", "response", "message"}</summary>
		public void OnStartSetupFinished(string json) {
			// A Hashtable answers null for a missing key, so absent fields reach the event as
			// null.
			var answer = MiniJSONExt.HashtableFromJson(json) ?? new Hashtable();
			if (startSetupFinishedEvent != null) {
				startSetupFinishedEvent(Response(answer), answer["message"] as string, answer["requestId"] as string);
			}
		}

		/// <summary>{"requestId", "response", "message", "skuDetails": [SKU details], "purchases": [purchase]}</summary>
		public void OnQueryInventoryFinished(string json) {
			var answer = MiniJSONExt.HashtableFromJson(json) ?? new Hashtable();
			// items stays null when the answer has no skuDetails array, which tells it apart from
			// an empty list; entries that are not objects are skipped.
			List<GooglePlayItem> items = null;
			var skuDetails = answer["skuDetails"] as ArrayList;
			if (skuDetails != null) {
				items = new List<GooglePlayItem>();
				foreach (var details in skuDetails) {
					if (details is Hashtable) items.Add(new GooglePlayItem((Hashtable)details));
				}
			}
			if (queryInventoryFinishedEvent != null) {
				queryInventoryFinishedEvent(Response(answer), answer["message"] as string, items, Purchases(answer["purchases"]), answer["requestId"] as string);
			}
		}

		/// <summary>{"requestId", "response", "message", "purchase": purchase}</summary>
		public void OnLaunchPurchaseFlowFinished(string json) {
			var answer = MiniJSONExt.HashtableFromJson(json) ?? new Hashtable();
			var purchaseData = answer["purchase"] as Hashtable;
			// Null when the answer carries no purchase object, as in the fallback answer.
			GooglePlayPurchase purchase = purchaseData != null ? new GooglePlayPurchase(purchaseData) : null;
			if (launchPurchaseFlowFinishedEvent != null) {
				launchPurchaseFlowFinishedEvent(Response(answer), answer["message"] as string, purchase, answer["requestId"] as string);
			}
		}

		/// <summary>{"requestId", "purchases": [purchase], "responses": [int], "messages": [string]}</summary>
		public void OnConsumeAsyncFinished(string json) {
			var answer = MiniJSONExt.HashtableFromJson(json) ?? new Hashtable();
			var responses = new List<int>();
			var messages = new List<string>();
			var responseList = answer["responses"] as ArrayList;
			var messageList = answer["messages"] as ArrayList;
			if (responseList != null) {
				// MiniJSON gives numbers as long or double, hence Convert.ToInt32 rather than a
				// cast.
				foreach (var response in responseList) responses.Add(Convert.ToInt32(response));
			}
			if (messageList != null) {
				foreach (var message in messageList) messages.Add(message as string);
			}
			if (consumeAsyncFinishedEvent != null) {
				// A missing purchases array becomes an empty list, so none of the three lists is
				// null; their lengths are whatever the answer holds.
				consumeAsyncFinishedEvent(Purchases(answer["purchases"]) ?? new List<GooglePlayPurchase>(), responses, messages, answer["requestId"] as string);
			}
		}

		static int Response(Hashtable answer) {
			// A missing response counts as ERROR (6); a present one, such as 3 decoded as long,
			// converts to 3.
			return answer["response"] != null ? Convert.ToInt32(answer["response"]) : BILLING_RESPONSE_RESULT_ERROR;
		}

		static List<GooglePlayPurchase> Purchases(object purchasesData) {
			var list = purchasesData as ArrayList;
			// Null when the field is absent or not an array; entries that are not objects are
			// dropped.
			if (list == null) return null;
			var purchases = new List<GooglePlayPurchase>();
			foreach (var data in list) {
				if (data is Hashtable) purchases.Add(new GooglePlayPurchase((Hashtable)data));
			}
			return purchases;
		}
	}
}

/*
 * Wraps Google Play billing for Unity. Init loads stored purchases, starts billing setup with the
 * key from its parameters and, once setup succeeds, queries the inventory to fill the
 * available-item and purchase lists. Each native request returns a request id, and the matching
 * callback waits in a dictionary under that id until the native finished event with the same id
 * invokes and removes it. The finished handlers update the shared _availableItems and _purchases
 * lists before calling back. Two flags let callers wait in a coroutine for the first item query
 * and the latest purchase query, and purchase changes are saved through a replaceable function
 * that by default writes encrypted JSON to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using UnityEngine;
using ixreLia.Native;
using ixreLia.Internal;

namespace ixreLia.IAPs
{
	public class AndroidGooglePlay
	{
		/// <summary>
		/// Passphrase for Encrypt and Decrypt, which Init replaces when parameters carry a non-null
		/// "SaveLoadPurchasesKey".
		/// </summary>
		internal static string _pass = "YOUR_SAVE_LOAD_PURCHASES_KEY";
		/// <summary>
		/// Save and load hooks default to the PlayerPrefs versions below, and Init swaps them when
		/// parameters supply non-null delegates.
		/// </summary>
		private static Action<IEnumerable<IAPPurchasedItem>> _savePurchases = DefaultSavePurchases;
		private static Func<List<IAPPurchasedItem>> _loadPurchases = DefaultLoadPurchases;

		private static List<string> _items = null;
		private static List<GooglePlayItem> _availableItems = null;
		private static List<IAPPurchasedItem> _purchases = null;
		
		public static List<GooglePlayItem> AvailableItems
		{
			get { return _availableItems; }
		}

		public static List<IAPPurchasedItem> Purchases
		{
			get { return _purchases; }
		}
		
		/// <summary>
		/// Set to true only by the inventory callback inside Init's setup, so GetAvailableItems
		/// keeps waiting if setup never succeeds.
		/// </summary>
		private static bool _isAvailableItemsUpdateFinished = false;
		/// <summary>
		/// Reset by every QueryInventoryAsync and set by QueryInventoryFinished whatever the
		/// response, so it means the latest query has completed.
		/// </summary>
		private static bool _isPurchasesUpdateFinished = false;

		/// <summary>
		/// The callback dictionaries are created before StartSetup runs, because StartSetup adds to
		/// them. Loaded purchases are placed first, and the first inventory query then replaces
		/// them.
		/// </summary>
		public static void Init(List<string> items, Dictionary<string, object> parameters)
		{
			//initialize *_callbacks dictionaries
			_queryInventoryAsyncCallbacks = new Dictionary<string, Action<int, string, List<GooglePlayItem>, List<GooglePlayPurchase>>>();
			_startSetupCallbacks = new Dictionary<string, Action<int, string>>();
			_launchPurchaseFlowCallbacks = new Dictionary<string, Action<int, string, GooglePlayPurchase>>();
			_consumeAsyncCallbacks = new Dictionary<string, Action<List<GooglePlayPurchase>, List<int>, List<string>>>();
			
			_availableItems = new List<GooglePlayItem>();
			_purchases = new List<IAPPurchasedItem>();

			_isPurchasesUpdateFinished = false;
			_isAvailableItemsUpdateFinished = false;
		
			//subscribe to all necessary events for callbacks
			Android_GoolePlayIAPs.startSetupFinishedEvent += StartSetupFinished; ;
			Android_GoolePlayIAPs.queryInventoryFinishedEvent += QueryInventoryFinished;
			Android_GoolePlayIAPs.launchPurchaseFlowFinishedEvent += LaunchPurchaseFlowFinished;
		   	Android_GoolePlayIAPs.consumeAsyncFinishedEvent += ConsumeAsyncFinished;

			_items = items;
		    // TryGetValue overwrites value on each call, so this starting value is only a
		    // placeholder.
		    object value = string.Empty; 

		    if (parameters != null && parameters.TryGetValue("SaveLoadPurchasesKey", out value))
		    {
		    	if (value != null)
		    	{
		    		_pass = value as string;	
		    	}
		    }

		    if (parameters != null && parameters.TryGetValue("SavePurchasesFunction", out value))
		    {
		    	if (value != null)
		    	{
		    		_savePurchases = value as Action<IEnumerable<IAPPurchasedItem>>;
		    	}
		    }

		    if (parameters != null && parameters.TryGetValue("LoadPurchasesFunction", out value))
		    {
		    	if (value != null)
		    	{
		    		_loadPurchases = value as Func<List<IAPPurchasedItem>>;
		    	}
		    }

		    //load purchases
		    List<IAPPurchasedItem> loadedPurchases = _loadPurchases();
		    // A null result from a custom load function leaves the list empty instead of failing.
		    if (loadedPurchases != null)
		    {
			    _purchases.Clear();
			    foreach (IAPPurchasedItem item in loadedPurchases)
			    {
			    	_purchases.Add(item as GooglePlayPurchase);
			    }
			}

		    // Without "GooglePlayKey", setup is never started, neither flag is set, and any
		    // waiting coroutines keep polling.
		    if (parameters != null && parameters.TryGetValue("GooglePlayKey", out value))
		    {
				StartSetup(value as string,
				(setupResponse, setupMessage) =>
					{
						if (setupResponse == Android_GoolePlayIAPs.BILLING_RESPONSE_RESULT_OK)
						{
							// Focus and destroy hooks are attached only after setup succeeds, so a
							// failed setup never triggers refresh queries or dispose.
							evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause += OnApplicationFocusOrUnpause;
							evriniaManagerMonoBehaviour.instance.onDestroy += OnDestroy;

							// The same ids are passed as both item and subscription lists. Its
							// result callback saves purchases and then opens GetAvailableItems.
							QueryInventoryAsync(true, items,
								(response, message, skuMap, purchaseMap) =>
							{
								_savePurchases(Purchases);
								_isAvailableItemsUpdateFinished = true;
							});
						}
						else
						{
							UnityEngine.Debug.LogWarning("Could not initialize GooglePlay billing. Error: " + setupMessage);
						}
					});
		    }
		    else
		    {
		    	UnityEngine.Debug.LogWarning("Google Play Public Key not passed! Please add it to parameters!");
		    }
		}

		private static void OnDestroy()
		{
			Android_GoolePlayIAPs.instance.dispose();
		}
		
		/// <summary>
		/// Refreshes only when no query is in flight, because _isPurchasesUpdateFinished is false
		/// while a query is pending, so regaining focus does not stack queries.
		/// </summary>
		private static void OnApplicationFocusOrUnpause(bool activated)
		{
			if (activated && _isPurchasesUpdateFinished)
			{
				QueryInventoryAsync(true, _items,
				(response, message, skuMap, purchaseMap) =>
				{
					_savePurchases(Purchases);
				});
			}
		}

		public static void GetAvailableItems(Action<List<IAPItem>> finishCallback)
		{
			if (_isAvailableItemsUpdateFinished)
			{
				// Copies into a new List<IAPItem> so the caller gets the base type and not the
				// internal list.
				List<IAPItem> items = new List<IAPItem>(_availableItems.Count);
				foreach (var item in _availableItems)
				{
					items.Add(item);
				}

				finishCallback(items);
			}
			else
			{
				// Polls once per frame via WaitForAvailableItemsUpdateFinish until the Init query
				// completes.
				evriniaManagerMonoBehaviour.instance.StartCoroutine(WaitForAvailableItemsUpdateFinish(finishCallback));
			}
		}

		/// <summary>
		/// Linear search by id, returning the first match or null.
		/// </summary>
		public static IAPItem GetAvailableItem(string itemId)
		{
			IAPItem result = null;

			foreach (IAPItem item in _availableItems)
			{
				if (item.id == itemId)
				{
					return item;
				}
			}

			return result;
		}

		private static IEnumerator WaitForAvailableItemsUpdateFinish(Action<List<IAPItem>> finishCallback)
		{
			while(!_isAvailableItemsUpdateFinished)
			{
				yield return null;
			}

			List<IAPItem> items = new List<IAPItem>(_availableItems.Count);
			foreach (var item in _availableItems)
			{
				items.Add(item);
			}

			finishCallback(items);		
			
			yield return null;
		}

		/// <summary>
		/// Reports 0 with the purchase token when found and -3 with an empty string and null
		/// otherwise, and defers the check until any pending inventory query finishes.
		/// </summary>
		public static void IsPurchased(string productId, Action<string, int, IAPPurchasedItem> finishCallback)
		{
			if (_isPurchasesUpdateFinished)
			{
				CheckForProductAndCallCallback(productId, finishCallback);
			}
			else
			{
				evriniaManagerMonoBehaviour.instance.StartCoroutine(WaitForPurchasesUpdateFinish(productId, finishCallback));
			}
		}

		/// <summary>
		/// Synchronous variant using the same codes, with no wait for a pending query. For example,
		/// an id absent from _purchases returns -3 even if a refresh is still running.
		/// </summary>
		public static int IsPurchased(string productId)
		{
			foreach (GooglePlayPurchase purchase in _purchases)
			{
				if (purchase.googlePlay_Sku == productId)
				{
					return 0;
				}
			}			
			return -3;
		}

		private static IEnumerator WaitForPurchasesUpdateFinish(string productId, Action<string, int, IAPPurchasedItem> finishCallback)
		{
			while(!_isPurchasesUpdateFinished)
			{
				yield return null;
			}
			CheckForProductAndCallCallback(productId, finishCallback);

			yield return null;			
		}

		/// <summary>
		/// Uses the first purchase whose sku matches.
		/// </summary>
		private static void CheckForProductAndCallCallback(string productId, Action<string, int, IAPPurchasedItem> finishCallback)
		{
			GooglePlayPurchase purchase = null;
			foreach (GooglePlayPurchase googlePlayPurchase in _purchases)
			{
				if (googlePlayPurchase.googlePlay_Sku == productId)
				{
					purchase = googlePlayPurchase;
					break;
				}
			}
			if (purchase != null)
			{
				finishCallback(purchase.googlePlay_Token, 0, purchase);
			}
			else
			{
				finishCallback(string.Empty, -3, null);
			}		
		}
		
		public static void PurchaseItem(string productId, Action<string, PurchaseResult, IAPPurchasedItem> callback)
		{
			// Passes an empty developer payload. The result callback runs after
			// LaunchPurchaseFlowFinished has already added a successful purchase, so the save here
			// includes it.
			LaunchPurchaseFlow(productId, string.Empty,
				(response, message, purchase) =>
				{
					_savePurchases(Purchases);
					if (callback != null)
					{
						string token = string.Empty;
						if (purchase != null)
						{
							token = purchase.googlePlay_Token;
						}

						if (response == Android_GoolePlayIAPs.BILLING_RESPONSE_RESULT_OK)
						{
							callback(token, PurchaseResult.Successful, purchase);
						}
						else if (response == Android_GoolePlayIAPs.BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE)
						{
							callback(token, PurchaseResult.InvalidProductId, purchase);
						}
						else if (response == Android_GoolePlayIAPs.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED)
						{
							// For ALREADY_OWNED, waits for any pending inventory query and prefers
							// the locally known purchase and token. It falls back to the flow's
							// own values when none is found, and both paths report
							// AlreadyPurchased.
							IsPurchased(productId, (receipt, resultCode, purchasedItem) =>
							{
								if (resultCode == 0)
								{
									callback(receipt, PurchaseResult.AlreadyPurchased, purchasedItem);
								}
								else
								{
									callback(token, PurchaseResult.AlreadyPurchased, purchase);
								}
							});
						}
						else callback(token, PurchaseResult.Failed, purchase);
					}
				}
			);
		}

		/// <summary>
		/// Consumes only the first matching purchase because of the break, and saves only after the
		/// native consume reports back and ConsumeAsyncFinished has pruned the list.
		/// </summary>
		public static void ConsumeItem(string productId)
		{
			List<GooglePlayPurchase> purchasesToConsume = new List<GooglePlayPurchase>();
			foreach (GooglePlayPurchase purchase in _purchases)
			{
				if (purchase.googlePlay_Sku == productId)
				{
					purchasesToConsume.Add(purchase);
					break;
				}
			}

			if (purchasesToConsume.Count > 0)
			{
				ConsumeAsync(purchasesToConsume, (l1, l2, l3) =>
				{
					_savePurchases(Purchases);
				});	
			}
			else
			{
				UnityEngine.Debug.LogWarning("Could not find GooglePlayPurchase in available purchases. Make sure product with this id is purchased : " + productId);
			}
		}

		//handlers to save *_callbacks
		private static Dictionary<string, Action<int, string>> _startSetupCallbacks;
		private static Dictionary<string, Action<int, string, List<GooglePlayItem>, List<GooglePlayPurchase>>> _queryInventoryAsyncCallbacks;
		private static Dictionary<string, Action<int, string, GooglePlayPurchase>> _launchPurchaseFlowCallbacks;
		private static Dictionary<string, Action<List<GooglePlayPurchase>, List<int>, List<string>>> _consumeAsyncCallbacks;

		/// <summary>
		/// Each native call returns a request id that keys the stored callback. Dictionary.Add
		/// throws if that id is already pending, and a null callback means the result only updates
		/// state.
		/// </summary>
		public static void StartSetup(string base64EncodedPublicKey, Action<int, string> callback)
		{
			//start function and store the reference for this request
			string requestIdReference = Android_GoolePlayIAPs.instance.startSetup(base64EncodedPublicKey);
			
			//if the callback is not null, store it in the callbacks dictionary using the reference as a key
			//when the response is recieved in the appropriate finished event
			//map the reference to the event arguments to determine which callback to call
			if (callback != null)
			{
				_startSetupCallbacks.Add(requestIdReference, callback);
			}
		}

		public static void QueryInventoryAsync(bool querySkuDetails, List<string> items, Action<int, string, List<GooglePlayItem>, List<GooglePlayPurchase>> callback)
		{
			// Cleared before the native call, so IsPurchased and the focus handler wait until
			// QueryInventoryFinished sets it again.
			_isPurchasesUpdateFinished = false;

			//start function and store the reference for this request
			string requestIdReference = Android_GoolePlayIAPs.instance.queryInventoryAsync(querySkuDetails, items.ToArray(), items.ToArray());

			//if the callback is not null, store it in the callbacks dictionary using the reference as a key
			//when the response is recieved in the appropriate finished event
			//map the reference to the event arguments to determine which callback to call
			if (callback != null)
			{
				_queryInventoryAsyncCallbacks.Add(requestIdReference, callback);
			}
		}

		/// <summary>
		/// The item must already be in _availableItems, filled by an inventory query, because its
		/// type chooses between the in-app and subscription flows.
		/// </summary>
		public static void LaunchPurchaseFlow(string sku, string developerPayload, Action<int, string, GooglePlayPurchase> callback)
		{
			GooglePlayItem iapItem = null;
			// No break, so if the sku appears twice the last match wins.
			for(int i = 0; i < _availableItems.Count; i++)
			{
				if(_availableItems[i].googlePlay_Sku == sku)
				{
					iapItem = _availableItems[i];
				}
			}

			string requestIdReference = string.Empty;
			// Unknown skus fail at once: the callback gets BILLING_RESPONSE_RESULT_ERROR and a
			// null purchase, and nothing waits in the dictionary.
			if(iapItem == null)
			{
				UnityEngine.Debug.LogWarning("Could not determine GooglePlayItem type (inapp/subscription). Make sure you call initialization with this id included: " + sku);
				
				if (callback != null)
				{
					callback(Android_GoolePlayIAPs.BILLING_RESPONSE_RESULT_ERROR, "Could not determine GooglePlayItem type (inapp/subscription). Make sure you call initialization with this id included: " + sku, null);
				}
				return;
			}

			// Anything not ITEM_TYPE_INAPP is sent down the subscription flow.
			if (iapItem.googlePlay_Type == GooglePlayItem.ITEM_TYPE_INAPP) 
			{
				//start function and store the reference for this request
				requestIdReference = Android_GoolePlayIAPs.instance.launchPurchaseFlow(sku, developerPayload);	
			}
			else
			{
				//start function and store the reference for this request
				requestIdReference = Android_GoolePlayIAPs.instance.launchSubscriptionPurchaseFlow(sku, developerPayload);	
			}
			
			//if the callback is not null, store it in the callbacks dictionary using the reference as a key
			//when the response is recieved in the appropriate finished event
			//map the reference to the event arguments to determine which callback to call
			if (callback != null)
			{
				_launchPurchaseFlowCallbacks.Add(requestIdReference, callback);
			}
		}

		public static void ConsumeAsync(List<GooglePlayPurchase> purchasesToConsume, Action<List<GooglePlayPurchase>, List<int>, List<string>> callback)
		{
			//start function and store the reference for this request
			string requestIdReference = Android_GoolePlayIAPs.instance.consumeAsync(purchasesToConsume.ToArray());
			
			//if the callback is not null, store it in the callbacks dictionary using the reference as a key
			//when the response is recieved in the appropriate finished event
			//map the reference to the event arguments to determine which callback to call
			if (callback != null)
			{
				_consumeAsyncCallbacks.Add(requestIdReference, callback);
			}
		}

		static void StartSetupFinished(int response, string message, string requestId)
		{
			//check to see if the callback dictionary has the requestId
			//call the stored callback and remove the stored callback
			Action<int, string> callback = null;
			if (_startSetupCallbacks.TryGetValue(requestId, out callback))
			{
				callback(response, message);
				
				_startSetupCallbacks.Remove(requestId);
			}	
		}

		/// <summary>
		/// On OK, merges new items into _availableItems without duplicates and replaces _purchases
		/// wholesale, so a null purchase map empties it. Other responses leave both lists untouched
		/// but still mark the query finished so waiters proceed.
		/// </summary>
		static void QueryInventoryFinished(int response, string message, List<GooglePlayItem> skuMap, List<GooglePlayPurchase> purchaseMap, string requestId)
		{
			if(response == Android_GoolePlayIAPs.BILLING_RESPONSE_RESULT_OK)
			{
				if(skuMap != null)
				{
					for (int i = 0; i < skuMap.Count; i++)
					{
						// Contains relies on GooglePlayItem equality, so repeated queries do not
						// add the same item twice.
						if(!_availableItems.Contains(skuMap[i]))
						{
							_availableItems.Add(skuMap[i]);
						}
					}
				}
				
				if(purchaseMap != null)
				{
					_purchases.Clear();
					foreach (GooglePlayPurchase purchase in purchaseMap)
					{
						_purchases.Add(purchase);
					}
				}
				else
				{
					_purchases.Clear();
				}
			}

			_isPurchasesUpdateFinished = true;

			//check to see if the callback dictionary has the requestId
			//call the stored callback and remove the stored callback
			Action<int, string, List<GooglePlayItem>, List<GooglePlayPurchase>> callback = null;
			if (_queryInventoryAsyncCallbacks.TryGetValue(requestId, out callback))
			{
				callback(response, message, skuMap, purchaseMap);
				
				_queryInventoryAsyncCallbacks.Remove(requestId);
			}
		}
		
		/// <summary>
		/// Removing before adding keeps one entry per equal purchase and moves it to the end.
		/// </summary>
		static void LaunchPurchaseFlowFinished(int response, string message, GooglePlayPurchase purchase, string requestId)
		{
			if(response == Android_GoolePlayIAPs.BILLING_RESPONSE_RESULT_OK)
			{
				if(_purchases.Contains(purchase))
				{
					_purchases.Remove(purchase);
				}
				_purchases.Add(purchase);
			}
			
			//check to see if the callback dictionary has the requestId
			//call the stored callback and remove the stored callback
			Action<int, string, GooglePlayPurchase> callback = null;
			if (_launchPurchaseFlowCallbacks.TryGetValue(requestId, out callback))
			{
				callback(response, message, purchase);
				
				_launchPurchaseFlowCallbacks.Remove(requestId);
			}
		}
		
		/// <summary>
		/// Assumes resultCodes[i] belongs to purchasesRequestedToConsume[i]. ITEM_NOT_OWNED is
		/// treated like success because the store no longer holds the purchase either way.
		/// </summary>
		static void ConsumeAsyncFinished(List<GooglePlayPurchase> purchasesRequestedToConsume, List<int> resultCodes, List<string> resultMessages, string requestId)
		{
			for(int i = 0; i < resultCodes.Count; i++)
			{
				if(resultCodes[i] == Android_GoolePlayIAPs.BILLING_RESPONSE_RESULT_OK || resultCodes[i] == Android_GoolePlayIAPs.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED)
				{
					if(_purchases.Contains(purchasesRequestedToConsume[i]))
					{
						_purchases.Remove(purchasesRequestedToConsume[i]);
					}
				}
			}

			//check to see if the callback dictionary has the requestId
			//call the stored callback and remove the stored callback
			Action<List<GooglePlayPurchase>, List<int>, List<string>> callback = null;
			if (_consumeAsyncCallbacks.TryGetValue(requestId, out callback))
			{
				callback(purchasesRequestedToConsume, resultCodes, resultMessages);
				
				_consumeAsyncCallbacks.Remove(requestId);
			}
		}

		/// <summary>
		/// Writes {"deviceid":&lt;android id&gt;, "purchases":[&lt;item json&gt;, ...]}. For
		/// example, two items give "purchases":[a, b], with ", " only between entries, tracked by
		/// isFirst. The whole string is encrypted and then flushed with PlayerPrefs.Save.
		/// </summary>
		internal static void DefaultSavePurchases(IEnumerable<IAPPurchasedItem> itemsToSave)
		{
			var sb = new StringBuilder();
			sb.Append("{\"deviceid\":");
			sb.Append(MiniJSON.JsonEncode(Android.instance.GetAndroidId()));

			sb.Append(", \"purchases\":");
			sb.Append("[");
			bool isFirst = true;
			foreach (var item in itemsToSave)
			{
				if (!isFirst)
				{
					sb.Append(", ");
				}
				sb.Append(item.ToJson());
				isFirst = false;
			}
			sb.Append("]");
			sb.Append("}");
			UnityEngine.PlayerPrefs.SetString("ixreLia_GPlay_p", Encrypt(sb.ToString()));
			UnityEngine.PlayerPrefs.Save();
		}

		/// <summary>
		/// Returns an empty list when nothing is stored, decryption throws, or the stored device id
		/// differs from this device's. A parse error partway through is swallowed, so purchases
		/// built before it are still returned.
		/// </summary>
		internal static List<IAPPurchasedItem> DefaultLoadPurchases()
		{
			List<IAPPurchasedItem> purchases = new List<IAPPurchasedItem>();
			string str = UnityEngine.PlayerPrefs.GetString("ixreLia_GPlay_p", string.Empty);
			if(!string.IsNullOrEmpty(str))
			{
				try
				{
					str = Decrypt(str);
				}
				catch
				{
					str = string.Empty;
				}
			}
			if(!string.IsNullOrEmpty(str))
			{
				try
				{
					// ToString on deviceid compares it with the current Android id, so data copied
					// from another device loads as empty.
					Hashtable purchasesData = MiniJSONExt.HashtableFromJson(str);
					if(purchasesData.ContainsKey("deviceid") &&
						purchasesData["deviceid"].ToString() == Android.instance.GetAndroidId() &&
						purchasesData.ContainsKey("purchases"))
					{
						ArrayList purchasesList = (ArrayList)purchasesData["purchases"];
						foreach (Hashtable item in purchasesList)
						{
							IAPPurchasedItem p = new GooglePlayPurchase(item);
							purchases.Add(p);

						}
					}
				}
				catch
				{
				}

			}
			return purchases;
		}

		/// <summary>
		/// Salt is the first up to 8 UTF-8 bytes of _pass, zero-padded. For example, a 5-byte
		/// passphrase fills bytes 0 to 4 and leaves 3 zeros. Rfc2898DeriveBytes (PBKDF2) then
		/// yields the key followed by the IV from the same stream, 32 and 16 bytes with
		/// AesManaged's default 256-bit key and 128-bit block.
		/// </summary>
		internal static string Encrypt(string inStr)
		{
			AesManaged rijndael = new AesManaged();
			byte[] salt = new byte[8];
			byte[] byteArr = Encoding.UTF8.GetBytes(_pass);
			var min = Math.Min(byteArr.Length, salt.Length);
			for (var i = 0; i < min; i++)
			{
				salt[i] = byteArr[i];
			}

			// Decrypt repeats these exact derivation steps, so the same passphrase produces the
			// same key and IV and can reverse the output.
			var key = new Rfc2898DeriveBytes(_pass, salt);
			rijndael.Key = key.GetBytes(rijndael.KeySize / 8);
			rijndael.IV = key.GetBytes(rijndael.BlockSize / 8);

			var encryptor = rijndael.CreateEncryptor();
			byte[] inStrArr = Encoding.UTF8.GetBytes(inStr);

			byte[] result = encryptor.TransformFinalBlock(inStrArr, 0, inStrArr.Length);
			string outStr = Convert.ToBase64String(result);

			return outStr;
		}

		/// <summary>
		/// Inverse of Encrypt: Base64-decodes, decrypts with the same derived key and IV, and reads
		/// UTF-8. Malformed Base64 or a different passphrase throws, which DefaultLoadPurchases
		/// catches.
		/// </summary>
		internal static string Decrypt(string inStr)
		{
			AesManaged rijndael = new AesManaged();
			byte[] salt = new byte[8];
			byte[] byteArr = Encoding.UTF8.GetBytes(_pass);
			var min = Math.Min(byteArr.Length, salt.Length);
			for (var i = 0; i < min; i++)
			{
				salt[i] = byteArr[i];
			}

			var key = new Rfc2898DeriveBytes(_pass, salt);
			rijndael.Key = key.GetBytes(rijndael.KeySize / 8);
			rijndael.IV = key.GetBytes(rijndael.BlockSize / 8);

			var encryptor = rijndael.CreateDecryptor();
			byte[] inStrArr = Convert.FromBase64String(inStr);

			byte[] result = encryptor.TransformFinalBlock(inStrArr, 0, inStrArr.Length);
			string outStr = Encoding.UTF8.GetString(result, 0, result.Length);

			return outStr;
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace ixreLia.IAPs
{
	/// <summary>
	/// In-app purchases on any platform. On Android they go through Google Play billing
	/// (AndroidGooglePlay); the other platforms have no store here, so nothing is offered and
	/// nothing is bought.
	/// </summary>
	public static class CrossPlatform
	{
		/// <summary>
		/// The result code AndroidGooglePlay.IsPurchased answers for a product that is not owned.
		/// </summary>
		const int NOT_PURCHASED = -3;

		static Dictionary<string, IAPType> _productTypes = new Dictionary<string, IAPType>();

		static bool isAndroid {
			get { return Application.platform == RuntimePlatform.Android; }
		}

		/// <summary>
		/// settings as AndroidGooglePlay.Init reads them (GooglePlayKey, SaveLoadPurchasesKey ...).
		/// </summary>
		public static void Init(Dictionary<string, IAPType> productTypes, Dictionary<string, object> settings) {
			_productTypes = new Dictionary<string, IAPType>(productTypes);
			if (isAndroid) {
				AndroidGooglePlay.Init(new List<string>(productTypes.Keys), settings);
			} else {
				Debug.Log("IAPs: no store on " + Application.platform + ", nothing can be bought");
			}
		}

		/// <summary>
		/// The store's products, each with the type given to Init.
		/// </summary>
		public static void GetAvailableItems(Action<List<IAPItem>> finishCallback) {
			if (!isAndroid) {
				finishCallback(new List<IAPItem>());
				return;
			}
			AndroidGooglePlay.GetAvailableItems(items => {
				foreach (var item in items) {
					IAPType type;
					if (_productTypes.TryGetValue(item.id, out type)) item.type = type;
				}
				finishCallback(items);
			});
		}

		/// <summary>
		/// finishCallback(receipt, 0, purchase) when owned, else (string.Empty, -3, null).
		/// </summary>
		public static void IsPurchased(string productId, Action<string, int, IAPPurchasedItem> finishCallback) {
			if (!isAndroid) {
				finishCallback(string.Empty, NOT_PURCHASED, null);
				return;
			}
			AndroidGooglePlay.IsPurchased(productId, finishCallback);
		}
	}
}

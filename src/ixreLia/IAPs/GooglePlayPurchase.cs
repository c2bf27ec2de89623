using System.Collections;

namespace ixreLia.IAPs
{
	/// <summary>
	/// A Google Play purchase as its JSON fields (orderId, productId, purchaseToken, purchaseTime,
	/// developerPayload, itemType, signature ...); ToJson gives them back unchanged.
	/// </summary>
	public class GooglePlayPurchase : IAPPurchasedItem
	{
		readonly Hashtable _data;

		public string googlePlay_Sku
		{
			get { return _data["productId"] as string; }
		}

		public string googlePlay_Token
		{
			get { return _data["purchaseToken"] as string; }
		}

		public GooglePlayPurchase(Hashtable data)
		{
			_data = data ?? new Hashtable();
		}

		public override string ToJson()
		{
			return MiniJSON.JsonEncode(_data);
		}

		/// <summary>
		/// The same purchase reported again (same SKU and token) counts as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as GooglePlayPurchase;
			return other != null && other.googlePlay_Sku == googlePlay_Sku && other.googlePlay_Token == googlePlay_Token;
		}

		public override int GetHashCode()
		{
			return (googlePlay_Sku + "|" + googlePlay_Token).GetHashCode();
		}
	}
}

using System.Collections;

namespace ixreLia.IAPs
{
	/// <summary>
	/// Google Play SKU details: the SKU (also the product id) and whether it is an in-app product
	/// or a subscription.
	/// </summary>
	public class GooglePlayItem : IAPItem
	{
		public const string ITEM_TYPE_INAPP = "inapp";
		public const string ITEM_TYPE_SUBS = "subs";

		public string googlePlay_Sku;
		public string googlePlay_Type;

		/// <summary>
		/// From Google Play's SKU details JSON (productId, type, price).
		/// </summary>
		public GooglePlayItem(Hashtable skuDetails)
		{
			googlePlay_Sku = skuDetails["productId"] as string;
			googlePlay_Type = skuDetails["type"] as string ?? ITEM_TYPE_INAPP;
			id = googlePlay_Sku;
			price = skuDetails["price"] as string ?? string.Empty;
		}

		public override bool Equals(object obj)
		{
			var other = obj as GooglePlayItem;
			return other != null && other.googlePlay_Sku == googlePlay_Sku;
		}

		public override int GetHashCode()
		{
			return googlePlay_Sku == null ? 0 : googlePlay_Sku.GetHashCode();
		}
	}
}

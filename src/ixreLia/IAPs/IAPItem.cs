namespace ixreLia.IAPs
{
	/// <summary>
	/// A product the platform store sells; price is the store's localised price text.
	/// </summary>
	public class IAPItem
	{
		public string id;
		public string price;
		public IAPType type;
	}

	/// <summary>
	/// A purchase the platform store reports as owned.
	/// </summary>
	public abstract class IAPPurchasedItem
	{
		/// <summary>
		/// The purchase as JSON, for the local purchase cache and for receipt checks.
		/// </summary>
		public abstract string ToJson();
	}
}

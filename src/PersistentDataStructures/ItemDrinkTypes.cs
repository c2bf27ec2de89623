namespace PersistentDataStructures {
	/// <summary>
	/// Values of ItemDrink.type.
	/// </summary>
	public static class ItemDrinkTypes {
		// Support drinks cannot be drunk from the inventory (no USE_NOW button).
		public const int Support = 4;
	}
}

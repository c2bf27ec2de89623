namespace PersistentDataStructures {
	public static class EntityTypes {
		/// <summary>
		/// Entity kind codes as stored in Recipe.to_type; the same numbers as ItemType.
		/// </summary>
		public enum Type {
			Ingredient = 1,
			Cookie = 2,
			Drink = 3
		}
	}
}

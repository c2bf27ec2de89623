namespace MemorySecurity {
	/// <summary>
	/// The guarded values, by the variableType number given to CheckedInt/CheckedDouble.
	/// </summary>
	public enum VariableType {
		CoinsCollected = 0,
		BombsCollected = 1,
		MonsterCurrentHealth = 2
	}
}

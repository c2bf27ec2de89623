namespace PersistentDataStructures {
	/// <summary>
	/// Device capabilities a challenge may require.
	/// </summary>
	[System.Flags]
	public enum DeviceFeatures {
		AR = 1,
		NoAR = 2,
		Pedometer = 4
	}
}

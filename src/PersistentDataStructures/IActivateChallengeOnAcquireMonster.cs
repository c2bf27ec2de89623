namespace PersistentDataStructures {
	/// <summary>
	/// Members needed to decide whether a challenge starts when the player gets a monster.
	/// </summary>
	public interface IActivateChallengeOnAcquireMonster {
		long id { get; set; }
		int requiredLvl { get; set; }
		long maxCompletionCount { get; set; }
		long currentCompletionCount { get; set; }
		System.Collections.Generic.HashSet<DeviceFeatures> requiredFeatures { get; set; }
	}
}

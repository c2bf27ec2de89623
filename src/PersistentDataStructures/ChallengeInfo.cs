/*
 * Groups a challenge's id, generation chance, level requirement, completion counts and required
 * device features under one interface.
 */
namespace PersistentDataStructures {
	public interface IActivateChallengeRandomly {
		int chanceToGenerate { get; set; }
		long id { get; set; }
		int requiredLvl { get; set; }
		long maxCompletionCount { get; set; }
		long currentCompletionCount { get; set; }
		System.Collections.Generic.HashSet<DeviceFeatures> requiredFeatures { get; set; }
	}
}

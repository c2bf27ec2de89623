/*
 * Counts level-up events in which a monster reaches exactly toWhatLevel, limited to one monster
 * when userMonsterId is set. The explicit interface members forward to the inherited base
 * properties.
 */
namespace PersistentDataStructures {
	using Newtonsoft.Json;

	public class ChallengeLevelUp : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserMonsterLevelUp, IMonsterChallenge {
		[JsonProperty(PropertyName = "chanceToGenerate")]
		[ChallengeFieldID(41, false, 99)]
		public int chanceToGenerate { get; set; }
		[JsonProperty(PropertyName = "toWhatLevel")]
		[ChallengeFieldID(42, true, 42)]
		public long toWhatLevel;
		[ChallengeFieldID(43, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		/// <summary>
		/// Each matching event adds one while not completed; a level-up that jumps past toWhatLevel
		/// is not counted. wasUpdated is set whenever the level matches, and wasCompleted is true
		/// only on the event that brings progress to targetCount.
		/// </summary>
		public ChallengeEventResult UserMonsterLevelUp(OwnedMonster monster) {
			ChallengeEventResult challengeResult = new ChallengeEventResult(false, false);

			if (!IsCompleted() && (!userMonsterId.HasValue || monster.monsterId == userMonsterId.Value)) {
				if (monster.level == toWhatLevel) {
					challengeResult.wasUpdated = true;
					if (progressCount < targetCount) {
						++progressCount;
						challengeResult.wasCompleted = (progressCount == targetCount);
					}
				}
			}

			return challengeResult;
		}

		/// <summary>
		/// Explicit implementations, so the interface reads and writes the same values as the base
		/// class properties.
		/// </summary>
		long IActivateChallengeRandomly.id {
			get {
				return id;
			}
			set {
				id = value;
			}
		}
		int IActivateChallengeRandomly.requiredLvl {
			get {
				return requiredLvl;
			}
			set {
				requiredLvl = value;
			}
		}
		long IActivateChallengeRandomly.maxCompletionCount {
			get {
				return maxCompletionCount;
			}
			set {
				maxCompletionCount = value;
			}
		}
		long IActivateChallengeRandomly.currentCompletionCount {
			get {
				return currentCompletionCount;
			}
			set {
				currentCompletionCount = value;
			}
		}
		System.Collections.Generic.HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures {
			get {
				return requiredFeatures;
			}
			set {
				requiredFeatures = value;
			}
		}
	}
}

/*
 * Counts every level-up of one chosen monster, or of any monster when userMonsterId is null, until
 * targetCount is reached; the explicit interface members forward to the base properties.
 */
namespace PersistentDataStructures {
	using PersistentDataStructures;
	using Newtonsoft.Json;

	public class ChallengeLevelUpOneMonsterXTimes : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserMonsterLevelUp, IMonsterChallenge {
		[JsonProperty(PropertyName = "chanceToGenerate")]
		[ChallengeFieldID(41, false, 99)]
		public int chanceToGenerate { get; set; }
		[ChallengeFieldID(42, true, 41, "monster")]
		public int? userMonsterId { get; set; }
		
		/// <summary>
		/// Each accepted event adds one, however many levels were gained. On reaching targetCount,
		/// progress is clamped there and wasCompleted is set. Once completed, events are ignored
		/// and both flags stay false.
		/// </summary>
		public ChallengeEventResult UserMonsterLevelUp(OwnedMonster monster) {
			ChallengeEventResult challengeResult = new ChallengeEventResult(false, false);
			
			if (!IsCompleted() && (!userMonsterId.HasValue || monster.monsterId == userMonsterId.Value)) {
				challengeResult.wasUpdated = true;
				++progressCount;
				if (progressCount >= targetCount) {
					progressCount = targetCount;
					challengeResult.wasCompleted = true;
				}
			}
			
			return challengeResult;
		}
		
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

/*
 * Tracks the highest level reached, either by one chosen monster or by any owned monster, against
 * targetCount. While user data is loaded, progressCount reads live levels from AllPersistentInfo.
 * UserMonsterLevelUp raises the stored value and clamps it at the target.
 */
namespace PersistentDataStructures {
	using PersistentDataStructures;
	using UnityEngine;
	using Newtonsoft.Json;
	
	public class ChallengeLevelUpOneMonsterToLevel : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserMonsterLevelUp, IMonsterChallenge {
		[JsonProperty(PropertyName = "chanceToGenerate")]
		[ChallengeFieldID(41, false, 99)]
		public int chanceToGenerate { get; set; }
		[ChallengeFieldID(42, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		/// <summary>
		/// Before user data is loaded (status at its default), the stored value is returned. With a
		/// monster id, the result is the larger of the stored value and that monster's level, or
		/// the stored value if the monster is not owned. Without one, it is the highest level among
		/// all owned monsters, 0 when there are none, and the stored value is ignored.
		/// </summary>
		public override long progressCount {
			get {
				if (AllPersistentInfo.userDataStatus != default(AllPersistentInfo.UserDataStatus)) {
					if (userMonsterId.HasValue) {
						OwnedMonster ownedMonsterInfo;
						AllPersistentInfo.instance.userOwnedMonsters.TryGetValue(userMonsterId.Value, out ownedMonsterInfo);
						if (ownedMonsterInfo != null) {
							return (long)Mathf.Max((float)_progressCount, (float)ownedMonsterInfo.level);
						} else {
							return _progressCount;
						}
					} else {
						int maxLvl = 0;
						foreach (OwnedMonster monster in AllPersistentInfo.instance.userOwnedMonsters_list) {
							if (monster.level > maxLvl) {
								maxLvl = monster.level;
							}
						}
						
						return maxLvl;
					}
				} else {
					return _progressCount;
				}
			}
			set {
				_progressCount = value;
			}
		}
		
		/// <summary>
		/// Raises stored progress to the monster's level and clamps it to targetCount once reached.
		/// With target 10 and level 12, progress becomes 12, then 10, and wasCompleted is true. The
		/// getter may still report more than the stored value afterwards.
		/// </summary>
		public ChallengeEventResult UserMonsterLevelUp(OwnedMonster monster) {
			ChallengeEventResult challengeResult = new ChallengeEventResult(false, false);
			
			if (!IsCompleted() && (!userMonsterId.HasValue || monster.monsterId == userMonsterId.Value)) {
				challengeResult.wasUpdated = true;
				if (monster.level > progressCount) {
					progressCount = monster.level;
				}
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

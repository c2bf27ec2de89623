/*
 * Continuous challenge that reacts when the user acquires a monster, optionally limited to one
 * monster id. The explicit interface members pass through to the inherited challenge fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PersistentDataStructures {
    public class ChallengeChainHireMonster : ChallengeContinuous, IActivateChallengeOnAcquireMonster, IMonsterChallenge {
        public ChallengeChainHireMonster() {
        }

        [ChallengeFieldID(41, true, 41, "monster")]
        public int? userMonsterId { get; set; }

        /// <summary>
        /// A null userMonsterId accepts any monster. Otherwise only a monster whose baseMonster.id
        /// equals it counts: 7 matches a monster with base id 7 and no other.
        /// </summary>
        public bool UserGetNewMonster(OwnedMonster monster) {
            if (userMonsterId == null || userMonsterId == monster.baseMonster.id) return true;
            return false;
        }

        // bridging properties
        long IActivateChallengeOnAcquireMonster.id { get { return this.id; } set { this.id = value; } }
        int IActivateChallengeOnAcquireMonster.requiredLvl { get { return this.requiredLvl; } set { this.requiredLvl = value; } }
        long IActivateChallengeOnAcquireMonster.maxCompletionCount { get { return this.maxCompletionCount; } set { this.maxCompletionCount = value; } }
        long IActivateChallengeOnAcquireMonster.currentCompletionCount { get { return this.currentCompletionCount; } set { this.currentCompletionCount = value; } }
        HashSet<DeviceFeatures> IActivateChallengeOnAcquireMonster.requiredFeatures { get { return this.requiredFeatures; } set { this.requiredFeatures = value; } }
    }
}

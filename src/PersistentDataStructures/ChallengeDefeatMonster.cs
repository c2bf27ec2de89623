/*
 * Counts wins in fights that pass a set of optional filters, for a challenge that can also be
 * activated at random. Each end-of-fight event goes through UserEndedFight. It checks the player's
 * monster, the enemy's monster id, an excluded enemy type and the allowed fight types, and only
 * then adds one to progressCount. The explicit IActivateChallengeRandomly members expose fields of
 * the base challenge to the random activation code.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PersistentDataStructures
{
	public class ChallengeDefeatMonster : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge
	{
		[ChallengeFieldID(44, false, 99, "")]
		[JsonProperty(PropertyName = "chanceToGenerate")]
		public int chanceToGenerate { get; set; }

		[ChallengeFieldID(45, true, 42, "")]
		[JsonProperty(PropertyName = "generateFromUserLevel")]
		public int generateFromUserLevel { get; set; }
		
		[ChallengeFieldID(46, true, 43, "monster")]
		[JsonProperty(PropertyName = "enemyMonsterId")]
		public int? enemyMonsterId;

		[ChallengeFieldID(47, true, 44, "monsterType")]
		[JsonProperty(PropertyName = "userMonsterType")]
		public int? enemyMonsterTypeNot;

		[ChallengeFieldID(48, false, 45, "")]
		[JsonProperty(PropertyName = "fightType")]
		public HashSet<FightType> fightType;

		[ChallengeFieldID(49, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		public ChallengeDefeatMonster()
		{
			// Starts empty, so no fight passes the Contains check until fight types are added, and
			// the challenge cannot progress.
			fightType = new HashSet<FightType>();
		}

		public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions)
		{
			ChallengeEventResult result = new ChallengeEventResult(false, false);
			// A filter left null always passes. Progress moves only on a win of an allowed fight
			// type while the challenge is not yet completed, and completion is reported only when
			// the count lands exactly on targetCount.
			if (!userMonsterId.HasValue || userMonsterId == playerMonster.monsterId)
				if (!enemyMonsterId.HasValue || enemyMonsterId.Value == enemyMonster.monsterId)
					if (!enemyMonsterTypeNot.HasValue || enemyMonsterTypeNot.Value != enemyMonster.baseMonster.type)
						if (playerWon && this.fightType.Contains(fightType) && !IsCompleted())
						{
							progressCount += 1;
							result.wasUpdated = true;
							result.wasCompleted = (progressCount == targetCount);
						}
			return result;
		}
		/// <summary>
		/// These forward straight to the base challenge's fields, so reads and writes through the
		/// interface change the same values.
		/// </summary>
		long IActivateChallengeRandomly.id { get { return id; } set { id = value; } }
		int IActivateChallengeRandomly.requiredLvl { get { return requiredLvl; } set { requiredLvl = value; } }
		long IActivateChallengeRandomly.maxCompletionCount { get { return maxCompletionCount; } set { maxCompletionCount = value; } }
		long IActivateChallengeRandomly.currentCompletionCount { get { return currentCompletionCount; } set { currentCompletionCount = value; } }
		HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
	}
}

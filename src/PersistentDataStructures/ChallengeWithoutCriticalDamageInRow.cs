/*
 * Tracks a streak of won fights in which criticalHitCount_enemy stayed zero, optionally only with
 * one chosen monster. progressCount is overridden to read _progressNotMaxCount and to drop writes.
 * That field is saved and restored under "pn" alongside the base progress. UserEndedFight extends
 * the streak on a win with no such hits and resets it on a win with any. A loss leaves the streak
 * unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
namespace PersistentDataStructures
{
    public class ChallengeWithoutCriticalDamageInRow : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge
	{
		[ChallengeFieldID(41, false, 99, "")]
		[JsonProperty(PropertyName = "chanceToGenerate")]
		public int chanceToGenerate { get; set; }

		[ChallengeFieldID(42, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		[JsonIgnore]
		protected long _progressNotMaxCount = 0;
		/// <summary>
		/// The empty setter discards assignments, so only this class's methods change the streak.
		/// </summary>
		public override long progressCount { get { return _progressNotMaxCount; } set {} }

		public ChallengeWithoutCriticalDamageInRow()
		{
		}

		protected override void SerializeProgressInternal(ref JsonTextWriter jsonWriter, ref JsonSerializer jsonSerializer, bool activeProgress)
		{
			base.SerializeProgressInternal(ref jsonWriter, ref jsonSerializer, activeProgress);

			// Written only for active progress.
			if (activeProgress)
			{
				jsonWriter.WritePropertyName("pn");
				jsonSerializer.Serialize(jsonWriter, _progressNotMaxCount);
			}
		}

		protected override void DeserializeProgressInternal(ref JObject objectInfo)
		{
			base.DeserializeProgressInternal(ref objectInfo);

			JToken progressToken;
			if (objectInfo.TryGetValue("pn", out progressToken))
			{
				// A value that is not an integer is skipped, which keeps the current streak.
				if (progressToken.Type == JTokenType.Integer)
					_progressNotMaxCount = (long)progressToken;
			}
		}

		public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions)
		{
			ChallengeEventResult result = new ChallengeEventResult(false, false);
			if (!userMonsterId.HasValue || userMonsterId == playerMonster.monsterId)
			{
				// Losses return without an update, so they neither extend nor break the streak.
				if (playerWon && !IsCompleted())
				{
                    // For example, with targetCount 3: win with zero, win with zero, win with one,
                    // win with zero leaves the streak at 1.
                    if (challengeFightActions.player1Info.criticalHitCount_enemy==0)
                    {
                        _progressNotMaxCount+=1;
                    }
                    else
                    {
                        _progressNotMaxCount=0;
                    }
					result.wasUpdated = true;
					// Clamped so progress never reads above targetCount once the streak reaches
					// it.
					if (_progressNotMaxCount >= targetCount)
					{
						_progressNotMaxCount = targetCount;
						result.wasCompleted = true;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// These forward straight to the base challenge's fields.
		/// </summary>
		long IActivateChallengeRandomly.id { get { return id; } set { id = value; } }
		int IActivateChallengeRandomly.requiredLvl { get { return requiredLvl; } set { requiredLvl = value; } }
		long IActivateChallengeRandomly.maxCompletionCount { get { return maxCompletionCount; } set { maxCompletionCount = value; } }
		long IActivateChallengeRandomly.currentCompletionCount { get { return currentCompletionCount; } set { currentCompletionCount = value; } }
		HashSet<DeviceFeatures> IActivateChallengeRandomly.requiredFeatures { get { return requiredFeatures; } set { requiredFeatures = value; } }
	}
}

/*
 * Tracks a streak of consecutive fights won, optionally only with one chosen monster, for a
 * challenge that can be activated at random. The streak lives in _progressNotMaxCount.
 * progressCount is overridden to read it and to ignore writes, so base-class code that assigns
 * progressCount cannot change it. UserEndedFight raises the streak on a win and resets it to zero
 * on a loss, and the progress methods save and restore it under "pn".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace PersistentDataStructures
{
	public class ChallengeDefeatMonstersInARow : ChallengeSingle, IActivateChallengeRandomly, IChallengeEventUserEndedFight, IMonsterChallenge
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

		public ChallengeDefeatMonstersInARow()
		{
		}

		protected override void SerializeProgressInternal(ref JsonTextWriter jsonWriter, ref JsonSerializer jsonSerializer, bool activeProgress)
		{
			base.SerializeProgressInternal(ref jsonWriter, ref jsonSerializer, activeProgress);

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
			// A value that is not an integer is skipped, which keeps the current streak.
			if (objectInfo.TryGetValue("pn", out progressToken))
			{
				if (progressToken.Type == JTokenType.Integer)
					_progressNotMaxCount = (long)progressToken;
			}
		}

		public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions)
		{
			ChallengeEventResult result = new ChallengeEventResult(false, false);
			if (!userMonsterId.HasValue || userMonsterId == playerMonster.monsterId)
			{
				// A loss also counts as an update because it resets the streak; for example, with
				// targetCount 3, win, win, loss, win leaves the streak at 1.
				if (!IsCompleted())
				{
					if (playerWon)
					{
						_progressNotMaxCount += 1;
					}
					else
					{
						_progressNotMaxCount = 0;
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

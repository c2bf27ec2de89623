/*
 * Ties a defeat challenge to one map location. It supplies a POI marker for that place with a
 * monster on it, and counts wins fought at that same place. AddSpecificPOIPlace reuses or builds
 * the POIPlace and fills in its monster id, generating the id once and caching it in
 * generatedMonsterId. The cached id is written as "gMId" with active progress and read back, so
 * reloading keeps the same id. UserEndedFight counts a win only when the fight's place matches
 * monsterAtPlace through IsSamePlace.
 */
using Newtonsoft.Json;
using System;
using ixreLia.UI;
using UnityEngine;

namespace PersistentDataStructures
{
	public class ChallengeDefeatMonsterAtPOI : ChallengeSingle, IChallengeEventUserEndedFight, IChallengeInfoAddSpecificPOIPlace, IMonsterChallenge
	{
		[ChallengeFieldID(42, true, 42, "")]
		[JsonIgnore]
		public Place monsterAtPlace { get; set; }

		[JsonIgnore]
		public int generatedMonsterId = -1;

		[JsonProperty(PropertyName = "monsterAtPlace")]
		private string _monsterAtPlace
		{
			get { return SerializationHelper.SerializeObjectWithType(monsterAtPlace); }
			set { monsterAtPlace = SerializationHelper.DeserializeObjectWithType<Place>(value); }
		}

		[ChallengeFieldID(41, true, 41, "monster")]
		public int? userMonsterId { get; set; }

		public ChallengeDefeatMonsterAtPOI()
		{
		}

		public POIPlace AddSpecificPOIPlace()
		{
			// A place that already is a POIPlace is returned as is, so setting its object id below
			// also changes monsterAtPlace. Any other Place is copied into a new POIPlace with the
			// same coordinates and a translated description. Returns null when no place is set.
			POIPlace placeToAdd = monsterAtPlace as POIPlace;
			if (placeToAdd == null)
			{
				if (monsterAtPlace == null)
					return null;
				placeToAdd = new POIPlace();
				placeToAdd.lon = monsterAtPlace.lon;
				placeToAdd.lat = monsterAtPlace.lat;
				placeToAdd.description = TranslationManager.instance.GetTranslationString("SCANNER_MSG_CHALLENGE_POI");
			}
			// -1 marks a POI with no object yet. The id is generated from the highest level among
			// owned monsters, and the search starts at 1 so an empty list still gives level 1; for
			// example, levels 3, 7 and 5 give 7.
			if (placeToAdd._placeObjectId == -1)
			{
				if (generatedMonsterId == -1)
				{
					int maxLevel = 1;
					for (int i = 0; i < AllPersistentInfo.instance.userOwnedMonsters_list.Count; i++)
					{
						maxLevel = Mathf.Max(maxLevel, AllPersistentInfo.instance.userOwnedMonsters_list[i].level);
					}
					generatedMonsterId = AllPersistentInfo.instance.GenerateRandomMonsterId(maxLevel);
				}
				placeToAdd._placeObjectId = generatedMonsterId;
			}
			return placeToAdd;
		}

		protected override void SerializeProgressInternal(ref JsonTextWriter jsonWriter, ref JsonSerializer jsonSerializer, bool activeProgress)
		{
			base.SerializeProgressInternal(ref jsonWriter, ref jsonSerializer, activeProgress);

			if (activeProgress)
			{
				// Stored only for active progress, so the generated monster id survives a reload.
				jsonWriter.WritePropertyName("gMId");
				jsonSerializer.Serialize(jsonWriter, generatedMonsterId);
			}
		}

		protected override void DeserializeProgressInternal(ref Newtonsoft.Json.Linq.JObject objectInfo)
		{
			base.DeserializeProgressInternal(ref objectInfo);

			Newtonsoft.Json.Linq.JToken monsterToken;
			if (objectInfo.TryGetValue("gMId", out monsterToken))
			{
				// A value that is not an integer is ignored, which leaves generatedMonsterId
				// unchanged.
				if (monsterToken.Type == Newtonsoft.Json.Linq.JTokenType.Integer)
					generatedMonsterId = (int)monsterToken;
			}
		}

		public ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions)
		{
			ChallengeEventResult result = new ChallengeEventResult(false, false);
			// A null fight place never matches, and the place check runs before the monster and
			// win checks.
			if (place != null && place.IsSamePlace(monsterAtPlace))
				if (!userMonsterId.HasValue || userMonsterId == playerMonster.monsterId)
					if (playerWon && !IsCompleted())
					{
						progressCount += 1;
						result.wasUpdated = true;
						result.wasCompleted = (progressCount == targetCount);
					}
			return result;
		}
	}
}

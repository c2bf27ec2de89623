/*
 * Single-step challenge that places an enemy monster at a point generated near the player and
 * counts progress when the user ends a conversation at that point. AddSpecificPOIPlace calls
 * GenerateRandomPlace, which builds a new POIPlace from the last recorded coordinates at most once
 * every 600 seconds. It then hands back a POIPlace with a monster id filled in. monsterAtPlace and
 * _lastTimeGenerated go into the JSON definition, while the generated monster id is kept only
 * through progress serialization. UserEndedConversation compares the ended place with
 * monsterAtPlace.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using UnityEngine;

namespace PersistentDataStructures {
    public class ChallengeDefeatMonsterAtGeneratedPlace : ChallengeSingle, IChallengeEventUserEndedConversation, IChallengeInfoAddSpecificPOIPlace, IMonsterChallenge {
        public ChallengeDefeatMonsterAtGeneratedPlace() {
            // One tick after DateTime.MinValue, so the first GenerateRandomPlace call sees far
            // more than 600 seconds elapsed and generates a place.
            _lastTimeGenerated = new DateTime(1);
            this.monsterAtPlace = null;
        }

        [JsonProperty(PropertyName = "monsterAtPlace")]
        private string _monsterAtPlace {
            get {
                return SerializationHelper.SerializeObjectWithType(monsterAtPlace);
            }
            set {
                this.monsterAtPlace = SerializationHelper.DeserializeObjectWithType<Place>(value);
            }
        }
        [JsonProperty(PropertyName = "_lastTimeGenerated")]
        private DateTime _lastTimeGenerated { get; set; }

        [JsonIgnore]
        public Place monsterAtPlace { get; set; }

        /// <summary>
        /// Coordinates start as NaN and are set only by OnCoordinatesChanged. While either is NaN,
        /// no place is generated.
        /// </summary>
        [JsonIgnore]
        private double currLon = double.NaN;
        [JsonIgnore]
        private double currLat = double.NaN;
        /// <summary>
        /// -1 means no monster id has been generated yet. Once set, it is reused by later
        /// generations and saved under "gMId" with active progress.
        /// </summary>
        [JsonIgnore]
        private int generatedMonsterId = -1;

        [JsonProperty(PropertyName = "generateEnemyMonsterId")]
        [ChallengeFieldID(41, true, 42, "monster")]
        public int? generateEnemyMonsterId;
        [JsonProperty(PropertyName = "generateEnemyMonsterDistance")]
        [ChallengeFieldID(42, true, 43, "")]
        public float generateEnemyMonsterDistanceInKm;
        [JsonProperty(PropertyName = "conversationIdBeforeFight")]
        [ChallengeFieldID(43, true, 44, "")]
        public int conversationIdBeforeFight;
        [JsonProperty(PropertyName = "interactionType")]
        [ChallengeFieldID(44, false, 45, "")]
        public InteractionType interactionType;

        [ChallengeFieldID(45, true, 41, "monster")]
        public int? userMonsterId { get; set; }

        private void OnCoordinatesChanged(double newLon, double newLat, float accurcay) {
            currLon = newLon;
            currLat = newLat;
        }

        private void GenerateRandomPlace() {
            if ((DateTime.UtcNow - _lastTimeGenerated).TotalSeconds > 600) {
                GPSWrapper.onGPSCoordinateChanged += OnCoordinatesChanged;
                GPSWrapper.onGPSCoordinateChanged -= OnCoordinatesChanged;
                // Returning here leaves _lastTimeGenerated unchanged, so the next call tries again
                // instead of waiting 600 seconds.
                if (double.IsNaN(currLon) || double.IsNaN(currLat)) return;

                POIPlace poiPlace = new POIPlace();
                // The point is moved east by the configured distance at the current latitude; the
                // latitude stays the same.
                poiPlace.lon = currLon + GPSWrapper.KilometersToLongitudeDelta(currLat, generateEnemyMonsterDistanceInKm);
                poiPlace.lat = currLat;
                poiPlace.interactionType = interactionType;
                poiPlace.conversationIdBeforeFight = conversationIdBeforeFight;
                poiPlace.description = ixreLia.UI.TranslationManager.instance.GetTranslationString("SCANNER_MSG_CHALLENGE_POI");
                // Both null and -1 mean no fixed enemy was configured, so a random monster id is
                // used instead.
                if (generateEnemyMonsterId == null || generateEnemyMonsterId == -1) {
                    if (generatedMonsterId == -1) {
                        // The random monster is levelled to the highest owned monster, with a
                        // minimum of 1. Owned levels 3 and 7 give 7, and no owned monsters gives
                        // 1.
                        int level = 1;

                        for (int i = 0; i < AllPersistentInfo.instance.userOwnedMonsters_list.Count; i++) {
                            level = Mathf.Max(level, AllPersistentInfo.instance.userOwnedMonsters_list[i].level);
                        }

                        generatedMonsterId = AllPersistentInfo.instance.GenerateRandomMonsterId(level);
                    }

                    poiPlace._placeObjectId = generatedMonsterId;
                } else {
                    poiPlace._placeObjectId = generateEnemyMonsterId.Value;
                }
                _lastTimeGenerated = DateTime.UtcNow;
                monsterAtPlace = poiPlace;
            }
        }

        public POIPlace AddSpecificPOIPlace() {
            GenerateRandomPlace();

            if (monsterAtPlace == null) return null;

            // If the stored place is a plain Place, a new POIPlace is built from its coordinates
            // with the translated description. interactionType and conversationIdBeforeFight are
            // not carried over.
            POIPlace retPlace = monsterAtPlace as POIPlace;
            if (retPlace == null) {
                retPlace = new POIPlace();
                retPlace.lon = monsterAtPlace.lon;
                retPlace.lat = monsterAtPlace.lat;
                retPlace.description = ixreLia.UI.TranslationManager.instance.GetTranslationString("SCANNER_MSG_CHALLENGE_POI");
            }

            // A place without a monster id gets the same generated id that GenerateRandomPlace
            // would use, creating it once if needed.
            if (retPlace._placeObjectId == -1) {
                if (generatedMonsterId == -1) {
                    int level = 1;
                    for (int i = 0; i < AllPersistentInfo.instance.userOwnedMonsters_list.Count; i++) {
                        level = Mathf.Max(level, AllPersistentInfo.instance.userOwnedMonsters_list[i].level);
                    }
                    generatedMonsterId = AllPersistentInfo.instance.GenerateRandomMonsterId(level);
                }
                retPlace._placeObjectId = generatedMonsterId;
            }

            return retPlace;
        }

        protected override void SerializeProgressInternal(ref JsonTextWriter jsonWriter, ref JsonSerializer jsonSerializer, bool activeProgress) {
            base.SerializeProgressInternal(ref jsonWriter, ref jsonSerializer, activeProgress);

            // The generated id is written only for active progress. DeserializeProgressInternal
            // accepts it only as a JSON integer.
            if (activeProgress) {
                jsonWriter.WritePropertyName("gMId");
                jsonSerializer.Serialize(jsonWriter, generatedMonsterId);
            }
        }

        protected override void DeserializeProgressInternal(ref JObject objectInfo) {
            base.DeserializeProgressInternal(ref objectInfo);

            JToken token;
            if (objectInfo.TryGetValue("gMId", out token)) {
                if (token.Type == JTokenType.Integer) {
                    this.generatedMonsterId = (int)((JValue)token);
                }
            }
        }

        public ChallengeEventResult UserEndedConversation(Place place) {
            ChallengeEventResult ret = new ChallengeEventResult(false, false);

            // Only a conversation ended at the generated place counts, and only while the
            // challenge is not completed. Completion is reported when progressCount reaches
            // exactly targetCount; a target of 1 turns true on the first matching conversation.
            if (place != null && place.IsSamePlace(monsterAtPlace) && !IsCompleted()) {
                this.progressCount++;
                ret.wasUpdated = true;
                ret.wasCompleted = this.progressCount == this.targetCount;
            }

            return ret;
        }
    }
}

/*
 * Tracks a continuous challenge that fires when the player's GPS position crosses into a circle of
 * generateAtDistanceInKm around generateAtPlace. PositionChanged keeps one flag,
 * prevPositionWasOut, between calls and reports only outside-to-inside transitions. The flag is
 * saved with progress only when activeProgress is false and is restored on load. Complete resets
 * it to true, so the next entry counts again. The explicit interface properties forward to the
 * inherited challenge members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace PersistentDataStructures {
    public class ChallengeChainEnterArea : ChallengeContinuous, IActivateChallengeOnGPSCoordinates {
        /// <summary>
        /// Starting as "outside" lets a player who is already inside the radius at the first
        /// reading trigger an entry.
        /// </summary>
        public ChallengeChainEnterArea() {
            this.prevPositionWasOut = true;
        }

        [JsonProperty(PropertyName = "generateAtPlace")]
        [ChallengeFieldID(41, true, 41, "")]
        public Place generateAtPlace { get; set; }
        [JsonProperty(PropertyName = "generateAtDistanceInKm")]
        [ChallengeFieldID(42, true, 42, "")]
        public double generateAtDistanceInKm { get; set; }
        [JsonProperty(PropertyName = "placeName")]
        [ChallengeFieldID(43, true, 43, "")]
        public string placeName { get; set; }
        [JsonIgnore]
        public bool prevPositionWasOut { get; set; }

        public override void Complete() {
            base.Complete();
            this.prevPositionWasOut = true;
        }

        protected override void SerializeProgressInternal(ref JsonTextWriter jsonWriter, ref JsonSerializer jsonSerializer, bool activeProgress) {
            base.SerializeProgressInternal(ref jsonWriter, ref jsonSerializer, activeProgress);

            if (!activeProgress) {
                jsonWriter.WritePropertyName("pPWO");
                jsonSerializer.Serialize(jsonWriter, this.prevPositionWasOut);
            }
        }

        protected override void DeserializeProgressInternal(ref JObject objectInfo) {
            base.DeserializeProgressInternal(ref objectInfo);

            JToken token;
            // The short key "pPWO" is what SerializeProgressInternal writes. The long key is read
            // afterwards, so if both are present its value wins. Non-boolean tokens are ignored.
            if (objectInfo.TryGetValue("pPWO", out token)) {
                if (token.Type == JTokenType.Boolean) {
                    this.prevPositionWasOut = (bool)((JValue)token);
                }
            }
            if (objectInfo.TryGetValue("prevPositionWasOut", out token)) {
                if (token.Type == JTokenType.Boolean) {
                    this.prevPositionWasOut = (bool)((JValue)token);
                }
            }
        }

        public bool PositionChanged(double newLon, double newLat) {
            // Example: a distance of 0.3 with a radius of 0.5 is inside. If the previous reading
            // was outside, this returns true and stores false, so a second inside reading returns
            // false until the position leaves again. A distance equal to the radius counts as
            // outside.
            bool insideRadius = GPSWrapper.WorldDistance(this.generateAtPlace, newLon, newLat) < this.generateAtDistanceInKm;
            bool retEnter = this.prevPositionWasOut && insideRadius;
            this.prevPositionWasOut = !insideRadius;

            return retEnter;
        }

        long IActivateChallengeOnGPSCoordinates.id { get { return this.id; } set { this.id = value; } }
        int IActivateChallengeOnGPSCoordinates.requiredLvl { get { return this.requiredLvl; } set { this.requiredLvl = value; } }
        long IActivateChallengeOnGPSCoordinates.maxCompletionCount { get { return this.maxCompletionCount; } set { this.maxCompletionCount = value; } }
        long IActivateChallengeOnGPSCoordinates.currentCompletionCount { get { return this.currentCompletionCount; } set { this.currentCompletionCount = value; } }
        HashSet<DeviceFeatures> IActivateChallengeOnGPSCoordinates.requiredFeatures { get { return this.requiredFeatures; } set { this.requiredFeatures = value; } }
    }
}

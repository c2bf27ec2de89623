/*
 * Carries seven version numbers, one per kind of data (monsters, abilities, other items, items,
 * recipes, store offers and challenges), plus the timestamp of the previous user data update. Each
 * is serialized under its property name, and all of them are set by the single constructor in
 * declaration order.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class GeneralDataRequest {
        [JsonProperty(PropertyName = "monstersVersion")]
        public int monstersVersion { get; set; }
        [JsonProperty(PropertyName = "abilitiesVersion")]
        public int abilitiesVersion { get; set; }
        [JsonProperty(PropertyName = "otherItemsVersion")]
        public int otherItemsVersion { get; set; }
        [JsonProperty(PropertyName = "itemsVersion")]
        public int itemsVersion { get; set; }
        [JsonProperty(PropertyName = "recipesVersion")]
        public int recipesVersion { get; set; }
        [JsonProperty(PropertyName = "storeOffersVersion")]
        public int storeOffersVersion { get; set; }
        [JsonProperty(PropertyName = "challengesVersion")]
        public int challengesVersion { get; set; }
        [JsonProperty(PropertyName = "prevUserDataUpdateTimestamp")]
        public long prevUserDataUpdateTimestamp { get; set; }

        /// <summary>
        /// With only this constructor available, Json.NET matches JSON properties to its parameters
        /// by name when deserializing.
        /// </summary>
        public GeneralDataRequest(int monstersVersion, int abilitiesVersion, int otherItemsVersion, int itemsVersion, int recipesVersion, int storeOffersVersion, int challengesVersion, long prevUserDataUpdateTimestamp) {
            this.monstersVersion = monstersVersion;
            this.abilitiesVersion = abilitiesVersion;
            this.otherItemsVersion = otherItemsVersion;
            this.itemsVersion = itemsVersion;
            this.recipesVersion = recipesVersion;
            this.storeOffersVersion = storeOffersVersion;
            this.challengesVersion = challengesVersion;
            this.prevUserDataUpdateTimestamp = prevUserDataUpdateTimestamp;
        }

        /// <summary>
        /// prevUserDataUpdateTimestamp is left out of this text. When this object is the payload of
        /// a Request, this text is what the hash covers, so a change to that timestamp alone leaves
        /// the hash unchanged.
        /// </summary>
        public override string ToString() {
            return monstersVersion + "," + abilitiesVersion + "," + otherItemsVersion + "," + itemsVersion + "," + recipesVersion + "," + storeOffersVersion + "," + challengesVersion;
        }
    }
}

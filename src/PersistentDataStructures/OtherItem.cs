/*
 * Catalog entity with a name and prices in two currencies. entityType always reports "OtherItem"
 * and ignores assignments.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class OtherItem : PersistentStorageEntity {
        public static  string entityTypeName = "OtherItem";
        public override string entityType { get { return entityTypeName; } set { } }

        public override int id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }
        [JsonProperty(PropertyName = "priceCurrency1")]
        public int priceCurrency1 { get; set; }
        [JsonProperty(PropertyName = "priceCurrency2")]
        public int priceCurrency2 { get; set; }

        /// <summary>
        /// The name is left out: id 12 with prices 100 and 0 prints "12,100,0".
        /// </summary>
        public override string ToString() {
            return id + "," + priceCurrency1 + "," + priceCurrency2;
        }
    }
}

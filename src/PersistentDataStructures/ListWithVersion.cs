/*
 * Pairs a list of items with a version number. ToString gives "3,items[4]" for version 3 with four
 * items, or "3," when items is null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class ListWithVersion<T> {
        [JsonProperty(PropertyName = "version")]
        public int version { get; set; }

        [JsonProperty(PropertyName = "items")]
        public List<T> items { get; set; }

        public ListWithVersion() {}

        public override string ToString() {
            if (items == null) return version + ",";
            return version + ",items[" + items.Count + "]";
        }
    }
}

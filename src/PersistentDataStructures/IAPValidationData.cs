/*
 * Holds two strings, receiptData and str, serialized under those same JSON names.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class IAPValidationData {
        [JsonProperty(PropertyName = "receiptData")]
        public string receiptData;
        [JsonProperty(PropertyName = "str")]
        public string str;
    }
}

/*
 * Pairs two currency amounts with a message string, serialized under the same JSON names. The
 * parameterless constructor lets Json.NET create an empty instance before filling its properties.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class CurrenciesWithMessage {
        [JsonProperty(PropertyName = "currency1")]
        public int currency1 { get; set; }
        [JsonProperty(PropertyName = "currency2")]
        public int currency2 { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string message { get; set; }

        public CurrenciesWithMessage() { }

        public CurrenciesWithMessage(int currency1, int currency2, string message) {
            this.currency1 = currency1;
            this.currency2 = currency2;
            this.message = message;
        }

        /// <summary>
        /// Example: 100, 5 and "ok" give "100,5,ok". A null message leaves the text ending in a
        /// comma.
        /// </summary>
        public override string ToString() {
            return currency1 + "," + currency2 + "," + message;
        }
    }
}

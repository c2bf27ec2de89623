/*
 * Holds a user's balances in two currencies, stored as a UserStorageEntity whose entityType always
 * reads "UserCurrencies". New instances start at 450 and 25.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class UserCurrencies : UserStorageEntity {
        public  static string entityTypeName = "UserCurrencies";
        public override string entityType { get { return entityTypeName; } set { } }

        public UserCurrencies() {
            this.currency1 = 450;
            this.currency2 = 25;
        }
        /// <summary>
        /// Chaining to this() keeps the 450 and 25 starting balances when a device id is given.
        /// </summary>
        public UserCurrencies(string deviceId) : this() {
            this.deviceId = deviceId;
        }

        [JsonProperty(PropertyName = "currency1")]
        public int currency1 { get; set; }
        [JsonProperty(PropertyName = "currency2")]
        public int currency2 { get; set; }

        public override string ToString() {
            return currency1 + "," + currency2;
        }
    }
}

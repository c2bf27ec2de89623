/*
 * Describes one item to buy as a type string, an id and a quantity, with an optional paramStr,
 * each serialized to JSON under the same property name.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class BuyItem {
        [JsonProperty(PropertyName = "type")]
        public string type { get; set; }

        [JsonProperty(PropertyName = "id")]
        public int id { get; set; }

        [JsonProperty(PropertyName = "quantity")]
        public int quantity { get; set; }

        [JsonProperty(PropertyName = "paramStr")]
        public string paramStr { get; set; }

        public BuyItem(string type, int id, int quantity, string paramStr = null) {
            this.type = type;
            this.id = id;
            this.quantity = quantity;
            this.paramStr = paramStr;
        }

        /// <summary>
        /// The text form leaves out paramStr: type "x", id 4 and quantity 2 give "x,4,2".
        /// </summary>
        public override string ToString() {
            return type + "," + id + "," + quantity;
        }
    }
}

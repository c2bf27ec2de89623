/*
 * Empty is a payload whose text form is empty, so a hash over it covers only the envelope fields.
 * SimpleResponse carries one message string.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class Empty {
        public override string ToString() { return string.Empty; }
    }

    public class SimpleResponse {
        [JsonProperty(PropertyName = "message")]
        public string message { get; set; }

        public SimpleResponse() { }
        public SimpleResponse(string message) {
            this.message = message;
        }

        public override string ToString() {
            return message;
        }
    }
}

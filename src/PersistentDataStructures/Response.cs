/*
 * Response envelope that adds prevUpdateTimestamp. That value is part of ToString and therefore of
 * the hash.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class Response<T> : RequestResponse<T> {
        [JsonProperty(PropertyName = "prevUpdateTimestamp")]
        public long prevUpdateTimestamp { get; set; }

        /// <summary>
        /// Without a given timestamp, prevUpdateTimestamp is -1. The parameterless constructor
        /// leaves it at 0 and computes no hash.
        /// </summary>
        public Response(T obj) {
            prevUpdateTimestamp = -1;
            this.theObject = obj;
            UpdateHash();
        }

        public Response(T obj, long timestamp) {
            this.prevUpdateTimestamp = timestamp;
            this.theObject = obj;
            UpdateHash();
        }

        public Response() {
            
        }

        public override string ToString() {
            return prevUpdateTimestamp + "," + base.ToString();
        }
    }
}

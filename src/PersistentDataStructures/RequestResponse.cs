/*
 * Base for request and response envelopes, holding a payload, a timestamp and a hash of the text
 * form.
 */
using System;
using System.Text;
using Newtonsoft.Json;

using Facebook.Unity;
using System.Security.Cryptography;

namespace PersistentDataStructures {
    public class RequestResponse<T> 
    {
        [JsonProperty(PropertyName = "theObject")]
        public T theObject { get;  set; }

        [JsonProperty(PropertyName = "timestamp")]
        public long timestamp { get;  set; }

        [JsonProperty(PropertyName = "hash")]
        public string hash { get;  set; }

        public RequestResponse() {

        }

        public RequestResponse(T obj) {
            this.theObject = obj;
            UpdateHash();
        }

        public override string ToString() {
            return timestamp + "," + theObject;
        }

        /// <summary>
        /// SHA-1 of the UTF-8 bytes, returned as Base64, so the result is always 28 characters.
        /// </summary>
        public static string Hash(string stringToHash) {
            using (SHA1Managed sha1 = new SHA1Managed()) {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(stringToHash));
                return Convert.ToBase64String(hash);
            }
        }

        public void UpdateHash() {
            // The timestamp is set first because ToString includes it, with TimeDelta.timeDelta
            // added to the current tick count. ToString is virtual, so subclass fields feed the
            // hash too.
            this.timestamp = DateTimeOffset.UtcNow.UtcTicks + TimeDelta.timeDelta;
            this.hash = Hash(this.ToString());
        }

        /// <summary>
        /// The hash is valid only if the text form, timestamp included, is unchanged since the hash
        /// was made.
        /// </summary>
        public bool IsHashValid() {
            return this.hash == Hash(this.ToString());
        }
    }
}

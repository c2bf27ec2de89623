/*
 * Wraps a payload with client details: device id, client version, platform, device instance id,
 * language, a genuine flag and sandbox type. Each detail is computed from AllPersistentInfo or
 * UnityEngine.Application on every read, and the setters discard values, so deserialized input
 * never replaces them. The constructor sets the payload and calls UpdateHash. That hash covers
 * this class's ToString, including these details.
 */
using Newtonsoft.Json;
using UnityEngine;
using ixreLia.Security;

namespace PersistentDataStructures {
    public class Request<T> :  RequestResponse<T>
    {
        [JsonProperty(PropertyName = "deviceId")]
        [IgnoreProperty]
        public string deviceId {
            get {
                // Returns null before AllPersistentInfo is loaded or while userInfo is null, so a
                // request built that early hashes with an empty device id.
                if (AllPersistentInfo.isInstanceLoaded == true) {
                    if (AllPersistentInfo.instance.userInfo != null) {
                        return AllPersistentInfo.instance.userInfo.deviceId;
                    }
                }
                return null;
            }
            set { }
        }

        [JsonProperty(PropertyName = "clientVersion")]
        public int clientVersion {
            get {
                return AllPersistentInfo.thisClientVersion;
            }
            set { }
        }

        [JsonProperty(PropertyName = "clientPlatform")]
        public string clientPlatform {
            get {
                return Application.platform.ToString();
            }
            set {}
        }

        [JsonProperty(PropertyName = "deviceInstanceId")]
        public string deviceInstanceId {
            get {
                if (AllPersistentInfo.isInstanceLoaded == true) {
                    return AllPersistentInfo.instance.deviceInstanceId;
                }

                return null;
            }
            set { }
        }

        [JsonProperty(PropertyName = "language")]
        public string language {
            get {
                if (AllPersistentInfo.isInstanceLoaded == true) {
                    return AllPersistentInfo.instance.language;
                }

                return null;
            }
            set { }
        }

        [JsonProperty(PropertyName = "genuine")]
        public bool? genuine {
            get {
                return _genuine;
            }
            set { }
        }
        /// <summary>
        /// Static fields of a generic class exist once per closed type. Request&lt;A&gt; and
        /// Request&lt;B&gt; therefore each hold their own copy, set by their own static
        /// constructor.
        /// </summary>
        private static bool? _genuine;
        public static void UpdateGenuine() {
            if (Application.genuineCheckAvailable) {
                _genuine = Application.genuine;
            } else {
                // The single & evaluates both checks even when the first is false.
                _genuine = Android.CheckForIntegrity() & Android.CheckBundleId();
            }
        }

        [JsonProperty(PropertyName = "sandbox")]
        public string sandbox {
            get {
                ApplicationSandboxType sb = Application.sandboxType;
                // Sandboxed applications report null; any other sandbox type is sent as its enum
                // name.
                if (sb == ApplicationSandboxType.SandboxedApplication) {
                    return null;
                }
                return sb.ToString();
            }
            set { }
        }

        static Request() {
            Request<T>.UpdateGenuine();
        }

        public Request(T obj) {
            this.theObject = obj;
            UpdateHash();
        }

        public override string ToString() {
            return deviceId + "," + clientVersion + "," + clientPlatform + "," + base.ToString() + "," + genuine + "," + sandbox;
        }
    }
}

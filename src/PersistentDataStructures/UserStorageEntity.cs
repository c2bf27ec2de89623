/*
 * Base for records keyed by device ID; deviceId is serialized as "deviceId". entityType is kept
 * out of JSON, and both properties carry IgnoreProperty.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace PersistentDataStructures {
	public class UserStorageEntity : ITableEntity {
		public UserStorageEntity() {
		}


		public UserStorageEntity(string deviceId) { 
			this.deviceId = deviceId;
		}

		[JsonProperty(PropertyName = "deviceId")]
		[IgnoreProperty]
		public string deviceId {
			get;
			set;
		}

		[JsonIgnore]
		[IgnoreProperty]
		public virtual string entityType {
			get;
			set;
		}
	}
}

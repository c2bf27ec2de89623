/*
 * Abstract base that stores an id, serialized to JSON as "id". entityType is excluded from JSON,
 * and both properties carry IgnoreProperty.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
	public abstract class PersistentStorageEntity : IPersistentSorageEntity, ITableEntity {
		protected PersistentStorageEntity() {
		}
		[JsonIgnore]
		[IgnoreProperty]
		public virtual string entityType {
			get;
			set;
		}

		[JsonProperty(PropertyName = "id")]
		[IgnoreProperty]
		public virtual int id {
			get;
			set;
		}
	}
}

/*
 * Per-user challenge record stored under the fixed entity type name "UserChallenges". Challenge
 * IDs and progress, both for all challenges and for active ones, are kept as JSON text that
 * defaults to empty arrays. A fresh record starts with version -1 and timestamp 0.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
	public class UserChallenges : UserStorageEntity {
		public UserChallenges() : base() {
			this.prevUpdateTimestamp = 0;
			this.challengesVersion = -1;
			this.challengesId = "[]";
			this.challengesProgress = "[]";
			this.activeChallengesId = "[]";
			this.activeChallengesProgress = "[]";
		}

		public static string entityTypeName = "UserChallenges";
		[JsonIgnore]
		public override string entityType {
			get {
				return entityTypeName;
			}
			// Writes are ignored so the type name cannot change, for example through an assignment
			// from stored data.
			set {
				//do nothing
			}
		}

		[JsonProperty(PropertyName = "challengesVersion")]
		public int challengesVersion {
			get;
			set;
		}

		[JsonProperty(PropertyName = "prevUpdateTimestamp")]
		public long prevUpdateTimestamp {
			get;
			set;
		}

		[JsonProperty(PropertyName = "challengesId")]
		public string challengesId {
			get;
			set;
		}

		[JsonProperty(PropertyName = "challengesProgress")]
		public string challengesProgress {
			get;
			set;
		}

		[JsonProperty(PropertyName = "activeChallengesId")]
		public string activeChallengesId {
			get;
			set;
		}
		[JsonProperty(PropertyName = "activeChallengesProgress")]
		public string activeChallengesProgress {
			get;
			set;
		}

		/// <summary>
		/// Joins the version, timestamp and the two active lists with commas; challengesId and
		/// challengesProgress are left out.
		/// </summary>
		public override string ToString() {
			return this.challengesVersion + "," +
					this.prevUpdateTimestamp + "," +
					this.activeChallengesId + "," +
					this.activeChallengesProgress;
		}
	}
}

using Newtonsoft.Json;

namespace PersistentDataStructures {
	/// <summary>
	/// The player's profile row: name, region, slot counts, totals, active drink and tutorial flags.
	/// </summary>
	public class UserInfo : UserStorageEntity {
		public static string entityTypeName = "UserInfo";
		public override string entityType { get { return entityTypeName; } set { } }

		public UserInfo() {
			this.monsterSlots = 1;
			this.cookieSlots = 2;
			this.drinkSlots = 2;
			this.maxMonsterLevel = 1;
			this.region = string.Empty;
		}
		public UserInfo(string deviceId) : this() {
			this.deviceId = deviceId;
		}

		[JsonProperty(PropertyName = "displayName")]
		public string displayName { get; set; }
		[JsonProperty(PropertyName = "facebookId")]
		public string facebookId { get; set; }
		[JsonProperty(PropertyName = "region")]
		public string region { get; set; }

		[JsonProperty(PropertyName = "monsterSlots")]
		public int monsterSlots { get; set; }
		[JsonProperty(PropertyName = "cookieSlots")]
		public int cookieSlots { get; set; }
		[JsonProperty(PropertyName = "drinkSlots")]
		public int drinkSlots { get; set; }
		[JsonProperty(PropertyName = "maxMonsterLevel")]
		public int maxMonsterLevel { get; set; }

		[JsonProperty(PropertyName = "totalUserXp")]
		public long totalUserXp { get; set; }
		[JsonProperty(PropertyName = "totalWonFights")]
		public int totalWonFights { get; set; }
		[JsonProperty(PropertyName = "totalSteps")]
		public long totalSteps { get; set; }
		[JsonProperty(PropertyName = "totalActiveSteps")]
		public long totalActiveSteps { get; set; }

		[JsonProperty(PropertyName = "activeDrinkId")]
		public int activeDrinkId { get; set; }
		/// <summary>
		/// Server-time UTC ticks at which the active drink stops working.
		/// </summary>
		[JsonProperty(PropertyName = "activeDrinkTimestamp")]
		public long activeDrinkTimestamp { get; set; }

		[JsonProperty(PropertyName = "ratedCurrentPlatform")]
		public bool ratedCurrentPlatform { get; set; }
		[JsonProperty(PropertyName = "ratedGPlay")]
		public bool ratedGPlay { get; set; }

		/// <summary>
		/// A field, not a property, because the tutorial code passes it by ref to FlagsHelper.
		/// </summary>
		[JsonProperty(PropertyName = "tutorialProgress")]
		public long tutorialProgress;

		public override string ToString() {
			return deviceId + "," + displayName + "," + region + "," + monsterSlots + "," + maxMonsterLevel + "," + tutorialProgress;
		}
	}
}

using Newtonsoft.Json;

namespace PersistentDataStructures {
    /// <summary>
    /// Changes to the player's UserInfo; a null field stays as it is.
    /// </summary>
    public class UserInfoUpdate {
        public string displayName;
        public string facebookId;
        /// <summary>
        /// A device whose data this new device takes over.
        /// </summary>
        public string previousDeviceId;
        public int? maxMonsterLevel;
        public int? totalWonFights;
        public int? activeDrinkId;
        public string region;
        public long? tutorialProgress;

        public UserInfoUpdate() {}

        public override string ToString() {
            return displayName + "," + facebookId + "," + previousDeviceId + "," + maxMonsterLevel + "," + totalWonFights + "," + activeDrinkId + "," + region + "," + tutorialProgress;
        }
    }
}

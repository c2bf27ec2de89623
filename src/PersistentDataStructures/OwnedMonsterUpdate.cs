/*
 * Describes changes to one owned monster, identified by monsterId. Every other field is nullable,
 * so each can be left null on its own. ToString prints null fields as empty text and omits
 * currentHealthSetTime.
 */
using Newtonsoft.Json;
using System;

namespace PersistentDataStructures {
    public class OwnedMonsterUpdate {
        public int monsterId;
        public int? addExperience;
        public int? attack;
        public int? defence;
        public int? luck;
        public string displayName;
        public int? ability1;
        public int? ability2;
        public int? ability3;
        public int? companionId;
        public float? currentHealth;
        public DateTime? currentHealthSetTime;

        public OwnedMonsterUpdate() {}

        public override string ToString() {
            return monsterId + "," + addExperience + "," + attack + "," + defence + "," + luck + "," + displayName + "," + ability1 + "," + ability2 + "," + ability3 + "," + companionId + "," + currentHealth;
        }
    }
}

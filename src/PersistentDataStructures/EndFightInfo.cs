/*
 * Holds whether the player won a finished fight and its FightType. ToString joins both with a
 * comma, printing the bool as True or False.
 */
using Newtonsoft.Json;

namespace PersistentDataStructures {
    public class EndFightInfo {
        public bool playerWon;
        public FightType fightType;

        public EndFightInfo() {}

        public EndFightInfo(bool playerWon, FightType fightType) {
            this.playerWon = playerWon;
            this.fightType = fightType;
        }

        public override string ToString() {
            return playerWon + "," + fightType;
        }
    }
}

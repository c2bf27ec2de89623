/*
 * Bundles a user's info, currencies, discovered and owned monsters, owned items of three kinds and
 * challenges in one object. ToString prints only userInfo and userCurrencies; a new balance
 * appears as 450,25.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PersistentDataStructures {
    public class UserDataResponse {
        public UserInfo userInfo;
        public UserCurrencies userCurrencies;
        public List<DiscoveredMonster> userDiscoveredMonsters;
        public List<OwnedMonster> userOwnedMonsters;
        public List<OwnedItem<ItemIngredient>> userOwnedItemIngredients;
        public List<OwnedItem<ItemCookie>> userOwnedItemCookies;
        public List<OwnedItem<ItemDrink>> userOwnedItemDrinks;
        public UserChallenges userChallenges;

        public UserDataResponse() {

        }

        public override string ToString() {
            return userInfo + "," + userCurrencies;
        }
    }
}

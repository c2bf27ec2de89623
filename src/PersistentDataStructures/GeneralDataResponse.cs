/*
 * Groups versioned lists of monsters, abilities, other items, three item kinds, recipes and store
 * offers, plus cookie and drink slot price lists. It also holds the challenges as a raw JSON
 * string with their own version and three point-impact factors. Finally, it carries a minimum
 * client version with a blocking message and link, a value named t, and a flag saying whether user
 * data is up to date. Each ListWithVersion pairs a version number with its items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ixreLia.UI;

namespace PersistentDataStructures {
    public class GeneralDataResponse {
        [JsonProperty(PropertyName = "monstersInfo")]
        public ListWithVersion<Monster> monstersInfo { get; set; }
        [JsonProperty(PropertyName = "abilitiesInfo")]
        public ListWithVersion<Ability> abilitiesInfo { get; set; }
        [JsonProperty(PropertyName = "otherItemsInfo")]
        public ListWithVersion<OtherItem> otherItemsInfo { get; set; }
        [JsonProperty(PropertyName = "itemIngredientsInfo")]
        public ListWithVersion<ItemIngredient> itemIngredientsInfo { get; set; }
        [JsonProperty(PropertyName = "itemCookiesInfo")]
        public ListWithVersion<ItemCookie> itemCookiesInfo { get; set; }
        [JsonProperty(PropertyName = "itemDrinksInfo")]
        public ListWithVersion<ItemDrink> itemDrinksInfo { get; set; }
        [JsonProperty(PropertyName = "recipesInfo")]
        public ListWithVersion<Recipe> recipesInfo { get; set; }
        [JsonProperty(PropertyName = "storeOffersInfo")]
        public ListWithVersion<StoreOffersList> storeOffersInfo { get; set; }
        [JsonProperty(PropertyName = "cookieSlotPrices")]
        public List<UserCurrencies> cookieSlotPrices { get; set; }
        [JsonProperty(PropertyName = "drinkSlotPrices")]
        public List<UserCurrencies> drinkSlotPrices { get; set; }

        [JsonProperty(PropertyName = "challengesVersion")]
        public int challengesVersion { get; set; }
        /// <summary>
        /// Challenges arrive as one JSON string rather than a typed list, so they need their own
        /// parsing step after this object is read.
        /// </summary>
        [JsonProperty(PropertyName = "challengesJSON")]
        public string challengesJSON { get; set; }
        
        [JsonProperty(PropertyName = "defencePointImpact")]
        public float defencePointImpact { get; set; }
        [JsonProperty(PropertyName = "attackPointImpact")]
        public float attackPointImpact { get; set; }
        [JsonProperty(PropertyName = "luckPointImpact")]
        public float luckPointImpact { get; set; }

        [JsonProperty(PropertyName = "minClientVersion")]
        public int minClientVersion { get; set; }
        [JsonProperty(PropertyName = "blockingMessage")]
        public string blockingMessage { get; set; }
        [JsonProperty(PropertyName = "blockingLink")]
        public string blockingLink { get; set; }

        [JsonProperty(PropertyName = "t")]
        public long t { get; set; }
        [JsonProperty(PropertyName = "userDataUpToDate")]
        public bool userDataUpToDate { get; set; }

        public GeneralDataResponse() {

        }

        /// <summary>
        /// Only some fields are printed. Each ListWithVersion contributes its version and item
        /// count, such as "3,items[40]", or "3," when its items are null; a null list prints as
        /// empty text.
        /// </summary>
        public override string ToString() {
            return monstersInfo + "," + abilitiesInfo + "," + otherItemsInfo + "," 
            + defencePointImpact + "," + attackPointImpact + "," + luckPointImpact +
            "," + minClientVersion;
        }
    }
}

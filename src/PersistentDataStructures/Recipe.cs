/*
 * Describes a crafting recipe with up to three input items and one output item, each stored as a
 * type/id pair and resolved on every access through Item.GetItem. CostOfMissingItems prices the
 * inputs the user lacks, reading owned counts through the resolved items. GetAvailableRecipesFor
 * filters the loaded recipe list by output item and by the user's maxMonsterLevel.
 */
namespace PersistentDataStructures {

  public class Recipe : PersistentStorageEntity {
    public Recipe() {

    }
    public static string entityTypeName = "Recipe";
    public override string entityType { get { return entityTypeName; } set { } }

    public override int id { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "availableFromLevel")]
    public int availableFromLevel { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "sortingOrder")]
    public int sortingOrder { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "buyForCurrency")]
    public int buyForCurrency { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "from1_type")]
    public int from1_type { get; set; }
    /// <summary>
    /// Private, but the JsonProperty attribute makes Json.NET still read and write it, while
    /// callers go through from1; the same holds for from2_id and from3_id.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(PropertyName = "from1_id")]
    int from1_id { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    public Item from1 {
      get {
        // Casts the stored int to ItemType and looks the item up on every access; no value is
        // cached.
        return Item.GetItem(from1_id, (ItemType)from1_type);
      }
    }
    [Newtonsoft.Json.JsonProperty(PropertyName = "from1_count")]
    public int from1_count { get; set; }

    [Newtonsoft.Json.JsonProperty(PropertyName = "from2_type")]
    public int from2_type { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "from2_id")]
    int from2_id { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    public Item from2 {
      get {
        return Item.GetItem(from2_id, (ItemType)from2_type);
      }
    }
    [Newtonsoft.Json.JsonProperty(PropertyName = "from2_count")]
    public int from2_count { get; set; }

    [Newtonsoft.Json.JsonProperty(PropertyName = "from3_type")]
    public int from3_type { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "from3_id")]
    int from3_id { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    public Item from3 {
      get {
        return Item.GetItem(from3_id, (ItemType)from3_type);
      }
    }
    [Newtonsoft.Json.JsonProperty(PropertyName = "from3_count")]
    public int from3_count { get; set; }

    [Newtonsoft.Json.JsonProperty(PropertyName = "to_type")]
    public int to_type { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "to_id")]
    public int to_id { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    public Item to {
      get {
        return Item.GetItem(to_id, (ItemType)to_type);
      }
    }

    /// <summary>
    /// Prices only the shortfall: needing 5 with 2 owned, at priceCurrency1 1.5 and buyForCurrency
    /// 1, gives 3 × 1.5 = 4.5, and owning enough gives 0. Any buyForCurrency other than 1 uses
    /// priceCurrency2.
    /// </summary>
    double CostOfOneFromItem(int neededCount, int ownedCount, double priceCurrency1, double priceCurrency2) {
      double ret = 0;
      if(neededCount > ownedCount) {
        if(buyForCurrency == 1) {//pengar som man kan byta wooden coins/gold coins
          ret = System.Math.Max(0, neededCount - ownedCount) * priceCurrency1;
        } else {//Riktiga pengar
          ret = System.Math.Max(0, neededCount - ownedCount) * priceCurrency2;
        }
      }
      return ret;
    }

    public double CostOfMissingItems() {
      double cost = 0;
      // A slot contributes only when its id is zero or more, and the resolved item must exist so
      // that its owned count and prices can be read.
      if(from1_id > -1) {
        var from = this.from1;
        cost += CostOfOneFromItem(this.from1_count, from.GetOwnedItemCount(), from.priceCurrency1, from.priceCurrency2);
      }
      if(from2_id > -1) {
        var from = this.from2;
        cost += CostOfOneFromItem(this.from2_count, from.GetOwnedItemCount(), from.priceCurrency1, from.priceCurrency2);
      }
      if(from3_id > -1) {
        var from = this.from3;
        cost += CostOfOneFromItem(this.from3_count, from.GetOwnedItemCount(), from.priceCurrency1, from.priceCurrency2);
      }
      return cost;
    }

    public bool IsAvailable(int maxUserOwnedMonsterLevel) {
      // A recipe is unlocked when availableFromLevel does not exceed the given level; for example,
      // availableFromLevel 5 with maxUserOwnedMonsterLevel 5 counts as available.
      return this.availableFromLevel <= maxUserOwnedMonsterLevel;
    }

    public static System.Collections.Generic.List<Recipe> GetAvailableRecipesFor(Item item) {
      var ret = new System.Collections.Generic.List<Recipe>();
      if(AllPersistentInfo.isInstanceLoaded == true && AllPersistentInfo.userDataStatus != default(AllPersistentInfo.UserDataStatus)) {
        foreach(var recipe in AllPersistentInfo.instance.allRecipes_list) {
          // Keeps recipes unlocked at the user's highest monster level whose output type and id
          // match item; the list is empty when the instance is not loaded.
          if(recipe.IsAvailable(AllPersistentInfo.instance.userInfo.maxMonsterLevel) && recipe.to_type == (int)item.itemType && recipe.to_id == item.id) {
            ret.Add(recipe);
          }
        }
      }
      return ret;
    }

    public override string ToString() {
      return this.id + "," + this.availableFromLevel + "," + this.sortingOrder + "," + this.buyForCurrency + "," + this.from1_id + "," + this.from2_id + "," + this.from3_id + "," + this.to_id;
    }
  }

}

/*
 * Defines catalogue items (ingredients, cookies and drinks) and the per-user owned-count records
 * that point at them. Static helpers pick one of three dictionaries in AllPersistentInfo.instance
 * by item type. The item, count and slot helpers return null or 0 until the instance is loaded and
 * userDataStatus is non-default, and AddToOwnedCount does nothing until then. Owned counts live in
 * a dictionary keyed by item id and in a parallel list, and AddToOwnedCount writes to both so that
 * count lookups and slot counting agree. Localized text comes from per-language dictionaries, with
 * a fallback to the first supported language.
 */
using System.Collections.Generic;

namespace PersistentDataStructures {

  /// <summary>
  /// Base for catalogue entries; each subclass fixes itemType, which selects the storage
  /// dictionaries that every static helper below uses.
  /// </summary>
  public abstract class Item : PersistentStorageEntity {
    protected Item() {

    }
    public override int id { get; set; }

    [Newtonsoft.Json.JsonIgnore]
    public string name {
      // Tries the current language first, then the key held in Item2 of the first
      // supportedLanguages entry. It returns empty when the instance is not loaded, when names is
      // null or when neither key exists, so a missing entry never yields null.
      get {
        string ret = null;
        if(AllPersistentInfo.isInstanceLoaded == true) {
          if(this.names == null) {
            return string.Empty;
          } else if(this.names.TryGetValue(AllPersistentInfo.instance.language, out ret)) {
            return ret;
          } else if(this.names.TryGetValue(TranslationLoader.supportedLanguages[0].Item2, out ret)) {
            return ret;
          }
        }
        return string.Empty;
      }
    }

    [Newtonsoft.Json.JsonIgnore]
    [IgnoreProperty]
    public abstract ItemType itemType { get; }

    [Newtonsoft.Json.JsonProperty(PropertyName = "names")]
    public Dictionary<string, string> names = new Dictionary<string, string>();

    [Newtonsoft.Json.JsonProperty(PropertyName = "descriptions")]
    public Dictionary<string, string> descriptions = new Dictionary<string, string>();

    [Newtonsoft.Json.JsonIgnore]
    public virtual string description {
      // Same lookup and fallback as name, but over descriptions; virtual so that cookies and
      // drinks can append generated text.
      get {
        string ret = null;
        if(AllPersistentInfo.isInstanceLoaded == true) {
          if(this.descriptions == null) {
            return string.Empty;
          } else if(this.descriptions.TryGetValue(AllPersistentInfo.instance.language, out ret)) {
            return ret;
          } else if(this.descriptions.TryGetValue(TranslationLoader.supportedLanguages[0].Item2, out ret)) {
            return ret;
          }
        }
        return string.Empty;
      }
    }

    [Newtonsoft.Json.JsonProperty(PropertyName = "icon")]
    public string icon { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "priceCurrency1")]
    public double priceCurrency1 { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "priceCurrency2")]
    public double priceCurrency2 { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "rarity")]
    public int rarity { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "availableFromLevel")]
    public int availableFromLevel { get; set; }

    /// <summary>
    /// Caches the built label; the format always yields at least "000_", so it is built on first
    /// read and never rebuilt, and later changes to id or names are not reflected.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    string _analyticsName;
    /// <summary>
    /// Max 40 tecken
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [IgnoreProperty]
    public string analyticsName {
      get {
        if(string.IsNullOrEmpty(_analyticsName)) {
          //000_Just_a_name
          string nameEn = string.Empty;
          // Only the "EN" entry is used, whatever the current language; a null names or a missing
          // key leaves the name part empty.
          if(this.names != null && !this.names.TryGetValue("EN", out nameEn)) {
            nameEn = string.Empty;
          }
          // {0:D3} pads the id to at least three digits, so id 7 gives "007_" followed by the name
          // with every regex match replaced by "_"; id 1234 keeps all four digits.
          _analyticsName = string.Format("{0:D3}_{1}", this.id, CustomRegex.analyticsNameRegex.Replace(nameEn, "_"));
          // Hard cap of 40 characters: a 45-character result keeps only its first 40, which may
          // cut the name mid-word.
          if(_analyticsName.Length > 40) {
            _analyticsName = _analyticsName.Substring(0, 40);
          }
        }
        return _analyticsName;
      }
    }

    /// <summary>
    /// Dispatches on the exact type argument, so only ItemIngredient, ItemCookie and ItemDrink
    /// resolve; Item itself or any other subclass falls through to null. Unlike the ItemType
    /// overload, it passes negative ids to the dictionary lookup as they are.
    /// </summary>
    public static T GetItem<T>(int id) where T : Item {
      if(AllPersistentInfo.isInstanceLoaded == true && AllPersistentInfo.userDataStatus != default(AllPersistentInfo.UserDataStatus)) {
        if(typeof(T) == typeof(ItemIngredient)) {
          ItemIngredient item;
          if(AllPersistentInfo.instance.allItemIngredients.TryGetValue(id, out item)) {
            return item as T;
          }
          return null;
        } else if(typeof(T) == typeof(ItemCookie)) {
          ItemCookie item;
          if(AllPersistentInfo.instance.allItemCookies.TryGetValue(id, out item)) {
            return item as T;
          }
          return null;
        } else if(typeof(T) == typeof(ItemDrink)) {
          ItemDrink item;
          if(AllPersistentInfo.instance.allItemDrinks.TryGetValue(id, out item)) {
            return item as T;
          }
          return null;
        }
      }
      return null;
    }

    /// <summary>
    /// Runtime-typed counterpart for places where the type is stored as data, as in Recipe; ids
    /// below zero return null without a lookup.
    /// </summary>
    public static Item GetItem(int id, ItemType itemType) {
      if(AllPersistentInfo.isInstanceLoaded == true && AllPersistentInfo.userDataStatus != default(AllPersistentInfo.UserDataStatus) && id > -1) {
        if(itemType == ItemType.Ingredient) {
          ItemIngredient itemI;
          if(AllPersistentInfo.instance.allItemIngredients.TryGetValue(id, out itemI)) {
            return itemI;
          }
          return null;
        } else if(itemType == ItemType.Cookie) {
          ItemCookie itemC;
          if(AllPersistentInfo.instance.allItemCookies.TryGetValue(id, out itemC)) {
            return itemC;
          }
          return null;
        } else if(itemType == ItemType.Drink) {
          ItemDrink itemD;
          if(AllPersistentInfo.instance.allItemDrinks.TryGetValue(id, out itemD)) {
            return itemD;
          }
          return null;
        }
      }
      return null;
    }

    public int GetOwnedItemCount() {
      return GetOwnedItemCount(this.id, this.itemType);
    }

    /// <summary>
    /// Returns 0 for an unloaded instance, a negative id, an unknown itemType or an item never
    /// owned; an existing entry can itself hold 0.
    /// </summary>
    public static int GetOwnedItemCount(int id, ItemType itemType) {
      if(AllPersistentInfo.isInstanceLoaded == true && AllPersistentInfo.userDataStatus != default(AllPersistentInfo.UserDataStatus) && id > -1) {
        if(itemType == ItemType.Ingredient) {
          OwnedItem<ItemIngredient> item;
          if(AllPersistentInfo.instance.userOwnedItemIngredients.TryGetValue(id, out item)) {
            return item.count;
          }
          return 0;
        } else if(itemType == ItemType.Cookie) {
          OwnedItem<ItemCookie> item;
          if(AllPersistentInfo.instance.userOwnedItemCookies.TryGetValue(id, out item)) {
            return item.count;
          }
          return 0;
        } else if(itemType == ItemType.Drink) {
          OwnedItem<ItemDrink> item;
          if(AllPersistentInfo.instance.userOwnedItemDrinks.TryGetValue(id, out item)) {
            return item.count;
          }
          return 0;
        }
      }
      return 0;
    }

    public void AddToOwnedCount(int howMuch) {
      AddToOwnedCount(this.id, this.itemType, howMuch);
    }

    /// <summary>
    /// Adds howMuch to the existing owned entry, or creates one that starts at howMuch. A negative
    /// howMuch lowers the count, and no lower bound is applied.
    /// </summary>
    public static void AddToOwnedCount(int id, ItemType itemType, int howMuch) {
      if(AllPersistentInfo.isInstanceLoaded == true && AllPersistentInfo.userDataStatus != default(AllPersistentInfo.UserDataStatus) && id > -1) {
        if(itemType == ItemType.Ingredient) {
          OwnedItem<ItemIngredient> item;
          if(AllPersistentInfo.instance.userOwnedItemIngredients.TryGetValue(id, out item)) {
            item.count += howMuch;
          } else {
            // A new entry must go into both the _list and the dictionary, because
            // GetUsedSlotsCount walks the list while count lookups use the dictionary. The
            // constructor also resolves baseItem through GetItem<T>.
            item = new OwnedItem<ItemIngredient>(id, howMuch);
            AllPersistentInfo.instance.userOwnedItemIngredients_list.Add(item);
            AllPersistentInfo.instance.userOwnedItemIngredients.Add(id, item);
          }
        }
        if(itemType == ItemType.Cookie) {
          OwnedItem<ItemCookie> item;
          if(AllPersistentInfo.instance.userOwnedItemCookies.TryGetValue(id, out item)) {
            item.count += howMuch;
          } else {
            item = new OwnedItem<ItemCookie>(id, howMuch);
            AllPersistentInfo.instance.userOwnedItemCookies_list.Add(item);
            AllPersistentInfo.instance.userOwnedItemCookies.Add(id, item);
          }
        }
        if(itemType == ItemType.Drink) {
          OwnedItem<ItemDrink> item;
          if(AllPersistentInfo.instance.userOwnedItemDrinks.TryGetValue(id, out item)) {
            item.count += howMuch;
          } else {
            item = new OwnedItem<ItemDrink>(id, howMuch);
            AllPersistentInfo.instance.userOwnedItemDrinks_list.Add(item);
            AllPersistentInfo.instance.userOwnedItemDrinks.Add(id, item);
          }
        }
      }
    }

    /// <summary>
    /// Counts owned entries with a positive count, not the total quantity: counts 3, 0 and 1 give
    /// 2. An entry that drops to 0 stays in the list but no longer uses a slot.
    /// </summary>
    public static int GetUsedSlotsCount(ItemType itemType) {
      if(AllPersistentInfo.isInstanceLoaded == true && AllPersistentInfo.userDataStatus != default(AllPersistentInfo.UserDataStatus)) {
        if(itemType == ItemType.Ingredient) {
          int sum = 0;
          foreach(var item in AllPersistentInfo.instance.userOwnedItemIngredients_list) {
            if(item.count > 0) {
              sum++;
            }
          }
          return sum;
        } else if(itemType == ItemType.Cookie) {
          int sum = 0;
          foreach(var item in AllPersistentInfo.instance.userOwnedItemCookies_list) {
            if(item.count > 0) {
              sum++;
            }
          }
          return sum;
        } else if(itemType == ItemType.Drink) {
          int sum = 0;
          foreach(var item in AllPersistentInfo.instance.userOwnedItemDrinks_list) {
            if(item.count > 0) {
              sum++;
            }
          }
          return sum;
        }
      }
      return 0;
    }

    /// <summary>
    /// Weighted pick of an item id of type T among items unlocked at maxUserOwnedMonsterLevel; any
    /// other T returns 1. It reads AllPersistentInfo.instance directly, so the instance must
    /// already be loaded.
    /// </summary>
    public static int GenerateRandomItemId<T>(int maxUserOwnedMonsterLevel) where T : Item {
      if(typeof(T) == typeof(ItemIngredient)) {
        return GenerateRandomItemId(maxUserOwnedMonsterLevel, AllPersistentInfo.instance.allItemIngredients_list);
      } else if(typeof(T) == typeof(ItemCookie)) {
        return GenerateRandomItemId(maxUserOwnedMonsterLevel, AllPersistentInfo.instance.allItemCookies_list);
      } else if(typeof(T) == typeof(ItemDrink)) {
        return GenerateRandomItemId(maxUserOwnedMonsterLevel, AllPersistentInfo.instance.allItemDrinks_list);
      }
      return 1;
    }

    /// <summary>
    /// Rarity works as a weight, and a larger value means more likely. With eligible rarities 5, 3
    /// and 2 the total is 10 and rand falls in 1..10: 1-5 picks the first item, 6-8 the second and
    /// 9-10 the third.
    /// </summary>
    static int GenerateRandomItemId<T>(int maxUserOwnedMonsterLevel, List<T> allItems_list) where T : Item {
      int totalRarity = 0;
      for(int i = 0; i < allItems_list.Count; i++) {
        if(allItems_list[i].availableFromLevel <= maxUserOwnedMonsterLevel) {
          totalRarity += allItems_list[i].rarity;
        }
      }
      int ret = 1;
      // Unity's integer Range excludes its maximum, so the +1 makes totalRarity reachable. With no
      // eligible items the total is 0, Range(1, 1) returns 1, nothing matches and the result stays
      // 1.
      int rand = UnityEngine.Random.Range(1, totalRarity + 1);
      int currentRarity = 0;
      for(int i = 0; i < allItems_list.Count; i++) {
        // Must use the same level filter as the first loop, so that the running sum covers exactly
        // the range rand was drawn from.
        if(allItems_list[i].availableFromLevel <= maxUserOwnedMonsterLevel) {
          currentRarity += allItems_list[i].rarity;
          if(rand <= currentRarity) {
            ret = allItems_list[i].id;
            break;
          }
        }
      }
      return ret;
    }

    public override string ToString() {
      // Comma-separated form in which prices use two decimals and the invariant culture, so 12.5
      // prints as "12.50" and 0.5 as "0.50" in any locale.
      return this.id + "," + this.priceCurrency1.ToString("#######0.00", System.Globalization.CultureInfo.InvariantCulture) + "," + this.priceCurrency2.ToString("#######0.00", System.Globalization.CultureInfo.InvariantCulture) + "," + this.rarity;
    }
  }

  public class ItemIngredient : Item {
    public ItemIngredient() {

    }

    public static string entityTypeName = "ItemIngredient";
    /// <summary>
    /// The setter discards its value, so entityType always reports the class constant, even after
    /// deserialization.
    /// </summary>
    public override string entityType { get { return entityTypeName; } set { } }

    public override ItemType itemType {
      get {
        return ItemType.Ingredient;
      }
    }
  }

  public class ItemCookie : Item, ICastableInFight {
    public ItemCookie() {

    }

    public static string entityTypeName = "ItemCookie";
    public override string entityType { get { return entityTypeName; } set { } }

    public override ItemType itemType {
      get {
        return ItemType.Cookie;
      }
    }

    [Newtonsoft.Json.JsonIgnore]
    public override string description {
      get {
        // Appends the castable summary from CastableDescription on its own line after any authored
        // description; with no authored text, only the generated summary is returned.
        return (string.IsNullOrEmpty(base.description) ? string.Empty : base.description + System.Environment.NewLine) + CastableDescription.GetDescription(this);
      }
    }

    [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
    public int type { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "action1_instant")]
    public FightAction action1_instant { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "action1_delayed")]
    public FightAction action1_delayed { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "action2_instant")]
    public FightAction action2_instant { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "action2_delayed")]
    public FightAction action2_delayed { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "isRanged")]
    public bool isRanged { get; set; }
  }

  public class ItemDrink : Item {
    public ItemDrink() {

    }

    public static string entityTypeName = "ItemDrink";
    public override string entityType { get { return entityTypeName; } set { } }

    public override ItemType itemType {
      get {
        return ItemType.Drink;
      }
    }

    [Newtonsoft.Json.JsonIgnore]
    public override string description {
      get {
        // A type of 3 selects the over-time description string and any other type selects the
        // one-time string, placed on a new line after any authored text.
        return (string.IsNullOrEmpty(base.description) ? string.Empty : base.description + System.Environment.NewLine) + ixreLia.UI.TranslationManager.instance.GetTranslationString(this.type == 3 ? "DRINK_TYPE_DESCRIPTION_OVER_TIME" : "DRINK_TYPE_DESCRIPTION_ONE_TIME");
      }
    }

    [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
    public int type { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "paramDouble")]
    public double paramDouble { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "paramInt")]
    public int paramInt { get; set; }
  }

  /// <summary>
  /// Links an owned count to a catalogue item by id; the item itself is resolved from
  /// AllPersistentInfo rather than serialized.
  /// </summary>
  public class OwnedItem<T> where T : Item {
    public OwnedItem() {

    }
    public OwnedItem(int iId, int count) {
      this.itemId = iId;
      this.count = count;
    }
    [Newtonsoft.Json.JsonIgnore]
    int _itemId;
    [Newtonsoft.Json.JsonProperty(PropertyName = "itemId")]
    public int itemId {
      get {
        return _itemId;
      }
      set {
        _itemId = value;
        // Resolved again on every set, including when deserialization assigns itemId; if the
        // catalogue is not loaded yet, this yields null.
        _baseItem = Item.GetItem<T>(_itemId);
      }
    }
    [Newtonsoft.Json.JsonProperty(PropertyName = "count")]
    public int count { get; set; }
    [Newtonsoft.Json.JsonIgnore]
    T _baseItem;
    [Newtonsoft.Json.JsonIgnore]
    public T baseItem {
      get {
        // Retries the lookup while the cached value is null, which covers entries created before
        // the catalogue was loaded.
        if(this._baseItem == null) {
          _baseItem = Item.GetItem<T>(_itemId);
        }

        return _baseItem;
      }
    }

    public override string ToString() {
      return this.itemId + "," + this.count;
    }
  }
}

/*
 * Describes a monster catalogue entry with its prices, generation chance, abilities and base
 * stats, each mapped to JSON by an explicit property name. It also provides a cached analytics
 * label and a comma-separated ToString.
 */
namespace PersistentDataStructures {

  public class Monster : PersistentStorageEntity {
    public Monster() {

    }

    public static readonly int MAX_AVAILABLE_LEVEL = 25;
    public static string entityTypeName = "Monster";
    /// <summary>
    /// The setter discards its value, so entityType always reports "Monster".
    /// </summary>
    public override string entityType { get { return entityTypeName; } set { } }

    public override int id { get; set; }

    [Newtonsoft.Json.JsonProperty(PropertyName = "type")]
    public int type { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
    public string name { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "priceCurrency1")]
    public int priceCurrency1 { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "priceCurrency2")]
    public int priceCurrency2 { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "chanceToGenerate")]
    public int chanceToGenerate { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "generateFromUserLevel")]
    public int generateFromUserLevel { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "ability1")]
    public int ability1 { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "ability2")]
    public int ability2 { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "ability3")]
    public int ability3 { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "health")]
    public int health { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "healthIncrease")]
    public int healthIncrease { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "baseAttack")]
    public int baseAttack { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "baseDefence")]
    public int baseDefence { get; set; }
    [Newtonsoft.Json.JsonProperty(PropertyName = "baseLuck")]
    public int baseLuck { get; set; }

    [Newtonsoft.Json.JsonIgnore]
    string _analyticsName;
    /// <summary>
    /// Max 40 tecken
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [IgnoreProperty]
    public string analyticsName {
      get {
        // Same label scheme as Item.analyticsName, but built from the plain name field: id 12
        // gives "012_" plus the name with regex matches replaced by "_", cut to 40 characters.
        // Because the result is never empty, it is built on first read and then kept.
        if(string.IsNullOrEmpty(_analyticsName)) {
          //000_Just_a_name
          _analyticsName = string.Format("{0:D3}_{1}", this.id, CustomRegex.analyticsNameRegex.Replace(this.name, "_"));
          if(_analyticsName.Length > 40) {
            _analyticsName = _analyticsName.Substring(0, 40);
          }
        }
        return _analyticsName;
      }
    }

    public override string ToString() {
      // Lists only the id, both prices and chanceToGenerate, not the stats.
      return id + "," + priceCurrency1 + "," + priceCurrency2 + "," + chanceToGenerate;
    }
  }

}

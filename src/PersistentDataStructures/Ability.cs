/*
 * Holds one ability record read from JSON under the listed property names: localized names, a type
 * code, cooldowns, a minimum level, four fight actions, a ranged flag and an icon. The name getter
 * reads the current language from AllPersistentInfo and falls back to the first supported
 * language. AvailableFromLevelAccordingToMonsterType raises the minimum level when the ability
 * type is a poor match for the monster type. The Has* checks classify the ability by scanning the
 * stat and magnitude of all four actions. analyticsName builds an id-prefixed label from the
 * English name and caches it.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PersistentDataStructures {
	public class Ability : PersistentStorageEntity, ICastableInFight {

		[JsonProperty(PropertyName = "names")]
		public Dictionary<string, string> names = new Dictionary<string, string> ();
		
		//For the API
		public static string entityTypeName = "Ability";
		/// <summary>
		/// Always reports the static type name, and the setter discards any value, so neither
		/// assignment nor deserialization can change it.
		/// </summary>
		public override string entityType {
			get { return entityTypeName; }
			set {}
		}
		
		[JsonProperty(PropertyName = "id")]
		public override int id { get; set; }
		[JsonIgnore]
		public string name {
			// Returns empty when persistent info is not loaded, when names is null, or when
			// neither the current language nor the Item2 key of the first supported language has
			// an entry.
			get {
				if(AllPersistentInfo.isInstanceLoaded == true){
					if (names == null) return string.Empty;
					string localizedName;
					if(names.TryGetValue(AllPersistentInfo.instance.language, out localizedName)){
						return localizedName;
					}
					if(names.TryGetValue(TranslationLoader.supportedLanguages[0].Item2, out localizedName)){
						return localizedName;
					}
				}
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Type code compared against 1, 2, 3 and 4 in AvailableFromLevelAccordingToMonsterType.
		/// </summary>
		[JsonProperty(PropertyName = "type")]
		public int type { get; set; }
		
		//Turns before this ability can be cast the first time in a fight
		[JsonProperty(PropertyName = "initCD")]
		public int initCD { get; set; }
		
		//Number of turns before this ability can be cast again
		[JsonProperty(PropertyName = "CD")]
		public int CD { get; set; }
		
		[JsonProperty(PropertyName = "availableFromLevel")]
		public int availableFromLevel { get; set; }

		/// <summary>
		/// Extra levels added to availableFromLevel when the ability type does not suit the monster
		/// type.
		/// </summary>
		private static readonly int LEVEL_PENALTY_MID = 2;
		private static readonly int LEVEL_PENALTY_HIGH = 5;

		/// <summary>
		/// Type 3, unknown type codes and monster types other than Electric, Fear and Toxic get no
		/// penalty. Each of those three monster types has one type with no penalty, one with +2 and
		/// one with +5. For example, with availableFromLevel 10: type 4 on Electric gives 15, type
		/// 2 on Fear gives 10, and type 1 on Toxic gives 12.
		/// </summary>
		public int AvailableFromLevelAccordingToMonsterType(TMonsterType monsterType){
			if(type == 3 ) {
				return availableFromLevel;
			}
			if(monsterType ==TMonsterType.Electric) {
				if(type == 1) {
					return availableFromLevel;
				}if(type == 2) {
					return availableFromLevel + LEVEL_PENALTY_MID;
				}if(type == 4) {
					return availableFromLevel + LEVEL_PENALTY_HIGH;
				}
			} else if(monsterType ==TMonsterType.Fear) {
				if(type == 1) {
					return availableFromLevel + LEVEL_PENALTY_HIGH;
				}if(type == 2) {
					return availableFromLevel;
				}if(type == 4) {
					return availableFromLevel + LEVEL_PENALTY_MID;
				}
			} else if(monsterType ==TMonsterType.Toxic) {
				if(type == 1) {
					return availableFromLevel + LEVEL_PENALTY_MID;
				}if(type == 2) {
					return availableFromLevel + LEVEL_PENALTY_HIGH;
				}if(type == 4) {
					return availableFromLevel ;
				}
			}
			return availableFromLevel ;
		}
		
		/// <summary>
		/// The setter discards values, and each read builds the text again through
		/// CastableDescription.
		/// </summary>
		public string description{
			set{}
			get{
				return CastableDescription.GetDescription(this);
			}	
		}
		
		[JsonProperty(PropertyName = "action1_instant")]
		public FightAction action1_instant {get;set;}
		
		[JsonProperty(PropertyName = "action1_delayed")]
		public FightAction action1_delayed{get;set;}
		
		[JsonProperty(PropertyName = "action2_instant")]
		public FightAction action2_instant{get;set;}
		
		[JsonProperty(PropertyName = "action2_delayed")]
		public FightAction action2_delayed{get;set;}

		[JsonProperty(PropertyName = "isRanged")]
		public bool isRanged {get;set;}

		[JsonProperty(PropertyName = "icon")]
		public string icon {get;set;}

		[JsonIgnore]
		[IgnoreProperty]
		public string analyticsName{
			// Built on the first read and cached, so later changes to id or names do not change it
			// once the cache is non-empty.
			get{
				if(string.IsNullOrEmpty(_analyticsName)){
					string tAnalyticsName = string.Empty;
					// When names is null the value stays empty. A failed TryGetValue sets the out
					// value to null, so it is reset to empty here.
					if(names!=null && !names.TryGetValue("EN",out tAnalyticsName)){
						tAnalyticsName = string.Empty;
					}
					// D3 pads the id to at least three digits, so id 7 gives the prefix "007_".
					// The regex replaces matches in the English name with underscores, and the
					// result is cut to 40 characters.
					_analyticsName = string.Format("{0:D3}_{1}",id,CustomRegex.analyticsNameRegex.Replace(tAnalyticsName,"_"));
					if(_analyticsName.Length > 40){
						_analyticsName = _analyticsName.Substring(0,40);
					}
				}
				return _analyticsName;
			}
		}
		
		[JsonIgnore]
		private string _analyticsName;

		/// <summary>
		/// Produces "id,name", with the name empty if persistent info is not loaded.
		/// </summary>
		public override string ToString ()
		{
			return string.Concat(id,",",name);
		}

		/// <summary>
		/// True when any of the four actions affects DEF, ATK, LCK or CLD, whatever its sign. All
		/// four actions are dereferenced, so none may be null.
		/// </summary>
		public bool HasBufDebuf(){
			return(action1_instant.stat=="DEF"
			          || action1_instant.stat=="ATK"
			          || action1_instant.stat=="LCK"
			          || action1_instant.stat=="CLD"
			          || action2_instant.stat=="DEF"
			          || action2_instant.stat=="ATK"
			          || action2_instant.stat=="LCK"
			          || action2_instant.stat=="CLD"
			          || action1_delayed.stat=="DEF"
			          || action1_delayed.stat=="ATK"
			          || action1_delayed.stat=="LCK"
			          || action1_delayed.stat=="CLD"
			          || action2_delayed.stat=="DEF"
			          || action2_delayed.stat=="ATK"
			          || action2_delayed.stat=="LCK"
			          || action2_delayed.stat=="CLD");	
        }

        /// <summary>
        /// A heal is an HP action with positive magnitude. An HP action with magnitude 0 counts as
        /// neither heal nor damage.
        /// </summary>
        public bool HasHeal()
        {
            return (action1_instant.stat == "HP" && action1_instant.magnitude > 0)
                      || (action2_instant.stat == "HP" && action2_instant.magnitude > 0)
                      || (action1_delayed.stat == "HP" && action1_delayed.magnitude > 0)
                      || (action2_delayed.stat == "HP" && action2_delayed.magnitude > 0);
        }

        public bool HasDamage()
        {
            return (action1_instant.stat == "HP" && action1_instant.magnitude < 0)
                      || (action2_instant.stat == "HP" && action2_instant.magnitude < 0)
                      || (action1_delayed.stat == "HP" && action1_delayed.magnitude < 0)
                      || (action2_delayed.stat == "HP" && action2_delayed.magnitude < 0);
        }
    }
}

/*
 * Defines the records the game saves as JSON: monsters a user owns or has discovered, map places
 * and what they contain, and store offers with their goods. Monster records look up their static
 * Monster definition in AllPersistentInfo.instance.allMonsters by id. They do this either when the
 * id is set or on first read, but only once user data is available. Owned-monster health is kept
 * in a CheckedDouble, which returns the stored value only while its hash still matches, and
 * otherwise sends an analytics event and yields zero. Places build a text id from their
 * coordinates, and that id feeds the Jenkins hash behind both geofence ids and the weekly choice
 * of what a point of interest holds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using UnityEngine;
using System.Globalization;
using SmartLocalization;


namespace PersistentDataStructures {
	/// <summary>
	/// One monster the user owns. The constructor gives abilities -1 and every stat zero until
	/// deserialization or a caller fills them.
	/// </summary>
	public class OwnedMonster : UserStorageEntity {
		[JsonIgnore]
		int _monsterId;
		[JsonIgnore]
		Monster _baseMonster = null;
		[JsonIgnore]
		string _displayName = string.Empty;
		[JsonIgnore]
		MemorySecurity.CheckedDouble _currentHealth = new MemorySecurity.CheckedDouble(2);
		[JsonIgnore]
		DateTime _currentHealthSetTime = DateTime.UtcNow.AddDays(-1);

		public OwnedMonster() {
			ability1 = -1;
			ability2 = -1;
			ability3 = -1;
			attack = 0;
			defence = 0;
			luck = 0;
			experience = 0;
			currentHealth = 0;
			companionId = -1;
		}

		public OwnedMonster(string deviceId) : this() {
			this.deviceId = deviceId;
		}

		public override string entityType {
			get {
				// The storage key is built from the monster id padded to four digits, so id 7
				// gives OwnedMonster0007. The setter discards assignments, so the key always
				// follows monsterId.
				return "OwnedMonster" + _monsterId.ToString("D4");
			}
			set {

			}
		}




		//to serialize/deserialize
		[JsonProperty(PropertyName = "monsterId")]
		public int monsterId {
			get {
				return _monsterId;
			}
			set {
				_monsterId = value;
				// The base definition is looked up here only once user data is available;
				// otherwise baseMonster fills it in on first read.
				if ( AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.NotAvailable )
					_baseMonster = AllPersistentInfo.instance.allMonsters[_monsterId];
			}
		}
		[JsonIgnore]
		public string mGUID { get; set; }
		[JsonProperty(PropertyName = "displayName")]
		public string displayName {
			get {
				string dn = _displayName;
				// An unset name falls back to the localized NEW_MONSTER_NAME text formatted with
				// the base monster's name. The field itself stays empty, so ToString still shows
				// the raw stored value.
				if ( string.IsNullOrEmpty( dn ) && baseMonster != null )
					dn = ixreLia.UI.TranslationManager.instance.GetTranslationStringFormated( "NEW_MONSTER_NAME", baseMonster.name );
				return dn;
			}
			set {
				_displayName = value;
			}
		}
		[JsonProperty(PropertyName = "ability1")]
		public int ability1 {
			get;
			set;
		}
		[JsonProperty(PropertyName = "ability2")]
		public int ability2 {
			get;
			set;
		}
		[JsonProperty(PropertyName = "ability3")]
		public int ability3 {
			get;
			set;
		}
		[JsonProperty(PropertyName = "attack")]
		public int attack {
			get;
			set;
		}
		[JsonProperty(PropertyName = "defence")]
		public int defence {
			get;
			set;
		}
		[JsonProperty(PropertyName = "luck")]
		public int luck {
			get;
			set;
		}
		[JsonProperty(PropertyName = "experience")]
		public int experience {
			get;
			set;
		}
		[JsonProperty(PropertyName = "currentHealth")]
		public double currentHealth {
			get {
				// Reads through the hash check, so a mismatch yields 0 instead of the stored
				// number.
				return _currentHealth.Get();
			}
			set {
				_currentHealth.Set(value);
			}
		}
		[JsonProperty(PropertyName = "companionId")]
		public int companionId {
			get {
				// The getter returns -1 whatever is assigned, and the setter keeps nothing.
				return -1;
			}
			set {

			}
		}
		[JsonProperty(PropertyName = "currentHealthSetTime")]
		public DateTime currentHealthSetTime {
			get {
				return _currentHealthSetTime;
			}
			set {
				// Local times are converted to UTC first so the comparison matches DateTime.UtcNow
				// stamps. A value is kept only if it is later than the one already held.
				if ( value.Kind == DateTimeKind.Local ) value = value.ToUniversalTime();
				if ( _currentHealthSetTime < value )
					_currentHealthSetTime = value;
			}
		}

		/// <summary>
		/// Adds health for the seconds since currentHealthSetTime at restoreHealthPerSecond,
		/// clamped to 0..maxHealth, then stamps the current UTC time. It returns false and changes
		/// nothing when health is already at or above maximum. Otherwise it returns true even when
		/// the gain is zero. With SendToBackend set, the new health and time are passed to
		/// UpdateUserOwnedMonster.
		/// </summary>
		public bool HealthRegen(bool SendToBackend = false)
		{

			if (currentHealth < maxHealth)
			{
				DateTime currentTime = DateTime.UtcNow;
				var timeDiff = (float)(currentTime - currentHealthSetTime).TotalSeconds;
				//если используется напиток на восстановление здоровья
				if( ( AllPersistentInfo.instance.userInfo.activeDrinkId == 11 || AllPersistentInfo.instance.userInfo.activeDrinkId == 12 ) &&
					( AllPersistentInfo.instance.userInfo.activeDrinkTimestamp - TimeDelta.timeDelta > currentHealthSetTime.Ticks ) ) {
					// Reached when the active drink is one of the two ids checked above and its
					// end time, the stored tick timestamp minus TimeDelta.timeDelta, lies after
					// the last health stamp. In that case drink.paramDouble multiplies the regen
					// rate.
					var drink = Item.GetItem<ItemDrink>(AllPersistentInfo.instance.userInfo.activeDrinkId);
					//если напиток действует еще, применяем его действие ко всему интервалу
					if( AllPersistentInfo.instance.userInfo.activeDrinkTimestamp - TimeDelta.timeDelta > currentTime.Ticks )
						currentHealth = Math.Max( 0, Math.Min( maxHealth, currentHealth + Mathf.Max( 0, AllPersistentInfo.instance.restoreHealthPerSecond * (float)drink.paramDouble * timeDiff ) ) );
					else {//если напиток действовал только часть интервала регена
						//высчитываем секунды действия бафа
						var bonusTimeDiff = (float)(new DateTime(AllPersistentInfo.instance.userInfo.activeDrinkTimestamp - TimeDelta.timeDelta, DateTimeKind.Utc) - currentHealthSetTime).TotalSeconds;
						// Worked example: 100 seconds have passed and the drink ended 30 seconds
						// after the last stamp. The gain is rate × paramDouble × 30 plus rate ×
						// 70, clamped to 0..maxHealth as before.
						currentHealth = Math.Max( 0, Math.Min( maxHealth, currentHealth + Mathf.Max( 0, AllPersistentInfo.instance.restoreHealthPerSecond * (float)drink.paramDouble * bonusTimeDiff + AllPersistentInfo.instance.restoreHealthPerSecond * ( timeDiff - bonusTimeDiff ) ) ) );
					}
				} else
					currentHealth = Math.Max( 0, Math.Min(maxHealth, currentHealth + Mathf.Max(0, AllPersistentInfo.instance.restoreHealthPerSecond * timeDiff ) ) );
				// Stamping now makes the next call count time only from this point. The setter
				// accepts the stamp because it is later than the old one.
				currentHealthSetTime = currentTime;
				if (SendToBackend)
				{		
					AllPersistentInfo.instance.UpdateUserOwnedMonster(	monsterId,
																		currenthealth : (float?)currentHealth,
																		currenthealthsettime : currentHealthSetTime);
				}
				return true;
			}
			return false;
		}

		[JsonIgnore]
		public bool isTired {
			get {
				// True at or below a quarter of maximum health, e.g. 25 or less when maxHealth is
				// 100.
				return currentHealth <= (maxHealth * 0.25f);
			}
		}

		[JsonIgnore]
		[IgnoreProperty]
		public Monster baseMonster {
			get {
				// Fills the definition for records whose id was set before user data became
				// available. It stays null while the status is NotAvailable.
				if ( _baseMonster == null && AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.NotAvailable )
					_baseMonster = AllPersistentInfo.instance.allMonsters[_monsterId];
				return _baseMonster;
			}
		}

		[JsonIgnore]
		[IgnoreProperty]
		public int level {
			get {
				return GetLevelFromXp( experience );
			}
		}

		[JsonIgnore]
		[IgnoreProperty]
		public int ability1FinalId {
			get {
				// The monster's own ability wins when positive. Both 0 and the constructor's -1
				// count as unset, falling back to the base monster's ability and finally to -1.
				if( ability1 > 0 ) {
					return ability1;
				}
				if( baseMonster.ability1 > 0 ) {
					return baseMonster.ability1;
				}
				return -1;
			}
		}

		[JsonIgnore]
		[IgnoreProperty]
		public int ability2FinalId {
			get {
				// Same fallback rule as ability1FinalId, for the second slot.
				if( ability2 > 0 ) {
					return ability2;
				}
				if( baseMonster.ability2 > 0 ) {
					return baseMonster.ability2;
				}
				return -1;
			}
		}

		[JsonIgnore]
		[IgnoreProperty]
		public int ability3FinalId {
			get {
				// Same fallback rule as ability1FinalId, for the third slot.
				if( ability3 > 0 ) {
					return ability3;
				}
				if( baseMonster.ability3 > 0 ) {
					return baseMonster.ability3;
				}
				return -1;
			}
		}

		[JsonIgnore]
		public int maxHealth {
			get {
				// Level 1 has the base health, and each further level adds healthIncrease; e.g.
				// health 50, increase 5 and level 4 give 65.
				return ( baseMonster.health + ( level - 1 ) * baseMonster.healthIncrease );
			}
		}

		#region Game logic

		public static int GetNeededXPAtLevel( int level ) {
			// Experience needed to reach a level is floor(100 × (level − 1)^2.2). Level 1 needs 0,
			// level 2 needs 100 and level 3 needs 459.
			return (int)Math.Floor(Mathf.Pow( level - 1, 2.2f ) * 100f);
		}

		public static int GetLevelFromXp( int xp ) {
			// Inverse of GetNeededXPAtLevel, using an exponent close to 1/2.2. Floating-point
			// rounding can land just below a boundary: 459 xp gives about 1.999, hence level 2
			// instead of 3.
			return (int)Math.Floor(Math.Pow( xp / 100f, 0.45454543828964233 )) + 1;
		}

		public static OwnedMonster GetRandomStatsOwnedMonster( int needMonsterId, int needLevel, string needName ) {
			var ownedMonster = new OwnedMonster();
			ownedMonster.monsterId = needMonsterId;
			ownedMonster.displayName = needName;
			// The extra 10 xp lifts the total past that rounding edge. For needLevel 3 this gives
			// 469 xp, which GetLevelFromXp maps back to level 3.
			ownedMonster.experience = GetNeededXPAtLevel( needLevel ) + 10;
			for( int i = 0; i < needLevel; ++i ) {
				// The integer Range excludes its upper bound. Each of the needLevel points
				// therefore goes to attack, defence or luck with equal odds.
				var rand = UnityEngine.Random.Range(0, 3);
				if(rand == 0)
					ownedMonster.attack++;
				else if(rand == 1)
					ownedMonster.defence++;
				else if(rand == 2)
					ownedMonster.luck++;
			}
			return ownedMonster;
		}

		#endregion

		public override string ToString() {
			return monsterId+","+_displayName+","+experience;
		}
	}

	/// <summary>
	/// Holds only the id of a monster the user has seen, and resolves its definition the same way
	/// OwnedMonster does.
	/// </summary>
	public class DiscoveredMonster {
		[JsonIgnore]
		int _monsterId;
		[JsonIgnore]
		Monster _baseMonster = null;

		public DiscoveredMonster() {
		}

		public DiscoveredMonster( int mId ) {
			monsterId = mId;
		}

		#region Serialized Properties

		//to serialize/deserialize
		[JsonProperty(PropertyName = "monsterId")]
		public int monsterId {
			get {
				return _monsterId;
			}
			set {
				_monsterId = value;
				if ( AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.NotAvailable )
					_baseMonster = AllPersistentInfo.instance.allMonsters[_monsterId];
			}
		}

		#endregion

		#region Non-serialized Properties

		[JsonIgnore]
		public Monster baseMonster {
			get {
				if ( _baseMonster == null && AllPersistentInfo.userDataStatus != AllPersistentInfo.UserDataStatus.NotAvailable )
					_baseMonster = AllPersistentInfo.instance.allMonsters[_monsterId];
				return _baseMonster;
			}
		}

		#endregion

		public override string ToString() {
			return monsterId.ToString();
		}
	}




	public class Place {
		public Place() {
			lon = 0.0;
			lat = 0.0;
		}

		public Place( double lon, double lat ) {
			this.lon = lon;
			this.lat = lat;
		}

		#region non-serializable properties
		[JsonIgnore]
		public string id {
			get {
				// Latitude comes first, then longitude, each with ten decimals in invariant
				// culture so the id does not change with device locale. For example, lat 54.5 and
				// lon 25.25 give 54.5000000000;25.2500000000. Geofence ids and the weekly contents
				// are both hashed from this string.
				return lat.ToString( "####0.0000000000", CultureInfo.InvariantCulture ) + ";" + lon.ToString( "####0.0000000000", CultureInfo.InvariantCulture );
			}
		}
		#endregion

		#region serializable properties
		[JsonProperty(PropertyName = "lat")]
		public double lat {
			get;
			set;
		}

		[JsonProperty(PropertyName = "lon")]
		public double lon {
			get;
			set;
		}

		#endregion

		public override string ToString() {
			return id + "; " + lon + "; " + lat;
		}

		public bool IsSamePlace( Place otherPlace ) {
			// Uses exact double equality, so coordinates that differ in any digit count as
			// different places.
			return object.ReferenceEquals( this, otherPlace ) || 
					( lon == otherPlace.lon && lat == otherPlace.lat );
		}

		public static PlaceObjectType GetPlaceObjectTypeForId(int placeObjectId) {
			// Ids from 10000 up are treasure chests. Everything below, negatives included, is
			// treated as a monster; e.g. 10003 is a chest.
			if( placeObjectId >= 0 && placeObjectId < 10000 ) {
				return PlaceObjectType.Monster;
			} else if( placeObjectId >= 10000 ) {
				return PlaceObjectType.TreasureChest;
			} else {
				return PlaceObjectType.Monster;
			}
		}

		public static int GetPlaceObjectIdWithinTypeRangeForId(int placeObjectId) {
			if( placeObjectId >= 0 && placeObjectId < 10000 ) {
				return placeObjectId;
			} else if( placeObjectId >= 10000 ) {
				// Strips the chest offset, so 10003 becomes chest 3. Monster ids pass through
				// unchanged.
				return placeObjectId - 10000;
			} else {
				return placeObjectId;
			}
		}

		public static int GetPlaceObjectIdForTypeAndIdWithinTypeRange(PlaceObjectType placeObjectType, int placeObjectIdWithinTypeRange) {
			// Builds a combined id by adding the enum member's underlying integer value to the id
			// within that type.
			return placeObjectIdWithinTypeRange + (int)placeObjectType;
		}

		public virtual string GeofencingPlaceId() {			
			// Takes the hash modulo 10000, padded to four digits, behind a leading 0; a hash
			// ending in 6789 gives 06789. GeneratedPlace and POIPlace replace only the leading
			// digit.
			long nameHashed = JenkinsOneAtATime.Hash(id);
			return "0"+(nameHashed % 10000L).ToString("D4");
		}
	}

	public class GeneratedPlace : Place, IPlaceContent {
		public GeneratedPlace( double lon, double lat, int id ) : base( lon, lat ) {
			placeObjectId = id;
		}

		/// <summary>
		/// Set once on the first read of placeObjectLevel and serialized, so the place keeps the
		/// same offset after a reload.
		/// </summary>
		[JsonProperty(PropertyName = "_levelModifier")]
		protected int? _levelModifier = null;

		[JsonProperty(PropertyName = "placeObjectId")]
		public int placeObjectId {
			get;
			set;
		}

		/// <summary>
		/// Write-only alias so JSON carrying monsterId still fills placeObjectId.
		/// </summary>
		[JsonProperty(PropertyName = "monsterId")]
		public int monsterId { set { placeObjectId = value; } }

		[JsonIgnore]
		public int placeObjectLevel {
			get {
				// Range(0, 2) yields 0 or 1, so the place sits at the current user monster's level
				// or one level above.
				if(_levelModifier == null) _levelModifier = UnityEngine.Random.Range(0, 2);
				return AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].level + (int)_levelModifier;
			}
			set { }
		}

		public int conversationIdBeforeFight {
			get;
			set;
		}

		public InteractionType interactionType {
			get;
			set;
		}

		public override string GeofencingPlaceId() {
			long nameHashed = JenkinsOneAtATime.Hash(id);
			// Uses the first digit of GENERATED_GEOFENCE_STARTING_ID as the prefix before the four
			// hash digits.
			return GeofenceManager.instance.GENERATED_GEOFENCE_STARTING_ID.ToString().Substring(0,1)+(nameHashed % 10000L).ToString("D4");
		}
	}

	public class POIPlace : Place, IPlaceContent {

		public POIPlace() {
		}

		[JsonProperty(PropertyName = "type")]
		public POIType type {
			get;
			set;
		}

		[JsonProperty(PropertyName = "description")]
		public string description {
			get;
			set;
		}

		[JsonIgnore]
		public string descriptionEn {
			get;
			set;
		}

		[JsonIgnore]
		public string descriptionLt {
			get;
			set;
		}

		[JsonIgnore]
		public int placeObjectId {
			get {
				// A stored id of 0 or more wins. The default -1 makes the contents come from the
				// weekly hash instead, so they can change from week to week.
				if(_placeObjectId > -1) {
					return _placeObjectId;
				} else {
					return SemiPersistentPlaceObjectId();
				}
			}
			set { }
		}

		[JsonProperty(PropertyName = "_placeObjectId")]
		public int _placeObjectId = -1;

		[JsonIgnore]
		public int placeObjectLevel {
			get {
				// A monster place uses the larger of the monster's generateFromUserLevel and the
				// current user monster's level. Any other content is level 1.
				if( GetPlaceObjectTypeForId(placeObjectId) == PlaceObjectType.Monster ) {
					return Mathf.Max(
						AllPersistentInfo.instance.allMonsters[placeObjectId].generateFromUserLevel,
						AllPersistentInfo.instance.userOwnedMonsters_list[AllPersistentInfo.instance.currentUserMonster].level );
				} else {
					return 1;
				}
			}
			set { }
		}

		public int conversationIdBeforeFight {
			get;
			set;
		}

		public InteractionType interactionType {
			get;
			set;
		}

		public override String ToString() {
			return id + "; " + lon + "; " + lat + "; " + type + "; " + descriptionEn;
		}

		/// <summary>
		/// Picks this place's contents per place and calendar week, so the same id, year and week
		/// always give the same result. A hash of the id plus a four-digit year and two-digit week
		/// is scaled into 0..totalChance, the sum of the monster and chest map chances. The lower
		/// band chooses a monster weighted by chanceToGenerate, and the band after it a treasure
		/// chest.
		/// </summary>
		public int SemiPersistentPlaceObjectId() {
			int idToReturn = 1;

			CalendarWeekRule firstWeekRule = CalendarWeekRule.FirstFourDayWeek;
			DayOfWeek firstDayOfWeek = DayOfWeek.Monday;

			Calendar myCal = CultureInfo.CurrentCulture.Calendar;

			// Week numbers come from the current culture's calendar on local time, with weeks
			// starting Monday and the first-four-day-week rule.
			int currentWeek = myCal.GetWeekOfYear(DateTime.Now, firstWeekRule, firstDayOfWeek);


			//Total chances from settings
			int totalChance = 0;
			totalChance += AllPersistentInfo.instance.chanceToGenerateMonsterInMap;
			totalChance += AllPersistentInfo.instance.chanceToGenerateTreasureChestInMap;

			// Dividing by uint.MaxValue turns the hash into a share of totalChance. With chances
			// 70 and 30 (total 100), a hash at about 0.427 of the range gives 42.7.
			double hashedPlaceIdWeeklyCut = ((double)(JenkinsOneAtATime.Hash(id+String.Format("{0:0000}{1:00}", DateTime.Now.Year, currentWeek))) * (double)totalChance / (double)uint.MaxValue);


			int hashedPlaceIdWeeklyCutRange = 1 + (int)hashedPlaceIdWeeklyCut;


			// Moved into 1..totalChance so it can be compared with cumulative chances; 42.7
			// becomes 43.
			hashedPlaceIdWeeklyCutRange = Mathf.Clamp(hashedPlaceIdWeeklyCutRange, 1, totalChance); //ensure the numbnber is within the bounds


			//To which range this result belongs is chance dependent
			int monsterChance = 0;
			monsterChance += AllPersistentInfo.instance.chanceToGenerateMonsterInMap;
			if(hashedPlaceIdWeeklyCutRange <= monsterChance) {
				int monsterRandomChance = 0;
				for(int i = 0; i < AllPersistentInfo.instance.allMonsters_list.Count; i++) {
					monsterRandomChance += AllPersistentInfo.instance.allMonsters_list[i].chanceToGenerate;
				}

				// Rescales the cut's position within the monster band to the summed monster
				// weights. The subtracted term is zero here, because monsterChance still equals
				// the monster map chance. With weights 10, 20 and 30 (sum 60) and a band of 70,
				// the cut 42.7 gives 1 + 60 × 0.61, truncated to 37.
				int monterHashedPlaceIdWeeklyCutRange = (int)(1 + ((double)monsterRandomChance * ((hashedPlaceIdWeeklyCut - (monsterChance - AllPersistentInfo.instance.chanceToGenerateMonsterInMap)) / (double)(AllPersistentInfo.instance.chanceToGenerateMonsterInMap))));

				monterHashedPlaceIdWeeklyCutRange = Mathf.Clamp(monterHashedPlaceIdWeeklyCutRange, 1, monsterRandomChance); //ensure the numbnber is within the bounds

				int randomTotalCounter = 0;
				for(int i = 0; i < AllPersistentInfo.instance.allMonsters_list.Count; i++) {
					randomTotalCounter += AllPersistentInfo.instance.allMonsters_list[i].chanceToGenerate;
					// With cumulative weights 10, 30 and 60, the value 37 first fits under 60, so
					// the third monster's id is returned.
					if(monterHashedPlaceIdWeeklyCutRange <= randomTotalCounter) {
						idToReturn = AllPersistentInfo.instance.allMonsters_list[i].id;
						return idToReturn;
					}
				}
			}
			// Also reached when the monster walk finds no match. The cut then still lies inside
			// this wider band, so a chest is returned.
			monsterChance += AllPersistentInfo.instance.chanceToGenerateTreasureChestInMap;
			// With the example chances, cuts 71 to 100 land here and yield treasure chest 1.
			if(hashedPlaceIdWeeklyCutRange <= monsterChance) {
				idToReturn = GetPlaceObjectIdForTypeAndIdWithinTypeRange( PlaceObjectType.TreasureChest, 1 );

				return idToReturn;
			}
			return idToReturn;
		}

		public override string GeofencingPlaceId() {
			return GeofencingPlaceId(false);
		}

		/// <summary>
		/// Gets the geofencing place identifier.
		/// </summary>
		/// <returns>The geofencing place identifier.</returns>
		/// <param name="isChallenge">If set to <c>true</c> is challenge.</param>
		public string GeofencingPlaceId(bool isChallenge) {
			long nameHashed = JenkinsOneAtATime.Hash(id);
			if(isChallenge) {
				// Challenge and ordinary POI geofences differ only in the leading digit, which is
				// taken from their GeofenceManager starting ids.
				return GeofenceManager.instance.CHALLENGE_GEOFENCE_STARTING_ID.ToString().Substring(0,1)+(nameHashed % 10000L).ToString("D4");
			} else {
				return GeofenceManager.instance.POI_GEOFENCE_STARTING_ID.ToString().Substring(0,1)+(nameHashed % 10000L).ToString("D4");
			}
		}
	}
}


namespace MemorySecurity {
	/// <summary>
	/// Integer form of the hash-checked value.
	/// </summary>
	public sealed class CheckedInt : Checked<int> {
		public CheckedInt(int variableType, int value = 0) : base(variableType, value) {
		}

		protected override uint GetHashCode(int originalValue) {
			// The hash input is the value plus both per-instance offsets, as text, so equal values
			// in different instances hash differently.
			return PersistentDataStructures.JenkinsOneAtATime.Hash((originalValue + obfuscator1 + obfuscator2).ToString());
		}
	}

    public sealed class CheckedDouble : Checked<double> {
		public CheckedDouble(int variableType, double value = 0) : base(variableType, value) {
		}

		protected override uint GetHashCode(double originalValue) {
			return PersistentDataStructures.JenkinsOneAtATime.Hash((originalValue + obfuscator1 + obfuscator2).ToString());
		}
    }

	/// <summary>
	/// Keeps a value together with a Jenkins hash of it. Only Set writes both, and Get returns the
	/// value only when a fresh hash matches the stored one.
	/// </summary>
	public abstract class Checked<T> where T : struct {
		protected abstract uint GetHashCode(T originalValue);

		protected int obfuscator1;
		protected int obfuscator2;

        private int variableType;
        private uint _hashValue;
		private T _value;
        private static System.Random rnd = new System.Random();

        protected Checked(int variableType, T value) {
			// Next(1, 71) gives 1..70. The offsets stay fixed for the life of the instance and are
			// used by both Set and Get, so their hashes stay comparable.
			obfuscator1 = rnd.Next(1, 71);
			obfuscator2 = rnd.Next(1, 71);
            this.variableType = variableType;
            Set(value);
        }

        public T Get() {
			if (GetHashCode(_value) == _hashValue) {
                return _value;
            }
            // On a mismatch it sends an analytics design event named Check:Mem: plus the
            // VariableType name of the constructor code, and returns default(T), which is zero for
            // numbers. The stored value is left as it is, so every later Get sends the event
            // again.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Check:Mem:" + ((VariableType)variableType).ToString());
            return default(T);
        }

        public void Set(T value) {
            _hashValue = GetHashCode(value);
            _value = value;
        }
	}
}

namespace PersistentDataStructures {
	/// <summary>
	/// A titled list of store offers, with captions keyed by language code.
	/// </summary>
	public class StoreOffersList {
		[JsonProperty(PropertyName = "offersListType")]
		public int offersListType;

		[JsonProperty(PropertyName = "captions")]
		public Dictionary<string, string> captions;

		[JsonProperty(PropertyName = "items")]
		public List<StoreOffer> items;

        public StoreOffersList() {

        }

        /// <summary>
        /// Copies the type and the captions reference, so both lists share one dictionary. Items
        /// stay null for the caller to fill.
        /// </summary>
        public StoreOffersList(StoreOffersList takeBasicParamsFrom) {
            offersListType = takeBasicParamsFrom.offersListType;
            captions = takeBasicParamsFrom.captions;
        }

		[JsonIgnore]
		public string caption {
			get {
				string capt;
				// Returns the caption in the current language, falling back to the code of the
				// first supported language. It is empty when data is not loaded, captions is null
				// or neither key exists.
				if(AllPersistentInfo.isInstanceLoaded == true) {
					if(captions == null) return string.Empty;

					if(captions.TryGetValue(AllPersistentInfo.instance.language, out capt)) {
						return capt;
					} else if(captions.TryGetValue(TranslationLoader.supportedLanguages[0].Item2, out capt)) {
						return capt;
					}
				}
				return string.Empty;
			}
		}
	}

	public class StoreOffer {
		[JsonProperty(PropertyName = "id")]
		public int id;

		[JsonProperty(PropertyName = "analyticsName")]
		public string analyticsName;

		[JsonProperty(PropertyName = "icon")]
		public string icon;

		[JsonProperty(PropertyName = "backgroundColor")]
		public int backgroundColor;

		[JsonProperty(PropertyName = "cornerTexts")]
		public Dictionary<string, string> cornerTexts;

		[JsonProperty(PropertyName = "stickerTexts")]
		public Dictionary<string, string> stickerTexts;

		[JsonProperty(PropertyName = "maxPurchases")]
		public int maxPurchases;

		[JsonIgnore]
        public StoreGoodsBase getStoreGoods;

		[JsonIgnore]
        public StoreGoodsBase forStoreGoods;

		public StoreOffer() {
		}

		[JsonIgnore]
		public string cornerText {
			get {
				string capt;
				if(AllPersistentInfo.isInstanceLoaded == true) {
					if(cornerTexts == null) return string.Empty;

					// Same language lookup and fallback as StoreOffersList.caption.
					if(cornerTexts.TryGetValue(AllPersistentInfo.instance.language, out capt)) {
						return capt;
					} else if(cornerTexts.TryGetValue(TranslationLoader.supportedLanguages[0].Item2, out capt)) {
						return capt;
					}
				}
				return string.Empty;
			}
		}

		[JsonIgnore]
		public string stickerText {
			get {
				string capt;
				if(AllPersistentInfo.isInstanceLoaded == true) {
					if(stickerTexts == null) return string.Empty;

					// Same language lookup and fallback as StoreOffersList.caption.
					if(stickerTexts.TryGetValue(AllPersistentInfo.instance.language, out capt)) {
						return capt;
					} else if(stickerTexts.TryGetValue(TranslationLoader.supportedLanguages[0].Item2, out capt)) {
						return capt;
					}
				}
				return string.Empty;
			}
		}

        /// <summary>
        /// Goods are written as a string that carries type information, so a subclass such as
        /// StoreGoodsIAP comes back as that subclass. Json.NET reaches this private property
        /// through its JsonProperty attribute.
        /// </summary>
        [JsonProperty(PropertyName = "getStoreGoods")]
        private string _getStoreGoods {
            get {
                return SerializationHelper.SerializeObjectWithType(getStoreGoods);
            }
            set {
                getStoreGoods = SerializationHelper.DeserializeObjectWithType<StoreGoodsBase>(value);
            }
        }

        [JsonProperty(PropertyName = "forStoreGoods")]
        private string _forStoreGoods {
            get {
                return SerializationHelper.SerializeObjectWithType(forStoreGoods);
            }
            set {
                forStoreGoods = SerializationHelper.DeserializeObjectWithType<StoreGoodsBase>(value);
            }
        }
	}

	public class StoreGoodsBase {
        public StoreGoodsBase() {

        }

		[JsonProperty(PropertyName = "amount")]
		public virtual int amount {
			get;
			set;
		}

		[JsonIgnore]
		public virtual string caption {
			get { return string.Empty; }
		}
	}

	public class StoreGoodsCurrency1 : StoreGoodsBase {
        public StoreGoodsCurrency1() {

        }

		public override string caption {
			get {
				// The amount is appended to the $s$ token, and the text is passed through
				// adjustTranslationString.
				return ixreLia.UI.TranslationManager.instance.adjustTranslationString("$s$"+String.Format("{0}", amount));

			}
		}
	}

	public class StoreGoodsCurrency2 : StoreGoodsBase {
        public StoreGoodsCurrency2() {

        }

		public override string caption {
			get {
				return ixreLia.UI.TranslationManager.instance.adjustTranslationString("$h$"+String.Format("{0}", amount));
			}
		}
	}

	public class StoreGoodsMonsterSlot : StoreGoodsBase {
        public StoreGoodsMonsterSlot() {

        }

		public override string caption {
			get {
				return ixreLia.UI.TranslationManager.instance.GetTranslationStringFormated("BUY_MONSTER_SLOT_COUNT", amount);
			}
		}
	}

	public class StoreGoodsIAP : StoreGoodsBase {
        public StoreGoodsIAP() {

        }

		[JsonProperty(PropertyName = "productId")]
		public string productId {
			get;
			set;
		}

		[JsonProperty(PropertyName = "basePriceUSD")]
		public float basePriceUSD {
			get;
			set;
		}
		
		public override string caption {
			get {
				// Shows the native store price once an IAP item has been attached, and an empty
				// string before that.
				if( nativeItem != null ) {
					return nativeItem.price;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Always 1. Incoming values are discarded, so a serialized amount has no effect.
		/// </summary>
		public override int amount { get { return 1; } set {} }

		[JsonIgnore]
		public ixreLia.IAPs.IAPItem nativeItem  {
			get;
			set;
		}
	}

	public class StoreGoodsPack : StoreGoodsBase {
        public StoreGoodsPack() {

        }
        /// <summary>
        /// Fixed at 1, like StoreGoodsIAP; assigned values are dropped.
        /// </summary>
        public override int amount { get { return 1; } set { } }
    }
}

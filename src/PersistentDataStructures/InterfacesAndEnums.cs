namespace PersistentDataStructures
{
  using Newtonsoft.Json;

  /// <summary>
  /// Shared shape for anything a monster can use in a fight, each of two actions split into an
  /// instant part and a delayed part.
  /// </summary>
  public interface ICastableInFight
  {
    int type { get; set; }

    FightAction action1_instant { get; set; }

    FightAction action1_delayed { get; set; }

    FightAction action2_instant { get; set; }

    FightAction action2_delayed { get; set; }

    bool isRanged { get; set; }
  }

  public interface IChallengeEventPedometerCheck
  {
    ChallengeEventResult UserTookSomeSteps(int newSteps);
  }

  public interface IChallengeEventUserBoughtNewMonster
  {
    ChallengeEventResult UserBoughtNewMonster(OwnedMonster monster);
  }

  public interface IChallengeEventUserEndedConversation
  {
    ChallengeEventResult UserEndedConversation(Place place);
  }

  public interface IChallengeEventUserEndedFight
  {
    /// <summary>
    /// Called once a fight ends, with both monsters, the outcome and where it happened, so an event
    /// can count progress.
    /// </summary>
    ChallengeEventResult UserEndedFight(OwnedMonster playerMonster, OwnedMonster enemyMonster, bool playerWon, FightType fightType, Place place, ChallengeFightInfo challengeFightActions);
  }

  public interface IChallengeEventUserMonsterLevelUp
  {
    ChallengeEventResult UserMonsterLevelUp(OwnedMonster monster);
  }

  public interface IChallengeEventUserRestoredMonsterHealth
  {
    ChallengeEventResult UserRestoredMonsterHealth(OwnedMonster monster);
  }

  public interface IChallengeInfoAddSpecificPOIPlace
  {
    POIPlace AddSpecificPOIPlace();
  }

  public interface IMonsterChallenge
  {
    /// <summary>
    /// Serialized under the JSON key "userMonsterId"; null when no owned monster is tied to the
    /// challenge.
    /// </summary>
    [JsonProperty(PropertyName = "userMonsterId")]
    int? userMonsterId { get; set; }
  }

  public interface IPlaceContent
  {
    /// <summary>
    /// defines type of object(monster, treasure chest)
    /// </summary>
    int placeObjectId { get; set; }

    /// <summary>
    /// defines object's level
    /// </summary>
    int placeObjectLevel { get; set; }

    /// <summary>
    /// used only for Fight or DialogFight type, not for dialog only
    /// </summary>
    int conversationIdBeforeFight { get; set; }

    /// <summary>
    /// describes type of place interaction -( fight, dialog, dialog with followed fight)
    /// </summary>
    InteractionType interactionType { get; set; }
  }

  /// <summary>
  /// type of place interaction -( fight, dialog, dialog with followed fight)
  /// </summary>
  public enum InteractionType
  {
    /// <summary>
    /// Member order fixes the numeric values Fight = 0, Dialog = 1, DialogFight = 2, so reordering
    /// changes stored data.
    /// </summary>
    Fight,
    Dialog,
    DialogFight
  }

  /// <summary>
  /// item box types
  /// </summary>
  public enum ItemBoxType
  {
    CookieBox = 1,
    DrinkBox = 2
  }

  /// <summary>
  /// All item type category
  /// </summary>
  public enum ItemType
  {
    Ingredient = 1,
    Cookie = 2,
    Drink = 3
  }

  public enum POIType
  {
    /// <summary>
    /// Values are implicit and follow declaration order, so new kinds belong at the end.
    /// </summary>
    Other,
    Stone,
    SacredHill,
    ObservationSite,
    ObservationTower,
    PlaceOfWorship,
    Hollow,
    Street,
    Hill,
    Cemetery,
    Chapel,
    Mill,
    Tree,
    Museum,
    House,
    Cave,
    Monument,
    Park,
    HillFort,
    Castle,
    BurialMound,
    Cape,
    TownHall,
    Palace,
    Sculpture,
    Manor,
    Dam,
    Lighthouse,
    Bridge,
    Gates
  }

  /// <summary>
  /// All possible type of place object
  /// </summary>
  public enum PlaceObjectType
  {
    Monster,
    /// <summary>
    /// Set far above the monster value so chest ids cannot overlap with it.
    /// </summary>
    TreasureChest = 10000
  }

  public enum Rarity
  {
    /// <summary>
    /// Numbers are explicit and not sequential, so code may depend on the values themselves, not
    /// only their order.
    /// </summary>
    Legendary = 1,
    Rare = 4,
    Uncommon = 9,
    Common = 15
  }

  public enum StoreOfferBackgroundColor
  {
    Green = 1,
    Red = 2,
    Pink = 3
  }

  public enum StoreOffersListType
  {
    SoftCurency = 1,
    HardCurrency = 2,
    MonsterSlots = 3,
    SpecialOffers = 4,
    MonthlyCardsForCurrency2 = 5
  }

  public enum TAbilityType
  {
    /// <summary>
    /// Same names as TMonsterType but different numbers, so casting between the two enums mixes up
    /// kinds.
    /// </summary>
    Electric = 1,
    Fear = 2,
    Force = 3,
    Toxic = 4
  }

  public enum TMonsterType
  {
    Toxic = 1,
    Fear = 2,
    Electric = 3
  }

  public enum TPlayer
  {
    /// <summary>
    /// Both = 3 equals Attacker | Defender in bits.
    /// </summary>
    Attacker = 1,
    Defender = 2,
    Both = 3
  }
}

/*
 * Fight kinds, named in CheckIfCanFightAndDoAction's tired-monster analytics event.
 */
namespace PersistentDataStructures {
	public enum FightType {
		RandomPlayer,
		GPSRandomSpot,
		GPSPOISpot
	}
}

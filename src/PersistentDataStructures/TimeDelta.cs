/*
 * Process-wide mutable time offset that stays zero until some code assigns it.
 */
namespace PersistentDataStructures {
	public static class TimeDelta {
		public static long timeDelta = 0;
	}
}

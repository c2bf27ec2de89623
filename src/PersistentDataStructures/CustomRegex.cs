/*
 * Shared regex that matches any character outside ASCII letters and digits.
 */
using System.Text.RegularExpressions;

namespace PersistentDataStructures {
	public static class CustomRegex {
		public static Regex analyticsNameRegex = new Regex("[^a-zA-Z0-9]");
	}
}

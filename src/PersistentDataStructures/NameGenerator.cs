using UnityEngine;

namespace PersistentDataStructures {
	/// <summary>
	/// Random fantasy names built from syllables, e.g. "Brumgal Orsket".
	/// </summary>
	public static class NameGenerator {
		private static readonly string[] firstStarts = { "Bru", "Gra", "Zo", "Mel", "Tir", "Ka", "Vor", "Shi", "Lu", "Dra", "Fen", "Og", "Pim", "Rak", "Yel" };
		private static readonly string[] firstEnds = { "mgal", "nor", "bo", "lia", "dak", "ra", "gun", "ra", "mi", "gon", "wick", "lo", "ble", "shi", "ka" };
		private static readonly string[] lastStarts = { "Ors", "Bel", "Grim", "Tho", "Mar", "Quil", "Stor", "Wen", "Hal", "Dun" };
		private static readonly string[] lastEnds = { "ket", "wood", "shaw", "rn", "lowe", "by", "mund", "ridge", "dor", "vale" };

		/// <summary>
		/// A missing (null or empty) part is made up; GetFullName(null, "Slime") gives e.g. "Zobo Slime".
		/// </summary>
		public static string GetFullName(string firstName, string lastName) {
			if (string.IsNullOrEmpty(firstName)) {
				firstName = Pick(firstStarts) + Pick(firstEnds);
			}
			if (string.IsNullOrEmpty(lastName)) {
				lastName = Pick(lastStarts) + Pick(lastEnds);
			}
			return firstName + " " + lastName;
		}

		private static string Pick(string[] parts) {
			return parts[Random.Range(0, parts.Length)];
		}
	}
}

/*
 * Jenkins one-at-a-time hash over the UTF-16 little-endian bytes of a string. The uint arithmetic
 * wraps on overflow, and an empty string hashes to 0.
 */
using System.Text;

namespace PersistentDataStructures {
	public static class JenkinsOneAtATime {
		public static uint Hash(string s) {
			uint hash = 0;

			foreach (byte b in Encoding.Unicode.GetBytes(s)) {
				hash += b;
				hash += (hash << 10);
				hash ^= (hash >> 6);
			}

			hash += (hash << 3);
			hash ^= (hash >> 11);
			hash += (hash << 15);
			return hash;
		}
	}
}

/*
 * Marker attribute that carries no data; its presence on a member is the whole signal.
 */
using System;

namespace PersistentDataStructures {
	public class IgnoreProperty : Attribute {
		public IgnoreProperty() {
		}
	}
}

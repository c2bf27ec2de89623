namespace PersistentDataStructures {
	/// <summary>
	/// Marks a catalogue entity kept in persistent storage.
	/// </summary>
	public interface IPersistentSorageEntity {
	}
}

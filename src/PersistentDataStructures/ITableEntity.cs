namespace PersistentDataStructures {
	/// <summary>
	/// Marks a class stored as a table row on the server.
	/// </summary>
	public interface ITableEntity {
	}
}

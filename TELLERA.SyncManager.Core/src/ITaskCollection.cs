using System.Collections;

namespace TELLERA.SyncManager.Core {
	/// <summary>
	/// The configured task descriptions, by task ID.
	/// </summary>
	public interface ITaskCollection : IEnumerable {
		TaskDesc this[string id] { get; }
		int Count { get; }
	}
}

namespace TELLERA.SyncManager.Core {
	/// <summary>
	/// Whether a send holds the full set of items or only the changes since the last one.
	/// </summary>
	public enum SEND_TYPE {
		NO_TYPE,
		FULLS,
		DIFFS
	}
}

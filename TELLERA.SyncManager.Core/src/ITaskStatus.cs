using System;

namespace TELLERA.SyncManager.Core {
	/// <summary>
	/// A task's status as its executor reads and reports it.
	/// </summary>
	public interface ITaskStatus {
		DateTime Timestamp { get; }
		DateTime LastScheduledRun { get; }
		string Text { get; set; }
		bool StopTask { get; }
		int CurrentSerial { get; set; }
		int LastSerial { get; set; }
		TaskState State { get; set; }
	}
}

using System.Collections;
using System.Collections.Specialized;

using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Core {
	/// <summary>
	/// The sync tasks: configuration, status and runs (TaskManager, served by TaskManagerWrapper).
	/// </summary>
	public interface ITaskManager {
		string SaveTask(TaskDesc task);
		bool DeleteTask(string taskId);
		IList GetTaskStatus(StringCollection taskIds);
		TaskStatus GetTaskStatus(string taskId);
		TaskStatus GetTaskStatus(string taskId, bool testRun);
		TaskStatus ExecuteTask(string taskId, RunType runType);
		TaskStatus StopTask(string taskId, int timeout);
		ITaskCollection Tasks { get; }
	}
}

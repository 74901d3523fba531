using System;

namespace TELLERA.SyncManager.Core {
	/// <summary>
	/// Status of the tasks by ID, read and written by the executors (TaskStatusProxy).
	/// </summary>
	public interface ITaskStatusManager {
		DateTime GetTaskStatusLastRun(string taskId);
		DateTime GetTaskStatusLastScheduledRun(string taskId);
		void SetTaskStatusExecutorProcessState(string taskId, TaskState state);
		string GetTaskStatusText(string taskId);
		void SetTaskStatusText(string taskId, string text);
		bool GetStopSignalled(string taskId);
		void SetTaskStatusCurrentSerial(string id, int serial);
		int GetTaskStatusCurrentSerial(string id);
		void SetTaskStatusLastSerial(string id, int serial);
		int GetTaskStatusLastSerial(string id);
		void SetTaskStatusState(string id, TaskState state);
		TaskState GetTaskStatusState(string id);
	}
}

namespace TELLERA.SyncManager.Core {
	/// <summary>
	/// State of a sync task's last run, as kept in its TaskStatus.
	/// </summary>
	public enum TaskState {
		NotRun,
		NotScheduled,
		Running,
		InProgress,
		Completed,
		CompletedWithErrors,
		Cancelled,
		Failed,
		Error,
		NotFound,
		NetworkError
	}
}

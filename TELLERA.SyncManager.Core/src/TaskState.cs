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
		NetworkError,
		// The names the console reads for the same states.
		NeverRun = NotRun,
		Disabled = NotScheduled,
		SucceededWithWarnings = Completed,
		FINISHED = Completed,
		New = NotRun
	}
}

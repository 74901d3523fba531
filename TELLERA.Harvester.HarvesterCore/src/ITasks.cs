/*
 * Contracts for reading, scheduling and tracking harvester tasks, plus the category names used to
 * group them. ITaskCollection exposes task descriptions by id and count. ITaskManager filters them
 * by category, moves tasks between executing and not executing, and saves their status or their
 * descriptions. ITaskStatus lets running code check for a stop request and keep a cloneable state
 * object.
 */
namespace TELLERA.Harvester.HarvesterCore
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using TELLERA.Utils;
	using TELLERA.Utils.Collections;

	using TELLERA.Components;

	public interface ITaskCollection : IEnumerable<TaskDesc>
	{
		TaskDesc this[string id]{get;}
		int Count { get;}
	}

	public interface ITaskManager
	{
		//loads the full list of currently configured task descriptions
		ITaskCollection TaskDescs{get;}
		ITaskCollection GetTaskDescsByCategory(string category);

		void ReportTaskError(string taskID, string errorMessage);
		
		void SetTaskToExecuting(string taskID);
		void SetTaskToNotExecuting(string taskID, TaskStatus.CompletionStatus completion, int rerunDelayMinutes);
		
		TaskStatus GetTaskStatus(string taskId);
		bool SetTaskState(string taskId, ICloneable state);
		bool SaveTaskStatus(string taskId);
		bool SaveTask(TaskDesc task);
		string GetActiveTask(string category);
		bool DeleteTask(string taskId);

		bool RunOnSchedule(string taskID);
		bool Suspend(string taskID);
		bool Activate(string taskID);
		bool Deactivate(string taskID);
	}

	public interface ITaskStatus
	{
		bool StopSignalled();
		void SetState(ICloneable value);
		ICloneable GetState();
		bool HasState();
	}

	/// <summary>
	/// Category strings for the string category arguments of GetTaskDescsByCategory and
	/// GetActiveTask.
	/// </summary>
	public static class TaskCategory
	{
		public const string Stubbing = "Stubbing";
		public const string Import = "Import";
		public const string ManualRetention = "ManualRetention";
		public const string Archiving = "Archiving";
	}
}

/*
 * Exposes a task manager as a MarshalByRefObject so that it can be called across a remoting
 * boundary. Every instance forwards each call unchanged to one static ITaskManager and returns its
 * result. The TaskManager property must therefore be set before any instance is constructed, or
 * the constructor throws. All instances share that static reference, so replacing it also
 * redirects calls made on instances that already exist.
 */
using System;
using TELLERA.Harvester.HarvesterCore;
using log4net;

namespace TELLERA.Harvester.HarvesterCore
{
	/// <remarks>
	/// This class is used so that it is possible to setup a MarshalByRef remoting object (read RemoteTask)
	/// based on a non-MarshalledByRef object (the TaskManager).
	/// </remarks>
	internal class TaskManagerWrapper : MarshalByRefObject , ITaskManager
	{

		private static readonly ILog s_log = LogManager.GetLogger(typeof(TaskManagerWrapper));
		public static readonly string OBJECT_URI = "TELLERA/Harvester/TaskManager";

		/// <summary>
		/// Shared by all instances and null until assigned; the constructor checks it.
		/// </summary>
		private static ITaskManager s_tm = null;
		public static ITaskManager TaskManager
		{
			get { return s_tm; }
			set { s_tm = value; }
		}

		/// <summary>
		/// The check makes a missing setup fail when the object is created, not later as a null
		/// reference inside one of the forwarding calls.
		/// </summary>
		public TaskManagerWrapper()
		{
			if (null == s_tm)
			{
				s_log.Error("Attempt to use unitinialized instance fo task manager");
				throw new ApplicationException("TaskManagerWrapper not initialized");
			}
		}

		/// <summary>
		/// The debug call is made only when debug logging is enabled.
		/// </summary>
		public ITaskCollection TaskDescs
		{
			get 
			{
				if (s_log.IsDebugEnabled)
				{
					s_log.Debug("Tasks { get; }");
				}
				return s_tm.TaskDescs;
			}
		}	

		/// <summary>
		/// Returns the wrapped manager's collection as is; no filtering happens here.
		/// </summary>
		public ITaskCollection GetTaskDescsByCategory(string category)
		{
			return (s_tm.GetTaskDescsByCategory(category));
		}

		public void ReportTaskError(string taskID, string errorMessage)
		{
			s_tm.ReportTaskError(taskID, errorMessage);
		}
		
		public void SetTaskToExecuting(string taskID)
		{
			s_tm.SetTaskToExecuting(taskID);
		}
		
		/// <summary>
		/// completion and rerunDelayMinutes pass through unchanged; any effect they have is decided
		/// by the wrapped manager.
		/// </summary>
		public void SetTaskToNotExecuting(string taskID, TaskStatus.CompletionStatus completion, int rerunDelayMinutes)
		{
			s_tm.SetTaskToNotExecuting(taskID, completion, rerunDelayMinutes);
		}

		public TaskStatus GetTaskStatus(string taskID)
		{
			return s_tm.GetTaskStatus(taskID);
		}

		public bool SetTaskState(string taskID, ICloneable state)
		{
			return s_tm.SetTaskState(taskID, state);
		}

		public bool SaveTaskStatus(string taskId)
		{
			return s_tm.SaveTaskStatus(taskId);
		}
		
		public bool SaveTask(TaskDesc task)
		{
			return s_tm.SaveTask(task);
		}

		public string GetActiveTask(string category)
		{
			return s_tm.GetActiveTask(category);
		}

		public bool DeleteTask(string taskId)
		{
			return (s_tm.DeleteTask(taskId));
		}

		public bool RunOnSchedule(string taskID)
		{
			return(s_tm.RunOnSchedule(taskID));
		}

		public bool Suspend(string taskID)
		{
			return(s_tm.Suspend(taskID));
		}

		public bool Activate(string taskID)
		{
			return(s_tm.Activate(taskID));
		}

		public bool Deactivate(string taskID)
		{
			return(s_tm.Deactivate(taskID));
		}
	}
}

/*
 * Gives a task a view of its status that calls through to the task manager by task ID instead of
 * holding the status itself. Each read fetches the current TaskStatus again, and SetState stores
 * the state and then asks the manager to save it.
 */
using System;
using System.Diagnostics;

namespace TELLERA.Harvester.HarvesterCore
{
	/// <summary>
	/// TaskStatusProxy 
	/// </summary>
	[DebuggerDisplay("TaskStatusProxy For: {m_taskID}")]
	public class TaskStatusProxy : ITaskStatus
	{
		private string m_taskID;
		private ITaskManager m_taskManager;

		public TaskStatusProxy(string taskID, ITaskManager taskManager)
		{
			m_taskID = taskID;
			m_taskManager = taskManager;
		}

		/// <summary>
		/// Acts on the status object the manager returns, so StopChecked is set on that object.
		/// </summary>
		public bool StopSignalled()
		{
			return (m_taskManager.GetTaskStatus(m_taskID).StopSignalled());
		}

		public void SetState(ICloneable value)
		{
			m_taskManager.SetTaskState(m_taskID, value);
			m_taskManager.SaveTaskStatus(m_taskID);
		}

		public ICloneable GetState()
		{
			return (m_taskManager.GetTaskStatus(m_taskID).GetState());
		}

		public bool HasState()
		{
			return (m_taskManager.GetTaskStatus(m_taskID).HasState());
		}
	}
}

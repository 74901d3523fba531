/*
 * Presents one task's status as ITaskStatus by routing calls through an ITaskStatusManager keyed
 * by task ID. Every setter stores the value locally and then pushes it to the manager. Timestamp,
 * LastScheduledRun, StopTask and LastSerial read back from the manager. Text, CurrentSerial and
 * State return only the value last set through this proxy, starting from null, 0 and NotRun.
 */
using System;

using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Core
{
	public class TaskStatusProxy : ITaskStatus{
		private TaskState       m_state             = TaskState.NotRun;
		private string          m_taskID;
		private string          m_Text;
		private int				m_lastSerial;
		private int				m_currentSerial;
		private ITaskStatusManager m_taskStatusManager;
        
		public TaskStatusProxy(string taskID, ITaskStatusManager taskStatusManager) {
			m_taskID = taskID;
			m_taskStatusManager = taskStatusManager;
		}

		#region ITaskStatus Implementation
		public DateTime Timestamp {
			get { return m_taskStatusManager.GetTaskStatusLastRun(m_taskID); }
		}

		public DateTime LastScheduledRun {
			get { return m_taskStatusManager.GetTaskStatusLastScheduledRun(m_taskID); }
		}
	
		public string   Text {
			get {
				return m_Text;
			}
			set {
				m_Text = value;
				m_taskStatusManager.SetTaskStatusText(m_taskID, m_Text);
			}
		}

		/// <summary>
		/// Read-only here. The stop signal is fetched from the manager on each access.
		/// </summary>
		public bool StopTask {
			get {return m_taskStatusManager.GetStopSignalled(m_taskID);}
		}

		public int CurrentSerial {
			get { 
				return m_currentSerial;
			}
			set {
				m_currentSerial = value; 
				m_taskStatusManager.SetTaskStatusCurrentSerial(m_taskID, m_currentSerial);
			}
		}

		public int LastSerial {
			get { 
				return m_taskStatusManager.GetTaskStatusLastSerial(m_taskID); 
			}
			set {
				m_lastSerial = value;
				m_taskStatusManager.SetTaskStatusLastSerial(m_taskID, m_lastSerial);
			}
		}

		public TaskState State {
			get { 
				return m_state;
			}
			set {
				m_state = value;
				m_taskStatusManager.SetTaskStatusState(m_taskID, m_state);
			}
		}
		#endregion
	}
}

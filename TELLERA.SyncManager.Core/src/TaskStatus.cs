/*
 * Holds one task's status: its state, the state reported by its executor process, the kind and
 * time of the last run, the last scheduled run time, a stop flag, status text and two serial
 * counters. It is serializable, and plain accessors expose every field. The internal SetStarted
 * and SetCompleted methods move the status into and out of Running.
 */
using System;
using System.Text;

using TELLERA.Utils.Registry.Serialization;

using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Core {
	[Serializable()]
	public class TaskStatus : ITaskStatus {

		string            m_text               = "";
		TaskState         m_state                  = TaskState.NotRun;
		TaskState		  m_executorProcessState;
		RunType            m_lastRunType            = RunType.NEVER;
		/// <summary>
		/// During a run this holds the start time set by SetStarted. After SetCompleted it holds
		/// the completion time.
		/// </summary>
		DateTime        m_lastRunTime            = DateTime.MinValue;
		DateTime        m_lastScheduledRunTime   = DateTime.MinValue; //time that the task was last
																	 //scheduled to run

		bool            m_stopTask               = false;

		int				m_lastSerial;
		int				m_currentSerial;



		#region Accessors

		/// <summary>
		/// TaskManager uses this to refuse to delete a running task and to decide which tasks to
		/// stop at shutdown.
		/// </summary>
		public bool IsRunning() {
			return (m_state == TaskState.Running);
		}



		public TaskState State {
			get { return m_state; }
			set { m_state = value; }
		}



		public TaskState ExecutorProcessState {
			get { return m_executorProcessState; }
			set { m_executorProcessState = value; }
		}



		public RunType Type {
			get { return m_lastRunType; }
			set { m_lastRunType = value; }
		}



		public DateTime Timestamp {
			get { return m_lastRunTime; }
			set { m_lastRunTime = value; }
		}



		public DateTime LastScheduledRun {
			get { return m_lastScheduledRunTime; }
			set { m_lastScheduledRunTime = value; }
		}



		public bool StopTask {
			get { return m_stopTask; }
			set { m_stopTask = value; }
		}



		public string Text {
			get { return m_text; }
			set { m_text = value; }
		}



		public int CurrentSerial {
			get { return m_currentSerial; }
			set { m_currentSerial = value; }
		}



		public int LastSerial {
			get { return m_lastSerial; }
			set { m_lastSerial = value; }
		}
		#endregion


		#region Update methods

		/// <summary>
		/// LastScheduledRun is copied from the start time only for SCHEDULED runs, so other run
		/// types leave it unchanged.
		/// </summary>
		internal void SetStarted(RunType runType) {
			m_state = TaskState.Running;
			m_lastRunTime	= DateTime.Now;
			m_lastRunType	= runType;
			m_text			= "Starting ...";

			//update the time that the task was last scheduled to start by TELLERA Scheduler
			if (m_lastRunType == RunType.SCHEDULED) {
				m_lastScheduledRunTime	= m_lastRunTime;
			}
		}



		internal void SetCompleted(TaskState state) {
			m_state        = state;
			m_lastRunTime  = DateTime.Now;
		}



		internal void SetCompleted(TaskState state, string statusText) {
			m_text = statusText;
			SetCompleted(state);
		}

		#endregion



		/// <summary>
		/// Produces type, state and timestamp separated by spaces, for example TaskStatus[SCHEDULED
		/// Running followed by the last run time and a closing bracket.
		/// </summary>
		public override string ToString() {
			StringBuilder builder = new StringBuilder() ;

			builder.Append("TaskStatus[")
			       .Append(m_lastRunType)
			       .Append(" ")
			       .Append(m_state)
			       .Append(" ")
			       .Append(m_lastRunTime)
			       .Append("]") ;

			return builder.ToString();
		}
	}
}

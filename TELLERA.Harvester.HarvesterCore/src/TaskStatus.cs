/*
 * Keeps the status of one task: whether it is running or executing, its completion result, a
 * cloned state object with its type name, a stop flag and the time of the last transition.
 * IsRunning and Completion stamp PrevTransitionTime with local time when they change, so the field
 * tracks the latest such change. Several read-only flags are marked visible to the serializer.
 * Stopping works by one side setting StopTask and the task polling StopSignalled, which also
 * records that the flag was checked.
 */
using System;
using System.Collections.Generic;
using TELLERA.Components.Serialization;
using log4net;

namespace TELLERA.Harvester.HarvesterCore
{
	/////////////////////////////////////////////////////////////////////////////////////
	// TaskStatus
	//
	// See ITaskStatus 
	//
	/////////////////////////////////////////////////////////////////////////////////////
	#region class TaskStatus
	[Serializable()]
	public class TaskStatus : ITaskStatus
	{
	    public TaskStatus()
	    {}

		#region m_prevTransitionTime
		/// <summary>
		/// MinValue means no transition has been recorded yet.
		/// </summary>
		private DateTime m_prevTransitionTime = DateTime.MinValue;
		#endregion

		#region IsStarted
		/// <summary>
		/// A task counts as started once a state has been stored; there is no separate flag for it.
		/// </summary>
		[SerializerPersistence(SerializerPersistenceMode.Visible)]
		public bool IsStarted
		{
			get { return (this.HasState()); }
		}
		#endregion

		#region StateType
		private string m_stateType = null;
		public string StateType
		{
			get { return (m_stateType); }
			set { m_stateType = value; }
		}
		#endregion

		#region State
		private ICloneable m_state = null;

		/// <summary>
		/// Storing a clone keeps later changes to the caller's object out of the saved state. value
		/// must not be null, since Clone and GetType are called on it.
		/// </summary>
		public void SetState(ICloneable value)
		{
			m_state = (ICloneable)value.Clone();
			// record the fully qualified type name in case it is used to perform deserialisation.
			m_stateType = ComponentSerializer.GetTypeProviderTypeName(value.GetType());
		}

		/// <summary>
		/// Returns the stored clone itself, not a further copy.
		/// </summary>
		public ICloneable GetState()
		{
			return m_state;
		}

		public bool HasState()
		{
			return (null != m_state);
		}
		#endregion

		#region IsRunning
		bool m_isRunning = false;

		[SerializerPersistence(SerializerPersistenceMode.Visible)]
		public bool IsRunning
		{
			get { return m_isRunning; }
			set 
			{
				// Only a real change updates the transition time; setting the same value again
				// leaves it as it was.
				if (m_isRunning != value)
				{
					m_prevTransitionTime = DateTime.Now;
				}
				m_isRunning = value; 
			}
		}
		#endregion

		#region IsExecuting
		private bool m_isExecuting;

		[SerializerPersistence(SerializerPersistenceMode.Visible)]
		public bool IsExecuting
		{
			get { return m_isExecuting; }
			set { m_isExecuting = value; }
		}
		#endregion

		#region HasErrors
		/// <summary>
		/// HasErrors and Errors read this list; ReportTaskError writes to the log only.
		/// </summary>
		private List<DiagnosticMessage> m_errorList = new List<DiagnosticMessage>();

		[SerializerPersistence(SerializerPersistenceMode.Visible)]
		public bool HasErrors
		{
			get { return m_errorList.Count > 0; }
		}

		private static readonly ILog m_log = LogManager.GetLogger(typeof(TaskStatus));

		public void ReportTaskError(string msg)
		{
			m_log.Error(msg);
		}
		#endregion

		#region Completion
		private CompletionStatus m_completion = CompletionStatus.Pending;
		public enum CompletionStatus {Pending, Success, Failed, Cancelled}
		
		public CompletionStatus Completion
		{
			get { return m_completion; }
			set 
			{
				// Only the move out of Pending stamps the time: Pending to Success stamps it,
				// while Success to Failed and Failed to Pending do not.
				if ((m_completion == CompletionStatus.Pending)
					&&(value != CompletionStatus.Pending))
				{
					m_prevTransitionTime = DateTime.Now;
				}				
				m_completion = value;
			}
		}
		#endregion

		#region StopTask
        private bool m_stopTask = false;
        private bool m_stopChecked = false;

		/// <summary>
		/// Write-only; the flag is read through StopSignalled.
		/// </summary>
		[SerializerPersistence(SerializerPersistenceMode.Visible)]
		public bool StopTask
		{
			set 
			{ 
				m_stopTask = value;
			}
		}

		/// <summary>
		/// Sets StopChecked before returning the flag, so StopChecked shows that the flag has been
		/// polled.
		/// </summary>
		public bool StopSignalled()
		{
			this.StopChecked = true;
			return (m_stopTask);
		}

		[SerializerPersistence(SerializerPersistenceMode.Visible)]
		public bool StopChecked
		{
			get 
			{ 
				return m_stopChecked;
			}
			set
			{
				m_stopChecked = value;
			}
		}
		#endregion

		#region Errors
		[SerializerPersistence(SerializerPersistenceMode.Visible)]
		public System.Collections.Generic.IEnumerable<DiagnosticMessage> Errors
		{
			get { return m_errorList; }
		}		
		#endregion

		/// <summary>
		/// The setter bypasses the change checks in IsRunning and Completion.
		/// </summary>
		public DateTime PrevTransitionTime
		{
			get { return m_prevTransitionTime; }
			set { m_prevTransitionTime = value; }
		}
	}
	#endregion
}

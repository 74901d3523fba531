/*
 * Holds the types used to persist task status. DiagnosticMessage stores an error text with its
 * time. PersistableStatus wraps a TaskStatus and exposes its completion, transition time, state
 * type and state as read-write properties, so a serializer can save and restore them. Setting
 * State goes through TaskStatus.SetState, which clones the value and rewrites StateType.
 */
using System;

using TELLERA.Components.Serialization;

namespace TELLERA.Harvester.HarvesterCore
{
	#region DiagnosticMessage
	/// <remarks>This class is used only for serialising and deserialising error messages</remarks> 
	[Serializable()]
	public class DiagnosticMessage
	{
		private string m_msg;
		private DateTime m_time;
		
		public DiagnosticMessage(string msg, DateTime time)
		{
			m_msg = msg;
			m_time = time;
		}
	}
	#endregion

	#region class PersistableStatus
	/// <summary>
	/// Wrapper used to persist a TaskStatus class.
	/// </summary>
	[Serializable()]
	public class PersistableStatus
	{
		private TaskStatus m_taskStatus;

		public PersistableStatus(TaskStatus taskStatus)
		{
			m_taskStatus = taskStatus;
		}

		/// <summary>
		/// Creates a fresh TaskStatus, so setters called on a new instance have an object to write
		/// into.
		/// </summary>
		public PersistableStatus()
		{
			m_taskStatus = new TaskStatus();
		}

		public TaskStatus.CompletionStatus Completion
		{
			get { return m_taskStatus.Completion; }
			set { m_taskStatus.Completion = value; }
		}

		public DateTime PrevTransitionTime
		{
			get { return m_taskStatus.PrevTransitionTime; }
			set { m_taskStatus.PrevTransitionTime = value; }
		}
			
		public string StateType
		{
			get { return m_taskStatus.StateType; }
			set { m_taskStatus.StateType = value; }
		}

		/// <summary>
		/// The attribute names StateType as the property that supplies State's type. Assigning
		/// State also overwrites StateType with the value's type name.
		/// </summary>
		[SerializerTypeProvider("StateType")]
		public ICloneable State
		{
			get{ return m_taskStatus.GetState(); }
			set{ m_taskStatus.SetState(value); }
		}

		/// <summary>
		/// Returns the wrapped object itself, so changes made through it show in this wrapper's
		/// properties.
		/// </summary>
		public TaskStatus GetStatusObject()
		{
			return m_taskStatus;
		}
	}
	#endregion
}

using System;
using TELLERA.Utils.Registry.Serialization;
using TELLERA.Components.Config;
using System.Collections;
using System.Collections.Specialized;

using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Core
{
	/// <summary>
	/// Basic descriptor for a task, no task-specific parameters.
	/// </summary>
    [Serializable]
	public class TaskDesc
	{
        #region properties

        /// <summary>
        /// The value is in minutes, so the default watchdog period is four hours.
        /// </summary>
        private const int DEFAULT_WATCHDOG_TIMEOUT = 240;

		private string m_id;
		private string m_name;
        private string m_providerId;
		private ScheduleData m_schedule;
		private TaskParameters m_parms;
        private string m_implTypeName;
        private string m_paramsTypeName;
        private int m_watchdogTimeoutMinutes;
        /// <summary>
        /// Defaults to in-process; the helper process is used only when KeepInProcess is set to
        /// false.
        /// </summary>
        private bool m_keepInProcess = true;

		/// <summary>
		/// Task's unique ID. Note this ID is for task instances, it's not the same as the impl class name!
		/// </summary>
		[RegistryIgnore]
		public string ID 
		{ 
			get { return m_id; } 
			set { m_id = value; }
		}

        [RegistryElement("ImplTypeName")]
        public string ImplTypeName
        {
            get { return m_implTypeName; }
            set { m_implTypeName = value; }
        }

        [RegistryElement("ParamsTypeName")]
        public string ParamsTypeName
        {
            get { return m_paramsTypeName; }
            set { m_paramsTypeName = value; }
        }

        /// <summary>
		/// The task's name. i.e. "Outlook 2003 Contacts Synchronization".
		/// </summary>
		[RegistryElement("Name")]
		public string Name 
		{ 
			get { return m_name; } 
			set { m_name = value; } 
		}

        /// <summary>
        /// The target provider. One of the provider IDs in SyncManagerConstants.
        /// </summary>
        [RegistryElement("ProviderID")]
        public string ProviderID
        {
            get { return m_providerId; }
            set { m_providerId = value; }
        }

		/// <summary>
		/// Execution schedule for this task.
		/// </summary>
		[RegistryElement("Schedule")]
		public ScheduleData Schedule
		{
			get 
            {
                if (m_schedule == null)
                {
                    m_schedule = new ScheduleData();
                }
                return m_schedule;
            }
			set { m_schedule = value; }
		}

        [RegistryElement("WatchdogTimeoutMinutes")]
        public int WatchdogTimeoutMinutes
        {
            get 
            {
                // A stored 0 means "not set" and turns into the default, so a watchdog period of
                // zero minutes is never possible.
                if (m_watchdogTimeoutMinutes == 0)
                {
                    m_watchdogTimeoutMinutes = DEFAULT_WATCHDOG_TIMEOUT;
                }
                return m_watchdogTimeoutMinutes; 
            }
            set
            {
                m_watchdogTimeoutMinutes = value;
                // Clears the cached TimeSpan so that it is rebuilt from the new minutes on the
                // next read.
                m_watchdogTimeout = TimeSpan.Zero;
            }
        }

        private TimeSpan m_watchdogTimeout = TimeSpan.Zero;

        [RegistryIgnore]
        public TimeSpan WatchdogTimeout
        {
            get
            {
                // TimeSpan.Zero marks the cached value as not yet computed; the minutes value is
                // never 0, so the rebuilt value is never zero.
                if (m_watchdogTimeout == TimeSpan.Zero)
                {
                    m_watchdogTimeout = new TimeSpan(0, WatchdogTimeoutMinutes, 0);
                }
                return m_watchdogTimeout;
            }
        }

		/// <summary>
		/// Task-specific parameters.
		/// </summary>
		[RegistryIgnore]
		public TaskParameters Parameters
		{
			get { return m_parms; }
			set { m_parms = value; }
        }

        [RegistryElement("KeepInProcess")]
        public bool KeepInProcess
        {
            get { return m_keepInProcess; }
            set { m_keepInProcess = value; }
        }
        #endregion
    }

    [Serializable]
    internal class TaskDescList : ITaskCollection, IEnumerable
    {
        // Keyed by the task IDs, the names of registry keys: found whatever their case (Mono keeps them in lower case).
        private IDictionary m_storage = new HybridDictionary(true);

        public TaskDescList(IDictionary taskDict)
        {
            foreach (Task task in taskDict.Values)
            {
                // Add throws when two tasks share an ID; the list holds the descriptors, not the
                // tasks themselves.
                m_storage.Add(task.Desc.ID, task.Desc);
            }
        }

        #region ITaskCollection Members

        public TaskDesc this[string id]
        {
            get
            {
                return (TaskDesc)m_storage[id];
            }
        }

        public int Count
        {
            get { return m_storage.Count; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_storage.Values.GetEnumerator();
        }
        #endregion
    }
}

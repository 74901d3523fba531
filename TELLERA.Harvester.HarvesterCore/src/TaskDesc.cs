/*
 * Describes a task for storage and scheduling: its id, category, name, schedule, executor type and
 * parameters, with the parameter type named by ParamsType. TaskDescList gives a read-only,
 * id-keyed view of the descriptions of a set of tasks and returns null for unknown ids instead of
 * throwing.
 */
using System;
using System.Collections.Generic;


using TELLERA.Components.Serialization;
using TELLERA.Components;

namespace TELLERA.Harvester.HarvesterCore
{
    [Serializable]
    public class TaskDesc
    {
        /// <summary>
        /// Defaults are empty strings and a new Schedule.
        /// </summary>
        public TaskDesc()
            : this(DEFAULT_ID, DEFAULT_CATEGORY, DEFAULT_NAME, new Schedule(), DEFAULT_EXECUTOR_TYPE, DEFAULT_PARAMS_TYPE)
        {
        }

        public TaskDesc(string id, string category, string name, Schedule sched, string execType, string paramsType)
        {
            m_id = id;
            m_category = category;
            m_name = name;
            m_schedule = sched;
            m_executorType = execType;
            this.ParamsType = paramsType;
        }

        #region public prperties

        public string ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string Category
        {
            get { return m_category; }
            set { m_category = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Type of ImplementationProvider that executes this task
        /// </summary>
        public string ExecutorImplType
        {
            get { return m_executorType; }
            set { m_executorType = value; }
        }

        #region persistable properties
        [SerializerPersistence(SerializerPersistenceMode.Visible)]
        public Schedule Schedule
        {
            get { return m_schedule; }
            set { m_schedule = value; }
        }

        public string ParamsType
        {
            get { return m_paramsType; }
            set { m_paramsType = value; }
        }

        /// <summary>
        /// Names ParamsType as the property that supplies the type of this value to the serializer.
        /// </summary>
        [SerializerTypeProvider("ParamsType")]
        public object Parameters
        {
            get
            {
                return m_params;
            }
            set { m_params = value; }
        }

        /// <summary>
        /// Has no setter; Task.Stop uses it as the length of each wait round.
        /// </summary>
        [SerializerPersistence(SerializerPersistenceMode.Visible)]
        public TimeSpan WatchdogTimeout
        {
            get { return m_watchdogTimeout; }
        }
        #endregion persistable properties

        #endregion

        #region private members
        private string m_id;
        private string m_category;
        private string m_name;
        private Schedule m_schedule;
        private string m_paramsType;
        private object m_params;
        private string m_executorType;
        private TimeSpan m_watchdogTimeout = new TimeSpan(0, WATCHDOG_TIMEOUT_MINUTES, 0);

        #endregion private

        #region constants
        const int WATCHDOG_TIMEOUT_MINUTES = 240; //4 hrs is the default
        const string DEFAULT_ID = "";
        const string DEFAULT_CATEGORY = "";
        const string DEFAULT_NAME = "";
        const string DEFAULT_PARAMS_TYPE = "";
        const string DEFAULT_EXECUTOR_TYPE = "";
        #endregion constants
    }

    /// <summary>
    /// Collection returned from TaskManager that does not allow
    /// tasks to be removed through the interface
    /// </summary>
    [Serializable]
    class TaskDescList : ITaskCollection
    {
        /// <summary>
        /// The set of entries is fixed at construction, but the TaskDesc objects are shared with
        /// the tasks. A description id that appears twice throws ArgumentException.
        /// </summary>
        public TaskDescList(IDictionary<string, Task> taskDict)
        {
            foreach (Task t in taskDict.Values)
            {
                m_storage.Add(t.Desc.ID, t.Desc);
            }
        }

        #region ITaskCollection Members

        public TaskDesc this[string id]
        {
            // Unknown ids return null instead of throwing.
            get
            {
                TaskDesc td = null;
                if (m_storage.ContainsKey(id))
                {
                    td = m_storage[id];
                }
                return td;
            }
        }

        public int Count
        {
            get { return m_storage.Count; }
        }

        #endregion

        #region IEnumerable<TaskDesc> Members

        public IEnumerator<TaskDesc> GetEnumerator()
        {
            return m_storage.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_storage.Values.GetEnumerator();
        }

        #endregion

        IDictionary<string, TaskDesc> m_storage = new Dictionary<string, TaskDesc>();
    }
} //Harvester        

using System;

using log4net;

using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Core
{
	#region class TaskExecutor Header
	/// <summary>
	/// TaskExecutor is an abstract class that defines the fundamental
	/// functionality of synchronization tasks in a synchronization
    /// application.  This fundamental functionality is the following:
    /// - define how a synchronization task is initialized
    /// - define that a synchronization task is executed on a thread
    /// - resolve the executing status code from the subclass task
    /// - monitor ongoing synchronization task execution
    /// - responds to user initiated task termination
	/// </summary>
	#endregion
	#region class TaskExecutor
	public abstract class TaskExecutor
	{
		/// ********************************************************************
		/// Members
		/// ********************************************************************
		#region Members
		
		protected const int MANUAL_POLL_TIME = 10000;		// Timer period for manual runs
		/// <summary>
		/// Scheduled runs are polled every 60 seconds, against 10 seconds for manual runs.
		/// </summary>
		protected const int SCHEDULED_POLL_TIME = 60000;	// Timer period for scheduled runs

		//
		// Immutable Context Members
		//

		private TaskDesc						m_desc;
		private ITaskStatus						m_currentStatus;
		private ITaskStatus						m_currentTestStatus;
		private TaskExecutorContext				m_context;
        protected readonly ILog                 m_logger;

        /// <summary>
        /// Stays false unless a subclass sets it, because the SendLogs property has no setter.
        /// </summary>
        protected bool m_sendLogs = false; //used when just a test is run
        /// <summary>
        /// Starts from the persisted status serial, so a new executor continues the existing
        /// sequence instead of restarting at zero.
        /// </summary>
        protected int  m_serial = 0;
		#endregion

		/// ********************************************************************
		/// Properties
		/// ********************************************************************
		#region Properties
		public TaskDesc Desc
		{
			get { return m_desc; }
		}

		public ITaskStatus Status
		{
			get { return m_currentStatus; }
		}

		public ITaskStatus TestStatus
		{
			get { return m_currentTestStatus; }
			set { m_currentTestStatus = value; }
		}

		public TaskExecutorContext TaskExecutorContext
		{
			get { return m_context; }
		}

        /// <summary>
        /// Used when a test is run to indicate that the logs should be sent (when complete).
        /// </summary>
        public bool SendLogs
        {
            get
            {
                return m_sendLogs;
            }
        }
		#endregion
		/// ********************************************************************
		/// Constructors
		/// ********************************************************************
		#region Constructors
		protected TaskExecutor(TaskDesc desc, TaskExecutorContext context, ITaskStatus status)
		{
            // Uses the concrete type, so each subclass logs under its own name.
            m_logger = LogManager.GetLogger(this.GetType());
			m_desc            = desc;
			m_context         = context;
		    // Login happens during construction, before any provider is loaded, because
		    // CustomerCapabilities is read through the registration component.
		    m_context.RegistrationComponent.Login();
		    m_currentStatus   = status;
            // Reads the status serial for this task id from the shared status manager.
            m_serial = context.TaskStatusManager.GetTaskStatusCurrentSerial(desc.ID);
		}
		#endregion
		
        /// <summary>
        /// Returns the customer capabilities (if any) for this sync manager instance.
        /// </summary>
        protected TELLERA.Datacenter.Services.Registration.CustomerCapabilities CustomerCapabilities
        {
            get { return TaskExecutorContext.RegistrationComponent.CustomerCapabilities; }
        }

		/// ********************************************************************
		/// Methods
		/// ********************************************************************
		#region Methods
		/// <summary>
		/// Primary overload method that is abstract relying on the subclass
        /// task to resolve any task execution.
		/// </summary>
		/// <returns> <c>TaskState</c> </returns>
		public abstract TaskState OnExecuteTask( RunType runType );
		#endregion

        /// <summary>
        /// Sets up the parameters for calls into the TELLERA for sending schedule and status data.
        /// </summary>
        /// <param name="runType">Automatic or Immediate</param>
        /// <returns>The SyncStatus data object</returns>
        protected SyncStatusData CreateStatusData(RunType runType)
        {
            return CreateStatusData(runType, this.Desc, this.Status);
        }

        /// <summary>
        /// Sets up the parameters for calls into the TELLERA for sending schedule and status data.
        /// </summary>        
        /// <param name="runType">Automatic or Immediate</param>
        /// <param name="desc">Description of the task</param>
        /// <param name="status">Status of the task that just completed.</param>
        /// <returns>The SyncStatus data object</returns>
        public static SyncStatusData CreateStatusData(RunType runType, TaskDesc desc, ITaskStatus status)
        {
            // Built from the schedule as it is at call time, so nextScheduledRun reflects the
            // transition that comes after now.
            return new SyncStatusData()
            {
                day = desc.Schedule.Day,
                isScheduled = desc.Schedule.IsScheduled,
                period = desc.Schedule.Period,
                startHour = desc.Schedule.StartHour,
                nextScheduledRun = desc.Schedule.GetNextTransition(),
                lastRun = status.Timestamp,
                lastRunType = runType,
                lastScheduledRun = status.LastScheduledRun
            };
        }

        /// <summary>
        /// Sends the current schedule and status data to the TELLERA and logs the returned data.
        /// </summary>
        /// <param name="currentRunType">Manual or Scheduled</param>
        protected void SendScheduleChangeToTELLERA(RunType currentRunType)
        {
            // The timestamp is in UTC and the label is fixed, so every call is reported as a
            // schedule change, including calls made at task start.
            string returnData = TaskExecutorContext.SynchronizationComponent.SendScheduleToTELLERA(Desc.Name, DateTime.UtcNow,
                                                        currentRunType, CreateStatusData(currentRunType), "Schedule Change");
            m_logger.Info(returnData);
        }



		#region Properties
        /// <summary>
        /// Evaluates the controlling state of the current
		/// Sync Task Status.
        /// </summary>
        public bool StopSignalled
        {
            // This is polled by the worker threads between work units, so a stop takes effect only
            // after the current user has finished.
            get { return Status.StopTask; }
        }
		#endregion
    }
	#endregion
}

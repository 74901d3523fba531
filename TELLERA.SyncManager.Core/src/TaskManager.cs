/*
 * Keeps the in-memory set of synchronization tasks, loads it from the configuration store under
 * SYNC_TASKS_COMPONENT, and writes each change back before the change takes effect in memory.
 * Initialize must run first. It loads each stored descriptor, checks it against the provider
 * manager, attaches its saved status and parameters, and then schedules it. ITaskManager callers
 * then create, update, delete, run or stop tasks by ID. Running tasks read and write their live
 * status through the ITaskStatusManager members on the same dictionary. Shutdown cancels, stops
 * and disposes every task and empties the dictionary.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Security.Principal;

using log4net;

using Period = TELLERA.Components.Synchronization.Period;
using ProviderDesc = TELLERA.Components.Synchronization.ProviderDesc;
using IProviderManager = TELLERA.Components.Synchronization.IProviderManager;
using RunType = TELLERA.Components.Synchronization.RunType;

namespace TELLERA.SyncManager.Core {

	/// <summary>
	/// Implements both interfaces on one object, so status that tasks write lands in the same
	/// TaskStatus instances that ITaskManager callers read.
	/// </summary>
	public class TaskManager : ITaskManager, ITaskStatusManager {

		/// <summary>
		/// Wait passed to Task.Stop for each task still running at shutdown.
		/// </summary>
		private const int SHUTDOWN_TASK_TIMEOUT            = 10000;

		private readonly ILog             m_logger;
		/// <summary>
		/// Used only while loading, to check that a task's provider ID is known.
		/// </summary>
		private IProviderManager          m_providerManager = null;

		/// <summary>
		/// Shared by every Task built here. It receives this manager and the three components given
		/// to the constructor.
		/// </summary>
		private TaskContext               m_taskContext     = null;

		/// <summary>
		/// Task ID to Task. It is a non-generic dictionary, so a missing key reads back as null
		/// rather than throwing, and every lookup below depends on that.
		/// </summary>
		// Keyed by the task IDs, the names of registry keys: found whatever their case (Mono keeps them in lower case).
		HybridDictionary                  m_tasks           = new HybridDictionary(2, true);



		#region Lifecycle methods

		public TaskManager(TELLERA.Components.Synchronization.SynchronizationComponent sc, TELLERA.Components.Registration.RegistrationComponent rc,
			               TELLERA.Components.Logging.LoggingComponent lc) {
			m_logger          = LogManager.GetLogger(GetType());
			m_providerManager = sc.ProviderManager;
			m_taskContext     = new TaskContext( this, sc, rc, lc );
		}



		/// <summary>
		/// Returns true even when some stored tasks failed to load, because LoadTaskList logs and
		/// skips each failure.
		/// </summary>
		public bool Initialize() {
			m_logger.Info("Initializing task manager");

			LoadTaskList();

			// Schedule loaded tasks

			foreach (Task task in m_tasks.Values) {
				task.Schedule();
			}

			return true;

		}



		public void Shutdown() {
			m_logger.Info("Shutting down task manager");

			// A task is stopped only while its status reports Running, so idle tasks are disposed
			// without waiting.
			foreach (Task task in m_tasks.Values) {
				task.Cancel();
				if ( task.Status.IsRunning() ) {
					task.Stop(SHUTDOWN_TASK_TIMEOUT);
				}

				task.Dispose();
			}
		
			m_tasks.Clear();

		}

		#endregion



		#region Public methods (ITaskManager)


		/// <summary>
		/// Inserts or updates by descriptor ID and returns that ID, or null when writing to the
		/// configuration store fails. A new task gets a fresh TaskStatus, and it is added and
		/// scheduled only after the save succeeds. An existing task keeps its status and has its
		/// descriptor updated.
		/// </summary>
		public string SaveTask(TaskDesc desc) {
			if ( desc == null ) {
				throw new ArgumentNullException("desc");
			}
			
			// A missing ID reads as null, which marks the descriptor as new.
			Task task = (Task)m_tasks[desc.ID];
			if ( task == null ) {	
				// this is a new task
				
				task = new Task(desc, m_taskContext);
				task.Status = new TaskStatus();
				
				if ( !SaveTaskEntry(task) ) {
					return null;
				}
				
				// only save the task if serialization is successful
				m_tasks.Add(task.Desc.ID, task);
				
				task.Schedule();
			}
			else {
				// this is a changed task
				task.UpdateDescriptor(desc);

				if ( !SaveTaskEntry(task) ) {
					return null;
				}
			}
			
			return task.Desc.ID;
		}



		/// <summary>
		/// Returns true for an unknown ID. Returns false while the task is running or when its
		/// stored entry cannot be removed. The store is cleared first, so on failure the task stays
		/// loaded.
		/// </summary>
		public bool DeleteTask(string taskId) {
			Task tsk = (Task)m_tasks[taskId];
			
			if ( tsk == null ) {
				// already deleted?
				return true;
			}

			if ( tsk.Status.IsRunning() ) {
				return false;
			}
			
			if ( DeleteTaskEntry(tsk) ) {
				m_tasks.Remove(taskId);
				tsk.Cancel();
				tsk.Dispose();
				
				return true;
			}
			else {
				return false;
			}
		}



		public ITaskCollection Tasks {

			get { return new TaskDescList(m_tasks); }

		}



		/// <summary>
		/// Results are in the same order as taskIds, with null in place of each unknown ID.
		/// </summary>
		public IList GetTaskStatus(StringCollection taskIds) {
			IList statusList = new ArrayList(taskIds.Count);

			foreach (string taskId in taskIds) {
				statusList.Add( GetTaskStatus(taskId) );
			}

			return statusList;
		}



		public TaskStatus GetTaskStatus(string taskId) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				return null;
			}
			return tsk.Status;
		}

		/// <summary>
		/// testRun selects TestStatus instead of the normal Status. An unknown ID gives null.
		/// </summary>
		public TaskStatus GetTaskStatus(string taskId, bool testRun) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				return null;
			}
			if ( !testRun ) {
				return tsk.Status;
			}
			else {
				return tsk.TestStatus;
			}
		}



		public TaskStatus ExecuteTask(string taskId, RunType runType) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				return null;
			}
			
			return tsk.Execute(runType);
		}



		public TaskStatus StopTask(string taskId, int timeout) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				return null;
			}

			return tsk.Stop(timeout);
		}
		#endregion



		#region Implementation methods
		/// <summary>
		/// Each stored ID loads on its own: a null descriptor, failed validation or any exception
		/// skips only that ID. A task enters the dictionary only after its descriptor, status and
		/// parameters are all in place. Keys compare case-insensitively, so a second ID that
		/// differs only in case throws on Add and is logged as not loadable.
		/// </summary>
		private void LoadTaskList() {
			TELLERA.Components.Config.ConfigManager cfg = TELLERA.Components.Config.ConfigManager.Instance;
			System.Collections.Generic.List<string> entries = cfg.ListObjects("SYNC_TASKS_COMPONENT");

			foreach (string id in entries) {
				try {
					TaskDesc desc = cfg.LoadObject<TaskDesc>("SYNC_TASKS_COMPONENT",id, typeof(TaskDesc));

					// Check that we got something, carry on if we didn't.
					if (desc==null) {continue;}

					if (!standardizeDesc(desc,id)) {continue;}

					Task task = new Task(desc, m_taskContext);
					// Status lives in a Status subkey under the task's own entry. A task without
					// one starts from a new TaskStatus.
					TaskStatus status = cfg.LoadObject<TaskStatus>("SYNC_TASKS_COMPONENT", id + "\\Status", typeof(TaskStatus));
					
					if ( status == null ) {
						status = new TaskStatus();
					}

					task.Status = status;

					m_logger.Debug("Loading parameters for type: "+desc.ParamsTypeName);
					// The parameters type is resolved from its stored name at run time, and the
					// loaded object replaces the descriptor's Parameters.
					task.Desc.Parameters = task.LoadParameters(id, Type.GetType(desc.ParamsTypeName));
					
					m_tasks.Add(id, task);
					
					m_logger.Info("Loaded task " + task.Desc.ID);

				}
				catch (Exception e) {
					m_logger.Warn("Can't load task " + id, e);
				}
			}
		}



		/// <summary>
		/// Writes the descriptor under its ID and then the parameters. Any exception in either step
		/// is logged and returned as false, so a parameter failure can follow an already written
		/// descriptor.
		/// </summary>
		private bool SaveTaskEntry(Task t) {
			try { 					
				TELLERA.Components.Config.ConfigManager.Instance.SaveObject("SYNC_TASKS_COMPONENT", t.Desc.ID, t.Desc, t.Desc.GetType());
				t.SaveParameters(t.Desc.ID);
				return true;
			}
			catch (Exception e) {
				m_logger.Warn("Can't save task " + t.Desc.ID, e);
				return false;
			}
		}



		/// <summary>
		/// Any exception becomes a logged false, which makes DeleteTask keep the task loaded.
		/// </summary>
		private bool DeleteTaskEntry(Task t) {
			try { 
				TELLERA.Components.Config.ConfigManager.Instance.DeleteObject("SYNC_TASKS_COMPONENT", t.Desc.ID);
				return true;
			}
			catch (Exception e) {
				m_logger.Warn("Can't delete task " + t.Desc.ID, e);
				return false;
			}
		}
		
		
		/// <summary>
		/// Sets the descriptor ID to the stored key name. It fills missing implementation and
		/// parameter type names only for the three built-in default IDs. It returns false when the
		/// provider ID is null or unknown to the provider manager. Example: an entry named Default
		/// Contacts with no type names gets ContactSyncTask and ContactTaskParameters, while other
		/// IDs keep their nulls.
		/// </summary>
		private bool standardizeDesc(TaskDesc desc, string id) {
			//Desc Standardization
			desc.ID = id;
			
			if (desc.ImplTypeName == null) {
				switch (desc.ID) {
					case "Default Directory":
						desc.ImplTypeName = (typeof(DirectorySyncTask)).FullName;
						break;
					case "Default Contacts":
						desc.ImplTypeName = (typeof(ContactSyncTask)).FullName;
						break;
					case "Default Calendar":
						desc.ImplTypeName = (typeof(CalendarSyncTask)).FullName;
						break;
				}
			}

			if (desc.ParamsTypeName == null) {
				switch (desc.ID) {
					case "Default Directory":
						desc.ParamsTypeName = (typeof(DirectoryTaskParameters)).FullName;
						break;
					case "Default Contacts":
						desc.ParamsTypeName = (typeof(ContactTaskParameters)).FullName;
						break;
					case "Default Calendar":
						desc.ParamsTypeName = (typeof(CalendarTaskParameters)).FullName;
						break;
				}
			}
			
			//End Standardization

			m_logger.Debug("Trying to Create Task Instance " + desc.Name);

			if (desc.ProviderID==null) {
				m_logger.Error("Provider not specified for task "+desc.Name);
				return false;
			}
			
			ProviderDesc providerDesc = m_providerManager.GetProviderDesc(desc.ProviderID);
			
			if (providerDesc == null) { //handles case where the provider I.D.does not exist and 
			                            // therefore the call returns null
			    m_logger.Error("Task Provider for "+ desc.Name + " was returned as null.");
			    return false;
			}
			
			return true;
		}
		#endregion

		#region ITaskStatusManager

		/// <summary>
		/// Each setter writes one field of the task's live TaskStatus. An unknown ID reads as null,
		/// so the property access throws, and the error is logged instead of reaching the caller.
		/// </summary>
		public void SetTaskStatusExecutorProcessState(string taskId, TaskState state) {
			try {
				Task tsk = (Task)m_tasks[taskId];
				tsk.Status.ExecutorProcessState = state;
			} catch (Exception e) {
				m_logger.Error("Failed to record task status " + state +" for task id "+taskId, e);
			} 
		}

		public void SetTaskStatusText(string taskId, string text) {
			try {
				Task tsk = (Task)m_tasks[taskId];
				tsk.Status.Text = text;
			} catch (Exception e) {
				m_logger.Error("Failed to record task status text"+ text+" for task id "+taskId, e);
			} 
		}

		public string GetTaskStatusText(string taskId) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				return null;
			}
			return tsk.Status.Text;
		}

		/// <summary>
		/// An unknown ID is logged and answered with the current time.
		/// </summary>
		public DateTime GetTaskStatusLastRun(string taskId) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				m_logger.Error("Task ID "+taskId+" not found when trying to retrieve Time of Last Run"); 
				return DateTime.Now;
			}
			return tsk.Status.Timestamp;
		}

		public DateTime GetTaskStatusLastScheduledRun(string taskId) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				m_logger.Error("Task ID "+taskId+" not found when trying to retrieve Time of Last Scheduled Run"); 
				return DateTime.Now;
			}
			return tsk.Status.LastScheduledRun;
		}

		/// <summary>
		/// Reports true for an unknown ID, so a caller polling for a deleted task sees a stop
		/// signal.
		/// </summary>
		public bool GetStopSignalled(string taskId) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				return true;
			}
			return tsk.StopSignalled;
		}

		public void SetTaskStatusCurrentSerial(string taskId, int serial) {
			try {
				Task tsk = (Task)m_tasks[taskId];
				tsk.Status.CurrentSerial = serial;
			} catch (Exception e) {
				m_logger.Error("Failed to record task serial " + serial +" for task id "+taskId, e);
			} 
		}

		public int GetTaskStatusCurrentSerial(string taskId) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				return 0;
			}
			return tsk.Status.CurrentSerial;
		}

		public void SetTaskStatusLastSerial(string taskId, int serial) {
			try {
				Task tsk = (Task)m_tasks[taskId];
				tsk.Status.LastSerial = serial;
			} catch (Exception e) {
				m_logger.Error("Failed to record task last serial " + serial +" for task id "+taskId, e);
			} 
		}

		public int GetTaskStatusLastSerial(string taskId) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				return 0;
			}
			return tsk.Status.LastSerial;
		}

		public void SetTaskStatusState(string taskId, TaskState state) {
			try {
				Task tsk = (Task)m_tasks[taskId];
				tsk.Status.State = state;
			} catch (Exception e) {
				m_logger.Error("Failed to record task status " + state +" for task id "+taskId, e);
			} 
		}

		/// <summary>
		/// An unknown ID reads as NotRun, the value a new TaskStatus starts with.
		/// </summary>
		public TaskState GetTaskStatusState(string taskId) {
			Task tsk = (Task)m_tasks[taskId];
			if ( tsk == null ) {
				return TaskState.NotRun;
			}
			return tsk.Status.State;
		}
		#endregion
	}
}

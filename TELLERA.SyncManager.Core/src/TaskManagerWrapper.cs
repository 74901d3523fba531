/*
 * Exposes ITaskManager as a MarshalByRefObject that forwards every call to one manager held in a
 * static field. The static TaskManager property must be set before any wrapper is constructed,
 * because the constructor throws otherwise. Since the field is static, every instance forwards to
 * the same manager. Calls that change or run tasks, and reads of Tasks, are logged at debug level,
 * while status queries pass through silently.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using log4net;

using TELLERA.Utils;

namespace TELLERA.SyncManager.Core {

	public class TaskManagerWrapper : MarshalByRefObject, ITaskManager {

		#region Proxy manipulation
		public static readonly string OBJECT_URI = "TELLERA/SyncManager/TaskManager";

		private static ITaskManager	s_tm;

		public static ITaskManager TaskManager {
			get { return s_tm; }
			set { s_tm = value; }
		}

		private static readonly ILog    s_log = LogManager.GetLogger(typeof(TaskManagerWrapper));
		#endregion


		public TaskManagerWrapper() {
			// Checked on each construction, so a wrapper created before setup fails at once rather
			// than on its first call.
			if ( s_tm == null ) {
				s_log.Error("Attempt to use unitinialized instance fo task manager");
				throw new ApplicationException("TaskManagerWrapper not initialized");
			}
		}

		#region ITaskManager implementation
		public string SaveTask(TaskDesc task) {
			// The IsDebugEnabled guard skips String.Format when debug logging is off.
			if ( s_log.IsDebugEnabled ) {
				s_log.Debug( String.Format("SaveTask( '{0}' )", task.ID) );
			}

			return s_tm.SaveTask(task);
		}

		public bool DeleteTask(string taskId) {
			if ( s_log.IsDebugEnabled ) {
				s_log.Debug( String.Format("DeleteTask( '{0}' )", taskId) );
			}

			return s_tm.DeleteTask(taskId);
		}

		public IList GetTaskStatus(StringCollection taskIds) {
			return s_tm.GetTaskStatus(taskIds);
		}

		public TaskStatus GetTaskStatus(string taskId) {
			return s_tm.GetTaskStatus(taskId);
		}

		public TaskStatus GetTaskStatus(string taskId, bool testRun) {
			return s_tm.GetTaskStatus(taskId, testRun);
		}

		public TaskStatus ExecuteTask(string taskId,TELLERA.Components.Synchronization.RunType runType) {
			if ( s_log.IsDebugEnabled ) {
				s_log.Debug( String.Format("ExecuteTask( '{0}', {1} )", taskId, runType) );
			}

			return s_tm.ExecuteTask(taskId, runType);
		}

		public TaskStatus StopTask(string taskId, int timeout) {
			if ( s_log.IsDebugEnabled ) {
				s_log.Debug( String.Format("StopTask( '{0}', {1} )", taskId, timeout) );
			}

			return s_tm.StopTask(taskId, timeout);
		}

		public ITaskCollection Tasks {
			get { 
				if ( s_log.IsDebugEnabled ) {
					s_log.Debug("Tasks { get; }");
				}

				return s_tm.Tasks; 
			}
		}
		#endregion
	}
}

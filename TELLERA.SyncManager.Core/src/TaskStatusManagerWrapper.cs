/*
 * Exposes ITaskStatusManager as a MarshalByRefObject that forwards each call unchanged, without
 * logging, to one manager stored in a static field. The static TaskStatusManager property must be
 * assigned before any instance is constructed, because the constructor throws while it is still
 * null. All instances share that one manager.
 */
using System;

using log4net;

using TELLERA.Utils;

namespace TELLERA.SyncManager.Core {
	public class TaskStatusManagerWrapper : MarshalByRefObject, ITaskStatusManager {

		#region Proxy manipulation
		public static readonly string OBJECT_URI = "TELLERA/SyncManager/TaskStatusManager";

		private static ITaskStatusManager	s_tsm;

		public static ITaskStatusManager TaskStatusManager {
			get { return s_tsm; }
			set { s_tsm = value; }
		}

		private static readonly ILog    s_log = LogManager.GetLogger(typeof(TaskStatusManagerWrapper));
		#endregion


		/// <summary>
		/// The check runs on every construction, so missing setup shows up when a wrapper is
		/// created, not on the first forwarded call.
		/// </summary>
		public TaskStatusManagerWrapper() {
			if ( s_tsm == null ) {
				s_log.Error("Attempt to use unitinialized instance fo task status manager");
				throw new ApplicationException("TaskManagerWrapper not initialized");
			}
		}

		/// <summary>
		/// Behaviour for unknown IDs, such as the fallback times, serials and state, comes from the
		/// wrapped manager.
		/// </summary>
		public DateTime GetTaskStatusLastRun(string taskId) {
			return s_tsm.GetTaskStatusLastRun( taskId );
		}

		public DateTime GetTaskStatusLastScheduledRun(string taskId) {
			return s_tsm.GetTaskStatusLastScheduledRun(taskId);
		}

		public void SetTaskStatusExecutorProcessState(string taskId, TaskState state) {
			s_tsm.SetTaskStatusExecutorProcessState(taskId, state);
		}

		public string    GetTaskStatusText           (string taskId) {
			return s_tsm.GetTaskStatusText(taskId);
		}
	
		public void      SetTaskStatusText           (string taskId, string text) {
			s_tsm.SetTaskStatusText(taskId, text);
		}

		public bool      GetStopSignalled            (string taskId) {
			return s_tsm.GetStopSignalled(taskId);
		}

		public void		 SetTaskStatusCurrentSerial  (string id, int serial)  {
			s_tsm.SetTaskStatusCurrentSerial(id, serial);
		}
	
		public int		 GetTaskStatusCurrentSerial  (string id)  {
			return s_tsm.GetTaskStatusCurrentSerial(id);
		}

		public void		 SetTaskStatusLastSerial     (string id, int serial)  {
			s_tsm.SetTaskStatusLastSerial(id, serial);
		}
	
		public int		 GetTaskStatusLastSerial     (string id)  {
			return s_tsm.GetTaskStatusLastSerial(id);
		}

		public void		 SetTaskStatusState          (string id, TaskState state)  {
			s_tsm.SetTaskStatusState(id, state);
		}
	
		public TaskState GetTaskStatusState          (string id)  {
			return s_tsm.GetTaskStatusState(id);
		}
	}
}

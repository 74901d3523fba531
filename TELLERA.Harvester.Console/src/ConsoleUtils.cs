/*
 * Builds and describes harvester jobs for the console UI, and shows error dialogs. The job
 * factories look up a provider through the remote provider manager and reject it unless it is a
 * mail-scan provider with the stubbing-scan capability. They then create a TaskDesc with a fresh
 * braced GUID, serialized type names and a parameters object that holds the provider ID.
 * GetDefaultJobs looks up a category's active task and may activate one as a side effect. The
 * description helpers turn a TaskDesc and its TaskStatus into user-facing sentences, and the
 * nested comparers give the name and system-type sort orders.
 */
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Harvester.HarvesterCore;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TELLERA.Components.Logging;

using TELLERA.Harvester.Console.Main;

using TELLERA.Components.Serialization;

namespace TELLERA.Harvester.Console
{
	/// <summary>
	/// Utility functions for the harvester console application.
	/// </summary>
	public static class ConsoleUtils
	{
		/// <summary>
		/// The display names given to jobs made by the stubbing, manual retention and archiving
		/// factories.
		/// </summary>
		private const string STUBBING_TASK_NAME = "Stubbing Task";

		private const string MANUAL_RETENTION_TASK_NAME = "Manual Retention Task";

		private const string ARCHIVING_TASK_NAME = "Archiving Task";

		public const int REFRESH_INTERVAL_MILLISECONDS = 10000; // Every 10s.

		/// <summary>
		/// One mask per weekday, Sunday first, handed unchanged to the Schedule constructor by the
		/// default stubbing and archiving factories.
		/// </summary>
		private static readonly uint[] DEFAULT_SCHEDULE = new uint[]{
			0x00FFFFFF, // Sunday
			0x0080000F, // Monday
			0x0080000F, // Tuesday
			0x0080000F, // Wednesday
			0x0080000F, // Thursday
			0x0080000F, // Friday
			0x00FFFFFF, // Saturday
		};

		/// <summary>
		/// Same layout as DEFAULT_SCHEDULE, with one entry per day starting Sunday; only the
		/// default manual retention job uses it.
		/// </summary>
		private static readonly uint[] DEFAULT_TAGGING_SCHEDULE = new uint[]{
			0x00FFFFFF, // Sunday
			0x00FC00FF, // Monday
			0x00FC00FF, // Tuesday
			0x00FC00FF, // Wednesday
			0x00FC00FF, // Thursday
			0x00FC00FF, // Friday
			0x00FFFFFF, // Saturday
		};

		/// <summary>
		/// Takes the logging component from the application-state singleton, so that
		/// ApplicationState must already hold a ComponentContext before any error form can be
		/// built.
		/// </summary>
		public static Form CreateErrorForm(string message, Exception exception, bool isFatal)
		{
			ComponentContext ctx = ApplicationState.GetInstance().ComponentContext;
			LoggingComponent lc = ctx.logComponent;
			return new ErrorForm(message, exception, isFatal, lc);
		}

		/// <summary>
		/// Same as the overload above, but with no caller-supplied message; only the exception is
		/// passed to ErrorForm.
		/// </summary>
		public static Form CreateErrorForm(Exception exception, bool isFatal)
		{
			ComponentContext ctx = ApplicationState.GetInstance().ComponentContext;
			LoggingComponent lc = ctx.logComponent;
			return new ErrorForm(exception, isFatal, lc);
		}

		public static void ErrorMessage(string text)
		{
			MessageBox.Show(text, AppResources.TitleError, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Returns true only when the user confirmed the dialog and the update was committed. A
		/// missing task status shows an error box and returns false without opening the editor.
		/// </summary>
		public static bool EditImportJob(IWin32Window owner, ITaskManager manager, TaskDesc task)
		{
			if (manager == null)
			{
				throw new ArgumentNullException("manager");
			}

			if (task == null)
			{
				throw new ArgumentNullException("task");
			}

			bool commitNeeded = false;
			TaskStatus taskStatus = manager.GetTaskStatus(task.ID);
			if (taskStatus == null)
			{
				MessageBox.Show(owner, AppResources.MessageFailedToRetrieveTaskStatus, AppResources.TitleError, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				// The editor is told whether the task has already started, and the using block
				// disposes the form on every path.
				using (ImportJobEditForm frm = ImportJobEditForm.CreateUpdateImportJobForm(task, taskStatus.IsStarted))
				{
					DialogResult result = frm.ShowDialog(owner);
					if (result == DialogResult.OK)
					{
						task = frm.GetUpdatedTask();
						// The commit happens before the flag is set, so an exception from
						// CommitChange propagates and the method never reports success.
						TaskChangeAction.Update.CommitChange(manager, task);
						commitNeeded = true;
					}
				}
			}
			return commitNeeded;
		}

		/// <summary>
		/// Lists only providers whose SyncType is MailScan, sorted by SystemType (not by name)
		/// through ProviderDescNameComparer. An empty configuration yields an empty array.
		/// </summary>
		public static ProviderDesc[] GetMailScanProviders()
		{
			List<ProviderDesc> list = new List<ProviderDesc>();
			IProviderManager pm = ApplicationState.GetInstance().GetRemoteProviderManager();
			foreach (ProviderDesc pd in pm.EnumConfiguredProviders())
			{
				if (pd.SyncType == SyncType.MailScan)
				{
				 	list.Add(pd);
				}
			}
			list.Sort(new ProviderDescNameComparer());
			return list.ToArray();
		}

		/// <summary>
		/// Uses the local provider manager, unlike the listing above, and returns null when the
		/// provider is missing or does not implement IMailScanProvider.
		/// </summary>
		public static IMailScanProvider GetMailScanProvider(string providerID)
		{
			IProviderManager pm = ApplicationState.GetInstance().GetProviderManager();
			return pm.GetProvider(providerID) as IMailScanProvider;
		}

		public static TaskDesc CreateImportJob(ProviderDesc providerDesc)
		{
			if (providerDesc == null)
			{
				throw new ArgumentNullException("providerDesc");
			}

			// Resolving the live provider is required because both the session config type name
			// and a fresh session config come from it.
			IMailScanProvider msp = GetMailScanProvider(providerDesc.ID);
			if (msp == null)
			{
				throw new ArgumentException(AppResources.ExceptionImportTaskProviderNotFound);
			}

			string taskType = ComponentSerializer.GetTypeProviderTypeName(typeof(ImportTask));
			string taskParamsType = ComponentSerializer.GetTypeProviderTypeName(typeof(ImportTaskParameters));
			string id = CreateUniqueID();
			Schedule schedule = new Schedule();
			// Import jobs get an empty Schedule, the category string "Import" and an empty third
			// argument, whereas the other factories pass their task-name constants there.
			TaskDesc td = new TaskDesc(id, "Import", string.Empty, schedule, taskType, taskParamsType);
			ImportTaskParameters itp = new ImportTaskParameters();
			itp.ImportSystemType = providerDesc.SystemType;
			itp.MailScanProviderID = providerDesc.ID;
			itp.MailScanSessionConfigType = ComponentSerializer.GetTypeProviderTypeName(msp.SessionConfigType);
			itp.MailScanSessionConfig = msp.CreateSessionConfig();
			td.Parameters = itp;

			return td;
		}

		public static TaskDesc GetDefaultStubbingJob(ITaskManager itm)
		{
			return GetDefaultJobs(itm, "Stubbing");
		}

		public static TaskDesc GetDefaultManualRetentionJob(ITaskManager itm)
		{
			return GetDefaultJobs(itm, "ManualRetention");
		}

		public static TaskDesc GetDefaultArchivingJob(ITaskManager itm)
		{
			return GetDefaultJobs(itm, "Archiving");
		}

		/// <summary>
		/// If the category already has an active task, it is returned. Otherwise the first task in
		/// the category is activated and returned, which changes manager state. Null comes back
		/// only when the category is empty.
		/// </summary>
		private static TaskDesc GetDefaultJobs(ITaskManager itm, string type)
		{
			string stubbingID = itm.GetActiveTask(type); 
			if (stubbingID != null)
			{	
				return itm.TaskDescs[stubbingID];
			}
			else
			{
				// If no active job found, activate the first in the collection
				ITaskCollection tasks = itm.GetTaskDescsByCategory(type);
				foreach (TaskDesc td in tasks)
				{
					itm.Activate(td.ID);
					return td;
				}
				return null;
			}
		}

		/// <summary>
		/// The default stubbing and manual retention jobs pass false as the first Schedule
		/// argument, while the default archiving job passes true.
		/// </summary>
		public static TaskDesc CreateDefaultStubbingJob(string providerID)
		{
			Schedule schedule = new Schedule(false, DEFAULT_SCHEDULE);
			return CreateStubbingJob(schedule, providerID);
		}

		public static TaskDesc CreateDefaultManualRetentionJob(string providerID)
		{
			Schedule schedule = new Schedule(false, DEFAULT_TAGGING_SCHEDULE);
			return CreateManualRetentionJob(schedule, providerID);
		}

		public static TaskDesc CreateDefaultArchivingJob(string providerID)
		{
			Schedule schedule = new Schedule(true, DEFAULT_SCHEDULE);
			return CreateArchivingJob(schedule, providerID);
		}

		public static TaskDesc CreateStubbingJob(Schedule schedule, string providerID)
		{
			if (schedule == null)
			{
				throw new ArgumentNullException("schedule");
			}
			
			IProviderManager pm = ApplicationState.GetInstance().GetRemoteProviderManager();
			ProviderDesc pd = pm.GetProviderDesc(providerID);
			if (pd == null)
			{
				throw new ArgumentException(AppResources.ExceptionStubbingTaskProviderNotFound, "providerID");
			}
			else if (pd.SyncType != SyncType.MailScan || (pd.Capabilities & SyncCapabilities.StubbingScan) == 0)
			{
				throw new ArgumentException(AppResources.ExceptionStubbingTaskProviderInvalid, "providerID");
			}

			string taskType = ComponentSerializer.GetTypeProviderTypeName(typeof(StubbingTask));
			string taskParamsType = ComponentSerializer.GetTypeProviderTypeName(typeof(StubbingTaskParameters));
			string id = CreateUniqueID();
			// The category string "Stubbing" is the one GetDefaultStubbingJob later queries, so
			// the two must stay equal.
			TaskDesc td = new TaskDesc(id, "Stubbing", STUBBING_TASK_NAME, schedule, taskType, taskParamsType);
			StubbingTaskParameters stp = new StubbingTaskParameters();

			stp.MailScanProviderID = providerID;
			td.Parameters = stp;
			
			return td;
		}

		public static TaskDesc CreateManualRetentionJob(Schedule schedule, string providerID)
		{
			if (schedule == null)
			{
				throw new ArgumentNullException("schedule");
			}

			IProviderManager pm = ApplicationState.GetInstance().GetRemoteProviderManager();
			ProviderDesc pd = pm.GetProviderDesc(providerID);
			if (pd == null)
			{
				throw new ArgumentException(AppResources.ExceptionManualRetentionTaskProviderNotFound, "providerID");
			}
			else if (pd.SyncType != SyncType.MailScan || (pd.Capabilities & SyncCapabilities.StubbingScan) == 0)
			{
				throw new ArgumentException(AppResources.ExceptionManualRetentionTaskProviderInvalid, "providerID");
			}

			string taskType = ComponentSerializer.GetTypeProviderTypeName(typeof(ManualRetentionTask));
			string taskParamsType = ComponentSerializer.GetTypeProviderTypeName(typeof(ManualRetentionTaskParameters));
			string id = CreateUniqueID();
			// "ManualRetention" must match the category used by GetDefaultManualRetentionJob.
			TaskDesc td = new TaskDesc(id, "ManualRetention", MANUAL_RETENTION_TASK_NAME, schedule, taskType, taskParamsType);
			ManualRetentionTaskParameters stp = new ManualRetentionTaskParameters();

			stp.MailScanProviderID = providerID;
			td.Parameters = stp;

			return td;
		}

		public static TaskDesc CreateArchivingJob(Schedule schedule, string providerID)
		{
			if (schedule == null)
			{
				throw new ArgumentNullException("schedule");
			}

			IProviderManager pm = ApplicationState.GetInstance().GetRemoteProviderManager();
			ProviderDesc pd = pm.GetProviderDesc(providerID);
			if (pd == null)
			{
				throw new ArgumentException(AppResources.ExceptionStubbingTaskProviderNotFound, "providerID");
			}
			else if (pd.SyncType != SyncType.MailScan || (pd.Capabilities & SyncCapabilities.StubbingScan) == 0)
			{
				throw new ArgumentException(AppResources.ExceptionStubbingTaskProviderInvalid, "providerID");
			}

			string taskType = ComponentSerializer.GetTypeProviderTypeName(typeof(ArchivingTask));
			string taskParamsType = ComponentSerializer.GetTypeProviderTypeName(typeof(ArchivingTaskParameters));
			string id = CreateUniqueID();
			// "Archiving" must match the category used by GetDefaultArchivingJob.
			TaskDesc td = new TaskDesc(id, "Archiving", ARCHIVING_TASK_NAME, schedule, taskType, taskParamsType);
			ArchivingTaskParameters atp = new ArchivingTaskParameters();

			atp.MailScanProviderID = providerID;
			td.Parameters = atp;

			return td;
		}

		/// <summary>
		/// Returns an array of TaskDesc sorted by name.
		/// </summary>
		public static TaskDesc[] SortJobsByName(ITaskCollection jobs)
		{
			if (jobs == null)
			{
				throw new ArgumentNullException("jobs");
			}
			// The collection is copied into a list because ITaskCollection is only enumerated
			// here; the sort never changes the source.
			List<TaskDesc> list = new List<TaskDesc>();
			foreach (TaskDesc td in jobs)
			{
				list.Add(td);
			}
			list.Sort(CreateByNameTaskDescComparer());
			return list.ToArray();
		}

		public static IComparer<TaskDesc> CreateByNameTaskDescComparer()
		{
			return new TaskDescNameComparer();
		}

		public static string GetJobScheduleDescription(TaskDesc job, TaskStatus status)
		{
			if (job == null)
			{
				throw new ArgumentNullException("job");
			}

			if (status == null)
			{
				throw new ArgumentNullException("status");
			}

			// An unscheduled job short-circuits before any transition lookup.
			if (!job.Schedule.IsScheduled)
			{
				return "Not scheduled to run. Press the \"Start\" button to activate the task.";
			}

			bool running = status.IsRunning;
			// DateTime.MinValue from the lookup means there is no upcoming transition, so the
			// schedule is either always on or never on, and the running flag decides which message
			// fits.
			DateTime transtime = job.Schedule.GetNextTransitionTime(DateTime.Now, Schedule.TransitionType.TO_ANY);
			if (transtime == DateTime.MinValue)
			{
				if (running)
				{
					return "Scheduled to run at all times.";
				}
				else
				{
					return "Not scheduled to run at any time. Stop the task and edit its schedule.";
				}
			}
			// Example: if the job is running and the next transition falls at 18:00, the result
			// reads "Will stop at <that time>."; a stopped job reads "Will start at …".
			return "Will " + (running ? "stop" : "start") + " at " + transtime.ToString() + ".";
		}

		public static string GetJobStatusDescription(TaskStatus status)
		{
			if (status == null)
			{
				throw new ArgumentNullException("status");
			}

			string preamble;
			// Finished states use the time of the previous transition; a pending job is split by
			// running, started-but-paused or never started. Unknown values give an empty string.
			switch (status.Completion)
			{
				case TaskStatus.CompletionStatus.Cancelled:
					preamble = "Cancelled at";
					break;
				case TaskStatus.CompletionStatus.Failed:
					preamble = "Failed at";
					break;
				case TaskStatus.CompletionStatus.Success:
					preamble = "Completed at";
					break;
				case TaskStatus.CompletionStatus.Pending:
					if (status.IsRunning)
					{
						preamble = "Running since";
					}
					else if (status.IsStarted) // Started but paused is a bit confusing.
					{
						preamble = "Stopped since";
					}
					else
					{
						return "Not yet started.";
					}
					break;
				default:
					return string.Empty; // unknown
			}

			string ts = status.PrevTransitionTime.ToString();
			// Example: a Failed status whose previous transition was at noon gives "Failed at
			// <noon timestamp>.".
			return preamble + " " + ts  + ".";
		}
		private static string CreateUniqueID()
		{
			// The "B" format wraps the 32 hyphenated hex digits in braces, and ToUpper makes the
			// letters uppercase, for example {0F3A…}.
			return Guid.NewGuid().ToString("B").ToUpper();
		}

		/// <summary>
		/// Compare task descriptions by name.
		/// </summary>
		private class TaskDescNameComparer:IComparer<TaskDesc>
		{
			/// <summary>
			/// A null argument sorts first, and names otherwise compare with the current culture,
			/// so the order can change with the UI locale.
			/// </summary>
			public int Compare(TaskDesc x, TaskDesc y)
			{
				int result;
				if (x == null)
				{
					result = -1;
				}
				else if (y == null)
				{
					result = 1;
				}
				else
				{
					result = String.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
				}
				return result;
			}
		}

		/// <summary>
		/// Compare provider descriptions by system type.
		/// </summary>
		private class ProviderDescNameComparer : IComparer<ProviderDesc>
		{
			/// <summary>
			/// Despite the class name, the ordering key is SystemType, compared under the current
			/// culture with nulls placed first.
			/// </summary>
			public int Compare(ProviderDesc x, ProviderDesc y)
			{
				int result;
				if (x == null)
				{
					result = -1;
				}
				else if (y == null)
				{
					result = 1;
				}
				else
				{
					result = String.Compare(x.SystemType, y.SystemType, StringComparison.CurrentCulture);
				}
				return result;
			}
		}
	}
}

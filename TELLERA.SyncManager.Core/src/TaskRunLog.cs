/*
 * Decides, separately for calendar, contacts and directory sync, whether the next run should be a
 * full one. It uses a run counter, a limit chosen by the sync period, and a force flag. Counters,
 * limits and flags are all public properties tagged with registry element names, so Load and Save
 * round-trip them through the configuration store under TASK_RUN_COMPONENT. Nothing in this class
 * increments the counters; callers set them through the properties and call Save.
 */
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;

using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
	public class TaskRunLog
	{
		/// <summary>
		/// Run counters compared against the limits below, one for each sync kind.
		/// </summary>
		private int m_calendarRuns = 0;
		private int m_contactRuns = 0;
		private int m_directoryRuns = 0;

		/// <summary>
		/// Per-period limits. These are instance fields despite their constant-style names, so
		/// values loaded through the limit properties replace these defaults.
		/// </summary>
		private int MONTH_CALENDAR_RUN_LIMIT = 3;
		private int MONTH_CONTACTS_RUN_LIMIT = 3;
		private int MONTH_DIRECTORY_RUN_LIMIT = 3;

		private int WEEK_CALENDAR_RUN_LIMIT = 4;
		private int WEEK_CONTACTS_RUN_LIMIT = 4;
		private int WEEK_DIRECTORY_RUN_LIMIT = 4;

		private int DAY_CALENDAR_RUN_LIMIT = 15;
		private int DAY_CONTACTS_RUN_LIMIT = 10;
		private int DAY_DIRECTORY_RUN_LIMIT = 7;

		/// <summary>
		/// When set, the matching ShouldScheduleFull call returns true whatever the counter or
		/// period.
		/// </summary>
		private bool m_forceFullCalendarRun = false;
		private bool m_forceFullContactRun = false;
		private bool m_forceFullDirectoryRun = false;
		public TaskRunLog()
		{
		}

		public bool ShouldScheduleFullCalendar(SyncStatusData status)
		{
			return ShouldScheduleFull(m_calendarRuns,TaskRunType.CALENDAR, status, m_forceFullCalendarRun);
		}

		public bool ShouldScheduleFullContacts(SyncStatusData status)
		{
			return ShouldScheduleFull(m_contactRuns, TaskRunType.CONTACTS, status, m_forceFullContactRun);
		}

		public bool ShouldScheduleFullDirectory(SyncStatusData status)
		{
			return ShouldScheduleFull(m_directoryRuns, TaskRunType.DIRECTORY, status, m_forceFullDirectoryRun);
		}
		
		/// <summary>
		/// A set force flag wins outright. Otherwise the period in status picks the limit table and
		/// runType picks the row. A full run is due only when runs is strictly greater than the
		/// limit. Example: the daily calendar limit is 15, so runs = 15 gives false and runs = 16
		/// gives true. The weekly contacts limit is 4, so runs = 5 gives true. Any period other
		/// than DAYS, WEEKS or MONTHS yields true.
		/// </summary>
		private bool ShouldScheduleFull(int runs, TaskRunType runType, SyncStatusData status, bool force)
		{
			if (force) { return true; }

			switch (status.period)
			{
				case Period.DAYS:

					if (runType == TaskRunType.CALENDAR && runs > this.DAY_CALENDAR_RUN_LIMIT)
					{
						return true;
					}
					if (runType == TaskRunType.CONTACTS && runs > this.DAY_CONTACTS_RUN_LIMIT)
					{
						return true;
					}
					if (runType == TaskRunType.DIRECTORY && runs > this.DAY_DIRECTORY_RUN_LIMIT)
					{
						return true;
					}
					return false;

				case Period.WEEKS	:

					if (runType == TaskRunType.CALENDAR && runs > this.WEEK_CALENDAR_RUN_LIMIT)
					{
						return true;
					}
					if (runType == TaskRunType.CONTACTS && runs > this.WEEK_CONTACTS_RUN_LIMIT)
					{
						return true;
					}
					if (runType == TaskRunType.DIRECTORY && runs > this.WEEK_DIRECTORY_RUN_LIMIT)
					{
						return true;
					}
					return false;

				case Period.MONTHS	:

					if (runType == TaskRunType.CALENDAR && runs > this.MONTH_CALENDAR_RUN_LIMIT)
					{
						return true;
					}
					if (runType == TaskRunType.CONTACTS && runs > this.MONTH_CONTACTS_RUN_LIMIT)
					{
						return true;
					}
					if (runType == TaskRunType.DIRECTORY && runs > this.MONTH_DIRECTORY_RUN_LIMIT)
					{
						return true;
					}
					return false;

				default: return true;

			}
		}

		#region Properties
		//Runs
		[RegistryElementAttribute("CalendarRuns")]
		public int CalendarRuns
		{
			get { return m_calendarRuns; }
			set { m_calendarRuns = value; }
		}


		[RegistryElementAttribute("ContactRuns")]
		public int ContactRuns
		{
			get { return m_contactRuns; }
			set { m_contactRuns = value; }
		}

		[RegistryElementAttribute("DirectoryRuns")]
		public int DirectoryRuns
		{
			get { return m_directoryRuns; }
			set { m_directoryRuns = value; }
		}


		//Run Limits

		//Monthly
		[RegistryElementAttribute("MonthCalendarRunLimit")]
		public int MonthCalendarRunLimit
		{
			get { return MONTH_CALENDAR_RUN_LIMIT; }
			set { MONTH_CALENDAR_RUN_LIMIT = value; }
		}

		//Weekly
		[RegistryElementAttribute("WeekCalendarRunLimit")]
		public int WeekCalendarRunLimit
		{
			get { return WEEK_CALENDAR_RUN_LIMIT; }
			set { WEEK_CALENDAR_RUN_LIMIT = value; }
		}

		//Daily
		[RegistryElementAttribute("DayCalendarRunLimit")]
		public int DayCalendarRunLimit
		{
			get { return DAY_CALENDAR_RUN_LIMIT; }
			set { DAY_CALENDAR_RUN_LIMIT = value; }
		}

		//Monthly
		[RegistryElementAttribute("MonthContactsRunLimit")]
		public int MonthContactsRunLimit
		{
			get { return MONTH_CONTACTS_RUN_LIMIT; }
			set { MONTH_CONTACTS_RUN_LIMIT = value; }
		}

		//Weekly
		[RegistryElementAttribute("WeekContactsRunLimit")]
		public int WeekContactsRunLimit
		{
			get { return WEEK_CONTACTS_RUN_LIMIT; }
			set { WEEK_CONTACTS_RUN_LIMIT = value; }
		}

		//Daily
		[RegistryElementAttribute("DayContactsRunLimit")]
		public int DayContactsRunLimit
		{
			get { return DAY_CONTACTS_RUN_LIMIT; }
			set { DAY_CONTACTS_RUN_LIMIT = value; }
		}

		//Monthly
		[RegistryElementAttribute("MonthDirectoryRunLimit")]
		public int MonthDirectoryRunLimit
		{
			get { return MONTH_DIRECTORY_RUN_LIMIT; }
			set { MONTH_DIRECTORY_RUN_LIMIT = value; }
		}

		//Weekly
		[RegistryElementAttribute("WeekDirectoryRunLimit")]
		public int WeekDirectoryRunLimit
		{
			get { return WEEK_DIRECTORY_RUN_LIMIT; }
			set { WEEK_DIRECTORY_RUN_LIMIT = value; }
		}


		//Daily
		[RegistryElementAttribute("DayDirectoryRunLimit")]
		public int DayDirectoryRunLimit
		{
			get { return DAY_DIRECTORY_RUN_LIMIT; }
			set { DAY_DIRECTORY_RUN_LIMIT = value; }
		}

		[RegistryElementAttribute("ForceFullCalendarRun")]
		public bool ForceFullCalendarRun
		{
			get { return m_forceFullCalendarRun; }
			set { m_forceFullCalendarRun = value; }
		}

		[RegistryElementAttribute("ForceFullContactRun")]
		public bool ForceFullContactRun
		{
			get { return m_forceFullContactRun; }
			set { m_forceFullContactRun = value; }
		}
		[RegistryElementAttribute("ForceFullDirectoryRun")]
		public bool ForceFullDirectoryRun
		{
			get { return m_forceFullDirectoryRun; }
			set { m_forceFullDirectoryRun = value; }
		}

		/// <summary>
		/// Selects which counter and which limit row ShouldScheduleFull uses.
		/// </summary>
		public enum TaskRunType
		{
			CONTACTS,
			CALENDAR,
			DIRECTORY
		}
		#endregion

		#region Persistence

		/// <summary>
		/// Reads the stored instance under the shared lock. A missing entry yields a new instance
		/// with default counters, limits and flags.
		/// </summary>
		public static TaskRunLog Load()
		{
			lock (m_lockObject)
			{
				TaskRunLog td = ConfigManager.Instance.LoadObject<TaskRunLog>("TASK_RUN_COMPONENT", typeof(TaskRunLog));

				if (td == null)
				{
					//make a new TaskRunLog instance
					td = new TaskRunLog();
				}
				return td;
			}
		}

		/// <summary>
		/// Overwrites the stored instance with this one's current properties, under the same lock
		/// as Load.
		/// </summary>
		public void Save() 
		{
			lock (m_lockObject)
			{
				ConfigManager.Instance.SaveObject("TASK_RUN_COMPONENT", this, typeof(TaskRunLog));
			}
		}

		/// <summary>
		/// Writes a new default instance, replacing any stored counters, limits and force flags.
		/// </summary>
		public static void SaveNew()
		{
			TaskRunLog tscm = new TaskRunLog();
			ConfigManager.Instance.SaveObject("TASK_RUN_COMPONENT", tscm, typeof(TaskRunLog));
		}
		#endregion

		/// <summary>
		/// Static lock object shared by Load and Save across all instances.
		/// </summary>
		static         string           m_lockObject = "lock"; 

	}
}

/*
 * Runs a capture policy search on a timer as a Windows service, and only does the work on the
 * primary SyncManager. If CheckCustomerCapability is set, it also requires the backend
 * OnPremisesJournalingEnabled capability. OnStart starts two timers. The search timer fires at
 * once, then daily, or every minute while the searcher can't be built. The schedule-check timer
 * fires after one minute, then hourly. Once a check reads a usable Directory sync schedule,
 * SetCapturePolicySearchTimer moves the search to OffsetBeforeDirectorySync hours before the next
 * sync. The check then slows to the configured interval and stores that schedule in
 * DirectorySyncSchedule for later comparison. OnStop signals m_canceler, then disposes both timers
 * and the searcher.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.ServiceProcess;

// Loggging facilities
using log4net;

// TELLERA components
using TELLERA.Components.Logging;
using TELLERA.Components;
using TELLERA.SyncManager.Core;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;

namespace TELLERA.CapturePolicySearch
{
    public partial class CapturePolicySearchService : ServiceBase
    {
        /// <summary>
        /// The subkey used to load/save logging information for CapturePolicySearch
        /// </summary>
        private static readonly string CAPTURE_POLICY_SEARCH_LOGGING_ENTRY = "CapturePolicySearch";

        /// <summary>
        /// The logger that will be used for this class
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(typeof(CapturePolicySearchService));

        /// <summary>
        /// The directory scheduler task id
        /// </summary>
        private const string DIRECTORY_TASK_ID = "Default Directory";

        /// <summary>
        /// Work canceler object used to signal threads to gracefully abort, if needed.
        /// </summary>
        private WorkCanceler m_canceler = new WorkCanceler();
        
        /// <summary>
        /// CapturePolicy search
        /// </summary>
        private ICapturePolicySearch m_cps;

        /// <summary>
        /// Service configuration settings
        /// </summary>
        private Properties.Settings m_settings = Properties.Settings.Default;

        /// <summary>
        /// The timer used to check the Directory sync schedule
        /// </summary>
        private Timer m_directorySyncScheduleCheckTimer;

        /// <summary>
        /// The timer used to fire off capture policy searching
        /// </summary>
        private Timer m_CapturePolicySearchRunTimer;

        public CapturePolicySearchService()
        {
            // Sets ServiceName and creates the components container that the Dispose override
            // releases.
            InitializeComponent();
        }

        /// <summary>
        /// Return service configuration settings
        /// </summary>
        private Properties.Settings Settings { get { return m_settings; } }

        /// <summary>
        /// Gets or sets the Directory sync schedule.
        /// </summary>
        /// <value>
        /// The Directory sync schedule.
        /// </value>
        public ScheduleData DirectorySyncSchedule { get; set; }

        /// <summary>
        /// Get or Sets the value between when the service checks for Directory Sync schedule change
        /// </summary>
        /// <value>
        /// The interval to check Directory Sync schedule
        /// </value>
        public ushort IntervalToCheckDirectorySyncSchedule { get; set; }

        /// <summary>
        /// Timer callbacks run on thread-pool threads, so m_cps, both timers and
        /// DirectorySyncSchedule are touched from several threads after this returns.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            m_logger.Info("OnStart: the service is starting...");

            // Initialize log4net
            InitializeLog4Net.InitializeFromRegistry(CAPTURE_POLICY_SEARCH_LOGGING_ENTRY);

            // Null here means the factory threw. The error was already logged, and the
            // every-minute timer below retries creation.
            m_cps = GetCapturePolicySearch();

            if (m_cps != null)
            {
                // A zero due time runs the first search right away. The one-day period holds only
                // until CheckDirectorySyncSchedule finds a usable schedule and re-times the timer.
                m_CapturePolicySearchRunTimer = new Timer(new TimerCallback(SearchCapturePolicy), null, new TimeSpan(0, 0, 0), new TimeSpan(1, 0, 0, 0));
                m_logger.Info("OnStart: For a start, set CapturePolicy search timer to run once a day. Later, the service will adjust the timer based of the Directory Sync schedule.");
            }
            else
            {
                // SearchCapturePolicy retries creation on each tick. Once creation succeeds, it
                // switches this timer to a one-day due time and period.
                m_CapturePolicySearchRunTimer = new System.Threading.Timer(new TimerCallback(SearchCapturePolicy), null, new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 1, 0));
                m_logger.Info("OnStart: Since we are not able to create CapturePolicySearch during OnStart, set CapturePolicy search timer to run once every minute for now. Once SyncManager is configured, the timer will be adjusted to run once a day. Later, the service will modify the timer again based of the Directory Sync schedule.");
            }

            // The setting is in hours and falls back to 12 in the settings defaults. Out-of-range
            // values are clamped to 1..168, so 0 becomes 12 and 200 becomes 168.
            ushort checkDirectorySyncScheduleInterval = Settings.DirectorySyncScheduleCheckInterval;

            // The value is a ushort, so only zero can reach this branch.
            if (checkDirectorySyncScheduleInterval <= 0)
            {
                m_logger.ErrorFormat("DirectorySyncScheduleCheckInterval in the service config file is less than or equal to 0. It is set to default value: 12 hours.");
                checkDirectorySyncScheduleInterval = 12;
            }

            // 168 hours is 7 days, so the schedule is checked at least once a week.
            if (checkDirectorySyncScheduleInterval > 168)
            {
                m_logger.ErrorFormat("DirectorySyncScheduleCheckInterval in the service config file is longer than once a week. It is set to at least check the Directory sync schedule once a week");
                checkDirectorySyncScheduleInterval = 168;
            }

            // Kept so CheckDirectorySyncSchedule can slow its own timer to this interval after the
            // first schedule is accepted.
            IntervalToCheckDirectorySyncSchedule = checkDirectorySyncScheduleInterval;

            // A one minute first delay and a one hour period.
            m_directorySyncScheduleCheckTimer = new Timer(new TimerCallback(CheckDirectorySyncSchedule), null, new TimeSpan(TimeSpan.TicksPerMinute), new TimeSpan(TimeSpan.TicksPerHour));//the value after timespan is for 1 hour

            // The check timer stays hourly until a schedule is accepted. That gives a failed first
            // attempt, such as one too close to the next sync, a retry within the hour.
            m_logger.Info("OnStart: the service will check for any changes to the Directory Sync schedule once every hour");

            m_logger.Info("OnStart: the service was started successfully");
        }


        /// <summary>
        /// Cancel comes first so a search already in m_cps.Run can see the signal. Disposing the
        /// timers stops new callbacks but doesn't wait for one that is already running.
        /// </summary>
        protected override void OnStop()
        {
            m_logger.Info("OnStop: the service is stopping");

            m_canceler.Cancel();
            if (m_CapturePolicySearchRunTimer != null)
            {
                m_CapturePolicySearchRunTimer.Dispose();
            }

            if (m_directorySyncScheduleCheckTimer != null)
            {
                m_directorySyncScheduleCheckTimer.Dispose();
            }

            // it doesn't hurt to call dispose on an already-disposed object
            if (m_cps != null) m_cps.Dispose();

            m_logger.Info("OnStop: the service stopped");
        }

        /// <summary>
        /// Turns any factory exception into a null result. Both callers treat null as "try again
        /// later" instead of failing the service start or a timer tick.
        /// </summary>
        private ICapturePolicySearch GetCapturePolicySearch()
        {
            ICapturePolicySearch cps = null;
            try
            {
                cps = CapturePolicySearchFactory.Create(CapturePolicySearchType.Administrator);
            }
            catch (Exception ex)
            {
                m_logger.Error("Unable to create ICapturePolicySearch.", ex);
            }

            return cps;
        }

        /// <summary>
        /// Call Search Capture Policy at interval if the service is configured to user administrator mode.
        /// </summary>
        /// <param name="objectState">State of the object.</param>
        private void SearchCapturePolicy(object objectState)
        {
            // Everything is caught and logged because this runs as a timer callback. An unhandled
            // exception on a thread-pool thread would end the service process.
            try
            {
                // Only reached when creation failed earlier, that is, while the timer runs every
                // minute.
                if (m_cps == null) // try to create it again.
                {
                    m_cps = GetCapturePolicySearch();
                    if (m_cps != null)
                    {
                        // The next search is a full day away, not immediate.
                        // CheckDirectorySyncSchedule may later replace this with a schedule-based
                        // due time.
                        m_CapturePolicySearchRunTimer.Change(new TimeSpan(1, 0, 0, 0), new TimeSpan(1, 0, 0, 0));
                        m_logger.Info("Finally able to create CapturePolicySearch. Adjusted the search timer to run once a day.");
                    }
                    else
                    {
                        m_logger.Warn("Still unable to create CapturePolicySearch, will try again on the next interval");
                        return;
                    }
                }
                
                // give the capture policy search a chance at loading
                // it tries load the configuration in each search interval to see 
                // if the service is running on primary sync manager

                DistributedMailboxSyncData distrData = MailboxSyncTask.LoadDistributedSyncLocation();
                // The role is reloaded on every tick, so a promotion to primary takes effect at
                // the next interval. Any isPrimary value other than 1 counts as secondary.
                if (distrData.isPrimary != 1)
                {
                    m_logger.Info("This is secondary SyncManager. CapturePolicy search only runs on the primary SyncManager. Return and do nothing until the next interval");
                    return;
                }

                // The && short-circuits, so the backend is only contacted when
                // CheckCustomerCapability is true, which is its default.
                if (Settings.CheckCustomerCapability && !IsOnPremisesJournalingEnabledOnTELLERABackend())
                {
                    m_logger.Debug("The CapturePolicySearch will not run until OnPremisesJournalingEnabled capability is enabled. To skip this check, open CapturePolicyService.exe config file, set CheckCustomerCapability to false and restart the service.");
                    return;
                }

                // Passing the shared canceler lets OnStop's Cancel reach a search that is in
                // progress.
                m_cps.Run(m_canceler);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
            }
        }

        /// <summary>
        /// Get the directory sync schedule.
        /// </summary>
        /// <returns>Directory sync schedule</returns>
        private ScheduleData GetDirectorySyncSchedule()
        {
            // Reads the Directory sync task under the "SYNC_TASKS_COMPONENT" key. A null result is
            // logged and passed back as null, and the caller handles that separately.
            TaskDesc directoryTaskDesc = ConfigManager.Instance.LoadObject<TaskDesc>("SYNC_TASKS_COMPONENT", DIRECTORY_TASK_ID, typeof(TaskDesc));

            if (directoryTaskDesc == null)
            {
                m_logger.Error("Unable to get Directory Sync TaskDesc from the registry");
                return null;
            }

            return directoryTaskDesc.Schedule;
        }

        /// <summary>
        /// Check the Directory sync schedule.
        /// </summary>
        /// <param name="objectState">State of the object.</param>
        private void CheckDirectorySyncSchedule(object objectState)
        {
            // Exceptions are caught for the same reason as in SearchCapturePolicy: this is a timer
            // callback.
            try
            {
                //There is no need to check Directory Sync Schedule if this is not the primary SyncManager
                DistributedMailboxSyncData distrData = MailboxSyncTask.LoadDistributedSyncLocation();
                // Secondary managers leave the check timer at its current period and never store a
                // schedule.
                if (distrData.isPrimary != 1)
                {
                    return;
                }

                m_logger.Debug("Going to check Directory Sync Schedule");

                ScheduleData currentDirectorySchedule = GetDirectorySyncSchedule();

                // DirectorySyncSchedule stays null until SetCapturePolicySearchTimer first
                // succeeds. Failed attempts therefore keep landing in this branch on each hourly
                // tick.
                if (DirectorySyncSchedule == null)
                {
                    //This is the first time that we are requesting for Directory sync schedule after OnStart
                    m_logger.Debug("We do not have Directory sync schedule in memory");
                    if (currentDirectorySchedule == null)
                    {
                        m_logger.Error("Unable to find the Directory sync schedule, the CapturePolicy will not run based of Directory sync schedule. Please make sure that the Directory sync schedule is setup properly.");
                        return;
                    }
                    else
                    {
                        // The check slows and the schedule is remembered only on success. For
                        // example, with an interval of 12, the next check comes 12 hours later and
                        // repeats every 12 hours.
                        if (SetCapturePolicySearchTimer(currentDirectorySchedule))
                        {
                            m_logger.Debug("This is the first time we have a valid Directory sync schedule in memory. Adjust the interval to check the Directory sync schedule to once every " + IntervalToCheckDirectorySyncSchedule + " hour(per configuration)");
                            // The interval setting is in hours.
                            m_directorySyncScheduleCheckTimer.Change(new TimeSpan(IntervalToCheckDirectorySyncSchedule * TimeSpan.TicksPerHour), new TimeSpan(IntervalToCheckDirectorySyncSchedule * TimeSpan.TicksPerHour));
                            DirectorySyncSchedule = currentDirectorySchedule;
                        }
                    }
                }
                else //Note: this is not the first time, service already knows the Directory sync schedule time
                {
                    // With a known schedule already in memory, a failed read keeps the current
                    // timer instead of resetting anything.
                    if (currentDirectorySchedule == null)
                    {
                        m_logger.Error("Unable to find the Directory Schedule. The service will use the existing Directory sync schedule stored in memory. If there is a new update to the Directory sync schedule, it will not be considered");
                        return;
                    }

                    // Change detection compares ToString output without regard to case. A schedule
                    // edit that leaves that text unchanged goes unnoticed.
                    if (!DirectorySyncSchedule.ToString().Equals(currentDirectorySchedule.ToString(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        m_logger.Info("The Directory sync schedule is different to the one that the service has in memory.");
                        // On failure the old schedule stays in memory. The strings still differ at
                        // the next check, so the adjustment is tried again.
                        if (SetCapturePolicySearchTimer(currentDirectorySchedule))
                        {
                            DirectorySyncSchedule = currentDirectorySchedule;
                            m_logger.Info("CapturePolicy timer adjusted per Directory sync schedule.");
                        }
                        else
                        {
                            m_logger.Info("CapturePolicy timer is not adjusted per new DirectorySync schedule.");
                        }
                    }
                    else
                    {
                        m_logger.Debug("The Directory Sync schedule has not changed");
                    }
                }

                m_logger.Debug("Completed checking Directory Sync Schedule");
            }
            catch (Exception ex)
            {
                m_logger.Error("Unable to check for the Directory sync schedule", ex);
            }
        }

        /// <summary>
        /// Sets the capture policy search timer based on the Directory sync schedule.
        /// </summary>
        /// <param name="directorySchedule">The directory sync schedule.</param>
        private bool SetCapturePolicySearchTimer(ScheduleData directorySchedule)
        {
            // Returns true only after the search timer has been changed or created. Every early
            // exit returns false, which leaves the caller's stored schedule as it was.
            try
            {
                bool daily = false;
                TimeSpan searchInterval;
                // Monthly schedules get the same 7-day search interval as weekly ones. Unknown
                // periods fall back to daily.
                switch (directorySchedule.Period)
                {
                    case Period.DAYS:
                        searchInterval = new TimeSpan(TimeSpan.TicksPerDay); //once a day(ticks)
                        daily = true;
                        break;
                    case Period.MONTHS:
                    case Period.WEEKS:
                        // 6,048,000,000,000 ticks is 7 × 864,000,000,000 ticks per day.
                        searchInterval = new TimeSpan(6048000000000); //7 days(ticks)
                        break;
                    default:
                        searchInterval = new TimeSpan(TimeSpan.TicksPerDay); //once a day(ticks)
                        m_logger.Warn("The Directory schedule period is invalid, set the CapturePolicy interval to run once per day");
                        daily = true;
                        break;
                }

                // The offset is in hours, with a default of 6 in the settings.
                ushort offsetBeforeDirectorySync = Settings.OffsetBeforeDirectorySync;
                // The offset is only range-checked for daily schedules, where it must fall between
                // 1 and 23. Weekly and monthly schedules take any ushort offset, including zero.
                if (daily)
                {
                    if (offsetBeforeDirectorySync <= 0)
                    {
                        m_logger.ErrorFormat("OffsetBeforeDirectorySync in the service config file is set to zero or less, which is incorrect. We are going to use six hours as the offset before the next Directory Sync run instead.");
                        offsetBeforeDirectorySync = 6;
                    }
                    else if (offsetBeforeDirectorySync >= 24)
                    {
                        m_logger.ErrorFormat("OffsetBeforeDirectorySync in the service config file is set to 24 hour or more, which is incorrect since the Sync schedule is set to run daily. We are going to use six hours as the offset before the next Directory Sync run instead");
                        offsetBeforeDirectorySync = 6;
                    }
                }
                
                TimeSpan offsetToCaptureDirTask = new TimeSpan(offsetBeforeDirectorySync, 0, 0);
                DateTime now = DateTime.Now;
                // DateTime.MinValue is treated as "no schedule configured".
                DateTime nextRunTime = directorySchedule.GetNextTransition();

                if (nextRunTime.Equals(DateTime.MinValue))
                {
                    m_logger.Warn("The Directory sync schedule has not been configured yet. Until it is configured, CapturePolicy service will run per default interval, instead of based of the Directory sync schedule.");
                    return false;
                }

                // Rejects a next run time that isn't in the future, before the offset is applied.
                TimeSpan testDelta = nextRunTime - now;
                if (testDelta.Ticks <= 0)
                {
                    m_logger.Warn("The next Directory sync run is in the past: " + nextRunTime.ToString() + ". Unable to adjust the CapturePolicySearchRunTimer. Will check again next time");
                    return false;
                }

                // Suppose the next sync is tomorrow at 02:00 and the offset is 6. At 10:00 today,
                // the search fires in 10 hours, at 20:00. At 21:00, 20:00 has already passed, so
                // this returns false and the next check retries.
                TimeSpan timeToNextRun = nextRunTime.Subtract(offsetToCaptureDirTask) - now;
                if (timeToNextRun.Ticks <= 0)
                {
                    m_logger.Info("The time delta between current date time and the next Directory Sync run is less than the OffsetBeforeDirectorySync: " + Settings.OffsetBeforeDirectorySync + " hours. The timer will not be adjusted until the next check");
                    return false;
                }

                // Only the hour of the next sync is shown. Its minutes are dropped from the
                // message.
                string timerSummaryInfo = "CapturePolicySearch timer to run once " + (daily ? "a day, " : "a week, ") + Settings.OffsetBeforeDirectorySync + " hours before Directory sync schedule at " + nextRunTime.Hour + ":00";
                
                // OnStart always creates the timer, so the else branch only covers the case where
                // it is null.
                if (m_CapturePolicySearchRunTimer != null)
                {
                    // After this first run, searches repeat every searchInterval. They are aligned
                    // to the schedule again only when a later check sees a different schedule.
                    m_CapturePolicySearchRunTimer.Change(timeToNextRun, searchInterval);
                    m_logger.Info("Changed " + timerSummaryInfo);
                }
                else
                {
                    m_CapturePolicySearchRunTimer = new Timer(new TimerCallback(SearchCapturePolicy), null, timeToNextRun, searchInterval);
                    m_logger.Info("Created a new " + timerSummaryInfo);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Returning false keeps the caller retrying on later checks instead of storing the
                // schedule.
                m_logger.Error("There is an issue when we try to Set CapturePolicySearch timer ", ex);
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is onpremises journaling enabled on TELLERA backend].
        /// </summary>
        /// <returns>True if OnPremisesJournalingEnabled customer capability is enabled in TELLERA Backend, otherwise false.</returns>
        private bool IsOnPremisesJournalingEnabledOnTELLERABackend()
        {
            // A new context is built on every call. When CheckCustomerCapability is on, the
            // backend is queried on every search tick.
            ComponentContext context = ComponentContext.newInstance();
            TELLERA.Components.Registration.RegistrationComponent registration = context.registrationComponent;
            m_logger.Info("Going to check with TELLERA backend for OnPremisesJournalingEnabled customer capability.");

            if (registration == null)
            {
                m_logger.Warn("Unable to create RegistrationComponent, thus, unable to check with TELLERA Backend. Unable to continue.");
                return false; //if we are unable to create registration, do not go further
            }

            // A failed backend call reports the capability as disabled, so that tick's search is
            // skipped.
            if (!registration.LoadCustomerCapabilitiesByRegistrationKey())
            {
                m_logger.Warn("Unable to get response from TELLERA Backend. Unable to continue. If the connectivity is resolved and you do not want to wait for the next interval, please restart the service.");
                return false; 
            }

            bool onPremisesJournalingEnabled = registration.CustomerCapabilities.OnPremisesJournalingEnabled;

            m_logger.Debug("OnPremisesJournalingEnabled on TELLERA backend is " + (onPremisesJournalingEnabled ? "enabled" : "disabled"));

            // The backend value is copied into the stored search parameters. They are saved only
            // when the stored value differs.
            Utils.Registry.CapturePolicySearchParameters parameters = Utils.Registry.CapturePolicySearchParameters.LoadCapturePolicySeacherConfigurationData();
            if (parameters.OnPremisesJournalingEnabled != onPremisesJournalingEnabled )
            {
                parameters.OnPremisesJournalingEnabled = onPremisesJournalingEnabled;
                Utils.Registry.CapturePolicySearchParameters.SaveCapturePolicySeacherConfigurationData(parameters);
                m_logger.Info("Set OnPremisesJournalingEnabled registry value to " + (onPremisesJournalingEnabled ? "true" : "false"));
            }

            return onPremisesJournalingEnabled;
        }
    }
}

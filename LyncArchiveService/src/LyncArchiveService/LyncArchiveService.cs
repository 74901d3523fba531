using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using log4net;
using TELLERA.Datacenter.Services.InstantMessage;
using TELLERA.Datacenter.Services.Discovery;
using TELLERA.Datacenter.Services;
using TELLERA.LyncArchive;
using Registry = TELLERA.Utils.Registry;
using TELLERA.LyncArchive.Metadata;
using TELLERA.Components.Utils;
using System.Threading.Tasks;
using TELLERA.EWS;
using TELLERA.EWS.Common;
using System.Net;

namespace LyncArchiveService
{
    /// <summary>
    /// Windows service that runs each archiver as a background task on a timer. A run starts only
    /// when archiving is enabled, there is enough free disk space, no archiver is still running and
    /// the hour is outside the excluded window.
    /// </summary>
    public class LyncArchiveService : ServiceBase
    {
        private static readonly string LYNC_ARCHIVE_SERVICE_LOGGING_ENTRY = "LyncArchiveService"; 
        private static readonly ILog _logger = LogManager.GetLogger(typeof(LyncArchiveService));
        /// <summary>
        /// Filled in OnStart, and every archiver gets the same metadata and startup parameters. An
        /// empty list makes the running check return false and the run loop start nothing.
        /// </summary>
        private static List<ILyncArchiver> _lyncArchivers = new List<ILyncArchiver>();
        /// <summary>
        /// Period of the checker timer, which is also its delay before the first tick.
        /// </summary>
        private const int ARCHIVE_INTERVAL_CHECKER = 5; //in minutes

        private Timer _lyncArchiveRunTimer;
        private Timer _lyncArchiveRunCheckerTimer;
        private System.ComponentModel.IContainer components = null;
        private int ExcludedStartHour { get; set; }
        private int ExcludedEndHour { get; set; }

        public LyncArchiveService()
        {
            InitializeComponent();

            //Set the ethod that the HttpWebRequest object uses to verify certificates (we always need to set this when we will be talking to the Rest Web Service)
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidationCallbackHelper.CertificateValidationCallBack);

            TELLERA.Components.Logging.InitializeLog4Net.InitializeFromRegistry(LYNC_ARCHIVE_SERVICE_LOGGING_ENTRY);
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                _logger.Info("------------------ OnStart: the service is starting ------------------");

                // Read once at startup for the archivers and the timer period. RunLyncArchivers
                // rereads the registry on every tick, so the enable flag, disk margin and excluded
                // hours change without a restart, but the interval and working directory do not.
                Registry.LyncArchiveParameters lap = Registry.LyncArchiveParameters.LoadConfiguration();
                LyncArchiveMetadata lam = new LyncArchiveMetadata(lap.WorkingDirectory, lap.ArchiveIntervalInHours, lap.ArchiveRangeInDays, lap.TrailingExportInHours);
                lam.CreateWorkingDirectories();

                CreateLyncArchivers(lam, lap);
                // Timers are created after the archivers exist because the run timer fires at once
                // (due time zero).
                ConfigureTimers(lap.ArchiveIntervalInHours);

                _logger.Info("------------------ OnStart: the service was started successfully ------------------");
            }
            catch (Exception e)
            {
                _logger.Error("Unable to start the service", e);
                // Rethrowing reports the start failure to the Service Control Manager.
                this.Stop();
                throw;
            }
        }

        protected override void OnStop()
        {
            try
            {
                _logger.Info("------------------ OnStop: the service is stopping ------------------");

                // The run timer can be null here once the checker has disposed it during excluded
                // hours.
                if(_lyncArchiveRunTimer != null) 
                {
                    _lyncArchiveRunTimer.Dispose();
                }

                if(_lyncArchiveRunCheckerTimer != null) 
                {
                    _lyncArchiveRunCheckerTimer.Dispose();
                }

                // The timers are disposed before the archivers are stopped, so no new run is
                // scheduled while stopping.
                if (IsAnyLyncArchiversRunning())
                {
                    StopLyncArchivers();
                }
                else
                {
                    _logger.Info("Lync archiver is not running. Completed stopping the service.");
                }
                _logger.Info("------------------ OnStop: the service was stopped successfully ------------------");
            }
            catch (Exception e)
            {
                _logger.Error("Unable to stop the service.", e);
                throw;
            }
        }

        /// <summary>
        /// Configure the timers to run Lync archiving when the service starts.  
        /// </summary>
        /// <param name="syncIntervalInHour">Number of hours to run Lync archiving</param>
        private void ConfigureTimers(int syncIntervalInHour)
        {
            // The first run starts immediately, then one every interval: with 6 hours, at startup,
            // +6h, +12h and so on.
            _lyncArchiveRunTimer = new Timer(RunLyncArchivers,
                                null,
                                new TimeSpan(0, 0, 0),
                                new TimeSpan(TimeSpan.TicksPerHour * syncIntervalInHour));
            _logger.Info(string.Format("Created a timer to run Lync archiving once every {0} hour(s)", syncIntervalInHour));

            // The interval is passed as state so the checker can recreate the run timer with the
            // same period after excluded hours end.
            _lyncArchiveRunCheckerTimer = new Timer(CheckLyncArchivingRun,
                syncIntervalInHour,
                new TimeSpan(TimeSpan.TicksPerMinute * ARCHIVE_INTERVAL_CHECKER),
                new TimeSpan(TimeSpan.TicksPerMinute * ARCHIVE_INTERVAL_CHECKER));
            _logger.Info(string.Format("Created a timer to check for Lync archiving run once every {0} minutes - this timer's start will be delayed for {0} minutes.", ARCHIVE_INTERVAL_CHECKER));
        }

        /// <summary>
        /// The main method that the Lync archiving thread timer will call when it is time to run the archiving.  This method does a couple of things.
        /// 1) It first decide if Lync archiving should run, if not, it returns.
        /// If Lync archiving can run, it will start the Lync SQL archiver (task) which archives the most current messages from mssql db, and the Exchange Lync archiver
        /// which archives legacy messages from Lync mailbox.
        /// 2) If can run, it will get the most current available RetentionPolicyDays and pass it to the Lync archivers.
        /// </summary>
        /// <param name="state"></param>
        private void RunLyncArchivers(Object state)
        {
            // The excluded hours are copied into properties that the checker timer also reads.
            // Until the first tick sets them both are 0, which IsExcludedHours treats as no
            // excluded hours.
            Registry.LyncArchiveParameters archiveParameters = Registry.LyncArchiveParameters.LoadConfiguration();
            ExcludedStartHour = archiveParameters.ExcludedStartHour;
            ExcludedEndHour = archiveParameters.ExcludedEndHour;

            if (!IsReadyToRun(archiveParameters))
            {
                return;
            }

            // Logging only: IsReadyToRun has already returned false inside the excluded window.
            if (ExcludedStartHour == ExcludedEndHour)
            {
                _logger.Info(
                    string.Format("Lync archiving will run 24/7 since there is no excluded hours (ExcludedStartHour and ExcludedEndHour have the same value of: {0})", ExcludedEndHour));
            }
            else
            {
                _logger.Info(string.Format("Current local datetime: {0} is NOT between the excluded hours (between {1}:00-{2}:00).", DateTime.Now, ExcludedStartHour, ExcludedEndHour));
            }

            // EWS settings are reloaded from the registry before every run, so registry changes
            // apply without a restart.
            ConfigureEWSSettings();

            int oldestRetentionPolicyDays;

            // Any failure here, including a missing discovery URL or service entry, skips this run
            // only. The next tick tries again.
            try
            {
                Registry.TELLERARootRegistryParameters telleraRootRegParams = Registry.TELLERARootRegistryParameters.LoadConfiguration();
                if (string.IsNullOrEmpty(telleraRootRegParams.DiscoveryServiceUrl))
                {
                    throw new ApplicationException("Discovery service url is either null or empty in the registry.");
                }

                DiscoveryService discoveryService = new DiscoveryService(telleraRootRegParams.DiscoveryServiceUrl.Trim(), archiveParameters.ClientRegistration, archiveParameters.CustomerId, TELLERA.Components.VersionStamp.thisVersion,
                                    "TELLERAClient");

                ServiceEntry instantMessageRestServiceEntry = discoveryService.GetInstantMessageRestServiceEntry();

                if (instantMessageRestServiceEntry == null)
                {
                    throw new ApplicationException("The Instant Message Rest service entry is null");
                }

                InstantMessageService ims = new InstantMessageService(instantMessageRestServiceEntry.Href, archiveParameters.ClientRegistration, archiveParameters.CustomerId);
                oldestRetentionPolicyDays = ims.GetRetentionPolicyDays();

                DateTime firstDayOf1900 = new DateTime(1900, 1, 1);
                // Counts whole days from 1900-01-01 to today. A larger retention is lowered to
                // this count, so today minus the retention never falls before 1900-01-01. For
                // example, with 45000 days counted, a retention of 50000 becomes 45000.
                int daysTillDateToday = (DateTime.Now.Date - firstDayOf1900.Date).Days;
                if (oldestRetentionPolicyDays > daysTillDateToday)
                {
                    //We don't want to let Lync archiver sets the retention policy day to "Never delete" to past year 1900 because it will still 
                    //result in negative DateTime when it is written to the archiver metadata and archive file, resulting in datetime being written
                    //to be January 1st, year 1600!  
                    _logger.Warn(
                        string.Format("Retention policy days is set to: {0} in the datacenter which is older than year 1900. Lync client is going to set the retention policy days to as far as year 1900.", oldestRetentionPolicyDays));
                    oldestRetentionPolicyDays = daysTillDateToday;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to get the oldest retention policy days from the datacenter.", ex);
                return;
            }

            // Each archiver gets its own task and this method does not wait for them. The next
            // tick is held back by the running check in IsReadyToRun. Since C# 5, foreach gives
            // each lambda its own archiver.
            foreach(var archiver in _lyncArchivers)
            {
                Task.Factory.StartNew(() => { archiver.Run(oldestRetentionPolicyDays); });
            }
        }

        /// <summary>
        /// This method determines whether we should run Lync archiving.  Lync archiving is therefore not guaranteed to run when every timer tick happens,
        /// since Lync archiving uses thread to acheieve concurrency.  If it cannot run, it will log the reason why and returns false.
        /// </summary>
        /// <param name="lap">Lync archiving registry parameters</param>
        /// <returns>True - if ready to run Lync archiving, False otherwise</returns>
        
        private bool IsReadyToRun(Registry.LyncArchiveParameters lap)
        {
            //Do not run if the configuration setting is false
            if (!lap.EnableLyncArchive)
            {
                _logger.Warn("Lync archiving will not run since EnableLyncArchive registry value is false. Before enabling it (either via Vaultbox Console or directly modify the registry), please make sure the directory sync has run at least once and distributed Lync archiving is configured (if necessary).");
                return false;
            }

            // Checks free space on the working directory's disk against the configured margin in
            // MB.
            DiskFreeSpaceChecker dfc = new DiskFreeSpaceChecker(lap.WorkingDirectory, lap.DiskMarginMB);
            string warningMessage;
            string errorMessage = string.Empty;

            //Do not run the Lync archiving if we don't have enough disk space available
            if (!dfc.IsFreeDiskSpaceAvailable(out warningMessage, out errorMessage))
            {
                _logger.Error(string.Format("Lync archiving run is cancelled due to insufficient disk space. Reason: {0}", errorMessage));
                // A disk space shortage also stops archivers that are already running, not just
                // the new run. This check comes before the running check, so it applies even
                // mid-run.
                StopLyncArchivers();
                return false;
            }

            //Do not run if currently archiving is still running
            if (IsAnyLyncArchiversRunning())
            {
                _logger.Info("Lync archiving is currently still running.");
                return false;
            }

            // Do not run if it is currently within the excluded hours
            bool isExcluded;
            try
            {
                isExcluded = IsExcludedHours();
            }
            catch (ArgumentException)
            {
                return false;
            }

            if (isExcluded)
            {
                _logger.Info(string.Format("Lync archiving will not run since it is within the excluded hours (between {0}:00-{1}:00).",
                            ExcludedStartHour, ExcludedEndHour));
                return false;
            }

            return true;
        }

        
        /// <summary>
        /// This method checks if:
        ///    1) the current ticking time happens to be between the ExcludedStartTime and ExcludedEndTime, the timer for running Lync archiving
        ///        will be disposed (set to null) and the currently running Lync archiving (if any) will be stopped.  
        ///        
        ///    2) Recreate the timer for running Lync archiving in case it has been disposed and we are no longer within the excluded hours.
        /// </summary>
        /// <param name="state"></param>
        private void CheckLyncArchivingRun(Object state)
        {
            // Outside excluded hours the checker only recreates a run timer that was disposed. A
            // live timer is left untouched.
            bool isExcluded;
            try
            {
                isExcluded = IsExcludedHours();
            }
            catch (ArgumentException)
            {
                return;
            }

            if (!isExcluded)
            {
                if (_lyncArchiveRunTimer == null)
                {
                    // It is possible to have _lyncArchivingRunTimer == null if from the last checker timer tick it is within
                    // the excluded hours to run Lync archiving but now it is not.
                    int hoursTickFrequency = (int)state;

                    // Due time zero starts a run within one checker period (5 minutes) after the
                    // excluded window ends. The period is the startup interval, not the current
                    // registry value.
                    _lyncArchiveRunTimer = new System.Threading.Timer(RunLyncArchivers,
                                                  null,
                                                  new TimeSpan(0, 0, 0),
                                                  new TimeSpan(TimeSpan.TicksPerHour * hoursTickFrequency));
                    _logger.Info(string.Format("Recreated the timer to run Lync archiving once every {0} hour(s)", hoursTickFrequency));
                }

                return;
            }

            // Inside excluded hours, running archivers are stopped first and then the run timer is
            // dropped.
            if (IsAnyLyncArchiversRunning())
            {
                _logger.Info("Going to stop the Lync archiving run since it is within the excluded hours to run");
                StopLyncArchivers();
                _logger.Info("Completed stopping the Lync archiving run since it is within the excluded hours to run");
            }

            if (_lyncArchiveRunTimer != null)
            {
                _lyncArchiveRunTimer.Dispose();
                // Null is the marker the branch above checks before recreating the timer.
                _lyncArchiveRunTimer = null;
                _logger.Debug("Disposed the Lync archive run timer since we are in excluded hours to run");
            }
        }

        /// <summary>
        /// This method checks if the current date time hour falls between the ExcludedStartHour (inclusive) and ExcludedEndHour (exclusive). If yes, then 
        /// the Lync archiving will not run.
        /// </summary>
        private bool IsExcludedHours()
        {
            // Hours are compared with DateTime.Now.Hour, so only 0-23 is meaningful. Any other
            // value throws.
            if (ExcludedStartHour < 0 || ExcludedStartHour > 23)
            {
                string errorMessage = "ExcludedStartHour value in the registry must be between 0-23. Value: " + ExcludedStartHour;
                _logger.Error(errorMessage);
                throw new ArgumentException(errorMessage);
            }

            if (ExcludedEndHour < 0 || ExcludedEndHour > 23)
            {
                string errorMessage = "ExcludedEndHour value in the registry must be between 0-23. Value: " + ExcludedEndHour;
                _logger.Error(errorMessage);
                throw new ArgumentException(errorMessage);
            }

            if (ExcludedStartHour == ExcludedEndHour)
            {
                // This is for laziness - we just want it to run all the time, i.e. 7PM - 7PM will make it runs 24 hours!
                // If ExcludedStartHour and ExcludedEndHour are the same, then we want it to run 24 hours a day 
                return false;
            }

            // Start below end is a same-day window: 9 to 17 excludes 09:00-16:59. Otherwise the
            // window wraps midnight: 22 to 6 excludes 22:00-05:59.
            if (ExcludedStartHour < ExcludedEndHour)
            {
                if (DateTime.Now.Hour >= ExcludedStartHour && DateTime.Now.Hour < ExcludedEndHour)
                {
                    return true;
                }
            }
            else
            {
                // ExcludedStartHour > ExcludedEndHour
                if (DateTime.Now.Hour >= ExcludedStartHour || DateTime.Now.Hour < ExcludedEndHour)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// These are process-wide static settings, overwritten on every run from the registry.
        /// </summary>
        private void ConfigureEWSSettings()
        {
            Registry.TELLERAEwsParameters telleraEwsRegParams = Registry.TELLERAEwsParameters.LoadConfiguration();

            EwsGlobalSettings.AllowAutodiscoverRedirect = telleraEwsRegParams.AllowAutodiscoverRedirect;
            EwsGlobalSettings.EnableScpLookup = telleraEwsRegParams.EnableScpLookup;
            EwsGlobalSettings.EnableSslDetailLogging = telleraEwsRegParams.EnableSslDetailLogging;
            EwsGlobalSettings.OverrideCertValidation = telleraEwsRegParams.OverrideCertValidation;
            EwsGlobalSettings.TimeOut = telleraEwsRegParams.EWSTimeOut;
            EwsGlobalSettings.TraceEnabled = telleraEwsRegParams.EnableEWSTrace;
            EwsGlobalSettings.UserAgent = telleraEwsRegParams.UserAgent;
        }

        /// <summary>
        /// Archivers are run and stopped in the order added.
        /// </summary>
        private void CreateLyncArchivers(LyncArchiveMetadata lam, Registry.LyncArchiveParameters lap)
        {
            _lyncArchivers.Add(new LyncSQLArchiver(lam, lap));
            _lyncArchivers.Add(new ExchangeLyncArchiver(lam, lap));
        }

        /// <summary>
        /// Only archivers that report running are stopped. Null entries are skipped.
        /// </summary>
        private void StopLyncArchivers()
        {
            foreach(var archiver in _lyncArchivers)
            {
                if(archiver != null && archiver.IsRunning())
                {
                    archiver.Stop();
                }
            }
        }

        private bool IsAnyLyncArchiversRunning()
        {
            foreach(var archiver in _lyncArchivers)
            {
                if(archiver != null && archiver.IsRunning())
                {
                    return true;
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ServiceName = LYNC_ARCHIVE_SERVICE_LOGGING_ENTRY;
        }
    }
}

/*
 * Runs folder synchronization as a Windows service. OnStart loads configuration, prepares the
 * working directories and one shared ClientFolderSync runner, then starts two timers. The run
 * timer fires at once and then every SyncInterval hours. The checker timer fires every five
 * minutes; during the excluded hours it stops the runner and disposes the run timer, and
 * afterwards it recreates the run timer. Each run reloads configuration, checks free disk space,
 * skips if a run is in progress or the hour is excluded, copies settings onto the runner and the
 * EWS globals, and then runs.
 */
using TELLERA.Components.Logging;
using TELLERA.Components.Utils;
using TELLERA.Datacenter;
using TELLERA.Datacenter.Services.FolderSync;
using TELLERA.EWS;
using TELLERA.EWS.Common;
using TELLERA.FolderSync.Core;
using TELLERA.Utils.Registry;
using log4net;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.ServiceProcess;
using System.Threading;

namespace TELLERA.FolderSyncService
{
    public class FolderSyncService : ServiceBase
    {
        private static readonly string FOLDER_SYNC_SERVICE_LOGGING_ENTRY = @"FolderSyncService";
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FolderSyncService));

        /// <summary>
        /// Minutes between checker ticks, turned into seconds by multiplying by 60, so 5 gives 300
        /// seconds.
        /// </summary>
        private const int SYNC_INTERVAL_CHECKER = 5; // 05 mins
        private FolderSyncMetadata _folderSyncMetadata;
        private ClientFolderSync _folderSyncRun;
        /// <summary>
        /// The checker disposes this timer and sets it to null during excluded hours, and recreates
        /// it once they end.
        /// </summary>
        private Timer _folderSyncRunTimer;
        private Timer _folderSyncRunCheckerTimer;

        /// <summary>
        /// Read from configuration on every run and compared with the local clock hour, with valid
        /// values from 0 to 23.
        /// </summary>
        private int ExcludedStartHour { get; set; }
        private int ExcludedEndHour { get; set; }

        public FolderSyncService()
        {
            InitializeComponent();
            // ServicePointManager applies this callback to HTTPS connections across the whole
            // process, and setting it here puts it in place before any web service call.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidationCallbackHelper.CertificateValidationCallBack);
            InitializeLog4Net.InitializeFromRegistry(FOLDER_SYNC_SERVICE_LOGGING_ENTRY);
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                _logger.Info("OnStart: the service is starting...");

                // Any failure in this block is logged and rethrown, so the service control manager
                // sees the start as failed.
                FolderSyncParameters folderSyncParams = FolderSyncParameters.LoadConfiguration();

                _folderSyncMetadata = new FolderSyncMetadata(folderSyncParams.WorkingDirectory);
                _folderSyncMetadata.EnableDownloadUsersFromDatacenter = folderSyncParams.EnableDownloadUsersFromDatacenter;
                // The working directories are created before the runner is built on top of this
                // metadata.
                _folderSyncMetadata.CreateWorkingDirectories();

                string baseUrl = ServicesManager.GetInstance().Configuration.WebServicesBaseURL.ToString();
                IFolderSyncWebService folderSyncWebService = new FolderSyncWebService(baseUrl, folderSyncParams.ClientRegistration, folderSyncParams.CustomerId);
                _folderSyncRun = new ClientFolderSync(folderSyncWebService, _folderSyncMetadata);

                // Timers are created last because the run timer's first tick is due at once and
                // uses _folderSyncRun.
                ConfigureTimers(folderSyncParams.SyncInterval);

                _logger.Info("OnStart: the service was started successfully");
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to start the service", ex);
                throw;
            }
        }

        private void ConfigureTimers(int syncIntervalInHour)
        {
            // A due time of zero starts the first run right away on a thread-pool thread; an
            // interval of 2 then repeats it every 2 hours. The null state is not used by
            // RunFolderSync.
            _folderSyncRunTimer = new Timer(state => RunSafely(RunFolderSync, state), null, TimeSpan.Zero, TimeSpan.FromHours(syncIntervalInHour));
            _logger.Info("Created a timer to run folder sync once every " + syncIntervalInHour + " hour(s)");

            // The interval is passed as timer state so the checker can recreate the run timer with
            // the same period.
            _folderSyncRunCheckerTimer = new Timer(state => RunSafely(CheckFolderSyncRun, state), syncIntervalInHour, TimeSpan.FromSeconds(SYNC_INTERVAL_CHECKER * 60), TimeSpan.FromSeconds(SYNC_INTERVAL_CHECKER * 60));
            _logger.Info("Created a timer to check for folder sync run once every " + SYNC_INTERVAL_CHECKER + " minutes - this timer's start will be delayed for " + SYNC_INTERVAL_CHECKER + " minutes.");
        }

        /// <summary>
        /// Catches and logs any exception from a timer callback, such as the ArgumentException from
        /// IsExcludedHours. An unhandled exception on a System.Threading.Timer thread would
        /// otherwise end the process.
        /// </summary>
        private void RunSafely(TimerCallback callback, object state)
        {
            try
            {
                callback(state);
            }
            catch (Exception ex)
            {
                _logger.Error("Timer callback failed", ex);
            }
        }

        private void RunFolderSync(object objectState)
        {
            // Configuration is reloaded on every tick, so registry changes take effect on the next
            // run without a restart. The timer's own period stays as it was set at start.
            FolderSyncParameters folderSyncParams = FolderSyncParameters.LoadConfiguration();
            DiskFreeSpaceChecker diskFreeSpaceChecker = new DiskFreeSpaceChecker(folderSyncParams.WorkingDirectory, folderSyncParams.FreeDiskSpaceMarginInMB);

            string diskSpace;
            string errorMessage = string.Empty;
            // The disk check comes before the is-running check, so low disk space also stops a run
            // that is already in progress.
            if (!diskFreeSpaceChecker.IsFreeDiskSpaceAvailable(out diskSpace, out errorMessage))
            {
                _logger.Error("Folder sync run is cancelled due to insufficient disk space. Reason: " + errorMessage);
                if (_folderSyncRun.IsRunning())
                {
                    _folderSyncRun.Stop();
                }
                return;
            }

            // A run that lasts longer than the interval makes later ticks skip instead of
            // overlapping with it.
            if (_folderSyncRun.IsRunning())
            {
                _logger.Info("Folder sync is currently still running.");
                return;
            }

            // Settings are pushed onto the runner only when it is idle, so an active run keeps the
            // values it started with.
            _folderSyncMetadata.EnableDownloadUsersFromDatacenter = folderSyncParams.EnableDownloadUsersFromDatacenter;
            _folderSyncRun.EnableParallelFolderSync = folderSyncParams.EnableParallelFolderSync;
            _folderSyncRun.FreeDiskSpaceMarginInMB = folderSyncParams.FreeDiskSpaceMarginInMB;
            _folderSyncRun.MaxItemsChangesReturnedFromExchange = folderSyncParams.MaxItemsChangesReturnedFromExchange;
            _folderSyncRun.MaxSyncItemsPerFolder = folderSyncParams.MaxSyncItemsPerFolder;
            _folderSyncRun.NumParallelFolderSyncPerCPU = folderSyncParams.NumParallelFolderSyncPerCPU;
            _folderSyncRun.FileProcessingStatesDownloadMaxChunkSize = folderSyncParams.FileProcessingStatesDownloadMaxChunkSize;

            ExcludedStartHour = folderSyncParams.ExcludedStartHour;
            ExcludedEndHour = folderSyncParams.ExcludedEndHour;

            // An out-of-range hour throws from here, and RunSafely logs it, so the run is skipped.
            if (IsExcludedHours())
            {
                _logger.Info("Folder sync will not run since it is within the excluded hours (between " + ExcludedStartHour + ":00-" + ExcludedEndHour + ":00).");
                return;
            }
            else
            {
                // Equal start and end hours mean no window, and IsExcludedHours returns false for
                // them.
                if(ExcludedStartHour == ExcludedEndHour)
                {
                    _logger.Info("FolderSync will run 24/7 since there is no excluded hours and both ExcludedStartHour and ExcludedEndHour have the same value of: " + ExcludedEndHour);
                }
                else
                {
                    _logger.Info("Current local datetime: " + DateTime.Now + " is NOT between the excluded hours (between " + ExcludedStartHour + ":00-" + ExcludedEndHour + ":00).");
                }
            }

            // The EWS globals are refreshed from configuration before each run.
            ConfigureEWSSettings();

            _folderSyncRun.Run();
        }

        /// <summary>
        /// Returns true when the current local hour lies in the half-open window from start to end,
        /// and the window may wrap past midnight. With 14 and 20, hours 14 to 19 are excluded and
        /// 20 is not. With 23 and 6, hours 23 and 0 to 5 are excluded and 6 is not.
        /// </summary>
        private bool IsExcludedHours()
        {
            // Validate excluded hours range 0-23
            if (ExcludedStartHour < 0 || ExcludedStartHour > 23)
            {
                string msg = "ExcludedStartHour value in the registry must be between 0-23. Value: " + ExcludedStartHour;
                _logger.Error(msg);
                throw new ArgumentException(msg);
            }
            if (ExcludedEndHour < 0 || ExcludedEndHour > 23)
            {
                string msg = "ExcludedEndHour value in the registry must be between 0-23. Value: " + ExcludedEndHour;
                _logger.Error(msg);
                throw new ArgumentException(msg);
            }

            if (ExcludedStartHour == ExcludedEndHour)
            {
                return false;
            }
            else if (ExcludedStartHour < ExcludedEndHour) // same date
            {
                //e.g. 14 < 20
                if ((DateTime.Now.Hour >= ExcludedStartHour) && (DateTime.Now.Hour < ExcludedEndHour))
                {
                    return true;
                }
            }
            else if (ExcludedStartHour > ExcludedEndHour) // crossing over to next day 
            {
                // e.g. 23 > 06
                if ((DateTime.Now.Hour >= ExcludedStartHour) || (DateTime.Now.Hour < ExcludedEndHour))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Boxes the window onto the run timer. During excluded hours it stops any active run and
        /// disposes the timer, so no tick starts inside the window. Outside them it recreates the
        /// timer with due time zero, so a run starts at the first check after the window ends, up
        /// to five minutes late.
        /// </summary>
        private void CheckFolderSyncRun(object objectState)
        {
            if (!IsExcludedHours())
            {
                if (_folderSyncRunTimer == null)
                {
                    // objectState is the hour interval that ConfigureTimers passed as this timer's
                    // state.
                    int syncIntervalInHour = (int)objectState;

                    _folderSyncRunTimer = new Timer(state => RunSafely(RunFolderSync, state), null, TimeSpan.Zero, TimeSpan.FromHours(syncIntervalInHour));
                    _logger.Info("Recreated the timer to run folder sync once every " + syncIntervalInHour + " hour(s)");
                }
                return;
            }

            if (_folderSyncRun.IsRunning())
            {
                _logger.Info("Going to stop the folder sync run since it is within the excluded hours to run");
                _folderSyncRun.Stop();
                _logger.Info("Completed stopping the folder sync run since it is within the excluded hours to run");
            }
            if (_folderSyncRunTimer != null)
            {
                _folderSyncRunTimer.Dispose();
                _folderSyncRunTimer = null;
                _logger.Debug("Disposed the Folder sync run timer because we are in excluded hours to run");
            }
        }

        /// <summary>
        /// Disposes both timers first so that no new ticks are scheduled, then stops any run in
        /// progress. Failures are logged and rethrown.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                _logger.Info("OnStop: the service is stopping");

                if (_folderSyncRunTimer != null)
                {
                    _folderSyncRunTimer.Dispose();
                }
                if (_folderSyncRunCheckerTimer != null)
                {
                    _folderSyncRunCheckerTimer.Dispose();
                }

                if (_folderSyncRun.IsRunning())
                {
                    _folderSyncRun.Stop();
                }
                else
                {
                    _logger.Info("Folder sync is not running. Completed stopping the service.");
                }

                _logger.Info("OnStop: the service stopped");
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to stop the service", ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the EWS parameters into static EwsGlobalSettings, which every EWS call in the
        /// process then uses.
        /// </summary>
        private void ConfigureEWSSettings()
        {
            TELLERAEwsParameters telleraEwsParameters = TELLERAEwsParameters.LoadConfiguration();
            EwsGlobalSettings.AllowAutodiscoverRedirect = telleraEwsParameters.AllowAutodiscoverRedirect;
            EwsGlobalSettings.EnableScpLookup = telleraEwsParameters.EnableScpLookup;
            EwsGlobalSettings.EnableSslDetailLogging = telleraEwsParameters.EnableSslDetailLogging;
            EwsGlobalSettings.OverrideCertValidation = telleraEwsParameters.OverrideCertValidation;
            EwsGlobalSettings.TimeOut = telleraEwsParameters.EWSTimeOut;
            EwsGlobalSettings.TraceEnabled = telleraEwsParameters.EnableEWSTrace;
            EwsGlobalSettings.UserAgent = telleraEwsParameters.UserAgent;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;
        /// <summary>
        /// Builds the designer container that Dispose releases and sets the service name.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "FolderSyncService";
        }
    }
}

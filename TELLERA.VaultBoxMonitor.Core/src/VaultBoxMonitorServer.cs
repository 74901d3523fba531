/*
 * Hosts the vault box health monitors. It loads from configuration which monitors are enabled and
 * the sampling period, builds the enabled monitors, and on a timer collects each monitor's
 * pass/fail value into a map keyed by name, which is sent with the box's registration. Exceptions
 * from monitors or from the sampling task are counted and summarized in one message at the end of
 * a completed pass, so sampling keeps going. When Import Manager maintenance settings are valid
 * and its service is installed, a second timer runs maintenance cycles. Monitors call back into
 * the server to send messages and read the box parameters.
 */
namespace TELLERA.VaultBoxMonitor.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using TELLERA.Components;
    using TELLERA.Components.Config;
    using TELLERA.Components.Logging;
    using TELLERA.Components.Replication;
    using log4net;


    public class VaultBoxMonitorServer : IDisposable
    {
        /// <summary>
        /// Registry entry name passed to the log4net setup in InitializeLogger.
        /// </summary>
        private static readonly string VBMONITOR_SERVICE_LOGGING_ENTRY = "VaultBoxMonitor";
        private static readonly string VBMONITOR_SERVICE_LOGGING_ENTRY_SHARED = "VaultBoxMonitorShared";

        private VaultBoxParameters m_vbParameters;
        private StoreDriverParameters m_sdParameters;
        private ComponentContext m_ctx = ComponentContext.newInstance();
        /// <summary>
        /// Filled by StartMonitoring, emptied by StopMonitoring and iterated by the sampling
        /// callback.
        /// </summary>
        private List<IMonitor> m_monitors = new List<IMonitor>(4);
        /// <summary>
        /// Each flag defaults to enabled and can be overridden from configuration in
        /// LoadParameters.
        /// </summary>
        private bool m_monitorTransferService = true;
        private bool m_monitorStubbing = true;
        private bool m_monitorUserClassification = true;
        private bool m_monitorStoreDriver = true;
        private bool m_monitorDiskSpace = true;

        private ILog m_logger;
        /// <summary>
        /// Sampling interval in milliseconds; the default is 600,000 (ten minutes).
        /// </summary>
        private double m_samplePeriod;
        private System.Threading.Timer m_ImportManagerTimer;        // Import Manager Database Maintenance/Check timer
        private System.Threading.Timer m_sampleTimer;

        private PerformMaintenance Maintenance { get; set; }

        /// <summary>
        /// Exceptions counted since the last summary, and the text of the latest one;
        /// MonitorTimerTask reports and then clears both.
        /// </summary>
        private int m_unhandledExceptions;
        private string m_recentException;

        /// <summary>
        /// Null unless configured; WriteStatusFile refuses to write when it is null.
        /// </summary>
        private string m_statusFile;

        /// <summary>
        /// InitializeLogger runs first so log4net is configured before the logger is obtained, and
        /// m_logger has to be set before LoadParameters, which logs.
        /// </summary>
        public VaultBoxMonitorServer()
        {
            InitializeLogger();

            m_logger = LogManager.GetLogger(typeof(VaultBoxMonitorServer));
            m_vbParameters = VaultBoxParameters.LoadVaultBoxConfigurationData();
            m_sdParameters = StoreDriverParameters.LoadStoreDriverConfigurationData();

            LoadParameters();
            m_unhandledExceptions = 0;
            m_recentException = "";
        }

        public VaultBoxParameters VaultBoxParameters
        {
            get { return m_vbParameters; }
        }

        /// <summary>
        /// Each setting is read in its own try with the current value as the default, so a failing
        /// key keeps its default. If the configuration instance cannot be reached, all of them are
        /// skipped.
        /// </summary>
        private void LoadParameters()
        {
            m_samplePeriod = TimeSpan.FromMinutes(10).TotalMilliseconds;

            try
            {
                var config = ConfigManager.Instance;

                // get value from config store else use default
                try
                {
                    // The period is stored as text: the default is passed in string form and
                    // parsed back. An unparseable value throws before the assignment, which leaves
                    // 600,000.
                    m_samplePeriod = Convert.ToDouble(config.GetValue<string>("VBMONITOR_COMPONENT", "Sample Period", m_samplePeriod.ToString()));
                }
                catch (Exception e) { m_logger.Debug("Error reading Monitor Period", e); }
                // Flags are integers, and only 1 enables. The default passes Convert.ToInt32 of
                // the bool, which is 1 for true, so a configured 0 or 2 disables the monitor.
                try { m_monitorTransferService = (1 == config.GetValue<int>("VBMONITOR_COMPONENT", "TransferServiceMonitor", Convert.ToInt32(m_monitorTransferService))); }
                catch (Exception e) { m_logger.Debug("Error reading TransferServiceMonitor", e); }
                try { m_monitorStubbing = (1 == config.GetValue<int>("VBMONITOR_COMPONENT", "StubbingTaskMonitor", Convert.ToInt32(m_monitorStubbing))); }
                catch (Exception e) { m_logger.Debug("Error reading StubbingTaskMonitor", e); }
                try { m_monitorUserClassification = (1 == config.GetValue<int>("VBMONITOR_COMPONENT", "UserClassificationTaskMonitor", Convert.ToInt32(m_monitorUserClassification))); }
                catch (Exception e) { m_logger.Debug("Error reading UserClassificationTaskMonitor", e); }
                try { m_monitorStoreDriver = (1 == config.GetValue<int>("VBMONITOR_COMPONENT", "StoreDriverMonitor", Convert.ToInt32(m_monitorStoreDriver))); }
                catch (Exception e) { m_logger.Debug("Error reading StoreDriverMonitor", e); }
                try { m_monitorDiskSpace = (1 == config.GetValue<int>("VBMONITOR_COMPONENT", "DiskSpaceMonitor", Convert.ToInt32(m_monitorDiskSpace))); }
                catch (Exception e) { m_logger.Debug("Error reading DiskSpaceMonitor", e); }

                try
                {
                    m_statusFile = config.GetValue<string>("VBMONITOR_COMPONENT", "StatusFile", m_statusFile);
                }
                catch (Exception e) { m_logger.Debug("Error reading StatusFile", e); }
            }
            catch (Exception e)
            {
                // Cannot read config service...proceed with defaults
                m_logger.Debug("Error opening Vault Box Monitor registry settings" + e);
            }

            m_logger.Info("Monitor Period: " + m_samplePeriod + " ms (" + TimeSpan.FromMilliseconds(m_samplePeriod) + ")");
            m_logger.Info("Monitor Transfer Service: " + m_monitorTransferService);
            m_logger.Info("Monitor Stubbing Task: " + m_monitorStubbing);
            m_logger.Info("Monitor User Classification Task: " + m_monitorUserClassification);
            m_logger.Info("Monitor Store Driver: " + m_monitorStoreDriver);
            m_logger.Info("Monitor Disk Space : " + m_monitorDiskSpace);
        }

        /// <summary>
        /// Creates one monitor per enabled flag, then starts sampling. Monitors that take the
        /// server receive this instance for callbacks.
        /// </summary>
        public void StartMonitoring()
        {
            if (m_monitorTransferService)
            {
                m_monitors.Add(new TransferServiceMonitor(this));
            }

            if (m_monitorStubbing)
            {
                m_monitors.Add(new StubbingTaskMonitor(this));
            }

            if (m_monitorUserClassification)
            {
                m_monitors.Add(new ManualRetentionTaskMonitor(this));
            }

            if (m_monitorStoreDriver)
            {
                m_monitors.Add(new StoreDriverMonitor());
            }

            if (m_monitorDiskSpace)
            {
                m_monitors.Add(new DiskSpaceMonitor());
            }

            // The first sample comes after one minute; with the default period, later samples
            // follow every ten minutes.
            m_sampleTimer = new System.Threading.Timer(
                   MonitorTimerTask, null, TimeSpan.FromMinutes(1),
                   TimeSpan.FromMilliseconds(m_samplePeriod)
                );

            // Check to see if ImportManager is Installed and Start maintenance
            ImportMgrMaintenanceSettings MaintenanceSettings = ImportMgrMaintenanceSettings.LoadSettings();
            if (MaintenanceSettings.IsSettingValid() && PerformMaintenance.IsImportServiceInstalled(MaintenanceSettings.ServiceName))    // Check if ImportManager is installed. There is a possiblity that The setting is valid but ImportMgr may not be installed and running.  
            {
                m_logger.Info("Starting ImportMaanager Maintenance Settings");
                // Maintenance and m_ImportManagerTimer are assigned only in this branch;
                // StopMonitoring tests the timer before calling StopMaintenance.
                Maintenance = new PerformMaintenance();
                // The period is in seconds, and the first cycle runs after one full period, not
                // immediately.
                m_ImportManagerTimer = new Timer(OnTimerImportManager, null,
                                                    TimeSpan.FromSeconds(MaintenanceSettings.MaintenancePeriod),     // Start Time Period
                                                    TimeSpan.FromSeconds(MaintenanceSettings.MaintenancePeriod));    // Repeat Time Period
            }
            else
            {
                m_logger.Warn("Were not able to Start ImportManager Maintenance timer because we detected that ImportManager has not been configured on this machine");
            }
        }

        /// <summary>
        /// Order: the sampling timer, then the monitors, then Import Manager maintenance. The list
        /// is cleared so that a later StartMonitoring builds it again.
        /// </summary>
        public void StopMonitoring()
        {
            if (m_sampleTimer != null)
            {
                m_sampleTimer.Dispose();
                m_sampleTimer = null;
            }

            foreach (IMonitor monitor in m_monitors)
            {
                monitor.Dispose();
            }
            m_monitors.Clear();

            if (m_ImportManagerTimer != null)
            {
                m_logger.Info("Stopping ImportManager Database Maintenance Server.");
                Maintenance.StopMaintenance();      // Stop maintenance before you destroy the timer
                m_ImportManagerTimer.Dispose();
                m_ImportManagerTimer = null;
                m_logger.Info("Database ImportManager Maintenance Server Stopped.");
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed so they do not escape the timer callback, and later
        /// cycles keep running.
        /// </summary>
        void OnTimerImportManager(object state)
        {
            try
            {
                m_logger.Debug("Begining ImportManager Maintenance Cycle.");
                Maintenance.PerformMaintenanceCycle();
                m_logger.Debug("Ending ImportManager Maintenance Cycle.");
            }
            catch (Exception ex)
            {
                m_logger.Error("OnTimerImportManager", ex);
            }
        }

        /// <summary>
        /// Samples every monitor, forces a Store Driver pass when that monitor is disabled, and
        /// sends the map. It then sends and clears any accumulated exception summary, and counts
        /// its own exceptions instead of throwing them.
        /// </summary>
        private void MonitorTimerTask(object state)
        {
            try
            {
                m_logger.Debug("Entering periodic task to sample monitors.");
                // Keys are monitor names, and the indexer overwrites, so two monitors with the
                // same name leave only the later value.
                Dictionary<string, bool> status = new Dictionary<string, bool>(m_monitors.Count);
                foreach (IMonitor monitor in m_monitors)
                {
                    status[monitor.Name] = ReadMonitorValue(monitor);
                }

                // If Store driver has been Disabled, set for default Pass
                if (m_monitorStoreDriver == false)
                {
                    // The key matches the name StoreDriverMonitor passes to its base, so the
                    // report carries a passing Store Driver entry even when that monitor is not
                    // built.
                    status["Store Driver"] = true;
                }

                ReportStatus(status);

                // Exceptions counted during this pass by ReadMonitorValue are included, because
                // the check follows sampling; two failing monitors send a count of 2 with the
                // second exception's text.
                if (m_unhandledExceptions > 0) 
                {
                    string message = m_unhandledExceptions + " unhandled exceptions occurred in the Vault Box Monitor. Consult the local vault box logs for detailed information.\n" +
                    "Most recent Exception " + m_recentException;

                    LogMessageToTELLERA(message);

                    m_unhandledExceptions = 0;
                    m_recentException = "";
                }
            }
            catch(Exception e)
            {
                ReportUnhandledException("Exception occurred in sample monitors timer task.", e);
            }
        }

        /// <summary>
        /// Public so monitors can report their own failures; only the count and the latest
        /// exception text are kept until the next summary.
        /// </summary>
        public void ReportUnhandledException(string message, Exception ex)
        {
            m_logger.Error(message, ex);
            m_unhandledExceptions++;
            m_recentException = ex.ToString();
        }

        /// <summary>
        /// Reading CurrentValue may throw; that is counted as an unhandled exception and reported
        /// as a failure for that monitor.
        /// </summary>
        private bool ReadMonitorValue(IMonitor monitor)
        {
            try
            {
                bool currentValue = monitor.CurrentValue;
                // The IsDebugEnabled check avoids building the string when debug logging is off.
                if (m_logger.IsDebugEnabled)
                {
                    m_logger.Debug(monitor.Name + "=" + currentValue);
                }
                return currentValue;
            }
            catch (Exception e)
            {
                ReportUnhandledException("Exception occurred in " + monitor.Name + " monitor.", e);
                return false;
            }
        }

        private void ReportStatus(Dictionary<string, bool> status)
        {
            m_ctx.logComponent.SendVaultBoxStatus(m_vbParameters.VBRegistration, status);
        }

        /// <summary>
        /// Replaces any existing file (FileMode.Create) with one line per entry, such as "Store
        /// Driver: FAIL".
        /// </summary>
        private void WriteStatusFile(Dictionary<string, bool> status)
        {
            if (m_statusFile == null)
            {
                m_logger.Error("STATUS FILE IS NULL");
                return;
            }

            using (TextWriter writer = new StreamWriter(new FileStream(m_statusFile, FileMode.Create, FileAccess.Write)))
            {
                foreach (KeyValuePair<string, bool> value in status)
                {
                    writer.Write(value.Key + ": ");
                    if (value.Value == false)
                    {
                        writer.WriteLine("FAIL");
                    }
                    else
                    {
                        writer.WriteLine("PASS");
                    }
                }
            }
        }

        // all messages go to the log
        public void LogMessageToTELLERA(string m1ExceptionMessage)
        {
            // Written to the local log first, then sent through the component context tagged with
            // the box's registration.
            m_logger.Info(m1ExceptionMessage);

            m_ctx.logComponent.log(m_vbParameters.VBRegistration, m1ExceptionMessage);
        }

        /// <summary>
        /// Static and catches its own exceptions so the constructor can continue; a failure falls
        /// back to an Event Viewer entry.
        /// </summary>
        public static void InitializeLogger()
        {
            try
            {
                if ( !InitializeLog4Net.InitializeFromRegistry(VBMONITOR_SERVICE_LOGGING_ENTRY) )
                {
                    LoggingComponent.LogToEventViewer("Failed to initialize vaultbox monitor logging component");
                }
            }
            catch (Exception ex)
            {
                LoggingComponent.LogToEventViewer("Failed to initialize vaultbox monitor logging component" + ex.ToString());
            }
        }

        /// <summary>
        /// Disposes only the sample timer; monitors and the maintenance timer are released by
        /// StopMonitoring.
        /// </summary>
        public void Dispose()
        {
            if (m_sampleTimer != null)
            {
                m_sampleTimer.Dispose();
                m_sampleTimer = null;
            }
        }
    }
}

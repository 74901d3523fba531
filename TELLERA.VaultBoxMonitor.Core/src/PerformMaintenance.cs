/*
 * Decides whether a database file has grown past a size threshold and, if so, runs an external
 * compaction tool on it while its owning Windows service is stopped, then starts that service
 * again. PerformMaintenanceCycle drives the flow: load settings, confirm the service is stopped,
 * compare the file size with the threshold, close console processes, check the lock, check disk
 * space, then run the tool. Two AutoResetEvents let StopMaintenance or the tool's exit end the
 * wait early. A nested lock object records when a run started, so overlapping or recent runs are
 * refused. Almost every public method catches its own exceptions, logs them and returns false or
 * 0.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace TELLERA.VaultBoxMonitor.Core
{
    /// <summary>
    /// Holds the two wait events and the maintenance lock for its whole life, so one instance
    /// should serve every cycle for the start-time check to see earlier runs.
    /// </summary>
    public class PerformMaintenance : IDisposable
    {
        const long BytesMultiplier = 1024;
        /// <summary>
        /// Serves as the 100 percent base for the StopAccepting and ShutdownService settings in
        /// ConvertSizeBasedOnPercentage.
        /// </summary>
        const long MaxDBSizeAllowed = 1992294400;
        const int ShutdownServiceDefault = 90;
        const int StopAcceptingDefault = 80;
        private ILog Logger { get; set; }
        /// <summary>
        /// Signalled by OnMaintainProcessExited when the tool exits, and reset before each run so
        /// an earlier exit cannot end a later wait.
        /// </summary>
        private AutoResetEvent EventMaintainProcessExited { get; set; }
        /// <summary>
        /// Set by StopMaintenance and never reset here; an AutoResetEvent set while nothing waits
        /// stays signalled, so the next wait in RunMaintainTool returns at once.
        /// </summary>
        private AutoResetEvent EventStopRequest { get; set; }

        /// <summary>
        /// Records the start time of the current run; MaintenanceLockImposer sets and clears it
        /// around the tool process.
        /// </summary>
        private MaintenanceLockProtection ProtectionLock { get; set; }

        private bool Disposed { get; set; }

        public PerformMaintenance()
        {
            Logger = LogManager.GetLogger(typeof(PerformMaintenance));
            EventMaintainProcessExited = new AutoResetEvent(false);
            EventStopRequest = new AutoResetEvent(false);
            ProtectionLock = new MaintenanceLockProtection();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Closes both wait handles only on an explicit Dispose call; from the finalizer it just
        /// marks the object disposed. The Disposed flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (Disposed)
                return;
            if (isDisposing)
            {
                if (EventStopRequest != null)
                    EventStopRequest.Close();
                if (EventMaintainProcessExited != null)
                    EventMaintainProcessExited.Close();
                if (ProtectionLock != null)
                    ProtectionLock = null;

            }
            Disposed = true;
        }

        ~PerformMaintenance()
        {
            Dispose(false);
        }
        public void StopMaintenance()
        {
            try
            {
                Logger.Info("Stopping any possible on going Maintenance.");
                // Wakes the WaitAny in RunMaintainTool, which then treats a still-running tool as
                // unfinished and may kill it.
                EventStopRequest.Set();
            }
            catch (Exception ex)
            {
                Logger.Error("StopMaintenance", ex);
            }
        }
        /// <summary>
        /// The order matters: the service must be stopped before the file is touched, and it is
        /// only restarted after a successful run. If the service is still running, or the file is
        /// below the threshold, nothing happens. Every exception is logged here and swallowed, so
        /// callers never see a failure.
        /// </summary>
        public void PerformMaintenanceCycle()
        {
            try
            {
                var settings = ImportMgrMaintenanceSettings.LoadSettings();
                if (!string.IsNullOrEmpty(settings.ServiceName))
                {
                    bool isImportServiceStopped = IsServiceStopped(settings.ServiceName);
                    if (isImportServiceStopped)
                    {
                        Logger.InfoFormat("Service {0} was Stopped.",
                        settings.ServiceName);
                        bool DoesDatabaseNeedsMaintenance = DoesDBNeedsMaintenance(settings);
                        if (DoesDatabaseNeedsMaintenance)
                        {
                            // Open console windows are closed before compaction. If this fails it
                            // is only logged, and maintenance still goes ahead.
                            bool AreWeAbleToKillUI = KillConsoleProcess();
                            if (!AreWeAbleToKillUI)
                            {
                                Logger.Error("Was not able to Close all The UI Windows associated with database.");
                            }
                            Logger.InfoFormat("Service {0} Database needs Maintenance.",
                            settings.ServiceName);
                            // This is the first lock check. DoConditionalMaintain checks again
                            // before the imposer marks the run as started.
                            var CanWePerformMaintenance = ProtectionLock.CanPerfromDatabaseMaintenance(settings);
                            if (CanWePerformMaintenance)
                            {
                                bool DidMaintenanceSucceed = DoMaintenance(settings);
                                if (DidMaintenanceSucceed)
                                {
                                    Logger.InfoFormat("Performed Maintenance On Service Database Successfully {0}",
                                    settings.ServiceName);
                                    // The service is started only on success, so after a failed or
                                    // timed-out run it stays stopped until something else starts
                                    // it.
                                    StartService(settings.ServiceName);
                                }
                                else
                                {
                                    Logger.DebugFormat("Service {0} Database Maintenance did not succeed.",
                                    settings.ServiceName);
                                    Logger.DebugFormat("Service {0} will not start.",
                                    settings.ServiceName);
                                }
                            }
                            else
                            {
                                Logger.Info("Maintenance is already underway.");
                            }
                        }
                        else
                        {
                            Logger.DebugFormat("Service {0} Database Does not need Maintenance.",
                            settings.ServiceName);
                        }
                    }
                    else
                    {
                        Logger.InfoFormat("Service {0} was not stopped.",
                            settings.ServiceName);
                    }
                }
                else
                {
                    Logger.DebugFormat("ServiceName was empty {0}.",
                    settings.ServiceName);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("PerformMaintenanceCycle", ex);
            }
        }

        /// <summary>
        /// Returns true as soon as Start has been requested, without waiting for the service to
        /// reach Running. Any status other than Stopped, or a missing service (which throws and is
        /// logged), gives false.
        /// </summary>
        public bool StartService(string serviceName)
        {
            try
            {
                Logger.DebugFormat("Trying to Find and Start {0} Service", serviceName);
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    if (serviceController.Status == ServiceControllerStatus.Stopped)
                    {
                        Logger.InfoFormat("Starting {0} Service", serviceName);
                        serviceController.Start();
                        Logger.InfoFormat("Started {0} Service", serviceName);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ReStartService", ex);
            }
            return false;
        }
        /// <summary>
        /// Static, so it has no Logger and writes errors to the console instead. It is true only
        /// when exactly one installed service matches the name, ignoring case.
        /// </summary>
        public static bool IsImportServiceInstalled(string serviceName)
        {
            var Returnvalue = false;
            try
            {
                if (!string.IsNullOrEmpty(serviceName))
                {
                    var services = ServiceController.GetServices();
                    if (services != null && services.Length > 0)
                    {
                        // SingleOrDefault throws if more than one service matches. The catch below
                        // then turns that into false.
                        var result = services.Where(myservice => string.Equals(myservice.ServiceName, serviceName, StringComparison.InvariantCultureIgnoreCase))
                        .Select(myservice => myservice.ServiceName)
                        .SingleOrDefault();
                        Returnvalue = string.Equals(result, serviceName, StringComparison.InvariantCultureIgnoreCase);
                    }
                    services = null;
                }
            }
            catch (Exception ex)
            {
                Console.Write("IsImportServiceInstalled {0}", ex.ToString());
            }
            return Returnvalue;
        }
        /// <summary>
        /// Gives false for every status except Stopped, including transitional states such as
        /// StopPending, and also when the service cannot be found, because the Status access throws
        /// and is caught.
        /// </summary>
        public bool IsServiceStopped(string serviceName)
        {
            try
            {
                Logger.DebugFormat("Trying to Find Service {0}", serviceName);
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    if (serviceController.Status == ServiceControllerStatus.Stopped)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("IsServiceStopped", ex);
            }
            return false;
        }
        /// <summary>
        /// Finds processes by a fixed name. Each one counts as handled if it has already exited, if
        /// its window accepted a close message, or if it was killed. The method returns true only
        /// when the handled count equals the number found, so with no processes 0 equals 0 and the
        /// result is true. An exception partway through returns false.
        /// </summary>
        public bool KillConsoleProcess()
        {
            bool bResults = false;
            try
            {
                int noOfKilledProcesses = 0;
                int noOfProcesses = 0;
                Process[] processes = Process.GetProcessesByName("moConsole");
                if (processes != null && processes.Length > 0)
                {
                    noOfProcesses = processes.Length;
                    foreach (Process process in processes)
                    {
                        // Disposes each Process object after use, whichever branch is taken.
                        using (process)
                        {
                            if (process != null && !process.HasExited)
                            {
                                // CloseMainWindow only sends a close request. A true result counts
                                // the process as closed without waiting for it to exit, and Kill
                                // runs only when the request could not be sent.
                                if (!process.CloseMainWindow())
                                {
                                    Logger.ErrorFormat("Unable to Close Main Window of ProcessID:{0}. we will kill it",
                                        process.Id);
                                    process.Kill();
                                    noOfKilledProcesses++;
                                }
                                else
                                {
                                    noOfKilledProcesses++;
                                    Logger.DebugFormat("Process:{0}. was closed",
                                            process.ProcessName);
                                }
                            }
                            else
                            {
                                noOfKilledProcesses++;
                            }
                        }
                    }
                }
                if (noOfKilledProcesses == noOfProcesses)
                    bResults = true;
            }
            catch (Exception ex)
            {
                Logger.Error("KillConsoleProcess", ex);
            }
            return bResults;
        }
        /// <summary>
        /// Reports the free space on the volume holding the path, for example the root of
        /// C:\data\db.mdb. A relative path has no root and gives 0, and any exception also gives 0.
        /// </summary>
        public long GetDiskFreeSpace(string FullPathDatabase)
        {
            long availableFreeSpace = 0;
            try
            {
                string pLongPathDatabase = FullPathDatabase;
                string pathRoot = Path.GetPathRoot(pLongPathDatabase);
                if (!string.IsNullOrEmpty(pathRoot))
                {
                    DriveInfo dInfo = new DriveInfo(pathRoot);
                    availableFreeSpace = dInfo.AvailableFreeSpace;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetDiskFreeSpace", ex);
            }
            return availableFreeSpace;
        }
        /// <summary>
        /// Returns false only when the estimated need is greater than the free space and
        /// DiskSpaceNecessary is true. Otherwise a shortfall is just logged as a warning. Because
        /// GetDiskFreeSpace returns 0 on failure, any positive requirement counts as a shortfall in
        /// that case.
        /// </summary>
        public bool GiveDiskSpaceWarning(string FullPathDatabase, ImportMgrMaintenanceSettings settings, long DatabaseSize)
        {
            long SizeRequired = GetSizeRequired(settings, DatabaseSize);
            long Disksize = GetDiskFreeSpace(FullPathDatabase);
            Logger.InfoFormat("Estimated DiskSpace Required:{0} KB, Free DiskSpace :{1} KB",
                                          ConvertBytesToKB(SizeRequired),
                                          ConvertBytesToKB(Disksize));
            if (SizeRequired > Disksize)
            {
                if (settings.DiskSpaceNecessary == true)
                {
                    Logger.Error("We will not perform Maintenance because there is not enough free Diskspace.");
                    return false;
                }
                else
                {
                    Logger.Warn("It appears that we will not have enough diskspace to perform maintenance.");
                }
            }
            return true;
        }
        public long GetSizeRequired(ImportMgrMaintenanceSettings settings, long DatabaseSize)
        {
            long SizeRequired = 0;
            // FreeDiskSpaceRequiredPercent is used as a plain factor, not divided by 100. For
            // example, 1.5 with a 1,000,000,000-byte file requires 1,500,000,000 bytes, and the
            // cast drops any fraction.
            SizeRequired = (long)(settings.FreeDiskSpaceRequiredPercent * DatabaseSize);
            return SizeRequired;
        }
        /// <summary>
        /// Returns true only if the tool process has exited when the wait ends. A timeout or a stop
        /// request with the tool still running gives false. A missing or empty tool path is logged
        /// and also gives false.
        /// </summary>
        public bool RunMaintainTool(ImportMgrMaintenanceSettings settings, string databaseFullPath)
        {
            bool Returnvalue = false;
            try
            {
                if (!string.IsNullOrEmpty(settings.CompactToolPath) && File.Exists(settings.CompactToolPath))
                {
                    ProcessStartInfo pStartInfo = new ProcessStartInfo();
                    pStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    pStartInfo.FileName = settings.CompactToolPath;
                    pStartInfo.Arguments = string.Format("\"{0}\"", databaseFullPath);
                    // Clears any exit signal left from an earlier run, so only this process's exit
                    // can end the wait.
                    EventMaintainProcessExited.Reset();
                    // The lock records the start time before the process launches and clears it
                    // when this block ends, whether the run finishes, times out or throws.
                    using (new MaintenanceLockImposer(ProtectionLock))
                    {
                        using (Process proc = System.Diagnostics.Process.Start(pStartInfo))
                        {
                            Logger.InfoFormat("Started Compact tool with this process argument {0}.", proc.ToString());
                            proc.EnableRaisingEvents = true;
                            proc.Exited += OnMaintainProcessExited;
                            //wait for the CompactMDB.exe to finish maintenance
                            Logger.InfoFormat("Waiting for {0} seconds.", settings.MaximumMaintainTime);
                            // MaximumMaintainTime is in seconds, so 600 becomes a 600000 ms
                            // timeout. WaitAny returns 0 for a stop request, 1 for the exit event
                            // and WaitTimeout otherwise, but only HasExited below decides the
                            // result.
                            var WaitResult = WaitHandle.WaitAny(new WaitHandle[] { EventStopRequest, EventMaintainProcessExited }, settings.MaximumMaintainTime * 1000);
                            if (WaitResult == WaitHandle.WaitTimeout)
                            {
                                Logger.Info("Maintenance did not finish.");
                            }
                            if (proc.HasExited)
                            {
                                Returnvalue = true;
                            }
                            else
                            {
                                Logger.Info("Database Maintenance did not finish in time.");
                                // The && short-circuits, so when KillMaintenanceNotFinished is
                                // false no close is attempted and the tool keeps running. When it
                                // is true, the tool is killed only if its window could not be
                                // asked to close.
                                if (settings.KillMaintenanceNotFinished && !proc.CloseMainWindow())
                                {
                                    proc.Kill();
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logger.Error("Could not lookup CompactMDB.exe");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("RunMaintainTool", ex);
            }
            return Returnvalue;
        }

        /// <summary>
        /// Runs on a thread-pool thread when the tool exits and wakes RunMaintainTool's wait.
        /// </summary>
        private void OnMaintainProcessExited(object sender, EventArgs e)
        {
            try
            {
                Logger.Debug("Our Maintenance Process Exited");
                EventMaintainProcessExited.Set();
            }
            catch (Exception ex)
            {
                Logger.Error("OnMaintainProcessExited", ex);
            }
        }

        /// <summary>
        /// Runs the tool only if the disk space check passes and the lock shows no recent run.
        /// Otherwise it returns false; a refused lock is logged, while a failed space check has
        /// already logged its own message.
        /// </summary>
        public bool DoConditionalMaintain(ImportMgrMaintenanceSettings settings, string databaseFullPath, long databaseSize)
        {

            try
            {
                if (GiveDiskSpaceWarning(databaseFullPath, settings, databaseSize))
                {
                    if (ProtectionLock.CanPerfromDatabaseMaintenance(settings))
                    {
                        return RunMaintainTool(settings, databaseFullPath);
                    }
                    else
                    {
                        Logger.Info("Database Maintenance is still going on so we cannot start another one.");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("DoConditionalMaintain", ex);
            }
            return false;
        }

        /// <summary>
        /// The file is measured before the run. Reading fileInfo.Length throws if the file is
        /// missing, and that exception is caught, so a missing file gives false.
        /// </summary>
        public bool DoMaintenance(ImportMgrMaintenanceSettings settings)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(settings.DatabasePath);
                if (DoConditionalMaintain(settings, settings.DatabasePath, fileInfo.Length))
                {
                    if (File.Exists(settings.DatabasePath))
                    {
                        // FileInfo keeps the length it read before the run, so this value is still
                        // the pre-maintenance size even though the file has since changed.
                        Logger.InfoFormat("The size of Database {0} before Maintenance is {1} KB.", settings.DatabasePath,
                        ConvertBytesToKB(fileInfo.Length));
                        // A new FileInfo is needed to read the size after compaction.
                        FileInfo fileInfoAfter = new FileInfo(settings.DatabasePath);
                        Logger.InfoFormat("The size of Database {0} after Maintenance is {1} KB.", settings.DatabasePath,
                        ConvertBytesToKB(fileInfoAfter.Length));
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("DoMaintenance", ex);
            }
            return false;
        }
        /// <summary>
        /// Returns true when the file is at least as large as the lower of the two percentage
        /// thresholds. A missing path or file is logged and gives false.
        /// </summary>
        public bool DoesDBNeedsMaintenance(ImportMgrMaintenanceSettings settings)
        {
            bool Result = false;
            if (!string.IsNullOrEmpty(settings.DatabasePath))
            {
                Logger.DebugFormat("Importservice Database configured in location {0}",
                    settings.DatabasePath);
                if (File.Exists(settings.DatabasePath))
                {
                    long SizeforStopAccepting = ConvertSizeBasedOnPercentage(settings.StopAccepting);
                    long SizeforShutdown = ConvertSizeBasedOnPercentage(settings.ShutdownService);
                    // With the default-style values 80 and 90, the thresholds are 1593835520 and
                    // 1793064960 bytes, so 1593835520 is used.
                    long LowestMaxDB = Math.Min(SizeforStopAccepting, SizeforShutdown);
                    FileInfo fileInfo = new FileInfo(settings.DatabasePath);
                    if (fileInfo.Length >= LowestMaxDB)
                    {
                        Logger.DebugFormat("Importservice Database size is {0} KB requirement is {1} KB",
                            ConvertBytesToKB(fileInfo.Length),
                            ConvertBytesToKB(LowestMaxDB));
                        Result = true;
                    }
                }
                else
                {
                    Logger.ErrorFormat("Importservice Database not found {0}",
                   settings.DatabasePath);
                }
            }
            else
            {
                Logger.Error("unable to find database dalronex importservice location!");
            }
            return Result;
        }
        /// <summary>
        /// Treats the percentage as 0 to 100 of MaxDBSizeAllowed, and the cast drops any fraction.
        /// Values above 100 give sizes beyond that base.
        /// </summary>
        public static long ConvertSizeBasedOnPercentage(double percentage)
        {
            return (long)(MaxDBSizeAllowed * (percentage / 100.00));
        }
        public static double ConvertBytesToKB(long size)
        {
            // The division is done on longs before the result becomes a double, so 1500 bytes
            // gives 1, not 1.46.
            return size / BytesMultiplier;
        }
        /// <summary>
        /// Guards against overlapping runs by a timestamp rather than by holding a lock during the
        /// run. All access to the timestamp happens under lock(this).
        /// </summary>
        private class MaintenanceLockProtection
        {
            private ILog Logger { get; set; }
            public MaintenanceLockProtection()
            {
                Logger = LogManager.GetLogger(typeof(MaintenanceLockProtection));
                MaintenanceStarted = DateTime.MinValue;
            }
            /// <summary>
            /// DateTime.MinValue means no run is in progress; otherwise it holds the UTC start time
            /// of the current run.
            /// </summary>
            private DateTime MaintenanceStarted { get; set; }
            public bool CanPerfromDatabaseMaintenance(ImportMgrMaintenanceSettings settings)
            {
                bool CanPerform = true;
                try
                {
                    lock (this)
                    {
                        // MaxValue is also treated as idle, though nothing here sets it.
                        if (MaintenanceStarted == DateTime.MinValue || MaintenanceStarted == DateTime.MaxValue)
                        {
                            CanPerform = true;
                        }
                        else
                        {
                            // A recorded start older than MaximumMaintainTime seconds no longer
                            // blocks, so a stale timestamp cannot stop maintenance for good. For
                            // example, with 600 and a start 300 seconds ago, the result is false.
                            TimeSpan TimeElapsed = new TimeSpan(0, 0, settings.MaximumMaintainTime);			// 0 hours, 0 minutes, value seconds
                            if ((DateTime.UtcNow - MaintenanceStarted) >= TimeElapsed)
                            {
                                CanPerform = true;
                            }
                            else
                            {
                                CanPerform = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("CanPerfromDatabaseMaintenance", ex);
                }
                return CanPerform;
            }

            /// <summary>
            /// Called only from the MaintenanceLockImposer constructor.
            /// </summary>
            public void SetStarted()
            {
                try
                {
                    lock (this)
                    {
                        MaintenanceStarted = DateTime.UtcNow;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("SetStarted", ex);
                }
            }
            /// <summary>
            /// Resets the timestamp to MinValue so the next CanPerfromDatabaseMaintenance call
            /// allows a run at once.
            /// </summary>
            public void SetFinished()
            {
                try
                {
                    lock (this)
                    {
                        MaintenanceStarted = DateTime.MinValue;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("SetFinished", ex);
                }
            }
        }
        /// <summary>
        /// Marks the lock as started when constructed and as finished when disposed. It is meant
        /// for a using block around the tool process.
        /// </summary>
        private class MaintenanceLockImposer : IDisposable
        {
            private bool Disposed { get; set; }
            private MaintenanceLockProtection ProtectionLock { get; set; }
            public MaintenanceLockImposer(MaintenanceLockProtection maintenanceProtection)
            {
                ProtectionLock = maintenanceProtection;
                ProtectionLock.SetStarted();
            }

            public void Dispose()
            {
                // A second Dispose throws instead of being ignored, so the lock is cleared only
                // once per imposer.
                if (Disposed)
                    throw new ObjectDisposedException(typeof(MaintenanceLockImposer).Name);
                ProtectionLock.SetFinished();
                Disposed = true;
            }

        }
    }
}

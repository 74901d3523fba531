/*
 * Base for archivers that export Lync archives and report each outcome. Run sets the retention
 * days and starts a background task that consumes reports from a BlockingCollection. It then calls
 * the subclass's ExportLyncArchive with a cancellation token, and when that returns or throws,
 * CompleteAdding lets the consumer finish. Stop cancels the token and polls until Run clears the
 * running flag. The parallelism and time slice settings come from the LyncArchiveParameters given
 * to the constructor.
 */
using TELLERA.LyncArchive.Common;
using TELLERA.LyncArchive.Metadata;
using TELLERA.Utils.Registry;
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TELLERA.LyncArchive
{
    public abstract class LyncArchiver : ILyncArchiver
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(LyncArchiver));
        /// <summary>
        /// Named logger that receives each report's text without the ExportSuccessful line, which
        /// goes only to the type logger.
        /// </summary>
        protected static readonly ILog _summaryLogger = LogManager.GetLogger("LyncArchiveSummaryLog");
        private const string LYNC_ARCHIVER_DESC = "Lync Archiver";

        public abstract void ExportLyncArchive(BlockingCollection<LyncArchivingReport> exportReports, CancellationToken ct);

        /// <summary>
        /// Set by Run for the duration of the export and polled by Stop.
        /// </summary>
        private bool _running;
        /// <summary>
        /// A new source is created on each Run; Stop cancels the most recent one.
        /// </summary>
        private CancellationTokenSource _cts;
        protected LyncArchiveParameters _lap;
        protected LyncArchiveMetadata _lam;

        /// <summary>
        /// Set by the constructor; for example 2 archiving tasks per CPU on 8 processors gives 16.
        /// </summary>
        public int MaxDegreeOfParallelism { get; set; }

        /// <summary>
        /// The oldest value in RetentionPolicies.xml file in "/Data/LyncArchive/configuration/RetentionPolicies.xml" folder.
        /// - E.g. retention policy configuration:  <Policy Name="TELLERAVoip" RetentionPeriod="60" EnableLitigationHold="true"/>.
        ///     In this example, 60 is the oldest, meaning that the policy requires a Lync content ArchiveMessage to be kept for a maximum of 60 days.
        /// </summary>
        public int OldestRetentionPolicyDays { get; set; }

        /// <summary>
        /// Name of the archiver.
        /// </summary>
        private string _displayName = LYNC_ARCHIVER_DESC;
        public string DisplayName { get { return _displayName; } set { _displayName = value; } }

        /// <summary>
        /// Flags whether to export parallel, usually for debugging purposes
        /// </summary>
        public bool EnableParallelLyncArchiving { get; set; }

        /// <summary>
        /// The default of 2 is overwritten by the constructor from LyncArchiveParameters.
        /// </summary>
        private int _numParallelLyncArchivingPerCPU = 2;
        /// <summary>
        /// Maximum number of Lync archiving tasks per number of CPU on the server.
        /// This is not the maximum threads, more like MaxDegreeOfParallelism to set for parallelism. 
        /// The runtime will decide what is the maximum threads to use (the runtime does not have to follow MaxDegreeOfParallelism)
        /// </summary>
        public int NumParallelLyncArchivingPerCPU { get { return _numParallelLyncArchivingPerCPU; } set { _numParallelLyncArchivingPerCPU = value; } }

        /// <summary>
        /// Interval at which Stop rechecks whether Run has finished.
        /// </summary>
        private const int WaitingForExportToCompleteDelayInSeconds = 10;

        private LyncArchiver() { }
        protected LyncArchiver(LyncArchiveMetadata lam, LyncArchiveParameters lap) : this()
        {
            if (lam == null) 
            {
                throw new ArgumentNullException("lam", "LyncArchiveMetadata is null");
            }
            _lam = lam;

            if (lap == null)
            {
                throw new ArgumentNullException("lap", "LyncArchiveParameters is null");
            }
            _lap = lap;

            // Computed once from the parameters; changing NumParallelLyncArchivingPerCPU
            // afterwards does not change it.
            MaxDegreeOfParallelism = lap.NumParallelLyncArchivingPerCPU * Environment.ProcessorCount;

            this.EnableParallelLyncArchiving = _lap.EnableParallelLyncArchiving;
            this.NumParallelLyncArchivingPerCPU = _lap.NumParallelLyncArchivingPerCPU;

            _logger.Info("TrailingExportInHours is set to: " + _lap.TrailingExportInHours + ". Lync conversations may not be stored (i.e. in Lync SQL database or Exchange) in time if our archiving time slice is moved to quickly. TrailingExportInHours is the number of hours that must pass after the client's end date before the client processes that archiving time slice. This will give time for Lync conversations to be stored before the client archives them.");
        }

        /// <summary>
        /// Main function to run the Lync archiver. Only needs to call it once to archive messages accordingly.
        /// </summary>
        /// <param name="oldestRetentionPolicyDays"></param>
        public virtual void Run(int oldestRetentionPolicyDays)
        {
            // Created before the try block so the finally block can complete it even when the
            // export throws.
            var exportReports = new BlockingCollection<LyncArchivingReport>();
            try
            {
                this.OldestRetentionPolicyDays = oldestRetentionPolicyDays;
                _logger.Info("------------------ Going to run Lync archiver: " + DisplayName + " ------------------");
                _running = true;
                _cts = new CancellationTokenSource();
                // The consumer runs on a pool task that Run does not wait for; it ends once
                // CompleteAdding has been called and the collection is drained.
                Task.Factory.StartNew(() => PrintExportReportsToSummaryLog(exportReports));
                // Runs on the calling thread, so Run blocks until the export ends.
                ExportLyncArchive(exportReports, _cts.Token);
            }
            catch (OperationCanceledException)
            {
                // Raised by a cancelled Parallel.ForEach or by a cancelled Add on the report
                // collection.
                _logger.Warn("Cancellation has been requested, stopped running Lync archiver: " + DisplayName);
            }
            catch (Exception ex)
            {
                // Any other exception is logged and not rethrown, so Run itself does not throw
                // from the export.
                _logger.Error("Error when archiving Lync messages with " + DisplayName, ex);
            }
            finally
            {
                // Cleared in finally on every path, which is what ends Stop's wait loop.
                _running = false;

                if (exportReports != null)
                {
                    _logger.Debug("Going to call CompleteAdding for " + DisplayName + " to signal BlockingCollection<LyncArchivingReport>");
                    // Without this, GetConsumingEnumerable in the consumer would block forever
                    // waiting for more reports.
                    exportReports.CompleteAdding();
                    _logger.Debug("Completed calling CompleteAdding for " + DisplayName + " to signal BlockingCollection<LyncArchivingReport>");
                }

                _logger.Info("------------------ Completed running Lync archiver: " + DisplayName + " ------------------");
            }
        }

        public bool IsRunning()
        {
            return _running;
        }

        public virtual void Stop()
        {
            if (!_running)
            {
                _logger.Info("Lync archiver: " + DisplayName + " is not running. Exit without attempting to stop");
                return;
            }
            _logger.Info("Going to stop Lync archiver: " + DisplayName);
            // Cancels, then blocks the caller, rechecking the flag every 10 seconds until the
            // export returns.
            if (_cts != null) _cts.Cancel();
            while (_running)
            {
                _logger.Warn("Stopping, waiting for '" + DisplayName + "' export task to complete. Depending on the number of Lync conversations to export for the given timeslice, it may take a while to complete. Going to sleep for " + WaitingForExportToCompleteDelayInSeconds + " seconds.");
                Task.Delay(WaitingForExportToCompleteDelayInSeconds * 1000).Wait();
            }
            _logger.Info("Completed stopping Lync archiver: " + DisplayName);
        }

        protected void PrintExportReportsToSummaryLog(BlockingCollection<LyncArchivingReport> exportReports)
        {
            // Blocks while the collection is empty and ends only after CompleteAdding has been
            // called and every report has been taken.
            foreach (LyncArchivingReport exportReport in exportReports.GetConsumingEnumerable())
            {
                PrintExportReportToSummaryLog(exportReport);
            }
        }

        protected void PrintExportReportToSummaryLog(LyncArchivingReport report)
        {
            StringBuilder sbReport = new StringBuilder();

            sbReport.Append("Archiving source: " + report.ArchivingSource + "\r\n");
            sbReport.Append("\tSummary: " + report.SummaryReport + "\r\n");
            sbReport.Append("\tTotal runtime: " + report.Runtime + "\r\n");

            //Only print for Exchange users
            if (!report.PrintSummaryReportOnly)
            {
                sbReport.Append("\tStart date time: " + report.StartDateTime + "\r\n");
                sbReport.Append("\tEnd date time: " + report.EndDateTime + "\r\n");
                sbReport.Append("\tNumber of exported messages: " + report.NumOfExportedMessages + "\r\n");
                sbReport.Append("\tNumber of failed messages: " + report.NumOfFailedMessages + "\r\n");
                if (report.FailedMessages.Count > 0)
                {
                    sbReport.Append("\tHere is the detail information of the failed messages:\r\n");
                    foreach (KeyValuePair<string, string> entry in report.FailedMessages)
                    {
                        sbReport.Append("\t\tId: " + entry.Key + ". Error message: " + entry.Value + "\r\n");
                    }
                }
            }
            // The summary log gets the text before ExportSuccessful is appended, so only the type
            // logger shows that line.
            _summaryLogger.Info(sbReport.ToString());

            //Only print for Exchange users
            if (!report.PrintSummaryReportOnly)
            {
                sbReport.Append("\tExportSuccessful: " + report.ExportSuccessful + "\r\n");
            }
            _logger.Info(sbReport.ToString());
        }

        protected string GetElapsedTime(Stopwatch sw)
        {
            // The stopwatch is stopped, read and reset, so it is left stopped at zero.
            sw.Stop();

            // Get the elapsed time as a TimeSpan value.
            TimeSpan ts = sw.Elapsed;
            // Hours, minutes, seconds and hundredths; for example 1 minute 5.437 seconds gives
            // "00:01:05.43" (437 / 10 = 43), and whole days are not part of the format.
            string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
            sw.Reset();
            return elapsedTime;
        }
    }
}

/*
 * Exports Lync archive data from each Lync SQL archiving database, either in parallel or one after
 * another depending on EnableParallelLyncArchiving. ExportLyncArchive opens a PowerShell runspace
 * pool, finds the databases to process and reconciles them with the stored metadata. It then hands
 * each metadata entry, with the shared pool and one shared LyncArchiveOnLyncSQL client, to
 * ExportLyncArchiveFromLyncSQL. That method walks forward through time slices, adds a report for
 * each attempt to the caller's BlockingCollection and saves the advanced metadata after each
 * successful export.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management.Automation.Runspaces;
using System.Threading;
using System.Threading.Tasks;
using TELLERA.LyncArchive.Common;
using TELLERA.LyncArchive.Metadata;
using TELLERA.Powershell;
using TELLERA.Utils.Registry;

namespace TELLERA.LyncArchive
{
    public class LyncSQLArchiver : LyncArchiver
    {
        #region MAIN METHOD AREA

        /// <summary>
        /// Sets only DisplayName here; the metadata and parameters go to the base constructor and
        /// are read back through _lam and _lap.
        /// </summary>
        public LyncSQLArchiver(LyncArchiveMetadata lam, LyncArchiveParameters lap)
            : base(lam, lap)
        {
            DisplayName = "LyncSQLArchiver";
        }
        /// <summary>
        /// Returns early without adding any report when no database is found or none remains after
        /// reconciling. A cancelled ct surfaces as an OperationCanceledException, either from
        /// Parallel.ForEach or from the per-database method.
        /// </summary>
        public override void ExportLyncArchive(
            BlockingCollection<LyncArchivingReport> exportReports, CancellationToken ct)
        {
            // The pool is disposed only after every database has been processed, because
            // Parallel.ForEach and the foreach both block until all iterations finish.
            using (var runspacePool = LocalRunspaceCreator.CreateRunspacePoolForLync())
            {
                runspacePool.Open();
                IList<string> lyncArchivingDatabases =
                    LyncSQLDatabaseInfo.GetLyncArchivingDatabaseToProcess(
                        runspacePool, _lap.ExcludeLyncSQLArchivingDatabasesFileName);

                if (lyncArchivingDatabases.Count <= 0)
                {
                    string log =
                        "There is no Lync SQL archiving database to archive/export, exit archiving Lync SQL database.";
                    logger.Info(log);
                    _summaryLogger.Info(log);
                    return;
                }

                // Turning the list into a HashSet collapses duplicate database names to one entry
                // before the metadata is loaded.
                LyncSQLsArchivingMetadata lyncSQLsArchivingMetadata =
                    _lam.LoadAllLyncSQLArchivingMetadata(
                        new HashSet<string>(lyncArchivingDatabases), OldestRetentionPolicyDays);
                List<LyncSQLArchivingMetadata> listOfLyncSQLArchivingInfo =
                    lyncSQLsArchivingMetadata.ListOfLyncSQLArchivingInfo;

                // The metadata list can be empty even when databases were found, so this second
                // check is needed before any export starts.
                if (listOfLyncSQLArchivingInfo.Count <= 0)
                {
                    string log =
                        "There is no Lync SQL archiving database to archive/export after reconciling with the metadata, exit archiving Lync SQL database.";
                    logger.Info(log);
                    _summaryLogger.Info(log);
                    return;
                }

                // One client and the single runspace pool are shared by every database, including
                // databases running concurrently in the parallel branch.
                var lyncSqlClient = new LyncArchiveOnLyncSQL();
                if (_lap.EnableParallelLyncArchiving)
                {
                    logger.Info("EnableParallelLyncArchiving is set to true. Going to process " +
                                listOfLyncSQLArchivingInfo.Count +
                                " Lync SQL database(s) in parallel.");
                    logger.Info("Total processor counts: " +
                                Environment.ProcessorCount +
                                ". Total maximum number of Lync archiving tasks from Lync SQL database(s) for all CPUs: " +
                                MaxDegreeOfParallelism);
                    // MaxDegreeOfParallelism caps how many databases are exported at once. Passing
                    // ct stops new iterations from starting and makes Parallel.ForEach throw
                    // OperationCanceledException once cancellation is requested.
                    var parallelOptions =
                        new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism, CancellationToken = ct };
                    Parallel.ForEach(listOfLyncSQLArchivingInfo, parallelOptions,
                                     (lyncSQLArchivingInfo) =>
                                     ExportLyncArchiveFromLyncSQL(
                                         runspacePool, lyncSqlClient, lyncSQLArchivingInfo, exportReports, ct));
                }
                else
                {
                    logger.Info("EnableParallelLyncArchiving is set to false. Going to process " +
                                listOfLyncSQLArchivingInfo.Count +
                                " Lync SQL database(s) sequentially.");
                    foreach (LyncSQLArchivingMetadata lyncSQLArchivingMetadata in listOfLyncSQLArchivingInfo)
                    {
                        ExportLyncArchiveFromLyncSQL(runspacePool, lyncSqlClient, lyncSQLArchivingMetadata, exportReports, ct);
                    }
                }
            }
        }

        #endregion

        #region LYNC ARCHIVING ON LYNC SQL DATABASE SECTION

        private static readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(typeof(LyncSQLArchiver));
        /// <summary>
        /// Exports one database slice by slice while NoMessagesProcessed returns true for the
        /// latest report. It stops when that turns false, when the next slice is not yet due, when
        /// an export fails, or when ct is cancelled.
        /// </summary>
        private void ExportLyncArchiveFromLyncSQL(
            RunspacePool runspacePool, LyncArchiveOnLyncSQL lyncSqlClient,
            LyncSQLArchivingMetadata archivingMetadata, BlockingCollection<LyncArchivingReport> exportReports, CancellationToken ct)
        {
            LyncArchivingReport lyncArchivingReport = new LyncArchivingReport();

            // Lets the end date be pulled back to the trailing limit only on the first pass; any
            // later pass that is not due reports and stops instead.
            bool firstTime = true;
            while (lyncArchivingReport.NoMessagesProcessed())
            {
                // Checked at the top of each pass, so a cancelled run stops between slices.
                ct.ThrowIfCancellationRequested();
                // A new stopwatch per pass makes each report's Runtime cover only that pass.
                Stopwatch watch = new Stopwatch();
                watch.Start();

                // A slice is due only when its end is at or before Now minus
                // TrailingExportInHours. Example: TrailingExportInHours 2 at 10:00 gives a limit
                // of 08:00, so a slice 06:00–12:00 is not due; on the first pass its end is cut to
                // 08:00 and 06:00–08:00 is exported.
                if (!archivingMetadata.IsOKToRunExport(_lap.TrailingExportInHours))
                {
                    DateTime limitDateTime =
                        archivingMetadata.GetDateTimeNowMinusTrailingExportInHours(_lap.TrailingExportInHours);
                    // If the start is already at or past the limit, cutting the end would give an
                    // empty or inverted range, so the method reports and stops instead.
                    if (firstTime &&
                        archivingMetadata.StartDateTime < limitDateTime)
                    {
                        logger.Info("For Lync SQL archiving database: " + archivingMetadata.ArchivingDatabaseName +
                                    ", although it is not the time to archive this database, the End date time will be updated to " +
                                    limitDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                                    " (which is Now minus TrailingExportInHours). This is so messages up to the date time can be archived immediately");

                        archivingMetadata.EndDateTime = limitDateTime;
                    }
                    else
                    {
                        string log =
                            "For Lync SQL archiving database: " + archivingMetadata.ArchivingDatabaseName +
                            ", it is not the time to run Lync SQL archiving for Start date: " +
                            archivingMetadata.StartDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                            " and End date time: " +
                            archivingMetadata.EndDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                            " yet. This archive schedule will be processed after " +
                            _lap.TrailingExportInHours + " hour(s) has passed the end date time.";
                        logger.Info(log);

                        // A report is still added, so a database skipped as not yet due appears
                        // among the reports.
                        LyncArchivingReport report = new LyncArchivingReport()
                        {
                            ArchivingSource = archivingMetadata.ArchivingDatabaseName,
                            SummaryReport = log,
                            Runtime = GetElapsedTime(watch)
                        };
                        // Add with ct throws OperationCanceledException if cancellation is
                        // requested while waiting to add.
                        exportReports.Add(report, ct);
                        return;
                    }
                }
                firstTime = false;

                // The client receives the current slice bounds; the metadata itself is not changed
                // until the export reports success.
                lyncArchivingReport = lyncSqlClient.ExportArchiveDataFromArchivingDatabase(runspacePool, ct,
                                                                          archivingMetadata.ArchivingDatabaseName,
                                                                          archivingMetadata.StartDateTime,
                                                                          archivingMetadata.EndDateTime,
                                                                          _lap.EnableMarkToBePurged,
                                                                          _lam.LyncSQLArchiveWorkingDirectory);
                lyncArchivingReport.Runtime = GetElapsedTime(watch);
                exportReports.Add(lyncArchivingReport, ct);

                // On failure nothing is advanced or saved for this slice, so the persisted
                // metadata keeps the range it had before this attempt.
                if (!lyncArchivingReport.ExportSuccessful)
                {
                    logger.Warn(
                        "For Lync SQL archiving database: " + archivingMetadata.ArchivingDatabaseName +
                        ", there is an issue with the export, will not continue to archive the next date time range");
                    return;
                }

                // The new slice starts at the old end. Continuing the example: start 08:00 gives
                // an end of min(start plus ArchiveRangeInDays, 08:00) = 08:00, widened to 09:00
                // when ArchiveIntervalInHours is 1. The next pass therefore finds the slice not
                // due and returns.
                archivingMetadata.MoveArchiveTimeSlice(_lap.ArchiveIntervalInHours, _lap.ArchiveRangeInDays,
                                                       _lap.TrailingExportInHours);
                // Saving after each slice keeps the stored metadata at the last completed slice,
                // even if a later slice fails or is cancelled.
                _lam.SaveLyncSQLArchivingMetadata(archivingMetadata);
            }
        }

        #endregion
    }
}

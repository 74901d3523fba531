/*
 * Exports Lync conversations archived in on-premise Exchange mailboxes, user by user and time
 * slice by time slice. ExportLyncArchive gets the users to process and loads their archiving
 * metadata. It then runs ExportLyncArchiveFromExchangeMailbox for each user, in parallel or in
 * sequence as EnableParallelLyncArchiving says. For each user an EWS service is created by
 * impersonation, and slices are exported while the schedule allows; each outcome is pushed as a
 * report into the BlockingCollection that the base class drains into the summary log. After a
 * successful slice the metadata moves on to the next slice and is saved, so a later run resumes
 * from there.
 */
using TELLERA.LyncArchive.Common;
using TELLERA.LyncArchive.Metadata;
using TELLERA.Utils;
using TELLERA.Utils.Registry;
using log4net;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using TELLERA.EWS;


namespace TELLERA.LyncArchive
{
    public class ExchangeLyncArchiver : LyncArchiver
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(ExchangeLyncArchiver));

        public ExchangeLyncArchiver(LyncArchiveMetadata lam, LyncArchiveParameters lap) : base(lam, lap)
        {
            this.DisplayName = "ExchangeLyncArchiver";
        }

        public override void ExportLyncArchive(BlockingCollection<LyncArchivingReport> exportReports, CancellationToken ct)
        {
            // One client instance, built on the working directory, is shared by every user,
            // including the parallel workers.
            LyncArchiveOnExchangeMailbox lyncExchangeClient = new LyncArchiveOnExchangeMailbox(_lap.WorkingDirectory);

            List<string> exchangeUsersToProcess = lyncExchangeClient.GetOnPremiseExchangeUsersToProcess(_lap.DisableExchangeLyncEnabledUsersIdentification, _lap.ExcludeExchangeServersFileName);
            if (exchangeUsersToProcess.Count <= 0)
            {
                string msg = "There is no Exchange user to archive/export, exit archiving Exchange user(s).";
                logger.Info(msg);
                _summaryLogger.Info(msg);
                return;
            }

            if (logger.IsDebugEnabled)
            {
                foreach (string exchangeUser in exchangeUsersToProcess)
                {
                    logger.Debug("\t" + exchangeUser);
                }
            }

            // OldestRetentionPolicyDays has been set by Run before ExportLyncArchive is called,
            // and it is passed along with the set of users.
            ExchangeUsersLyncArchiveMetadata exchangeArchivingMetadata = _lam.LoadAllExchangeUsersArchivingMetadata(new HashSet<string>(exchangeUsersToProcess), OldestRetentionPolicyDays);
            List<ExchangeUserLyncArchiveMetadata> exchangeUsersArchivingMetadatas = exchangeArchivingMetadata.ListOfExchangeUsersLyncInfo;
            if (exchangeUsersArchivingMetadatas.Count <= 0)
            {
                string msg = "There is no Exchange user to archive/export after reconciling with the metadata, exit archiving Exchange user(s).";
                logger.Info(msg);
                _summaryLogger.Info(msg);
                return;
            }

            if (_lap.EnableParallelLyncArchiving)
            {
                logger.Info("EnableParallelLyncArchiving is set to true. Going to process " + exchangeUsersArchivingMetadatas.Count + " Exchange user(s) in parallel.");
                logger.Info("Total processor counts: " + Environment.ProcessorCount + ". Total maximum number of Lync archiving tasks from Exchange mailbox(es) for all CPUs: " + MaxDegreeOfParallelism);

                // MaxDegreeOfParallelism is the per-CPU setting times the processor count,
                // computed in the base constructor. When the token is cancelled, Parallel.ForEach
                // starts no further users and throws OperationCanceledException, which Run
                // catches.
                var parallelOption = new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism, CancellationToken = ct };
                Parallel.ForEach(exchangeUsersArchivingMetadatas, parallelOption, exchangeUserArchivingInfo =>
                {
                    ExportLyncArchiveFromExchangeMailbox(lyncExchangeClient, exchangeUserArchivingInfo, exportReports, ct);
                });
            }
            else
            {
                logger.Info("EnableParallelLyncArchiving is set to false. Going to process " + exchangeUsersArchivingMetadatas.Count + " Exchange user(s) sequentially.");
                foreach (ExchangeUserLyncArchiveMetadata exchangeUserArchivingInfo in exchangeUsersArchivingMetadatas)
                {
                    // In the sequential path the token is only observed inside the per-user
                    // export, for example by exportReports.Add.
                    ExportLyncArchiveFromExchangeMailbox(lyncExchangeClient, exchangeUserArchivingInfo, exportReports, ct);
                }
            }
        }

        private void ExportLyncArchiveFromExchangeMailbox(
            LyncArchiveOnExchangeMailbox lyncExchangeClient,
            ExchangeUserLyncArchiveMetadata archivingMetadata,
            BlockingCollection<LyncArchivingReport> exportReports,
            CancellationToken ct)
        {
            logger.Debug("For user: " + archivingMetadata.PrimarySmtpEmailAddress + ", going to start processing this user.");
            // A fresh report, so the loop condition is first checked on it and afterwards on each
            // exported slice's report.
            LyncArchivingReport archivingReport = new LyncArchivingReport();

            ExchangeService exService;
            try
            {
                exService = CreateExchangeServiceForUser(archivingMetadata.PrimarySmtpEmailAddress, archivingMetadata);
            }
            catch (Exception ex)
            {
                // Failure is only logged and no report is added; the exception stays within this
                // user, so other users are still processed.
                logger.Error("For user: " + archivingMetadata.PrimarySmtpEmailAddress + ", unable to create EWS connection to the mailbox. If this is a public mailbox, it is expected as Lync conversations on this mailbox is not archived.", ex);
                return;
            }

            // Lets the end of the slice be pulled back only on the first pass; a later pass that
            // may not run returns instead.
            bool isFistArchivingIterationForUser = true;

            // The user moves on to further slices only while the latest slice's report says no
            // messages were processed; once a slice processes messages, the method ends and later
            // slices wait for the next run.
            while (archivingReport.NoMessagesProcessed())
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // Per the log message below, a slice may not run until TrailingExportInHours have
                // passed since its end.
                if (!archivingMetadata.IsOKToRunExport(_lap.TrailingExportInHours))
                {
                    DateTime dtMinusTrailingExportTime = archivingMetadata.GetDateTimeNowMinusTrailingExportInHours(_lap.TrailingExportInHours);
                    // Example with TrailingExportInHours = 24: for a slice starting 30 hours ago
                    // and ending 6 hours ago, now minus 24 hours lies after Start, so End is
                    // pulled back to 24 hours ago and that part exports now. With Start 10 hours
                    // ago, nothing is exported and the report below says so.
                    if (isFistArchivingIterationForUser && archivingMetadata.StartDateTime < dtMinusTrailingExportTime)
                    {
                        logger.Info("For user: " + archivingMetadata.PrimarySmtpEmailAddress + ", although it is not the time to archive this user, the End date time will be updated to " + dtMinusTrailingExportTime.ToString(CultureInfo.InvariantCulture)
                                    + " (which is Now minus TrailingExportInHours). This is so messages up to the date time can be archived immediately");
                        archivingMetadata.EndDateTime = dtMinusTrailingExportTime;
                    }
                    else
                    {
                        string msg = "For user: " + archivingMetadata.PrimarySmtpEmailAddress + ", it is not the time to run Exchange Lync archiving for Start date: " + archivingMetadata.StartDateTime.ToString(CultureInfo.InvariantCulture) + " and End date time: " + archivingMetadata.EndDateTime.ToString(CultureInfo.InvariantCulture) + " yet. This archive schedule will be processed after " + _lap.TrailingExportInHours + " hour(s) has passed the end date time.";
                        logger.Info(msg);

                        var exportReport = new LyncArchivingReport()
                        {
                            ArchivingSource = archivingMetadata.PrimarySmtpEmailAddress,
                            SummaryReport = msg,
                            Runtime = GetElapsedTime(sw)
                        };
                        // Add with the token throws OperationCanceledException once cancellation
                        // is requested.
                        exportReports.Add(exportReport, ct);
                        return;
                    }
                }
                isFistArchivingIterationForUser = false;

                //Export the archive for this archive time slice for the given user.
                archivingReport = lyncExchangeClient.ExportUserLyncArchive(
                    exService,
                    ct,
                    _lap.ExchangeSearchPageSize,
                    archivingMetadata.PrimarySmtpEmailAddress,
                    archivingMetadata.StartDateTime,
                    archivingMetadata.EndDateTime);

                // The runtime covers this slice only, since a new stopwatch is started on each
                // pass.
                archivingReport.Runtime = GetElapsedTime(sw);
                exportReports.Add(archivingReport, ct);

                // On failure the metadata is neither moved nor saved, so the same slice is tried
                // again on the next run.
                if (!archivingReport.ExportSuccessful)
                {
                    logger.Warn("For user: " + archivingMetadata.PrimarySmtpEmailAddress + ", there is an issue with the export, will not continue to archive the next date time range");
                    return;
                }

                //All messages in this date range has been processed, move on to the next Start/End date time
                archivingMetadata.MoveArchiveTimeSlice(_lap.ArchiveIntervalInHours, _lap.ArchiveRangeInDays, _lap.TrailingExportInHours);
                // Saved only after the move, so the stored Start and End are those of the next
                // slice; this also persists the Autodiscover URL and version set when the service
                // was created.
                _lam.SaveExchangeUserArchivingMetadata(archivingMetadata);

                logger.Debug("For user: " + archivingMetadata.PrimarySmtpEmailAddress + ", completed processing this user.");
            }
        }

        private ExchangeService CreateExchangeServiceForUser(string userPrimarySmtpEmailAddress, ExchangeUserLyncArchiveMetadata userMetadata)
        {
            EwsMailboxConnection ewsMbCon = new EwsMailboxConnection();

            // A previously stored Autodiscover URL is reused; when none is stored, null is passed.
            ExchangeService exService = ewsMbCon.CreateExchangeServiceToImpersonateUser(userPrimarySmtpEmailAddress,
                                            (!String.IsNullOrEmpty(userMetadata.AutodiscoverUri) ? new Uri(userMetadata.AutodiscoverUri) : null));

            // Written back into the metadata in memory; it is only persisted when a slice succeeds
            // and the metadata is saved.
            userMetadata.AutodiscoverUri = exService.Url != null ? exService.Url.ToString() : String.Empty;
            userMetadata.ExchangeVersion = exService.RequestedServerVersion;

            return exService;
        }
    }
}

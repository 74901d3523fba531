/*
 * Runs Lync's export cmdlets against SQL databases, writing output under a working directory the
 * caller supplies. IM and Presence archiving data is exported by date range for each archiving
 * database instance. Persistent Chat data is exported from a start date onwards for each chat
 * database. Every cmdlet goes through one LyncPowershellWrapper using the caller's runspace pool.
 * For archiving exports, the cmdlet's text output is scanned for exported and failed session
 * counts, which feed a LyncArchivingReport and the performance counters; Persistent Chat exports
 * only check whether a zip file appeared. In the methods that take a list of databases, one
 * database's failure is logged and the loop goes on, but cancellation stops it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;
using log4net;
using TELLERA.Powershell.Lync;
using TELLERA.Components.Logging;
using TELLERA.LyncArchive.Common;
using TELLERA.Components.PerformanceCounters;
using System.Linq;

namespace TELLERA.LyncArchive
{
    public class LyncArchiveOnLyncSQL
    {
        static readonly ILog logger = LogManager.GetLogger(typeof(LyncArchiveOnLyncSQL));    

        /// <summary>
        /// Timestamp format, applied to the start date converted to UTC, in Persistent Chat zip
        /// file names.
        /// </summary>
        const string DateTimeFormatForFile = "yyyyMMddHHmmss";
        const string ZipFileExtension = ".zip";

        readonly LyncPowershellWrapper _lyncPowershell = new LyncPowershellWrapper();

        #region IM and Presence Lync Archiving SQL Database specific methods

        /// <summary>
        /// Processes instances one at a time in list order; exceptions other than cancellation are
        /// caught inside the single-instance method, so the loop continues, while cancellation ends
        /// it.
        /// </summary>
        public void ExportArchiveDataFromArchivingDatabases(RunspacePool runspacePool, CancellationToken ct, IList<string> sqlArchivingDatabasesToProcess, DateTime startDate, 
            DateTime endDate, bool markToBePurged, string workingDirectory)
        {
            foreach (var sqlDb in sqlArchivingDatabasesToProcess)
            {
                ExportArchiveDataFromArchivingDatabase(runspacePool, ct, sqlDb, startDate, endDate, markToBePurged, workingDirectory);    
            }
        }

        /// <summary>
        /// Exports one archiving database instance and builds its report. An empty cmdlet result
        /// still counts as success with zero messages. Cancellation is logged and rethrown, so no
        /// report reaches the caller. Other exceptions are logged, written to the event log, and a
        /// failed report is returned.
        /// </summary>
        public LyncArchivingReport ExportArchiveDataFromArchivingDatabase(RunspacePool runspacePool, CancellationToken ct, string lyncSqlArchivingDatabaseInstance, 
            DateTime startDate, DateTime endDate, bool markToBePurged, string workingDirectory)
        {
            string dateParam = " between start date: " + startDate.ToString(CultureInfo.InvariantCulture) +
                ", end date: " + endDate.ToString(CultureInfo.InvariantCulture);

            logger.Info("Going to export Lync archiving data from " + lyncSqlArchivingDatabaseInstance + " SQL database" + dateParam + ", markToBePurged: " + markToBePurged);
            
            LyncArchivingReport archivingReport = new LyncArchivingReport();
            archivingReport.ArchivingSource = lyncSqlArchivingDatabaseInstance;
            archivingReport.StartDateTime = startDate;
            archivingReport.EndDateTime = endDate;

            string logPrefix = "archiving database: " + lyncSqlArchivingDatabaseInstance;
            try
            {
                logger.Info("Going to export all users from " + logPrefix);
                // Cancellation is checked only here, before the cmdlet runs; it is not observed
                // while the export itself is running.
                ct.ThrowIfCancellationRequested();
                
                PSDataCollection<PSObject> lyncCmdletResult = _lyncPowershell.ExportCsArchivingDataByDBInstance(
                    runspacePool, lyncSqlArchivingDatabaseInstance, startDate, endDate, markToBePurged, workingDirectory);

                if (lyncCmdletResult.Count <= 0)
                {
                    archivingReport.SummaryReport = "There is no result from Lync SQL archiving database instance: " + 
                        lyncSqlArchivingDatabaseInstance + dateParam;

                    archivingReport.ExportSuccessful = true;
                    return archivingReport;
                }

                string summary = string.Empty;
                int numOfExportedMessages = 0;
                int numOfFailedMessages = 0;

                // Each output object's text is appended to the summary with no separator and
                // parsed for counts, which add up across all objects.
                foreach (PSObject po in lyncCmdletResult)
                {
                    string strOutput = po.ToString();
                    summary += "For Lync SQL " + logPrefix + dateParam + ", completed exporting Lync archive from Lync SQL. Export-CsArchivingData result: " + strOutput;

                    ProcessResultString(strOutput, ref numOfExportedMessages, ref numOfFailedMessages);
                }

                archivingReport.SummaryReport = summary;
                archivingReport.NumOfExportedMessages = numOfExportedMessages;
                archivingReport.NumOfFailedMessages = numOfFailedMessages;

                // Counters are incremented only on the success path, once per instance, with the
                // totals across all output objects.
                LyncArchiveCounters.IncrementMessagesExportedFromLyncSQL(numOfExportedMessages);
                LyncArchiveCounters.IncrementMessagesFailedFromLyncSQL(numOfFailedMessages);

                archivingReport.ExportSuccessful = true;

                return archivingReport;
            }
            catch (OperationCanceledException)
            {
                string summary = "Cancellation was requested while exporting Lync archiving data from Lync SQL " + logPrefix + dateParam;
                logger.Warn(summary);

                archivingReport.SummaryReport = summary;
                archivingReport.ExportSuccessful = false;
                throw;
            }
            catch (Exception ex)
            {
                string summary = "Error while exporting Lync archiving data from Lync SQL " + logPrefix + dateParam;
                logger.Error(summary, ex);

                archivingReport.SummaryReport = summary;
                archivingReport.ExportSuccessful = false;

                ApplicationEventLogger.Error("LyncArchiveService", summary, ex);
            }

            return archivingReport;
        }

        /// <summary>
        /// Adds counts only when both markers appear in the text; a result with just one of them
        /// adds nothing. E.g. text containing 'Successfully exported sessions: 12' and 'Failed
        /// sessions: 3' adds 12 and 3 to the running totals. A count that is missing, not numeric
        /// or too large for int fails TryParse and leaves that total unchanged.
        /// </summary>
        private void ProcessResultString(string resultInString, ref int numOfExportedMessages, ref int numOfFailedMessages)
        {
            string successfulM = "Successfully exported sessions:";
            string failedM = "Failed sessions:";

            if (resultInString.IndexOf(successfulM) >= 0 && resultInString.IndexOf(failedM) >= 0)
            {
                var successResult = GetMessageCount(resultInString, successfulM);
                int numOfExported = 0;
                if (int.TryParse(successResult, out numOfExported))
                {
                    numOfExportedMessages = numOfExportedMessages + numOfExported;
                }

                var failedResult = GetMessageCount(resultInString, failedM);
                int numOfFailed = 0;
                if (int.TryParse(failedResult, out numOfFailed))
                {
                    numOfFailedMessages = numOfFailedMessages + numOfFailed;
                }
            }
        }

        /// <summary>
        /// Returns the run of digits right after the first occurrence of the marker, skipping
        /// leading whitespace; e.g. marker 'Failed sessions:' in 'Failed sessions:  7.' gives '7'.
        /// Returns an empty string when no digit follows, and null when either input is empty or
        /// the marker is absent; TryParse rejects both.
        /// </summary>
        private string GetMessageCount(string resultText, string marker)
        {
            if (!string.IsNullOrEmpty(resultText)
             && !string.IsNullOrEmpty(marker))
            {
                int idx = resultText.IndexOf(marker);
                if (-1 < idx)
                {
                    int countStart = idx + marker.Length;
                    if (countStart <= resultText.Length)
                    {
                        string result = string.Empty;

                        string result1 = resultText.Substring(countStart).Trim();

                        for (int i = 0; i < result1.Length; i++)
                        {
                            char c = result1[i];
                            if (!Char.IsDigit(c))
                            {
                                break;
                            }

                            result += c;
                        }

                        return result;
                    }
                }
            }

            return null;
        }

        #endregion IM and Presence Lync Archiving SQL Database specific methods

        #region Persistent Chat Lync SQL Database specific methods

        /// <summary>
        /// Exports databases one at a time in list order; other errors are swallowed per database,
        /// while cancellation propagates and ends the loop.
        /// </summary>
        public void ExportPersistentChatArchiveDataFromPChatDatabases(RunspacePool runspacePool, CancellationToken ct, IList<string> sqlPChatDatabasesToProcess, DateTime startDate, 
            string workingDirectory)
        {
            foreach (string dbInstance in sqlPChatDatabasesToProcess)
            {
                ExportPersistentChatArchiveDataFromPChatDatabase(runspacePool, ct, dbInstance, startDate, workingDirectory);    
            }
        }

        /// <summary>
        /// Exports one Persistent Chat database to a zip file whose name comes from the instance
        /// path and start date; if no zip exists afterwards, that is logged as no data. Exceptions
        /// other than cancellation are logged and swallowed, and cancellation is logged and
        /// rethrown. Nothing is returned, so failures show only in the log.
        /// </summary>
        public void ExportPersistentChatArchiveDataFromPChatDatabase(RunspacePool runspacePool, CancellationToken ct, string pChatDBInstance, DateTime startDate, string workingDirectory)
        {
            string dateParam = " after start date: " + startDate.ToString(CultureInfo.InvariantCulture);

            try
            {
                // Backslashes become underscores so the instance path fits in a single file name;
                // e.g. 'sql01\pchat\chatdb' becomes 'sql01_pchat_chatdb_' plus the UTC
                // yyyyMMddHHmmss stamp plus '.zip'.
                string zipFileName = pChatDBInstance.Replace('\\', '_');
                string finalZipFile = Path.Combine(workingDirectory, zipFileName + "_" + startDate.ToUniversalTime().ToString(DateTimeFormatForFile) + ZipFileExtension);

                string strLog = "Lync Persistent Chat data from DB instance: " + pChatDBInstance + dateParam;
                logger.Info("Going to export " + strLog);

                ct.ThrowIfCancellationRequested();

                _lyncPowershell.ExportCsPersistentChatData(runspacePool, pChatDBInstance, finalZipFile, startDate);
                // Nothing is read from the cmdlet call itself; whether the zip file exists
                // afterwards is the only sign that data was exported.
                if (!File.Exists(finalZipFile))
                {
                    logger.Info("There is no " + strLog);
                    return;
                }

                logger.Info("Found " + strLog);
            }
            catch (OperationCanceledException)
            {
                logger.Warn("Cancellation was requested while exporting Lync Persistent chat data");
                throw;
            }
            catch (Exception ex)
            {
                logger.Error("Issue exporting Lync Persistent chat from database & instance: " + pChatDBInstance + dateParam, ex);    
            }
        }

        #endregion Persistent Chat Lync SQL Database specific methods
    }
}

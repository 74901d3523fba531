/*
 * Works out which Lync SQL archiving and Persistent Chat databases an export run should handle,
 * and defines the report object each export fills in. Both lookups query Lync through one shared
 * LyncPowershellWrapper, using the runspace pool the caller passes in. Archiving databases are the
 * cmdlet's list minus any entries in an optional exclude file. Persistent Chat databases come from
 * an optional list file, and the cmdlet is used instead when that file is unnamed, missing or
 * empty. LyncArchivingReport holds one source's counts, failures and summary text.
 */
using TELLERA.Components.Logging;
using TELLERA.Powershell.Lync;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;

namespace TELLERA.LyncArchive.Common
{
    public class LyncArchiverDisplayName
    {
        public const string LyncSQLArchiver = "LyncSQLArchiver";
        public const string ExchangeLyncArchiver = "ExchangeLyncArchiver";
    }

    public static class LyncSQLDatabaseInfo
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(LyncArchiveOnLyncSQL));
        /// <summary>
        /// One wrapper instance serves both static methods for every caller, so it is not tied to
        /// any runspace pool; the pool is passed on each call.
        /// </summary>
        private static LyncPowershellWrapper _lyncPowershell = new LyncPowershellWrapper();

        /// <summary>
        /// Returns the trimmed, lower-cased instance names that Lync reports, minus any named in
        /// the exclude file. A missing or unnamed exclude file only means nothing is excluded, but
        /// finding no instances through Lync throws ArgumentException.
        /// </summary>
        public static IList<string> GetLyncArchivingDatabaseToProcess(RunspacePool runspacePool, string excludeLyncSQLArchivingDatabasesFileName = null)
        {
            var lyncSQLArchivingDatabasesToBeExcluded = new List<string>();

            if (string.IsNullOrEmpty(excludeLyncSQLArchivingDatabasesFileName))
            {
                _logger.Info("ExcludeLyncSQLArchivingDatabasesFileName is not specified. No Lync SQL archiving database will be excluded.");
            }
            else
            {
                if (!File.Exists(excludeLyncSQLArchivingDatabasesFileName))
                {
                    _logger.Info(excludeLyncSQLArchivingDatabasesFileName + " does not exist. No Lync SQL archiving database will be excluded.");
                }
                else
                {
                    _logger.Info("Found " + excludeLyncSQLArchivingDatabasesFileName + ", going to process exclude list of Lync SQL archiving database in the file");

                    foreach (var archivingDatabase in File.ReadLines(excludeLyncSQLArchivingDatabasesFileName))
                    {
                        // Entries are trimmed and lower-cased so that matching against the cmdlet
                        // results, which are normalised the same way, ignores case and surrounding
                        // spaces; a blank line becomes an empty entry that matches nothing and
                        // only draws the warning below.
                        var tmpDatabase = archivingDatabase.Trim().ToLower();
                        // Duplicate lines collapse to one entry, so the count logged below is of
                        // distinct names.
                        if (!lyncSQLArchivingDatabasesToBeExcluded.Contains(tmpDatabase))
                        {
                            lyncSQLArchivingDatabasesToBeExcluded.Add(tmpDatabase);
                        }
                    }

                    _logger.Info("Found " + lyncSQLArchivingDatabasesToBeExcluded.Count + " distinct Lync SQL archiving database(s) entry that should be excluded in file "
                        + excludeLyncSQLArchivingDatabasesFileName);
                }
            }

            _logger.Info("Going to find all Lync SQL archiving databases via Lync cmdlet.");

            var lyncSQLInstancesFromGetCsService = _lyncPowershell.GetLyncArchivingDatabaseInstances(runspacePool);
            if (lyncSQLInstancesFromGetCsService.Count <= 0)
            {
                throw new ArgumentException("Unable to find any Lync archiving database via Lync Get-CsService cmdlet");
            }
            _logger.Info("Found " + lyncSQLInstancesFromGetCsService.Count + " distinct Lync SQL archiving database(s) via Lync cmdlet.");

            // Uses the same normalisation as the exclude entries; e.g. ' SQL01\Arch ' from Lync
            // and 'sql01\arch' in the file both become 'sql01\arch', and that instance is dropped.
            var lstLyncSQLArchvingDbToBeProcessed = lyncSQLInstancesFromGetCsService.Select(x => x.Trim().ToLower()).ToList();

            foreach (string dbInstance in lyncSQLArchivingDatabasesToBeExcluded)
            {
                if (lstLyncSQLArchvingDbToBeProcessed.Contains(dbInstance))
                {
                    // List.Remove drops only the first matching entry.
                    lstLyncSQLArchvingDbToBeProcessed.Remove(dbInstance);
                    _logger.Info("Excluded Lync SQL archiving database: " + dbInstance + " from being processed.");
                }
                else
                {
                    _logger.Warn(dbInstance + " is in the excluded file, however, it is NOT in the list of Lync SQL archiving database(s) we received from Lync cmdlet. This entry in the exclude file will be ignored.");
                }
            }

            _logger.Info("There is " + lstLyncSQLArchvingDbToBeProcessed.Count + " distinct Lync SQL archiving database(s) to be processed.");

            return lstLyncSQLArchvingDbToBeProcessed;
        }

        /// <summary>
        /// Returns either the file's entries, exactly as written with exact duplicates removed, or,
        /// when the file yields nothing, every Persistent Chat database Lync reports, each built as
        /// 'instance\database'. Throws ArgumentException when the fallback to Lync finds none.
        /// </summary>
        public static IList<string> GetLyncPChatDatabaseToProcess(RunspacePool runspacePool, string listOfLyncSQLPChatDatabasesFileName = null)
        {
            IList<string> lstOfPChatDatabasesToBeProcessed = new List<string>();

            // File.Exists is only reached for a non-empty name; every other case goes straight to
            // the cmdlet lookup below.
            if (!string.IsNullOrEmpty(listOfLyncSQLPChatDatabasesFileName) && File.Exists(listOfLyncSQLPChatDatabasesFileName))
            {
                _logger.Info("Going to process list of Lync SQL Persistent Chat database in file: " + listOfLyncSQLPChatDatabasesFileName);

                foreach (string pChatDB in File.ReadLines(listOfLyncSQLPChatDatabasesFileName))
                {
                    // Lines are not trimmed or lower-cased here, so 'DB1' and 'db1 ' both stay in
                    // the list and are passed on as written.
                    if (!lstOfPChatDatabasesToBeProcessed.Contains(pChatDB))
                    {
                        lstOfPChatDatabasesToBeProcessed.Add(pChatDB);
                    }
                }

                // Returning here skips the cmdlet entirely; control only falls through when the
                // file had no lines, so the list is still empty before the cmdlet results are
                // added.
                if (lstOfPChatDatabasesToBeProcessed.Count > 0)
                {
                    _logger.Info("Found " + lstOfPChatDatabasesToBeProcessed.Count + " distinct Lync SQL Persistent Chat database(s) entry in file "
                        + listOfLyncSQLPChatDatabasesFileName);

                    return lstOfPChatDatabasesToBeProcessed;
                }

                _logger.Warn("Found " + listOfLyncSQLPChatDatabasesFileName 
                    + ", however it does not contain a single Lync SQL Persistent Chat database entry. We are going to find all Lync SQL Persistent chat databases via Lync cmdlet.");
            }
            else
            {
                _logger.Info(listOfLyncSQLPChatDatabasesFileName + " does not exist or it is not specified, going to find all Lync SQL Persistent chat databases via Lync cmdlet.");
            }

            var pChatDbFromLyncCmdlet = _lyncPowershell.GetLyncPersistentChatDatabases(runspacePool);
            if (pChatDbFromLyncCmdlet.Count <= 0)
            {
                throw new ArgumentException("Unable to find any Lync Persistent Chat database via Lync Get-CsService cmdlet");
            }

            foreach (var pChatDatabase in pChatDbFromLyncCmdlet)
            {
                string pChatDBInstance = pChatDatabase.Key;
                string pChatDBName = pChatDatabase.Value;

                // Key is the SQL instance and Value the database name, joined with a backslash;
                // e.g. key 'sql01\pchat' and value 'chatdb' give 'sql01\pchat\chatdb'.
                string fullDBName = pChatDBInstance + @"\" + pChatDBName;
                if (!lstOfPChatDatabasesToBeProcessed.Contains(fullDBName))
                {
                    lstOfPChatDatabasesToBeProcessed.Add(fullDBName);
                }
            }

            _logger.Info("Found " + lstOfPChatDatabasesToBeProcessed.Count + " distinct Lync SQL Persistent Chat database(s) via Lync cmdlet.");

            return lstOfPChatDatabasesToBeProcessed;
        }
    }
        
    /// <summary>
    /// Outcome of exporting one source, either a mailbox address or a database instance; the
    /// exporters fill it in and return it to their caller.
    /// </summary>
    public class LyncArchivingReport
    {
        public bool ExportSuccessful;
        public string SummaryReport;
        public string Runtime;
        public DateTime StartDateTime;
        public DateTime EndDateTime;

        public int NumOfExportedMessages = 0;
        public int NumOfFailedMessages = 0;
        public string ArchivingSource { get; set; }

        /// <summary>
        /// Starts empty, so FailedMessages is not null unless a caller assigns null.
        /// </summary>
        Dictionary<string, string> _failedMessages = new Dictionary<string, string>();
        public Dictionary<string, string> FailedMessages
        {
            get
            {
                return this._failedMessages;
            }
            set
            {
                this._failedMessages = value;
            }
        }

        /// <summary>
        /// True when no message was counted either way; e.g. 0 exported and 0 failed gives true,
        /// while 3 exported and 0 failed gives false.
        /// </summary>
        public bool PrintSummaryReportOnly
        {
            get
            {
                return NoMessagesProcessed();
            }
        }

        public bool NoMessagesProcessed()
        {
            return (NumOfExportedMessages + NumOfFailedMessages) <= 0;
        }
    }
}

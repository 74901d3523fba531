/*
 * Keeps archiving progress per Lync SQL database and per Exchange user in two XML files under a
 * Metadata folder, and brings them in line with the current input lists and retention window. A
 * load reads its file, or builds and saves a fresh list when the file is absent. It then drops
 * entries no longer requested, pulls start dates into the window and appends new names. A save
 * writes a whole list or replaces one entry, going through a temp file that is then moved onto the
 * final file. Each file has its own lock, taken by its load and save methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TELLERA.Components.Utils;
using log4net;

namespace TELLERA.LyncArchive.Metadata
{
    /// <summary>
    /// Holds the metadata paths and the three export settings that the load methods pass on to
    /// CreateNew and UpdateEndDateTime when they create or reset entries.
    /// </summary>
    public class LyncArchiveMetadata
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(LyncArchiveMetadata));

        /// <summary>
        /// Folder name joined under the working directory; all four metadata file paths are built
        /// inside it.
        /// </summary>
        private const string LYNC_ARCHIVE_METADATA_DIR = "Metadata";
        private const string XML_FILE_EXT = ".xml";
        /// <summary>
        /// Each list is serialized to the .temp path first and then moved to the .xml path with the
        /// same base name.
        /// </summary>
        private const string TEMP_FILE_EXT = ".temp";

        private const string LyncSQLMetadataFile = "LyncSQLMetadata";
        private const string ExchangeMetadataFile = "ExchangeUsersMetadata";

        /// <summary>
        /// Two locks let SQL and Exchange metadata be handled at the same time, while each file is
        /// read or written by one thread at a time within this instance.
        /// </summary>
        private object lockLyncSQLMetadataFile = new object();
        private object lockExchangeMetadataFile = new object();

        /// <summary>
        /// These only hold the last path built by the matching property getter; every get rebuilds
        /// and reassigns them.
        /// </summary>
        private string _pChatWorkingDirectory = string.Empty;
        private string _lyncSQLArchiveWorkingDirectory = string.Empty;

        /// <summary>
        /// The constructor always overwrites these initial values. _minArchiveTimeSpan and
        /// _trailingExportInHours are only passed to UpdateEndDateTime; _archiveDaysRange also goes
        /// to CreateNew.
        /// </summary>
        private int _archiveDaysRange = 5;
        private int _minArchiveTimeSpan = 4;
        private int _trailingExportInHours = 12;

        /// <summary>
        /// Only the working directory is checked, and an empty string throws ArgumentNullException
        /// like null. The numeric settings are stored as given, and nothing is created on disk
        /// until CreateWorkingDirectories or a directory property runs.
        /// </summary>
        public LyncArchiveMetadata(string workingDirectory, int minArchiveTimeSpan, int archiveDaysRange, int trailingExportInHours)
        {
            if (string.IsNullOrEmpty(workingDirectory))
            {
                throw new ArgumentNullException("workingDirectory");
            }

            this.WorkingDirectory = workingDirectory;
            _archiveDaysRange = archiveDaysRange;
            _minArchiveTimeSpan = minArchiveTimeSpan;
            _trailingExportInHours = trailingExportInHours;

            // All file paths are fixed here from the working directory, whose setter is private
            // and used only in this constructor.
            this.MetadataDirectory = Path.Combine(this.WorkingDirectory, LYNC_ARCHIVE_METADATA_DIR);
            this.LyncSQLMetadataTempFile = Path.Combine(this.MetadataDirectory, LyncSQLMetadataFile + TEMP_FILE_EXT);
            this.LyncSQLMetadataFinalFile = Path.Combine(this.MetadataDirectory, LyncSQLMetadataFile + XML_FILE_EXT);

            this.ExchangeMetadataTempFile = Path.Combine(this.MetadataDirectory, ExchangeMetadataFile + TEMP_FILE_EXT);
            this.ExchangeMetadataFinalFile = Path.Combine(this.MetadataDirectory, ExchangeMetadataFile + XML_FILE_EXT);
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parent folders, so the Metadata call
        /// alone would produce both; the Exists checks skip folders that are already present. The
        /// load and save methods do not create the Metadata folder themselves.
        /// </summary>
        public void CreateWorkingDirectories()
        {
            if (!Directory.Exists(this.WorkingDirectory))
            {
                Directory.CreateDirectory(this.WorkingDirectory);
            }

            if (!Directory.Exists(this.MetadataDirectory))
            {
                Directory.CreateDirectory(this.MetadataDirectory);
            }
        }

        /// <summary>
        /// Set once in the constructor and read only inside this class.
        /// </summary>
        private string WorkingDirectory { get; set; }
        private string MetadataDirectory { get; set; }

        public string LyncSQLMetadataTempFile { get; private set; }
        public string LyncSQLMetadataFinalFile { get; private set; }
        public string ExchangeMetadataTempFile { get; private set; }
        public string ExchangeMetadataFinalFile { get; private set; }

        /// <summary>
        /// This should be per server
        /// </summary>
        public string PChatWorkingDirectory
        {
            // Every read rebuilds the path and creates the folder if it is missing, so just
            // reading this property touches the disk and can throw the usual Directory I/O
            // exceptions.
            get
            {
                _pChatWorkingDirectory = Path.Combine(this.WorkingDirectory, "OnPremisePChat");
                if (!Directory.Exists(_pChatWorkingDirectory))
                {
                    Directory.CreateDirectory(_pChatWorkingDirectory);
                }
                return _pChatWorkingDirectory;
            }
        }

        /// <summary>
        /// This should be per server
        /// </summary>
        public string LyncSQLArchiveWorkingDirectory
        {
            // Same pattern as PChatWorkingDirectory, for the SQLLyncArchive folder.
            get
            {
                _lyncSQLArchiveWorkingDirectory = Path.Combine(this.WorkingDirectory, "SQLLyncArchive");
                if (!Directory.Exists(_lyncSQLArchiveWorkingDirectory))
                {
                    Directory.CreateDirectory(_lyncSQLArchiveWorkingDirectory);
                }
                return _lyncSQLArchiveWorkingDirectory;
            }
        }

        /// <summary>
        /// Returns the SQL list matched to lyncArchivingDatabases. With no file, it builds one
        /// entry per database and saves it. Otherwise it reads the file, removes entries not in the
        /// set, adjusts dates to the retention window and appends missing databases. It rewrites
        /// the file only when the retention date differs from the stored one; removals and
        /// additions alone stay in memory until a later save.
        /// </summary>
        public LyncSQLsArchivingMetadata LoadAllLyncSQLArchivingMetadata(HashSet<string> lyncArchivingDatabases, int oldestRetentionPolicyDays)
        {
            // The save methods take the same lock object, and C# locks are re-entrant, so calling
            // SaveAllLyncSQLArchivingMetadata from inside this block does not deadlock.
            lock (lockLyncSQLMetadataFile)
            {
                _logger.Debug("Going to load list of LyncSQLArchivingMetadata");
                DateTime oldestRetentionPolicy = GetRetentionPolicyDateTime(oldestRetentionPolicyDays);

                LyncSQLsArchivingMetadata allLyncSQLsMetadata;

                // First run: every database starts at the retention date, and CreateNew caps its
                // end date.
                if (!File.Exists(this.LyncSQLMetadataFinalFile))
                {
                    _logger.Debug("Existing file metadata: " + this.LyncSQLMetadataFinalFile + " is not found. Going to create the list in memory instead.");
                    allLyncSQLsMetadata = new LyncSQLsArchivingMetadata();

                    foreach (string database in lyncArchivingDatabases)
                    {
                        // A negative day count gives a future retention date, which CreateNew
                        // rejects with ArgumentOutOfRangeException, ending the load.
                        allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo.Add(LyncSQLArchivingMetadata.CreateNew(database, oldestRetentionPolicy, _archiveDaysRange));
                    }
                    _logger.Debug("ListOfLyncSQLArchivingInfo count: " + allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo.Count);

                    // The save result below is ignored. If writing fails, the in-memory list is
                    // still returned, and the next load takes this branch again because no final
                    // file exists.
                    allLyncSQLsMetadata.OldestRetentionPolicy = oldestRetentionPolicy;
                    //serialize
                    SaveAllLyncSQLArchivingMetadata(allLyncSQLsMetadata);

                    return allLyncSQLsMetadata;
                }

                _logger.Debug("Existing file metadata: " + this.LyncSQLMetadataFinalFile + " is found on disk. Going to deserialize it.");

                // No try block wraps this method, so any exception thrown while reading reaches
                // the caller.
                allLyncSQLsMetadata = XmlSerializerUtil.DeserializeFromFile<LyncSQLsArchivingMetadata>(this.LyncSQLMetadataFinalFile);
                // A null result throws instead of being rebuilt, so the stored progress on disk is
                // left as it was.
                if (allLyncSQLsMetadata == null)
                {
                    throw new ApplicationException("Unable to deserialize LyncSQLsArchivingMetadata from filename: " + this.LyncSQLMetadataFinalFile);
                }


                bool retentionPolicyHasChanged = false;
                string retentionPolicyInfo = string.Empty;
                // Worked case: with 30 days on two runs, a run on the next day yields a date one
                // day later than the stored one. This test is then true, the else branch below
                // handles the entries, and the file is rewritten at the end.
                if (oldestRetentionPolicy != allLyncSQLsMetadata.OldestRetentionPolicy)
                {
                    retentionPolicyHasChanged = true;
                    retentionPolicyInfo = "New oldest retention policy: " + oldestRetentionPolicy + ", previous oldest retention policy: " + allLyncSQLsMetadata.OldestRetentionPolicy;

                    // An earlier date means more days are kept now, for example 30 raised to 60.
                    // The loop below then restarts every kept entry from the new date.
                    if (oldestRetentionPolicy < allLyncSQLsMetadata.OldestRetentionPolicy)
                    {
                        _logger.Warn("The oldest retention policy is set to be longer than the previous policy. The Start and End date time for Lync SQL archiving database(s) will be reset to new dates. " + retentionPolicyInfo);
                    }
                }
                

                //the list of Lync SQL server databases that should be in the metadata list
                //remove the database names that are already in the list 
                HashSet<string> tobeAddedToDeserializedList = new HashSet<string>(lyncArchivingDatabases);

                //these databases are names are already in the list
                //but check if they are newer or older
                for (int i = allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo.Count - 1; i >= 0; i--)
                {
                    // The loop walks backward so that RemoveAt(i) does not shift entries that are
                    // still to be visited.
                    LyncSQLArchivingMetadata metadata = allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo[i];

                    string databaseName = metadata.ArchivingDatabaseName;
                    // Membership here uses the comparer of the caller's set, while the add step
                    // further down compares names ignoring case.
                    if (!lyncArchivingDatabases.Contains(databaseName))
                    {
                        allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo.RemoveAt(i);
                        _logger.Warn(databaseName + " was removed from the list of Lync SQL to process since it is NOT the newly provided list.");
                        continue;
                    }

                    // Lengthened retention: the start is set back to the new date whatever
                    // progress was recorded, then UpdateEndDateTime runs with the three settings.
                    if (oldestRetentionPolicy < allLyncSQLsMetadata.OldestRetentionPolicy)
                    {
                        metadata.StartDateTime = oldestRetentionPolicy;
                        metadata.UpdateEndDateTime(_minArchiveTimeSpan, _archiveDaysRange, _trailingExportInHours);
                    }
                    else
                    {
                        // start date older than the retention policy
                        if (metadata.StartDateTime < oldestRetentionPolicy)
                        {
                            // Shortened or unchanged retention keeps progress; only a start that
                            // fell before the window is moved up to the window's first day.
                            _logger.Warn("For Lync SQL archiving database: " + metadata.ArchivingDatabaseName + ", the Start date time: " + metadata.StartDateTime + " is older than the oldestRetentionPolicy date time: " + oldestRetentionPolicy + " thus, the Start and End date time will be reset to new dates");
                            metadata.StartDateTime = oldestRetentionPolicy;
                            metadata.UpdateEndDateTime(_minArchiveTimeSpan, _archiveDaysRange, _trailingExportInHours);
                        }
                        //is date in the future? will happen if time zone gets messed up
                        if (metadata.StartDateTime > DateTime.Now)
                        {
                            _logger.Warn("For Lync SQL archiving database: " + metadata.ArchivingDatabaseName + ", the Start date time: " + metadata.StartDateTime + " is going to be reset to Now since it is in the future");
                            // EndDateTime is not touched here, so the next check may find start
                            // after end and update it. The three checks run in sequence on the
                            // same entry.
                            metadata.StartDateTime = DateTime.Now;
                        }
                        //end date earlier than start date
                        if (metadata.StartDateTime > metadata.EndDateTime)
                        {
                            // This can also be reached right after the start was moved to Now
                            // above, when the stored end lies earlier than that.
                            _logger.Warn("For Lync SQL archiving database: " + metadata.ArchivingDatabaseName + ", the End date time: " + metadata.EndDateTime + " is going to be reset since it is older than the Start date time: " + metadata.StartDateTime);
                            metadata.UpdateEndDateTime(_minArchiveTimeSpan, _archiveDaysRange, _trailingExportInHours);
                        }
                    }

                    // Names reaching this point are in the input set; removing them here leaves
                    // only databases with no stored entry.
                    if (lyncArchivingDatabases.Contains(databaseName))
                    {
                        tobeAddedToDeserializedList.Remove(databaseName);  //We found these databases in the deserialized list, so do not have to add them again
                    }

                }

                //for new databases 
                foreach (string databaseName in tobeAddedToDeserializedList)
                {
                    // A name equal to a stored entry when case is ignored is not added again, even
                    // if the set lookup treated the two as different.
                    bool found = false;
                    foreach (LyncSQLArchivingMetadata metadata in allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo)
                    {
                        if (metadata.ArchivingDatabaseName.Equals(databaseName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // New databases start at the retention date, as on the first run;
                        // CreateNew throws if that date is in the future.
                        allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo.Add(LyncSQLArchivingMetadata.CreateNew(databaseName, oldestRetentionPolicy, _archiveDaysRange));
                        _logger.Debug(databaseName + " is a new database (not in the deserialized list). Added the database to the list.");
                    }
                }

                // Stored even when unchanged, so the next load compares against the latest
                // computed date.
                allLyncSQLsMetadata.OldestRetentionPolicy = oldestRetentionPolicy;
                
                // The && means the save runs only when the retention date changed.
                if (retentionPolicyHasChanged && SaveAllLyncSQLArchivingMetadata(allLyncSQLsMetadata))
                {
                    _logger.Info("The retention policy has changed, successfully saved Lync SQL archiving metadata. " + retentionPolicyInfo);
                }

                return allLyncSQLsMetadata;
            }
        }

        /// <summary>
        /// Writes the whole list. The null check sits inside the try, so a null argument is logged
        /// and returns false like any I/O error; callers learn of failure only from the result.
        /// </summary>
        public bool SaveAllLyncSQLArchivingMetadata(LyncSQLsArchivingMetadata allLyncSQLsMetadata)
        {
            lock (lockLyncSQLMetadataFile)
            {
                try
                {
                    _logger.Debug("Going to serialize LyncSQLsArchivingMetadata to filename: " + this.LyncSQLMetadataFinalFile);

                    if (allLyncSQLsMetadata == null)
                    {
                        throw new ArgumentNullException("allLyncSQLsMetadata");
                    }
                    //serialize to a temp file first and then move it, so a failed write does not corrupt the existing file
                    XmlSerializerUtil.SerializeToFile<LyncSQLsArchivingMetadata>(allLyncSQLsMetadata, this.LyncSQLMetadataTempFile);
                    // File.Move throws when the destination exists, so the old file is deleted
                    // first. If the move then fails, the data remains in the temp file and false
                    // is returned.
                    if (File.Exists(this.LyncSQLMetadataFinalFile))
                    {
                        File.Delete(this.LyncSQLMetadataFinalFile);
                    }
                    File.Move(this.LyncSQLMetadataTempFile, this.LyncSQLMetadataFinalFile);
                    _logger.Debug("Serialized LyncSQLsArchivingMetadata to filename: " + this.LyncSQLMetadataFinalFile);
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error("Unable to serialize LyncSQLsArchivingMetadata to filename: " + this.LyncSQLMetadataFinalFile, ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Updates (or adds) one LyncSQLArchivingMetadata for a Lync SQL database to the already saved list of multiple LyncSQLArchivingMetadata  
        /// </summary>
        /// <param name="singleDatabaseMetadata"></param>
        /// <returns></returns>
        public bool SaveLyncSQLArchivingMetadata(LyncSQLArchivingMetadata singleDatabaseMetadata)
        {
            // A read-modify-write of the whole file under the lock. It reads the stored list,
            // replaces the entry whose name matches ignoring case or appends one, then writes back
            // through the temp file.
            lock (lockLyncSQLMetadataFile)
            {
                try
                {
                    _logger.Debug("Going to serialize LyncSQLArchivingMetadata for archiving database: " + singleDatabaseMetadata.ArchivingDatabaseName + " to filename: " + this.LyncSQLMetadataFinalFile);

                    LyncSQLsArchivingMetadata allLyncSQLsMetadata = null;

                    // Each call rereads the file, so a list a caller holds in memory is not
                    // consulted; only the passed entry changes on disk.
                    if (File.Exists(this.LyncSQLMetadataFinalFile))
                    {
                        allLyncSQLsMetadata = XmlSerializerUtil.DeserializeFromFile<LyncSQLsArchivingMetadata>(this.LyncSQLMetadataFinalFile);
                        if (allLyncSQLsMetadata == null)
                        {
                            throw new ApplicationException("Unable to deserialize LyncSQLsArchivingMetadata from filename: " + this.LyncSQLMetadataFinalFile);
                        }

                        bool found = false;
                        for (int i = allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo.Count - 1; i >= 0; i--)
                        {
                            string databaseName = allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo[i].ArchivingDatabaseName;
                            if (databaseName.Equals(singleDatabaseMetadata.ArchivingDatabaseName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The caller's object replaces the stored one as a whole. The
                                // backward scan stops at the first match from the end, so with
                                // duplicate names only the last one is replaced.
                                allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo[i] = singleDatabaseMetadata;
                                _logger.Info("Updated LyncSQLArchivingMetadata for archiving database: " + singleDatabaseMetadata.ArchivingDatabaseName);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            // No match: the entry is appended, adding a database that the last
                            // load did not know about.
                            allLyncSQLsMetadata.ListOfLyncSQLArchivingInfo.Add(singleDatabaseMetadata);
                        }
                    }
                    else 
                    {
                        //list does not exist on disk
                        var metadataSqlDBList = new List<LyncSQLArchivingMetadata>(1);
                        metadataSqlDBList.Add(singleDatabaseMetadata);

                        // A list created here leaves OldestRetentionPolicy at default(DateTime).
                        // The next load then sees the retention date as changed and rewrites the
                        // file.
                        allLyncSQLsMetadata = new LyncSQLsArchivingMetadata
                        {
                            ListOfLyncSQLArchivingInfo = metadataSqlDBList
                        };
                    }

                    //serialize to a temp file first and then move it, so a failed write does not corrupt the existing file
                    XmlSerializerUtil.SerializeToFile<LyncSQLsArchivingMetadata>(allLyncSQLsMetadata, this.LyncSQLMetadataTempFile);
                    // Same temp-then-move sequence as SaveAllLyncSQLArchivingMetadata.
                    if (File.Exists(this.LyncSQLMetadataFinalFile))
                    {
                        File.Delete(this.LyncSQLMetadataFinalFile);
                    }
                    File.Move(this.LyncSQLMetadataTempFile, this.LyncSQLMetadataFinalFile);
                    _logger.Debug("Serialized LyncSQLArchivingMetadata for archiving database: " + singleDatabaseMetadata.ArchivingDatabaseName + " to filename: " + this.LyncSQLMetadataFinalFile);
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error("Unable to serialize list of LyncSQLArchivingMetadata for archiving database: " + singleDatabaseMetadata.ArchivingDatabaseName + " to filename: " + this.LyncSQLMetadataFinalFile, ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Works like LoadAllLyncSQLArchivingMetadata but is keyed by primary SMTP address.
        /// Retention handling, removals, additions and the conditional save follow the same steps,
        /// on the Exchange file and lock.
        /// </summary>
        public ExchangeUsersLyncArchiveMetadata LoadAllExchangeUsersArchivingMetadata(HashSet<string> usersPrimarySMTPEmailAddresses, int oldestRetentionPolicyDays)
        {
            // Only the Exchange lock is taken, so this can run while SQL metadata is being loaded
            // or saved.
            lock (lockExchangeMetadataFile)
            {
                DateTime oldestRetentionPolicy = GetRetentionPolicyDateTime(oldestRetentionPolicyDays);

                ExchangeUsersLyncArchiveMetadata allExchangeLyncUsersMetadata;

                if (!File.Exists(this.ExchangeMetadataFinalFile))
                {
                    allExchangeLyncUsersMetadata = new ExchangeUsersLyncArchiveMetadata();

                    foreach (string primarySMTPEmailAddress in usersPrimarySMTPEmailAddresses)
                    {
                        // A negative day count makes the retention date lie in the future; whether
                        // CreateNew accepts that depends on ExchangeUserLyncArchiveMetadata.
                        allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo.Add(ExchangeUserLyncArchiveMetadata.CreateNew(primarySMTPEmailAddress, oldestRetentionPolicy, _archiveDaysRange));
                    }

                    // As in the SQL load, the result of the save that follows is ignored.
                    allExchangeLyncUsersMetadata.OldestRetentionPolicy = oldestRetentionPolicy;

                    //serialize
                    SaveAllExchangeUsersArchivingMetadata(allExchangeLyncUsersMetadata);
                    return allExchangeLyncUsersMetadata;
                }

                // Exceptions from reading are not caught here; a null result is turned into
                // ApplicationException.
                allExchangeLyncUsersMetadata = XmlSerializerUtil.DeserializeFromFile<ExchangeUsersLyncArchiveMetadata>(this.ExchangeMetadataFinalFile);
                if (allExchangeLyncUsersMetadata == null)
                {
                    throw new ApplicationException("Unable to deserialize ExchangeUsersLyncArchiveMetadata from filename: " + this.ExchangeMetadataFinalFile);
                }

                bool retentionPolicyHasChanged = false;
                string retentionPolicyInfo = string.Empty;
                // Example: a stored 90 days changed to 30 gives a date 60 days later, not earlier.
                // Entries keep their progress, and only starts older than the new date move up.
                if (oldestRetentionPolicy != allExchangeLyncUsersMetadata.OldestRetentionPolicy)
                {
                    retentionPolicyHasChanged = true;
                    retentionPolicyInfo = "New oldest retention policy: " + oldestRetentionPolicy + ", previous oldest retention policy: " + allExchangeLyncUsersMetadata.OldestRetentionPolicy;

                    if (oldestRetentionPolicy < allExchangeLyncUsersMetadata.OldestRetentionPolicy)
                    {
                        _logger.Warn("The oldest retention policy is set to be longer than the previous policy. The Start and End date time for all Exchange users (that are enabled for Lync archiving) will be reset to new dates. " + retentionPolicyInfo);
                    }
                }

                //the list of users that should be in the metadata list
                //remove the users that are already in the list 
                HashSet<string> tobeAddedToDeserializedList = new HashSet<string>(usersPrimarySMTPEmailAddresses);

                //these users names are already in the list
                //but check if they are newer or older
                for (int i = allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo.Count - 1; i >= 0; i--)
                {
                    // The loop goes backward so that RemoveAt does not shift users still to be
                    // visited.
                    ExchangeUserLyncArchiveMetadata metadata = allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo[i];

                    string primarySmtpEmailAddress = metadata.PrimarySmtpEmailAddress;
                    // Removes users missing from the caller's set, using that set's comparer.
                    if (!usersPrimarySMTPEmailAddresses.Contains(primarySmtpEmailAddress))
                    {
                        allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo.RemoveAt(i);
                        _logger.Warn(primarySmtpEmailAddress + " was removed from the list of Exchange users to process since it is NOT in the new list.");
                        continue;
                    }

                    // A lengthened window restarts every remaining user at the new date, whatever
                    // was already exported.
                    if (oldestRetentionPolicy < allExchangeLyncUsersMetadata.OldestRetentionPolicy)
                    {
                        metadata.StartDateTime = oldestRetentionPolicy;
                        metadata.UpdateEndDateTime(_minArchiveTimeSpan, _archiveDaysRange, _trailingExportInHours);
                    }
                    else
                    {
                        // start date older than the retention policy
                        if (metadata.StartDateTime < oldestRetentionPolicy)
                        {
                            _logger.Warn("For Exchange user: " + metadata.PrimarySmtpEmailAddress + ", the Start date time: " + metadata.StartDateTime + " is older than the oldestRetentionPolicy date time: " + oldestRetentionPolicy + " thus, the Start and End date time will be reset to new dates");
                            metadata.StartDateTime = oldestRetentionPolicy;
                            metadata.UpdateEndDateTime(_minArchiveTimeSpan, _archiveDaysRange, _trailingExportInHours);
                        }
                        //is date in the future? will happen if time zone gets messed up
                        if (metadata.StartDateTime > DateTime.Now)
                        {
                            _logger.Warn("For Exchange user: " + metadata.PrimarySmtpEmailAddress + ", the Start date time: " + metadata.StartDateTime + " is going to be reset to Now since it is in the future");
                            // Now is not truncated here, unlike in CreateNew, so this start may
                            // carry milliseconds.
                            metadata.StartDateTime = DateTime.Now;
                        }
                        //end date earlier than start date
                        if (metadata.StartDateTime > metadata.EndDateTime)
                        {
                            _logger.Warn("For Exchange user: " + metadata.PrimarySmtpEmailAddress + ", the End date time: " + metadata.EndDateTime + " is going to be reset since it is older than the Start date time: " + metadata.StartDateTime);
                            metadata.UpdateEndDateTime(_minArchiveTimeSpan, _archiveDaysRange, _trailingExportInHours);
                        }
                    }

                    // Known users leave the to-add set, so what remains are users with no stored
                    // entry.
                    if (usersPrimarySMTPEmailAddresses.Contains(primarySmtpEmailAddress))
                    {
                        tobeAddedToDeserializedList.Remove(primarySmtpEmailAddress);  //We found these users in the deserialized list, so do not have to add them again
                    }
                }

                //for new users 

                foreach (string primarySMTPEmailAddress in tobeAddedToDeserializedList)
                {
                    bool found = false;
                    foreach (ExchangeUserLyncArchiveMetadata metadata in allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo)
                    {
                        // Compared ignoring case, so an address that differs only in case from a
                        // stored one is not added twice.
                        if (metadata.PrimarySmtpEmailAddress.Equals(primarySMTPEmailAddress, StringComparison.InvariantCultureIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo.Add(ExchangeUserLyncArchiveMetadata.CreateNew(primarySMTPEmailAddress, oldestRetentionPolicy, _archiveDaysRange));
                        _logger.Debug(primarySMTPEmailAddress + " is a new Exchange user (not in the deserialized list). Added the user to the list.");
                    }
                }

                allExchangeLyncUsersMetadata.OldestRetentionPolicy = oldestRetentionPolicy;
                
                // Rewritten only when the retention date changed; user additions and removals stay
                // in memory until a later save.
                if (retentionPolicyHasChanged && SaveAllExchangeUsersArchivingMetadata(allExchangeLyncUsersMetadata))
                {
                    _logger.Info("The retention policy has changed, successfully saved Exchange users archiving metadata. " + retentionPolicyInfo);
                }

                return allExchangeLyncUsersMetadata;
            }
        }

        /// <summary>
        /// Whole-list write for the Exchange file. A null argument or an I/O error is logged and
        /// gives false rather than an exception.
        /// </summary>
        public bool SaveAllExchangeUsersArchivingMetadata(ExchangeUsersLyncArchiveMetadata allExchangeLyncUsersMetadata)
        {
            lock (lockExchangeMetadataFile)
            {
                try
                {
                    _logger.Debug("Going to save/serialize ExchangeUsersLyncArchiveMetadata to filename: " + this.ExchangeMetadataFinalFile);

                    if (allExchangeLyncUsersMetadata == null)
                    {
                        throw new ArgumentNullException("allExchangeLyncUsersMetadata");
                    }
                    // The temp file is written first; if this throws, the existing final file is
                    // left untouched.
                    XmlSerializerUtil.SerializeToFile<ExchangeUsersLyncArchiveMetadata>(allExchangeLyncUsersMetadata, this.ExchangeMetadataTempFile);
                    if (File.Exists(this.ExchangeMetadataFinalFile))
                    {
                        File.Delete(this.ExchangeMetadataFinalFile);
                    }
                    File.Move(this.ExchangeMetadataTempFile, this.ExchangeMetadataFinalFile);
                    _logger.Debug("Saved/serialized ExchangeUsersLyncArchiveMetadata to filename: " + this.ExchangeMetadataFinalFile);
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error("Unable to save/serialize ExchangeUsersLyncArchiveMetadata to filename: " + this.ExchangeMetadataFinalFile, ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Updates (or adds) one user in the already saved list of users metadata 
        /// </summary>
        /// <param name="singleUserMetadata"></param>
        /// <returns></returns>
        public bool SaveExchangeUserArchivingMetadata(ExchangeUserLyncArchiveMetadata singleUserMetadata)
        {
            // Works like SaveLyncSQLArchivingMetadata: reread the file, replace the entry by
            // address ignoring case or append one, then write through the temp file.
            lock (lockExchangeMetadataFile)
            {
                try
                {
                    _logger.Debug("Going to serialize ExchangeUserLyncArchiveMetadata for " + singleUserMetadata.PrimarySmtpEmailAddress + " to filename: " + this.ExchangeMetadataFinalFile);

                    ExchangeUsersLyncArchiveMetadata allExchangeLyncUsersMetadata = null;

                    if (File.Exists(this.ExchangeMetadataFinalFile))
                    {
                        allExchangeLyncUsersMetadata = XmlSerializerUtil.DeserializeFromFile<ExchangeUsersLyncArchiveMetadata>(this.ExchangeMetadataFinalFile);
                        if (allExchangeLyncUsersMetadata == null)
                        {
                            throw new ApplicationException("Unable to deserialize ExchangeUsersLyncArchiveMetadata from filename: " + this.ExchangeMetadataFinalFile);
                        }

                        bool found = false;
                        for (int i = allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo.Count - 1; i >= 0; i--)
                        {
                            string primarySmtpEmailAddress = allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo[i].PrimarySmtpEmailAddress;
                            // The backward scan replaces only the last entry matching the address.
                            if (primarySmtpEmailAddress.Equals(singleUserMetadata.PrimarySmtpEmailAddress, StringComparison.InvariantCultureIgnoreCase))
                            {
                                allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo[i] = singleUserMetadata;
                                _logger.Info("Updated ExchangeUsersLyncArchiveMetadata for user " + singleUserMetadata.PrimarySmtpEmailAddress);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            allExchangeLyncUsersMetadata.ListOfExchangeUsersLyncInfo.Add(singleUserMetadata);
                        }

                    }
                    else //List does not exist on disk
                    {
                        // A list created here also leaves OldestRetentionPolicy at its default, so
                        // the next load rewrites the file.
                        var metadataUserList = new List<ExchangeUserLyncArchiveMetadata>(1);
                        metadataUserList.Add(singleUserMetadata);
                        allExchangeLyncUsersMetadata = new ExchangeUsersLyncArchiveMetadata
                        {
                            ListOfExchangeUsersLyncInfo = metadataUserList
                        };
                    }

                    XmlSerializerUtil.SerializeToFile<ExchangeUsersLyncArchiveMetadata>(allExchangeLyncUsersMetadata, this.ExchangeMetadataTempFile);

                    if (File.Exists(this.ExchangeMetadataFinalFile))
                    {
                        File.Delete(this.ExchangeMetadataFinalFile);
                    }
                    File.Move(this.ExchangeMetadataTempFile, this.ExchangeMetadataFinalFile);

                    _logger.Debug("Serialized list of ExchangeUserLyncArchiveMetadata to filename: " + this.ExchangeMetadataFinalFile);

                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error("Unable to serialize list of ExchangeUserLyncArchiveMetadata to filename: " + this.ExchangeMetadataFinalFile, ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Local midnight today minus the given days. For example, 0 gives today at 00:00, 30 gives
        /// 00:00 thirty days back, and a negative value gives a future day.
        /// </summary>
        public static DateTime GetRetentionPolicyDateTime(int oldestRetentionPolicyDays)
        {
            //must be midnight since we also use dates by themselves
            return DateTime.Today.AddDays(-oldestRetentionPolicyDays);
        }

    }

    /// <summary>
    /// The progress record for one archiving database. StartDateTime and EndDateTime are used here
    /// but not declared, so they come from BaseArchivingMetadata; both are serialized with the
    /// name.
    /// </summary>
    [Serializable]
    public class LyncSQLArchivingMetadata : BaseArchivingMetadata
    {
        /// <summary>
        /// The Lync SQL database (archiving db) name to process that is described in this metadata
        /// </summary>
        public string ArchivingDatabaseName;

        /// <summary>
        /// Builds a record that starts at startDateTime and ends at whichever is earlier: start
        /// plus archiveDaysRange days, or the current time without milliseconds.
        /// </summary>
        public static LyncSQLArchivingMetadata CreateNew(string archivingDatabaseName, DateTime startDateTime, int archiveDaysRange)
        {
            // An empty name is rejected too, with ArgumentNullException.
            if (string.IsNullOrEmpty(archivingDatabaseName))
            {
                throw new ArgumentNullException("archivingDatabaseName");
            }

            // Computed once and used for both the range check and the end cap, so the two agree.
            DateTime nowNoMilliseconds = TELLERA.Components.Utils.DateTimeUtils.TruncateMilliseconds(DateTime.Now);
            // A start equal to this value is allowed; with a positive range it gives an end equal
            // to the start.
            if (startDateTime > nowNoMilliseconds)
            {
                throw new ArgumentOutOfRangeException("The startDateTime: " + startDateTime.ToString() + " is larger than Now: " + nowNoMilliseconds.ToString());
            }


            LyncSQLArchivingMetadata singleLyncSQLMetdafile = new LyncSQLArchivingMetadata
            {
                ArchivingDatabaseName = archivingDatabaseName,
                StartDateTime = startDateTime
            };

            DateTime usersEndDateTime = singleLyncSQLMetdafile.StartDateTime.AddDays(archiveDaysRange);
            // Example: start 30 days ago with range 5 ends 25 days ago; start 2 days ago with
            // range 5 is capped at now.
            singleLyncSQLMetdafile.EndDateTime = usersEndDateTime < nowNoMilliseconds ? usersEndDateTime : nowNoMilliseconds;

            return singleLyncSQLMetdafile;
        }

    }


    /// <summary>
    /// Root of the SQL metadata XML: the per-database list plus the retention date it was last
    /// matched against.
    /// </summary>
    [Serializable]
    public class LyncSQLsArchivingMetadata
    {
        /// <summary>
        /// Starts empty, so a new instance can be filled at once; the single-entry save replaces it
        /// through the setter.
        /// </summary>
        private List<LyncSQLArchivingMetadata> _listOfLyncSQLArchivingInfo = new List<LyncSQLArchivingMetadata>();
        public List<LyncSQLArchivingMetadata> ListOfLyncSQLArchivingInfo
        {
            get { return _listOfLyncSQLArchivingInfo; }
            set { _listOfLyncSQLArchivingInfo = value; }
        }

        /// <summary>
        /// Compared with the freshly computed retention date on each load. It holds
        /// default(DateTime) until a load sets it.
        /// </summary>
        public DateTime OldestRetentionPolicy { get; set; }
    }

}

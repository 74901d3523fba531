/*
 * Tracks the processing stage of each chunk of one archive and keeps it in an ArchiveMetadata
 * subdirectory of a working directory, so an interrupted export can resume. The constructor
 * creates the directories, removes leftover temp files and fixes every file path.
 * LoadArchiveChunksInformation must run before the queues are used: it downloads the chunk ID list
 * through a caller-supplied delegate if the list is absent, then builds the ID-to-stage dictionary
 * from the saved status file or the list. It then splits the chunks into two sealed
 * BlockingCollections and sets the error and processed counters. Workers report progress through
 * UpdateProcessingStage, and SaveArchiveChunksInformation writes the dictionary to a temp file and
 * renames it over the final one; the dictionary and counters are changed under _theLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using System.Threading.Tasks;

namespace TELLERA.Recovery
{
    public class ArchiveChunksData
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(ArchiveChunksData));

        private const string _textFileExt = ".txt";
        /// <summary>
        /// Files with this extension in the metadata directory count as leftovers of a save that
        /// did not finish, and the constructor deletes them.
        /// </summary>
        private const string _tempFileExt = ".temp";

        private const string _archiveChunksProcessingInfoFileName = "ArchiveChunksProcessingStatus";
        /// <summary>
        /// The final/temp pair used by SaveArchiveChunksInformation: the temp file is written in
        /// full and then renamed to this name.
        /// </summary>
        private const string _archiveChunksProcessingInfoFileNameFinal = "ArchiveChunksProcessingStatus.txt";
        private const string _archiveChunksProcessingInfoFileNameTemp = "ArchiveChunksProcessingStatus.temp";
        /// <summary>
        /// The delegate passed to LoadArchiveChunksInformation writes the chunk ID list under this
        /// name; whether the file exists decides if a download happens at all.
        /// </summary>
        private const string _archiveChunksFromTELLERAFileName = "TELLERAArchiveChunkIds.txt";
        private const string _archiveChunksStatusReportFileName = "ArchiveProcessingReport.txt";
        private const string _archiveMessageFailureStatusReportFileName = "TELLERAArchiveMessageFailureReport.txt";
        private const string _archiveMetadataDirectory = "ArchiveMetadata";

        /// <summary>
        /// Written verbatim into the status report by WriteStatusReport, between the counts and the
        /// per-chunk table.
        /// </summary>
        private const string PROCESSING_STATUS_DESC =
            "Client Processing Status description:\r\n" +
            "\tNew          : archive chunk has not been processed yet\r\n" +
            "\tCancelled    : archive chunk processing was cancelled, the archive chunk may or may not been downloaded nor processed.\r\n" +
            "\tDownloaded   : archive chunk had been downloaded, however, it has not been processed yet.\r\n" +
            "\tProcessed    : archive chunk had been processed successfully\r\n" +
            "\tError        : there was an error when processing the archive chunk. If there is one or more archive chunks that are in status error, once all archive chunks export are completed, " +
            "the discovery archive will be marked as CompleteWithError in Client. User can then re-try the export for the archive that is in CompleteWithError. " +
            "In this case, Client will only re-process all archive chunks that are in status error.\r\n";

        /// <summary>
        /// Null until a load runs; LoadChunksInErrorAndToBeProcessed replaces it with a new
        /// collection and seals it with CompleteAdding.
        /// </summary>
        private BlockingCollection<string> _archiveChunksToProcess;
        /// <summary>
        /// Holds only Error chunks; these never also appear in _archiveChunksToProcess.
        /// </summary>
        private BlockingCollection<string> _archiveChunksInErrorStatus;

        /// <summary>
        /// Chunk ID to status; loading from the status file replaces the whole instance, so code
        /// reads it through the field or property rather than holding a reference.
        /// </summary>
        private ConcurrentDictionary<string, ChunkProcessingStatus> _archiveChunksProcessingStatus = new ConcurrentDictionary<string, ChunkProcessingStatus>();
        /// <summary>
        /// Guards load, save and stage updates together with the counters; C# lock is re-entrant on
        /// the same thread, which lets LoadArchiveChunksInformation call Save and the private
        /// loader that lock it again.
        /// </summary>
        private object _theLock = new object();
        /// <summary>
        /// A separate lock, so writing failed-message lines does not wait on status loads, saves or
        /// updates.
        /// </summary>
        private object _lockForWritingFailedMessages = new object();

        private string _archiveWorkingDirectory = string.Empty;

        /// <summary>
        /// After a load every item has been added and adding is complete, so GetConsumingEnumerable
        /// ends once the queue is drained; Add would throw.
        /// </summary>
        public BlockingCollection<string> ArchiveChunksToProcess
        {
            get { return _archiveChunksToProcess; }
        }

        /// <summary>
        /// Chunks loaded in Error stage, handed out for retry separately from the main queue.
        /// </summary>
        public BlockingCollection<string> ArchiveChunksInErrorStatus
        {
            get { return _archiveChunksInErrorStatus; }
        }

        /// <summary>
        /// Number of Chunk IDs that are loaded from TELLERA or Metadata directory 
        /// </summary>
        public uint TotalNumberOfChunks
        {
            // Counts every entry whatever its stage; the load paths call it after the dictionary
            // is built.
            get
            {
                if (ArchiveChunksProcessingStatus == null || ArchiveChunksProcessingStatus.Count <= 0)
                {
                    return 0;
                }

                return (uint)(ArchiveChunksProcessingStatus.Count);
            }
        }

        public string ArchiveMessageFailureStatusReportFileName
        {
            get;
            private set;
        }

        public string ArchiveChunksStatusReportFileName
        {
            get;
            private set;
        }

        public string ArchiveChunksFromTELLERAFileName
        {
            get;
            private set;
        }

        /// <summary>
        /// Key = Archive Chunk ID
        /// Value = One of these states: New, Cancelled, Downloaded, Processed, Error
        /// </summary>
        private ConcurrentDictionary<string, ChunkProcessingStatus> ArchiveChunksProcessingStatus
        {
            get { return _archiveChunksProcessingStatus; }
        }

        /// <summary>
        /// (archiveWorkingDirectory)/ArchiveMetadata/
        /// Directory that stores all the .../TELLERAArchiveChunkIds.txt and .../ArchiveChunksProcessingStatus.txt for a archive ID
        /// </summary>
        private string ArchiveChunksMetadataDirectory
        {
            get;
            set;
        }

        private string ProcessingStatusFinalFileName
        {
            get;
            set;
        }

        private string ProcessingStatusTempFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Keep track of how many chunks are in error;
        /// This will be used to determine if the archive needs to be marked as complete, successfully.
        /// </summary>
        private uint NumberOfChunksInError
        {
            get;
            set;
        }

        /// <summary>
        /// Set from loaded data and incremented by UpdateProcessingStage; it never goes down, since
        /// a chunk in Processed cannot change stage.
        /// </summary>
        private uint NumberOfChunksInProcessed
        {
            get;
            set;
        }

        /// <summary>
        /// Only sets up directories and paths; no chunk data is read until
        /// LoadArchiveChunksInformation is called.
        /// </summary>
        public ArchiveChunksData(string archiveWorkingDirectory)
        {
            this._archiveWorkingDirectory = archiveWorkingDirectory;

            if (!Directory.Exists(_archiveWorkingDirectory))
            {
                Directory.CreateDirectory(_archiveWorkingDirectory);
            }

            ArchiveChunksMetadataDirectory = Path.Combine(_archiveWorkingDirectory, _archiveMetadataDirectory);
            if (!Directory.Exists(ArchiveChunksMetadataDirectory))
            {
                Directory.CreateDirectory(ArchiveChunksMetadataDirectory);
            }

            // A temp status file here can only be one whose rename to the final name never
            // happened; the final file, if any, is the one to load.
            foreach (string file in Directory.GetFiles(ArchiveChunksMetadataDirectory, "*" + _tempFileExt))
            {
                try
                {
                    File.Delete(file); // delete if it is a temp file
                }
                catch (Exception)
                {
                    // ignore files that cannot be deleted
                }
            }

            ProcessingStatusTempFileName = Path.Combine(ArchiveChunksMetadataDirectory, _archiveChunksProcessingInfoFileNameTemp);
            ProcessingStatusFinalFileName = Path.Combine(ArchiveChunksMetadataDirectory, _archiveChunksProcessingInfoFileNameFinal);
            ArchiveChunksFromTELLERAFileName = Path.Combine(ArchiveChunksMetadataDirectory, _archiveChunksFromTELLERAFileName);
            ArchiveChunksStatusReportFileName = Path.Combine(ArchiveChunksMetadataDirectory, _archiveChunksStatusReportFileName);
            ArchiveMessageFailureStatusReportFileName = Path.Combine(ArchiveChunksMetadataDirectory, _archiveMessageFailureStatusReportFileName);
        }

        /// <summary>
        /// Check if there is an error archive chunks IDs are saved from export session before;
        /// If not found, will retrieve it from TELLERA
        /// </summary>
        public bool LoadArchiveChunksInformation(Func<string, CancellationToken, bool> DownloadArchiveChunksListFromTELLERA)
        {
            // The whole load, including the download and the nested save, runs under the lock, so
            // stage updates wait until the queues and counters are rebuilt.
            lock (_theLock)
            {
                try
                {
                    if (!File.Exists(ArchiveChunksFromTELLERAFileName))
                    {
                        // The delegate gets the target path and CancellationToken.None, so this
                        // token cannot cancel it; it must write the list to that path and return
                        // true on success.
                        bool ok = DownloadArchiveChunksListFromTELLERA(ArchiveChunksFromTELLERAFileName, CancellationToken.None);

                        if (!ok)
                        {
                            s_logger.Error("Unable to download archive chunks information from TELLERA. Please make sure that there is no network issue.");
                            return false;
                        }

                        s_logger.Info("Completed downloading archive chunks information from TELLERA and it is stored on disk.");

                        // Builds every chunk as New and saves at once; the result is Save's, which
                        // is false when the list held no IDs.
                        return LoadArchiveChunksInformationFromTELLERAFile();
                    }
                    else
                    {
                        s_logger.Info("The archive chunks information is found on disk, going to load it to memory");

                        // With only the ID list on disk every chunk starts as New; otherwise the
                        // saved stages are used so Processed chunks are not redone.
                        if (!File.Exists(ProcessingStatusFinalFileName))
                        {
                            return LoadArchiveChunksInformationFromTELLERAFile();
                        }

                        return LoadArchiveChunksInformationFromProcessingStatusFile();
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the delegate or file I/O end here and the method returns
                    // false.
                    s_logger.Error("Unable to load archive chunks information", ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only after the new status file is in place; an empty dictionary logs and
        /// falls through to false.
        /// </summary>
        public bool SaveArchiveChunksInformation()
        {
            lock (_theLock)
            {
                try
                {
                    if (ArchiveChunksProcessingStatus == null || ArchiveChunksProcessingStatus.Count <= 0)
                    {
                        s_logger.Debug("There is nothing to safe. The Archive Chunks processing status is either null or empty");
                    }
                    else
                    {
                        s_logger.Debug("Going to serialize archive chunks information to disk");
                        s_logger.Debug(string.Format("Total number of chunks: {0}, chunks already processed: {1}, chunks in error: {2}", TotalNumberOfChunks, NumberOfChunksInProcessed, NumberOfChunksInError));

                        // serialize
                        using (FileStream fs = new FileStream(ProcessingStatusTempFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                        using (StreamWriter writer = new StreamWriter(fs))
                        {
                            // One line per chunk as ID, tab, stage name, e.g. "c1\tDownloaded";
                            // the loader splits on the tab, so an ID that itself contains a tab is
                            // dropped on reload.
                            foreach (KeyValuePair<string, ChunkProcessingStatus> pair in ArchiveChunksProcessingStatus)
                            {
                                writer.WriteLine(pair.Value.Id + "\t" + pair.Value.Stage.ToString());
                            }
                        }

                        // Make sure the temp file is moved to final file name only when the previous statement is completed successfully.
                        // This is to prevent the final file is corrupted and lost the current known archive chunks processing information.
                        if (File.Exists(ProcessingStatusFinalFileName))
                        {
                            // File.Move throws if the destination already exists, so the old final
                            // file is removed first.
                            File.Delete(ProcessingStatusFinalFileName);
                        }

                        File.Move(ProcessingStatusTempFileName, ProcessingStatusFinalFileName);

                        s_logger.Debug("Completed serializing archive chunks information to disk");

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    s_logger.Error("Unable to save archive chunks information", ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Callers already hold _theLock; taking it again is allowed because the lock is
        /// re-entrant.
        /// </summary>
        private bool LoadArchiveChunksInformationFromProcessingStatusFile()
        {
            lock(_theLock)
            {
                try
                {
                    s_logger.Info("Going to deserialize the archive chunks information from disk");

                    // de-serialize
                    ConcurrentDictionary<string, ChunkProcessingStatus> loaded = new ConcurrentDictionary<string, ChunkProcessingStatus>();
                    foreach (string line in File.ReadLines(ProcessingStatusFinalFileName))
                    {
                        string[] parts = line.Split('\t');
                        ChunkProcessingStage stage;

                        // Lines without exactly one tab, with an empty ID, or with an unknown
                        // stage name are skipped; Enum.TryParse is case-sensitive here and also
                        // accepts numeric text.
                        if (parts.Length != 2 || string.IsNullOrEmpty(parts[0]) || !Enum.TryParse(parts[1], out stage))
                        {
                            continue;
                        }

                        // On a repeated ID the first line wins, since TryAdd leaves an existing
                        // key unchanged.
                        loaded.TryAdd(parts[0], new ChunkProcessingStatus()
                        {
                            Id = parts[0],
                            Stage = stage
                        });
                    }

                    // Swapped in only after the whole file was read, so a read failure keeps the
                    // previous dictionary.
                    _archiveChunksProcessingStatus = loaded;

                    s_logger.Debug("Deserialized the archive chunks information from disk");

                    // Rebuilds both queues and both counters from the loaded stages.
                    LoadChunksInErrorAndToBeProcessed();

                    s_logger.Debug(string.Format("Total number of chunks: {0}, chunks already processed: {1}, chunks in error: {2}", TotalNumberOfChunks, NumberOfChunksInProcessed, NumberOfChunksInError));

                    return true;
                }
                catch (Exception ex)
                {
                    s_logger.Error("Unable to deserialize archive chunks information from disk", ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Runs under the caller's lock; it adds into the current dictionary and then saves, so the
        /// ID list turns into a status file on first load.
        /// </summary>
        private bool LoadArchiveChunksInformationFromTELLERAFile()
        {
            // Process the file downloaded from TELLERA - ArchiveChunkIds.txt;
            ProcessArchiveChunksInfoFromTELLERA(ArchiveChunksFromTELLERAFileName);
            return SaveArchiveChunksInformation();
        }

        public bool IsThereChunkInError()
        {
            // The counter is unsigned, so this is true only when no chunk is counted as in Error.
            if (NumberOfChunksInError <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determine if there are chunks to be downloaded and processed
        /// </summary>
        /// <returns></returns>
        public bool IsThereChunkStillNeedToBeProcessed()
        {
            // Error chunks count as finished here: with 10 chunks, 7 Processed and 3 in Error the
            // sum is 10 and the result is false; with 6 and 2 it is 8, so true.
            if ((NumberOfChunksInError + NumberOfChunksInProcessed) >= TotalNumberOfChunks)
            {
                return false;
            }

            return true;
        }

        #region Private Methods

        /// <summary>
        /// Counters are reset first, so they match the dictionary exactly after each load.
        /// </summary>
        private void LoadChunksInErrorAndToBeProcessed()
        {
            _archiveChunksToProcess = new BlockingCollection<string>();
            _archiveChunksInErrorStatus = new BlockingCollection<string>();

            NumberOfChunksInError = 0;
            NumberOfChunksInProcessed = 0;

            foreach (KeyValuePair<string, ChunkProcessingStatus> kvp in _archiveChunksProcessingStatus)
            {
                ChunkProcessingStatus chunk = kvp.Value;

                if (chunk.Stage == ChunkProcessingStage.Error)
                {
                    // Retry those chunks that are in error status;
                    _archiveChunksInErrorStatus.Add(chunk.Id);
                    NumberOfChunksInError += 1;
                }
                else if (chunk.Stage == ChunkProcessingStage.Processed)
                {
                    NumberOfChunksInProcessed += 1;
                }
                else
                {
                    // New, Cancelled, Downloaded and any other non-final stage go to the main
                    // queue, so a chunk interrupted mid-way starts again.
                    _archiveChunksToProcess.Add(chunk.Id);
                }
            }

            // Sealing both collections lets consumers stop when they are empty rather than block
            // for more items.
            _archiveChunksToProcess.CompleteAdding();
            _archiveChunksInErrorStatus.CompleteAdding();
        }

        private void ProcessArchiveChunksInfoFromTELLERA(string fileName)
        {
            // read all archive chunk Ids and save it
            Parallel.ForEach(File.ReadLines(fileName), (line) =>
            {
                ProcessLine(line);
            });

            s_logger.Debug("Completed parsing the archive chunks information from TELLERA");

            // Runs only after Parallel.ForEach returns, so every line has been added before the
            // queues are built.
            LoadChunksInErrorAndToBeProcessed();

            s_logger.Debug(string.Format("Total number of chunks: {0}, chunks already processed: {1}, chunks in error: {2}", TotalNumberOfChunks, NumberOfChunksInProcessed, NumberOfChunksInError));

            return;
        }

        private void ProcessLine(string line)
        {
            // Only the emptiness test trims; a non-blank line is stored as its ID exactly as read,
            // surrounding whitespace included.
            if (string.IsNullOrEmpty(line.Trim()))
            {
                return;
            }

            // All entries start as New, so a repeated ID in the list collapses into one entry.
            _archiveChunksProcessingStatus.TryAdd(line, new ChunkProcessingStatus()
            {
                Id = line,
                Stage = ChunkProcessingStage.New
            });
        }

        /// <summary>
        /// Write the processing status of each archive chunk to ArchiveChunksStatusReportFileName
        /// </summary>
        public bool WriteStatusReport(string archiveName)
        {
            // Runs without _theLock, so counts and stages may change while the report is written;
            // enumerating ConcurrentDictionary does not throw under concurrent updates.
            try
            {
                s_logger.Debug("Going to archive chunks status report. Filename: " + ArchiveChunksStatusReportFileName);

                if (File.Exists(ArchiveChunksStatusReportFileName))
                {
                    // Make sure can properly delete
                    File.Delete(ArchiveChunksStatusReportFileName);
                }

                using (StreamWriter writer = new StreamWriter(ArchiveChunksStatusReportFileName, false))
                {
                    // DateTime.ToString() without a format uses the current culture, so the
                    // timestamp layout depends on the machine.
                    writer.WriteLine(string.Format("Archive chunks status report for {0}. Current UTC DateTime: {1}", archiveName, DateTime.UtcNow.ToString()));
                    writer.WriteLine();
                    writer.WriteLine(string.Format("Total number of chunks: {0}, number of chunks already processed: {1}, number of chunks in error: {2}", TotalNumberOfChunks, NumberOfChunksInProcessed, NumberOfChunksInError));
                    writer.WriteLine();
                    writer.WriteLine(PROCESSING_STATUS_DESC);
                    writer.WriteLine();
                    writer.WriteLine("------------------------------------");
                    writer.WriteLine("Archive Chunk Id : Processing Status");
                    writer.WriteLine("------------------------------------");

                    // ConcurrentDictionary gives no fixed order, so table rows are not sorted by
                    // ID.
                    foreach (KeyValuePair<string, ChunkProcessingStatus> pair in ArchiveChunksProcessingStatus)
                    {
                        string line = pair.Value.Id + " : " + pair.Value.Stage.ToString();
                        writer.WriteLine(line);
                    }

                    writer.WriteLine("------------------------------------");
                }

                s_logger.Debug("Completed writing archive chunks status report");

                return true;
            }
            catch (Exception ex)
            {
                s_logger.Error("Unable to write status report with filename: " + ArchiveChunksStatusReportFileName, ex);
            }

            return false;
        }

        /// <summary>
        /// Write all messages that failed to be added to the archive result to TELLERAArchiveMessageFailureReport.txt
        /// </summary>
        public bool WriteFailedMessagesToFile(string chunkId, IList<string> failedMessageIds)
        {
            // Callers may report failures for several chunks at once; the lock keeps their
            // appended lines from interleaving.
            lock (_lockForWritingFailedMessages)
            {
                try
                {
                    // Returns false without touching the file; an empty list is accepted and
                    // handled below.
                    if (string.IsNullOrEmpty(chunkId) || failedMessageIds == null)
                    {
                        return false;
                    }

                    // Add a header is the file is not already storing any failed messages
                    if (!File.Exists(ArchiveMessageFailureStatusReportFileName))
                    {
                        using (StreamWriter writer = new StreamWriter(ArchiveMessageFailureStatusReportFileName, false))
                        {
                            writer.WriteLine("--------------------------------------------------------");
                            writer.WriteLine("  List of Failed Messages in TELLERA datacenter");
                            writer.WriteLine("  The message ids of failed messages are sent from TELLERA datacenter to Client");
                            writer.WriteLine("--------------------------------------------------------");
                            writer.WriteLine();
                            writer.WriteLine();
                        }
                    }

                    // The header is written before this check, so even a call with an empty list
                    // leaves the report file in place.
                    if (failedMessageIds.Count <= 0)
                    {
                        // response reports no failed message to be added while archiving;
                        // Hence, no need to appent anything to the file
                        return true;
                    }

                    // append
                    using (StreamWriter writer = new StreamWriter(ArchiveMessageFailureStatusReportFileName, true))
                    {
                        foreach (string line in failedMessageIds)
                        {
                            // Each line pairs the chunk with one message ID, e.g. chunk c1 and
                            // message m7 give "ChunkId:c1;MessageId:m7".
                            writer.WriteLine("ChunkId:" + chunkId + ";MessageId:" + line);
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    s_logger.Error("Unable to write failed messages to file: " + ArchiveMessageFailureStatusReportFileName, ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Delete all files under ~/ArchiveMetadata
        /// </summary>
        public bool DeleteArchiveMetadataFiles()
        {
            // Deletes only files directly in the metadata directory, keeping the directory itself;
            // a missing directory returns true, and the first failed delete stops the loop and
            // returns false.
            try
            {
                if (Directory.Exists(ArchiveChunksMetadataDirectory))
                {
                    string[] files = Directory.GetFiles(ArchiveChunksMetadataDirectory);

                    foreach (string file in files)
                    {
                        File.Delete(file);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                s_logger.Error("Unable to delete archive metadata directory: " + ArchiveChunksMetadataDirectory, ex);
            }

            return false;
        }

        /// <summary>
        /// An unknown or empty chunk ID, or a chunk already in Processed, is ignored; exceptions
        /// are logged and not rethrown, so the caller gets no sign of failure.
        /// </summary>
        public void UpdateProcessingStage(string chunkId, ChunkProcessingStage newStage)
        {
            lock (_theLock)
            {
                try
                {
                    if (_archiveChunksProcessingStatus != null && !string.IsNullOrEmpty(chunkId))
                    {
                        ChunkProcessingStatus oldStatus;

                        if (_archiveChunksProcessingStatus.TryGetValue(chunkId, out oldStatus))
                        {
                            if (oldStatus.Stage != ChunkProcessingStage.Processed)
                            {
                                // The entry is replaced through TryUpdate, which stores newStatus
                                // only if the current value still equals oldStatus.
                                ChunkProcessingStatus newStatus = oldStatus;
                                newStatus.Stage = newStage;

                                _archiveChunksProcessingStatus.TryUpdate(chunkId, newStatus, oldStatus);

                                // Error counter changes follow the stage change: Error to
                                // Downloaded subtracts one, Downloaded to Error adds one, Error to
                                // Error leaves it; the check on zero keeps the unsigned counter
                                // from wrapping.
                                if (oldStatus.Stage == ChunkProcessingStage.Error && newStage != ChunkProcessingStage.Error)
                                {
                                    if (NumberOfChunksInError > 0)
                                    {
                                        NumberOfChunksInError -= 1;
                                    }
                                }
                                else if (oldStatus.Stage != ChunkProcessingStage.Error && newStage == ChunkProcessingStage.Error)
                                {
                                    NumberOfChunksInError += 1;
                                }
                                // Because a chunk already in Processed is skipped above, a
                                // repeated Processed report for it does not add to the count
                                // again.
                                if (newStage == ChunkProcessingStage.Processed)
                                {
                                    NumberOfChunksInProcessed += 1;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    s_logger.Error("Unable to update processing status", ex);
                }
            }
        }

        #endregion
    }
}

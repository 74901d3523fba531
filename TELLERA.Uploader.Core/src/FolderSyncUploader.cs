/*
 * Uploads zip payloads from a source directory to a folder-sync web service and stores the
 * returned upload token per user. Two producers feed one blocking queue: a timer that scans the
 * directory at once and then every DirectoryScanInterval minutes, and a watcher that queues zip
 * files renamed into the directory. Both skip paths that are already queued or being uploaded. A
 * long-running consumer task drains the queue, one file at a time or through Parallel.ForEach
 * capped at NumParallelUploadPerCPU per processor. A file is deleted once uploaded or once the
 * server shows it was already taken, and each token is written to UploadToken/<userId>.txt through
 * a temp file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using TELLERA.Datacenter.Services.FolderSync;
using log4net;

namespace TELLERA.Uploader.Core
{
    /// <summary>
    /// The class encapsulates directory structure for zip files where each file is an encrypted payload.<para></para>
    /// The class has two directory scan algorithms:<para></para>
    /// 1. File system watcher watches for any renaming that occurs within the source directory<para></para>
    /// 2. Initial scan at the start of the process plus scanning the source directory each n minutes.
    /// There are N number of threads programmed to create HttpRequests to FolderSync file upload web methods to send the zip file down to the server for processing.
    /// When the response is successfully received from the server, the upload token is saved
    /// to the directory to the file that corresponds to the userId.
    /// </summary>
    public class FolderSyncUploader : FileUploader
    {
        private const string TEXT_FILE_EXT = ".txt";
        private const string TEMP_FILE_EXT = ".temp";
        private const string ZIP_FILE_EXTENSION = ".zip";
        private const string FOLDER_SYNC_PAYLOAD_WILD_CARD = "*.zip";
        private const string FOLDER_SYNC_UPLOADER_DESC = "FolderSyncUploader";
        /// <summary>
        /// Subfolder of SourceDirectory where ProcessUploadResponse keeps one token file per user
        /// id.
        /// </summary>
        private const string FOLDER_SYNC_UPLOAD_TOKENS_DIR = "UploadToken";
        /// <summary>
        /// ProcessUploadResponse gives up after this many failed writes, made 2 seconds apart.
        /// </summary>
        private const int MAX_WRITE_ATTEMPT_RETRY = 5;

        private readonly static ILog logger = LogManager.GetLogger(typeof (FolderSyncUploader));
        /// <summary>
        /// The timer callback and the watcher events add paths to this queue from different
        /// threads, and the consumer task removes them; CompleteAdding in Stop lets the consuming
        /// loops end once it is drained.
        /// </summary>
        private readonly BlockingCollection<string> _filesToUpload = new BlockingCollection<string>();
        /// <summary>
        /// Holds the paths currently inside UploadFile; only the keys matter and every value added
        /// is 0, which IsFileNotInProcess relies on when it looks up the pair (path, 0).
        /// </summary>
        private readonly ConcurrentDictionary<string, byte> _filesInProcessing = new ConcurrentDictionary<string, byte>(); 
        private FileSystemWatcher _fileWatcher;
        private Timer _directoryScanner;
        /// <summary>
        /// In minutes; read only when StartDirectoryScan builds the timer, so changing it
        /// afterwards does not alter a running timer.
        /// </summary>
        private int _directoryScanInterval = 30;
        private readonly Datacenter.Services.FolderSync.IFolderSyncWebService _fsws;


        public FolderSyncUploader(IFolderSyncWebService folderSyncWebService, string sourceDirectory)
        {
            // Arguments are checked before the file system is touched; an empty sourceDirectory is
            // rejected the same way as null.
            if (folderSyncWebService == null)
            {
                throw new ArgumentNullException("folderSyncWebService");
            }

            _fsws = folderSyncWebService;

            if (String.IsNullOrEmpty(sourceDirectory))
            {
                throw new ArgumentNullException("sourceDirectory");
            }

            if (!Directory.Exists(sourceDirectory))
            {
                logger.Warn("The path specified in the SourceDirectory does not exist. Creating directory: " + sourceDirectory);
                Directory.CreateDirectory(sourceDirectory);
            }

            // In this class UploadUrl appears only in log text; the service uses its own settings
            // for the upload itself.
            UploadUrl = _fsws.UrlFolderSyncUploadFile;

            SourceDirectory = sourceDirectory;

            DisplayName = FOLDER_SYNC_UPLOADER_DESC;

            // The scan and the watcher look only at top-level *.zip files, so the token files kept
            // in this subfolder are never queued.
            UploadTokenDirectory = Path.Combine(SourceDirectory, FOLDER_SYNC_UPLOAD_TOKENS_DIR);

            if (!Directory.Exists(UploadTokenDirectory))
            {
                Directory.CreateDirectory(UploadTokenDirectory);
            }
        }


        /// <summary>
        /// Exposes the live queue, so outside code can add paths or complete it directly.
        /// </summary>
        public BlockingCollection<string> FilesToUpload
        {
            get { return _filesToUpload; }
        }

        public ConcurrentDictionary<string, byte> FilesInProcessing
        {
            get { return _filesInProcessing; }
        }

        public int DirectoryScanInterval
        {
            get { return _directoryScanInterval; }
            set { _directoryScanInterval = value; }
        }

        /// <summary>
        /// Set by the constructor; ProcessUploadResponse reads it on every token write.
        /// </summary>
        public string UploadTokenDirectory { get; set; }

        public override void Stop()
        {
            //Cleanup the directory scanner
            if (_directoryScanner != null)
            {
                // Dispose(WaitHandle) signals the event once any scan already running has
                // finished, so no scan adds to the queue after CompleteAdding below; it returns
                // false when the timer was already disposed, and waiting then would block forever.
                using (var scannerDisposed = new ManualResetEvent(false))
                {
                    if (_directoryScanner.Dispose(scannerDisposed))
                    {
                        scannerDisposed.WaitOne();
                    }
                }
            }

            //Cleanup the directory watcher
            if (_fileWatcher != null)
            {
                // Events are switched off before the handlers are detached, so no rename adds a
                // path once the queue is completed.
                _fileWatcher.EnableRaisingEvents = false;
                _fileWatcher.Renamed -= OnRenamed;
                _fileWatcher.Error -= OnFileWatcherError;
                _fileWatcher.Dispose();
            }

            //Cleanup consumer for uploading files by marking as completed
            if (FilesToUpload != null)
            {
                // The queue is completed before base.Stop cancels the token, so the consuming
                // loops can stop waiting for new paths.
                FilesToUpload.CompleteAdding();
            }
            base.Stop();
        }

        public override void StartDirectoryWatcher()
        {
            logger.Debug("FolderSyncUploader, starting directory watcher.");
            // Only renames are handled: a zip written under another name and then renamed to *.zip
            // is queued at once, while a file created directly under its final name waits for the
            // timed scan.
            _fileWatcher = new FileSystemWatcher
                {
                    Path = SourceDirectory,
                    IncludeSubdirectories = false,
                    NotifyFilter = NotifyFilters.FileName,
                    Filter = FOLDER_SYNC_PAYLOAD_WILD_CARD
                };
            _fileWatcher.Renamed += OnRenamed;
            _fileWatcher.Error += OnFileWatcherError;
            _fileWatcher.EnableRaisingEvents = true;
            logger.Debug("FolderSyncUploader, completed starting directory watcher. Directory to watch: " + SourceDirectory);
        }

        public override void StartDirectoryScan()
        {
            logger.Debug("FolderSyncUploader, going to start directory scan that is configured to scan directory " + SourceDirectory +
                         " for file(s) every " + DirectoryScanInterval + " minutes");
            // The first run fires at once and serves as the start-up scan; later runs follow every
            // DirectoryScanInterval minutes, e.g. 30 gives 30 × 600,000,000 ticks. Each run
            // executes on a thread-pool thread, so it can overlap rename events.
            _directoryScanner = new Timer(AddFilesInDirectory, null, new TimeSpan(0, 0, 0), //no delay for the first run
                                                                    new TimeSpan(TimeSpan.TicksPerMinute * DirectoryScanInterval)); // every DirectoryScanInterval minutes

            logger.Debug("FolderSyncUploader, completed starting directory scan timer that is configured to scan every " +
                         DirectoryScanInterval + " minutes");
        }

        public override Task StartFileUploader(CancellationToken ct)
        {
            try
            {
                // Returns at once with the long-running consumer; anything thrown inside it
                // surfaces only through the returned task and the continuation below.
                var task = Task.Factory.StartNew(() =>
                {
                    if (EnableParallelUpload)
                    {
                        logger.Info(DisplayName + ", EnableParallelUpload is set to true.");

                        //Specify maxDegreesOfParallelism to control the number of upload tasks for all CPUs
                        //This gives control of how much traffic will leave the sending site.
                        var maxDegreesOfParallelism = NumParallelUploadPerCPU * Environment.ProcessorCount;
                        logger.Info(DisplayName + ", Total maximum number of upload tasks for all CPUs: " + maxDegreesOfParallelism);

                        // With the default of 2 per CPU on 8 processors, at most 16 uploads run at
                        // once; cancelling ct makes ForEach stop and throw
                        // OperationCanceledException.
                        var po = new ParallelOptions
                        {
                            MaxDegreeOfParallelism = maxDegreesOfParallelism,
                            CancellationToken = ct

                        };

                        //Build custom partitioner for uploading files from FilesToUpload collection
                        Parallel.ForEach(
                            _filesToUpload.GetConsumingPartitioner(),
                            po,
                            fileToUpload => UploadFile(fileToUpload, ct)
                            );
                    }
                    else
                    {
                        logger.Info(DisplayName + ", EnableParallelUpload is not enabled. Files will be uploaded one file at a time");
                        #region Upload one file at a time
                        // Blocks while the queue is empty; ends when the queue is completed and
                        // drained, or throws OperationCanceledException once ct is cancelled.
                        foreach (var fileToUpload in _filesToUpload.GetConsumingEnumerable(ct))
                        {
                            UploadFile(fileToUpload, ct);
                        }
                        #endregion
                    }

                }, TaskCreationOptions.LongRunning);

                // Runs only for a faulted task. Because ct is not passed to StartNew, an
                // OperationCanceledException from the loops faults the task rather than cancelling
                // it, so it reaches this handler and is logged as a warning.
                task.ContinueWith((c) =>
                {
                    if (c.Exception == null) return;

                    var exceptionCollection = c.Exception.Flatten();

                    foreach (var ex in exceptionCollection.InnerExceptions)
                    {
                        if (ex is OperationCanceledException)
                        {
                            logger.Warn("Cancellation is detected for File uploader task.");
                        }
                        else
                        {
                            logger.Error("Failed running File uploader task", ex);
                        }
                    }
                }, TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);

                // The caller receives the consumer task, not the continuation, so awaiting it
                // still rethrows the fault.
                return task;
            }
            catch (Exception ex)
            {
                logger.Error("Exception occurred in StartFileUploader", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns true when the service reports success or when the server shows the file was
        /// already taken, and in both cases the finally block deletes it. Other failures are logged
        /// and return false, which leaves the file for a later scan. Cancellation is rethrown.
        /// </summary>
        protected bool UploadFile(string fileToUpload, CancellationToken ct)
        {
            bool bResult = false;

            var uploadInfoString = "[ThreadId:" + Thread.CurrentThread.ManagedThreadId + "] " + DisplayName + " with file to upload: " + fileToUpload + " to " + UploadUrl;

            try
            {
                // A false result from TryAdd only skips the log line; the upload goes ahead either
                // way.
                if (_filesInProcessing.TryAdd(fileToUpload, 0))
                {
                    logger.Debug(uploadInfoString + " was added to internal Dictionary that keeps track files in upload process.");
                }

                // A queued path may be gone by the time it is dequeued, e.g. deleted after an
                // earlier upload of the same path.
                if (!File.Exists(fileToUpload))
                {
                    logger.Warn(uploadInfoString + " does not exist. Abort sending this file.");
                    return false;
                }

                TELLERAUploadTokenInfo uploadTokenResult;
                try
                {
                    // The retry count, sleep and timeout are passed through; the service fills
                    // uploadTokenResult.
                    bResult = _fsws.UploadFile(fileToUpload,
                        ct,
                        out uploadTokenResult, NumUploadRetry, RetrySleep,
                        UploadTimeout);
                }
                catch (SequenceIdOutOfOrderException)
                {
                    // The server rejected the sequence number. If its recorded state shows this
                    // file, or a later one, already archived or purged, the upload counts as done;
                    // otherwise the exception goes to the general handler, which logs it and
                    // returns false.
                    if (WasFileUploadedAlready(fileToUpload))
                    {
                        // Set before returning because the finally block reads bResult, not the
                        // return value, to decide whether to delete.
                        bResult = true;
                        return true; // return true here for delete that file upload which already successfully uploaded
                    }
                    throw;
                    
                }

                if (bResult)
                {
                    // Success without a token still deletes the file; only the token write is
                    // skipped.
                    if (uploadTokenResult != null)
                    {
                        ProcessUploadResponse(uploadTokenResult);
                    }
                    else
                    {
                        logger.Error(DisplayName + ", successfully uploaded the file, however, the TELLERAUploadTokenInfo is null.");
                    }
                }
                return bResult;
            }
            catch (OperationCanceledException)
            {
                // Rethrown so the consumer loop stops; bResult is still false here, so the finally
                // block keeps the file.
                throw;
            }
            catch (Exception ex)
            {
                logger.Error(DisplayName + ", there is an issue with uploading file: " + fileToUpload, ex);
                
            }
            finally
            {
                byte outByte;
                // The entry is removed whatever the outcome, so a file whose upload failed can be
                // queued again by the next scan.
                if (_filesInProcessing.TryRemove(fileToUpload, out outByte))
                {
                    logger.Debug(DisplayName + ", file " + fileToUpload + " was removed from internal Dictionary that keeps track files in upload process.");
                }

                //Delete the file after successfully sent the file to the server side
                if (bResult)
                {
                    try
                    {
                        // A failed delete is logged and not retried here; the file stays in the
                        // directory for later scans.
                        File.Delete(fileToUpload);
                        logger.Debug(uploadInfoString + " is deleted successfully after it was successfully being uploaded to datacenter");
                    }
                    catch (Exception ex)
                    {
                        logger.Error(uploadInfoString + ", unable to delete the file after successfully uploaded it", ex);
                    }
                }
            }

            // Reached only through the general catch above, after a logged failure.
            return false;
        }

        

        /// <summary>
        /// We determine whether there is a chance that this file was already uploaded from the information which we recieve from helper web method GetFolderSyncFileProcessingStates
        /// From that web method we recieving information about sequenceId of the last successfully uploaded file for userId of the current file .
        /// </summary>
        /// <param name="fileToUpload"> File which was trying to upload </param>
        /// <returns></returns>
        private bool WasFileUploadedAlready(string fileToUpload)
        {
            try
            {


                // The name is lower-cased because it is compared to the server's FileName with
                // case-sensitive Equals; e.g. C:\In\12.Ab_7_41.ZIP becomes 12.ab_7_41.zip.
                fileToUpload = Path.GetFileName(fileToUpload.ToLower());
                logger.Debug("Check that file " + fileToUpload + " was uploaded already");

                logger.Debug(
                    $"Split name of file {fileToUpload} on components separeted by '_', '.' (expected format of file is [customerId].[token]_[userId]_[seqNum].zip). Check that there are must 5 component:[customerId], [token], [userId], [seqNum], [zip]");
                // Splitting on both separators turns 12.ab_7_41.zip into [12, ab, 7, 41, zip], so
                // index 2 holds the user id and index 3 the sequence number; a token containing
                // '_' or '.' changes the count and the check is skipped.
                var fileNameParts = fileToUpload.Split('_', '.');
                if (fileNameParts.Length != 5)
                {
                    logger.Warn("Wrong format of file. Expected [customerId].[token]_[userId]_[seqNum].zip. Skip checking.");
                    return false;
                }
                logger.Debug("Parse third part - userId");
                // int.Parse throws on a non-numeric part; the outer catch logs that and the method
                // returns false.
                var userId = int.Parse(fileNameParts[2]);
                logger.Debug("UserId is " + userId);

                logger.Debug("Parse fourth part - secNum");
                var sequenceId = int.Parse(fileNameParts[3]);
                logger.Debug("sequenceId is " + sequenceId);

                // The reply is keyed by user id as a string and gives the state of the last file
                // the server holds for that user.
                var ret = _fsws.GetFolderSyncFileProcessingStates(new List<TELLERAFolderSyncUser>
                {
                    new TELLERAFolderSyncUser {UserId = userId}
                });

                if (!ret.ContainsKey(userId.ToString()))
                {
                    logger.Warn("There are no files for that userId on server");
                    return false;
                }
                var state = ret[userId.ToString()];
                logger.Debug($"Properties of last uploaded file are [{state}]");
                // A higher server sequence number in the archived-or-purged state is taken to mean
                // this file went through earlier; e.g. server 42 against file 41 returns true.
                if (state.SequenceId > sequenceId && state.StateEnum == FolderSyncFileStateStatus.ArchivedOrPurged)
                {
                    logger.Warn($"Last successfully uploaded file sequenceId is {state.SequenceId} and it is more than current file sequenceId {sequenceId} so it seems that this file was already uploaded");
                    return true;
                }

                logger.DebugFormat("File name checking '{0}'=='{1}' = {2}: ", state.FileName, fileToUpload, state.FileName.Equals(fileToUpload));
                logger.DebugFormat("Status checking {0}=={1} = {2}: ", state.StateEnum, FolderSyncFileStateStatus.ArchivedOrPurged,
                    state.StateEnum == FolderSyncFileStateStatus.ArchivedOrPurged);
                // Otherwise only the same file name in the archived-or-purged state counts; any
                // other state returns false, so the caller rethrows.
                if (state.FileName.Equals(fileToUpload) && state.StateEnum == FolderSyncFileStateStatus.ArchivedOrPurged)
                {
                    logger.Warn("File " + fileToUpload + " was already successfully uploaded");
                    return true;
                }

                logger.Debug("File " + fileToUpload + " wasn't uploaded yet");
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // False on any error, so the caller rethrows the original exception.
            return false;
        }

        /// <summary>
        /// Writes the token to &lt;UploadTokenDirectory&gt;/&lt;UserId&gt;.txt, replacing any
        /// earlier token for that user, so the folder holds only the latest one per user. No error
        /// reaches UploadFile: the final ApplicationException is caught by the outer handler and
        /// logged.
        /// </summary>
        private void ProcessUploadResponse(TELLERAUploadTokenInfo uploadToken)
        {
            try
            {
                //If for some reason the file is being accessed for some reason, put the current thread on sleep for 2 seconds and retry writing the payload token file
                int writeFileCttr = 1;
                var uploadTokenTextFile = Path.Combine(UploadTokenDirectory, uploadToken.UserId + TEXT_FILE_EXT);
                // The token is written to a .temp file and then moved into place, so the .txt file
                // is never seen half-written; the content is BinaryFormatter output despite the
                // .txt name.
                var uploadTokenTextFileTemp = uploadTokenTextFile + TEMP_FILE_EXT;
                var fileWritten = false;

                while(!fileWritten)
                {
                    try
                    {
                        //Serialize the token info into an object
                        var formatter = new BinaryFormatter();
                        // FileMode.Create truncates a temp file left by an earlier failed attempt;
                        // FileShare.None makes the attempt fail, and be retried, while another
                        // handle has the file open.
                        using (var fileStream = new FileStream(uploadTokenTextFileTemp, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            formatter.Serialize(fileStream, uploadToken);
                        }

                        if (File.Exists(uploadTokenTextFile))
                        {
                            // The old file is deleted first because File.Move fails when the
                            // target already exists.
                            File.Delete(uploadTokenTextFile);
                        }

                        File.Move(uploadTokenTextFileTemp, uploadTokenTextFile);

                        fileWritten = true;

                    }
                    catch (Exception ex)
                    {
                        logger.Error("Unable to write the folder sync payload token file: " + uploadTokenTextFile + " after attempt # : " + writeFileCttr, ex);

                        //put thread to sleep for 2 seconds before attempting to copy again
                        writeFileCttr++;

                        //Attempted 5x's and unable to write the file to local disk. Throw exception.
                        if (writeFileCttr > MAX_WRITE_ATTEMPT_RETRY)
                        {
                            // The counter starts at 1 and rises after each failure, so attempts 1
                            // to 5 run with 2-second waits between them; the fifth failure raises
                            // it to 6 and throws.
                            throw new ApplicationException("Unable to write the folder sync payload token file: " + uploadTokenTextFile + " after " + MAX_WRITE_ATTEMPT_RETRY + " attempts");
                        }

                        // This blocks the consumer thread, so in sequential mode no other file
                        // uploads during the wait.
                        var task = Task.Delay(TimeSpan.FromSeconds(2));
                        task.Wait();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Unable to process the upload response: " + uploadToken, ex);
            }
        }

        protected bool IsFileNotInProcess(string file)
        {
            // This returns true when the file is in neither collection, meaning it may be
            // queued. The check and the later Add are separate steps, so the scan and
            // the watcher can still queue the same path twice.
            return !FilesToUpload.Contains(file) && !FilesInProcessing.Contains(new KeyValuePair<string, byte>(file, 0)); //return true if the file not found in both collections
        }

        /// <summary>
        /// Call back method that is being invoked from a separate thread.
        /// </summary>
        /// <param name="objectState"></param>
        private void AddFilesInDirectory(object objectState)
        {
            // Runs on the timer's thread-pool thread at start and then every interval, queuing
            // each top-level zip that is neither queued nor uploading.
            logger.Info(string.Format("FolderSyncUploader, checking directory {0} for files that matches '{1}'", SourceDirectory, FOLDER_SYNC_PAYLOAD_WILD_CARD));

            var cttr = 0;

            foreach (var file in GetFiles(SourceDirectory, FOLDER_SYNC_PAYLOAD_WILD_CARD))
            {
                if (IsFileNotInProcess(file))
                {
                    FilesToUpload.Add(file);
                    logger.Debug("FolderSyncUploader, as a result of directory scan, added " + file + " to the internal queue for further processing");
                    cttr++;
                }
                else
                {
                    logger.Debug("FolderSyncUploader, as a result of directory scan, found " + file + ". It will not be added to the internal queue since the file is already in the internal queue ready for processing.");
                }
            }

            logger.Info("FolderSyncUploader, completed checking directory: " + SourceDirectory + " for existing files. " + cttr + " file(s) were added to the internal queue for further processing.");
        }

        public IEnumerable<string> GetFiles(string path, string searchPattern, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            var di = new DirectoryInfo(path);
            
            // Ordering by creation time queues older payloads first; the query is lazy, so the
            // directory is read only when the caller enumerates the result.
            var results = di.EnumerateFiles(searchPattern, searchOption).OrderBy(file => file.CreationTime).Select(file => file.FullName).Distinct();

            return results;
        }

        private void OnRenamed(object source, RenamedEventArgs e)
        {
            var filename = e.FullPath;
            
            logger.Info("FolderSyncUploader, OnRenamed: rename detected: " + filename);

            // The new path is checked again because a rename can still be raised when the new name
            // is not a zip, e.g. a zip renamed to .bak; EndsWith with CurrentCulture is
            // case-sensitive.
            if (!e.FullPath.EndsWith(ZIP_FILE_EXTENSION, StringComparison.CurrentCulture))
            {
                logger.Warn("FolderSyncUploader, " + filename + " is not a zip file. File type other than zip file is ignored.");
                return;
            }

            // Same duplicate test as the timed scan, so a file found by both is normally queued
            // only once.
            if (IsFileNotInProcess(filename))
            {
                FilesToUpload.Add(filename);
                logger.Debug("FolderSyncUploader, OnRenamed: added " + filename + " to the internal queue for further processing");
            }
            else
            {
                logger.Debug("FolderSyncUploader, OnRenamed: " + filename + " is already in the collection ready for processing");
            }
        }

        /// <summary>
        /// This only logs; the watcher is not restarted, and renames missed while it failed wait
        /// for the next timed scan.
        /// </summary>
        private void OnFileWatcherError(object sender, ErrorEventArgs e)
        {
            logger.Warn("FolderSyncUploader, File watcher can't keep up. Access denied error could happen. The file will eventually be picked up by Directory scan that occurs on interval.", e.GetException());
        }
    }
}

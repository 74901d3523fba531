/*
 * Runs one folder sync pass for a customer. It loads the users to sync from the metadata store and
 * asks FolderSyncDatacenterState which of them the datacenter has finished processing. It then
 * syncs each user's Exchange mailbox, either one after another or through Parallel.ForEach. For
 * each user the steps run in a fixed order: skip checks, loading the sync state and cleanup,
 * Exchange connection, folder hierarchy sync, folder item sync, and zip payload creation, with the
 * loose payload files deleted at the end. Run and Stop share _running and _cts, so Stop cancels a
 * run in progress through the shared token. Outcomes go to the class logger and to a separate
 * summary logger.
 */
using log4net;
using TELLERA.Datacenter.Services.FolderSync;
using TELLERA.EWS;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace TELLERA.FolderSync.Core
{
    public class ClientFolderSync
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof (ClientFolderSync));
        /// <summary>
        /// Named logger that gets one short outcome line per user (skipped, cancelled, failed or
        /// completed), kept apart from the detailed class log.
        /// </summary>
        private static readonly ILog _summaryLogger = LogManager.GetLogger("FolderSyncSummaryLog");

        /// <summary>
        /// A fresh source is created on every Run, so a Stop only cancels the run in progress.
        /// </summary>
        private CancellationTokenSource _cts;
        private FolderSyncMetadata _fsm;
        /// <summary>
        /// One payload manager built from the same metadata is shared by every user, including
        /// users synced at the same time in parallel.
        /// </summary>
        private FolderSyncPayloadManager _fspm;
        /// <summary>
        /// Created anew at the start of each Run with a chunked downloader sized by
        /// FileProcessingStatesDownloadMaxChunkSize.
        /// </summary>
        private FolderSyncDatacenterState _fsds;
        private IFolderSyncWebService _fsws;
        /// <summary>
        /// Set to true at the start of Run and to false both in Run's finally block and in Stop;
        /// IsRunning reports it.
        /// </summary>
        private bool _running;

        /// <summary>
        /// Both dependencies are required and a null one throws ArgumentNullException; CustomerId
        /// is read from the web service once, here.
        /// </summary>
        public ClientFolderSync(IFolderSyncWebService folderSyncWebService, FolderSyncMetadata folderSyncMetadata)
        {
            if (folderSyncWebService == null)
            {
                throw new ArgumentNullException("folderSyncWebService is null");
            }

            _fsws = folderSyncWebService;

            if (folderSyncMetadata == null)
            {
                throw new ArgumentNullException("FolderSyncMetadata is null");
            }

            _fsm = folderSyncMetadata;
            _fspm = new FolderSyncPayloadManager(_fsm);
            CustomerId = _fsws.CustomerId;
        }

        public int CustomerId { get; private set; }

        /// <summary>
        /// Null until a Run gets past the empty-user check; after that, each Run replaces it with
        /// one entry per user returned by the metadata store.
        /// </summary>
        public ConcurrentBag<TELLERAUserToSync> UsersToSync { get; private set; }

        public bool EnableParallelFolderSync { get; set; }
        public int NumParallelFolderSyncPerCPU { get; set; }
        public int MaxItemsChangesReturnedFromExchange { get; set; }
        public int MaxSyncItemsPerFolder { get; set; }
        public int FreeDiskSpaceMarginInMB { get; set; }
        public int FileProcessingStatesDownloadMaxChunkSize { get; set; }

        public bool IsRunning()
        {
            return _running;
        }

        /// <summary>
        /// Exceptions are not passed to the caller: cancellation and any other exception are logged
        /// and swallowed, and the finally block clears _running on every path.
        /// </summary>
        public void Run()
        {
            try
            {
                _logger.Info("Going to start the FolderSync run");
                _fsds = new FolderSyncDatacenterState(_fsws, new ChunkByChunkFileProcessingStatesDownloader(FileProcessingStatesDownloadMaxChunkSize, _fsws));
                _running = true;
                _cts = new CancellationTokenSource();

                var allUsersToSync = _fsm.GetAllUsersToSync(_fsws);
                // An empty user list ends the run early with a warning, which also keeps the empty
                // list away from GetDatacenterFileProcessingStates, since that method throws on an
                // empty list.
                if (allUsersToSync.Count <= 0)
                {
                    _logger.Warn("There is 0 user found that need to be processed for FolderSync. Please make sure that you have:\r\n" +
                                 "1. Configured Folder Sync Servers at the Admin console\r\n" +
                                 "2. Associated servers to the zone\r\n" +
                                 "3. User(s) that are in those servers are enabled for folder sync.\r\n" +
                                 "Exit running folder sync.");
                    return;
                }
                // Each entry now carries ContinueSync and FolderSyncDataResetMode, both decided
                // from the datacenter's processing state for that user.
                UsersToSync = _fsds.GetDatacenterFileProcessingStates(allUsersToSync);

                if (EnableParallelFolderSync)
                {
                    _logger.Info("EnableParallelFolderSync is set to true. Going to process " +
                                 UsersToSync.Count + " user(s) in parallel.");

                    // With NumParallelFolderSyncPerCPU set to 2 on an 8-processor machine, at most
                    // 16 users are synced at once.
                    int maxDegreeOfParallelism = NumParallelFolderSyncPerCPU * Environment.ProcessorCount;
                    _logger.Info("Total processor counts: " + Environment.ProcessorCount +
                                 ". Total maximum number of folder sync tasks for all CPUs: " + maxDegreeOfParallelism);

                    // The token lets Parallel.ForEach stop starting new users after Stop cancels
                    // it; users already running see the cancellation through the same token passed
                    // to RunFolderSyncForUser.
                    var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism, CancellationToken = _cts.Token };

                    Parallel.ForEach(UsersToSync, parallelOptions, (userToSync) =>
                    {
                        RunFolderSyncForUser(userToSync, _cts.Token);
                    });
                }
                else
                {
                    _logger.Info("EnableParallelFolderSync is set to false. Going to process " +
                                 UsersToSync.Count + " user(s) sequentially.");

                    foreach (TELLERAUserToSync userToSync in UsersToSync)
                    {
                        // Checked between users, so a Stop takes effect before the next user
                        // starts; the resulting OperationCanceledException lands in the catch
                        // below.
                        _cts.Token.ThrowIfCancellationRequested();
                        RunFolderSyncForUser(userToSync, _cts.Token);
                    }
                }

                _logger.Info("Completed the FolderSync run");
            }
            catch (OperationCanceledException)
            {
                _logger.Warn("The cancellation has been requested, stopped running the folder sync");
            }
            catch (Exception e)
            {
                _logger.Error("Exception caught when running the folder sync", e);
            }
            finally
            {
                _logger.Info("----------------------------------------------------------------------------------------");
                _running = false;
            }
        }

        /// <summary>
        /// Only signals cancellation and returns without waiting for Run; running users stop at
        /// their next token check.
        /// </summary>
        public void Stop()
        {
            if (_running == false)
            {
                _logger.Info("Folder sync is not running. Exit without attempting to stop");
                return;
            }

            _logger.Info("Going to stop the folder sync run");
            if (_cts != null)
            {
                _cts.Cancel();
            }

            _logger.Info("Completed stopping the folder sync run");
            _running = false;
        }

        #region Private Methods
        
        // This method better be thread-safe since it will be run in parallel
        private void RunFolderSyncForUser(TELLERAUserToSync uts, CancellationToken ct)
        {
            // Times the whole per-user run; GetElapsedTime stops and resets this stopwatch when
            // the outcome is logged.
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            string userInfoPHI = "For user: " + uts.FolderSyncUser;
            UserSyncState uss = null;
            // Filled by both the hierarchy sync and the items sync, then summarized at the end.
            var ufss = new UserFolderSyncStats();

            try
            {
                // ContinueSync is false when the datacenter still reports the previous payload as
                // uploaded for processing or as processing, so no new payload is built for this
                // user in this run.
                if (!uts.ContinueSync)
                {
                    string exitMsg = userInfoPHI + ", previous folder sync payload is currently being" +
                                     " processed by the datacenter. The datacenter processing status for" +
                                     " this user will be checked again on the next folder sync run." +
                                     " Exit the folder sync processing for this user.";

                    _logger.Info(exitMsg);
                    _summaryLogger.Info(exitMsg);
                    return;
                }

                // A zip still on disk means the earlier payload is waiting to be uploaded, and a
                // new payload may only be produced after that upload, so the user is skipped.
                if (_fspm.IsUserPayloadZipFileExist(uts.FolderSyncUser))
                {
                    string exitMsg = userInfoPHI + ", previous folder sync payload zip file is found" +
                                     " on disk for this user. FolderSync payload must be uploaded first before another" +
                                     " payload is produced. Please make sure that the Upload Service is running." +
                                     " Exit the folder sync processing for this user.";

                    _logger.Warn(exitMsg);
                    _summaryLogger.Info(exitMsg);
                    return;
                }

                _logger.Info(userInfoPHI + ", going to perform folder sync.");

                uss = UserSyncState.GetUserSyncState(_fsws, uts, _fsm);
                // Cleanup runs right after the sync state is loaded and before Exchange is
                // contacted, so a full reset clears old metadata, upload token and payload files
                // before the new sync writes anything.
                CleanUpExistingUserData(uss, uts.FolderSyncDataResetMode);

                // Cancellation is checked between the long steps; the same token is also handed to
                // both sync objects so they can stop partway through.
                ct.ThrowIfCancellationRequested();

                ExchangeService es = CreateExchangeServiceForUser(uss);

                ct.ThrowIfCancellationRequested();

                var folderHierarchySync = new FolderHierarchySync(_fsm, ct, CustomerId);
                // Hierarchy sync runs before items sync, and both update the same uss and ufss.
                folderHierarchySync.SyncUser(es, uss, ufss);

                ct.ThrowIfCancellationRequested();

                var folderItemsSync = new FolderItemsSync(_fsm, ct, CustomerId)
                                      {
                                          MaxItemsChangesReturnedFromExchange = MaxItemsChangesReturnedFromExchange,
                                          MaxSyncItemsPerFolder = MaxSyncItemsPerFolder
                                      };
                folderItemsSync.SyncUser(es, uss, ufss);

                // A null or empty zip file name is left out of the summary line.
                string zipFileName = _fspm.CreateUserPayloadZipFile(_fsws, uss);

                WriteUserSummaryToLog(ufss, stopWatch, userInfoPHI, zipFileName);
            }
            catch (OperationCanceledException)
            {
                string msg = userInfoPHI + ", cancellation was requested when performing folder sync." +
                             " Runtime: " + GetElapsedTime(stopWatch);
                _logger.Warn(msg);
                _summaryLogger.Info(msg);
                // Rethrown so the sequential loop or Parallel.ForEach stops taking further users;
                // other exceptions are logged and swallowed, so one user's failure does not stop
                // the rest.
                throw;
            }
            catch (Exception e)
            {
                string errorMsg = userInfoPHI + ", error when performing folder sync. Runtime: " + GetElapsedTime(stopWatch);

                _logger.Error(errorMsg, e);

                // The summary log gets only the message and the inner exception's message; the
                // full exception goes to the class log above.
                _summaryLogger.Info(errorMsg + ". Error message: " + e.Message + " InnerException error message: " +
                                    (e.InnerException == null ? "[Null-Not available]." : e.InnerException.Message) +
                                    " Please check other log file for more detail.");
            }
            finally
            {
                // After creating the payload file, we do not need these local files anymore
                _fspm.DeleteUserPayloadFiles(uss);
            }
        }

        private ExchangeService CreateExchangeServiceForUser(UserSyncState uss)
        {
            // Create exchange service based impersonation principal (primary SMTP email address)
            EwsMailboxConnection emc = new EwsMailboxConnection();
            // Impersonates the user's primary SMTP address starting from the stored URI, then
            // writes the service's URL and requested server version back into uss.
            ExchangeService es = emc.CreateExchangeServiceToImpersonateUser(uss.PrimarySmtpEmailAddress, uss.AutodiscoverUri);

            //Keep permanent EWS URL to use on the next sync. This avoids calling autodiscover again
            uss.AutodiscoverUri = es.Url;
            uss.ExchangeVersion = es.RequestedServerVersion;

            return es;
        }

        /// <summary>
        /// Returns hh:mm:ss.ff, with hundredths taken as Milliseconds / 10; for 1 h 2 min 3.456 s
        /// it gives 01:02:03.45. Days are not included in the hours field. The stopwatch is stopped
        /// and reset, so a second call on it returns 00:00:00.00; each outcome path calls it once.
        /// </summary>
        private string GetElapsedTime(Stopwatch sw)
        {
            sw.Stop();
            TimeSpan ts = sw.Elapsed;
            // Format and display the TimeSpan value.
            string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
                ts.Hours, ts.Minutes, ts.Seconds,
                ts.Milliseconds / 10);

            sw.Reset();
            return elapsedTime;
        }

        /// <summary>
        /// A full reset deletes metadata, upload token, loose payload files and zip files; any
        /// other mode, including ResetFolderSyncDataErrorOnly, only removes loose payload files.
        /// </summary>
        private void CleanUpExistingUserData(UserSyncState uss, FolderSyncDataResetMode fsdrm)
        {
            string userInfoPHI = uss.ToString();

            if (fsdrm == FolderSyncDataResetMode.ResetFolderSyncDataFully)
            {
                _logger.Info(userInfoPHI +
                             ", a full sync was requested. Going to remove existing user data if applicable");

                _fsm.DeleteFolderSyncMetadataForUser(uss);
                _fsm.DeleteUploadTokenForUser(uss);
                _fspm.DeleteUserPayloadFiles(uss);
                _fspm.DeleteUserPayloadZipFiles(uss);

                _logger.Info(userInfoPHI +
                             ", a full sync was requested. Completed removing existing user data");
                return;
            }

            _fspm.DeleteUserPayloadFiles(uss);
        }

        private void WriteUserSummaryToLog(UserFolderSyncStats ufss, Stopwatch sw, string userInfo, string zipFileName)
        {
            // GetUserSyncSummary begins with a line break when there are changes, so the stats
            // land on their own lines after the runtime and zip name.
            string log = userInfo + ", completed folder sync processing. Total runtime:  " +
                         GetElapsedTime(sw) +
                         (String.IsNullOrEmpty(zipFileName) ? ". " : ". Payload zip file name: " + zipFileName) +
                         ufss.GetUserSyncSummary();

            _logger.Info(log);
            _summaryLogger.Info(log);

            // If customer's Exchange gets too busy, the failed items may occur.
            if (ufss.HasFailedItems)
            {
                string failedItemsMsg = userInfo + ", there are items that are failed to be synced." +
                                        " This may occur due to number of reasons: " +
                                        "\r\n1. Exchange throttling policy (assigned to TELLERA service account) that" +
                                        " governs the time, bandwidth, etc that a client allowed is set to low." +
                                        "\r\n2. Customer's Exchange servers were busy." +
                                        "\r\n3. MaxItemsChangesReturnedFromExchange (client registry) value is set to high" +
                                        " causing higher sync items failure rate." +
                                        "\r\nTroubleshooting suggestion: Check Exchange throttling policy, Exchange EWS log" +
                                        " and MaxItemsChangesReturnedFromExchange value in the registry." +
                                        "\r\nNote: In order to resync the failed items, a full folder sync for" +
                                        " this user must be performed since folder sync does not go back" +
                                        " to previously processed items.";

                _logger.Warn(failedItemsMsg);
                _summaryLogger.Warn(failedItemsMsg);

                // GetFailedItemsInfo begins with ". ", so its text reads as a continuation of
                // userInfo.
                _summaryLogger.Info(userInfo + ufss.GetFailedItemsInfo());
            }
        }
        #endregion
    }
}

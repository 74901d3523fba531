/*
 * Decides, for each folder sync user, whether this run may build a new payload and how much local
 * sync data to reset, based on the datacenter's file processing state. The states for all users
 * are fetched in one call through the injected downloader and matched to users by their id as a
 * string key. A user with no state, or with an Error, Unknown or other status, gets a full reset
 * and is synced. A user whose last payload is uploaded for processing or still processing is
 * skipped. A Finished state lets the sync continue, with the reset mode chosen from the reported
 * failure counts.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using TELLERA.Datacenter.Services.FolderSync;

namespace TELLERA.FolderSync.Core
{
    public class FolderSyncDatacenterState
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof (FolderSyncDatacenterState));

        private IFolderSyncWebService _fsws;
        private readonly IFileProcessingStatesDownloader _fileProcessingStatesDownloader;

        /// <summary>
        /// Requires a web service with a non-empty ClientRegistration, which is copied into the
        /// property; the downloader is stored as given.
        /// </summary>
        public FolderSyncDatacenterState(IFolderSyncWebService folderSyncWebService, IFileProcessingStatesDownloader fileProcessingStatesDownloader)
        {
            if (folderSyncWebService == null)
            {
                throw new ArgumentNullException("folderSyncWebService");
            }

            _fsws = folderSyncWebService;

            if (String.IsNullOrEmpty(_fsws.ClientRegistration))
            {
                throw new ArgumentNullException("clientRegistration");
            }

            ClientRegistration = _fsws.ClientRegistration;
            _fileProcessingStatesDownloader = fileProcessingStatesDownloader;
        }

        public string ClientRegistration { get; private set; }

        /// <summary>
        /// Throws ArgumentException on an empty list. Otherwise it returns one TELLERAUserToSync
        /// per input user in a ConcurrentBag, whose enumeration order need not match the input
        /// order.
        /// </summary>
        public ConcurrentBag<TELLERAUserToSync> GetDatacenterFileProcessingStates(
            List<TELLERAFolderSyncUser> listOfTELLERAFolderSyncUser)
        {
            if (listOfTELLERAFolderSyncUser.Count <= 0)
            {
                throw new ArgumentException("listOfTELLERAFolderSyncUser is empty");
            }

            _logger.Info("Going to check the file processing states with the datacenter. Number of users to check: " +
                         listOfTELLERAFolderSyncUser.Count);

            // Note: dc state does not guarantee sequence number since it maps to the latest
            //       processing file state
            Dictionary<string, TELLERASyncFileState> listOfTELLERASyncFileState = _fileProcessingStatesDownloader.DownloadFileProcessingStates(listOfTELLERAFolderSyncUser);

            var usersToFolderSyncInfo = new ConcurrentBag<TELLERAUserToSync>();

            int countOfDcFileStatesFound = 0;
            int countOfDcFileStatesNotFound = 0;

            foreach (var fsu in listOfTELLERAFolderSyncUser)
            {
                int userId = fsu.UserId;
                var userToSync = new TELLERAUserToSync();
                userToSync.FolderSyncUser = fsu;
                TELLERASyncFileState sfsDc = null;

                // The key is the decimal user id; for example, UserId 42 is looked up as "42".
                if (listOfTELLERASyncFileState.TryGetValue(userId.ToString(), out sfsDc))
                {
                    var folderSyncDataResetMode = FolderSyncDataResetMode.None;
                    // Check datacenter processing state
                    userToSync.ContinueSync = CheckProcessingFileStateResponse(fsu, sfsDc, ref folderSyncDataResetMode);
                    userToSync.FolderSyncDataResetMode = folderSyncDataResetMode;
                    // SequenceIdFromDatacenter is set only when a state was found; users without
                    // one leave it unassigned.
                    userToSync.SequenceIdFromDatacenter = sfsDc.SequenceId;

                    ++countOfDcFileStatesFound;
                }
                else
                {
                    // Having no state at all is treated as a request for a full sync: all local
                    // data is reset and the user is synced.
                    userToSync.FolderSyncDataResetMode = FolderSyncDataResetMode.ResetFolderSyncDataFully;
                    userToSync.ContinueSync = true;

                    _logger.Debug("For user: " + userToSync.FolderSyncUser +
                                  ", the processing state is not available which means a full sync is requested for this user.");

                    ++countOfDcFileStatesNotFound;
                }

                usersToFolderSyncInfo.Add(userToSync);
            }

            _logger.Info("Completed processing the file states. Number of users to check: " +
                         listOfTELLERAFolderSyncUser.Count +
                         ", Number of users with processing file state: " + countOfDcFileStatesFound +
                         ", Number of user without processing file state: " + countOfDcFileStatesNotFound);
            return usersToFolderSyncInfo;
        }

        #region Private methods
        // Return true: Datacenter processing file state has been
        //              processed/finished and we can
        //              about 2 things
        //              1). What is the value (full/resync/none)
        //                  for folderSyncDataResetMode
        //              2). What is the next sequenceId to used
        //                  for the next sync
        private bool CheckProcessingFileStateResponse(
            TELLERAFolderSyncUser fsu, TELLERASyncFileState sfs,
            ref FolderSyncDataResetMode folderSyncDataResetMode)
        {
            // The return value becomes ContinueSync, and the reset mode comes back through the ref
            // parameter; every path sets both.
            bool continueProcessing = false;
            string userInfoPHI = fsu.ToString();

            // A null state is handled the same way as a missing one: full reset, and the sync
            // continues.
            if (sfs == null)
            {
                folderSyncDataResetMode = FolderSyncDataResetMode.ResetFolderSyncDataFully;

                _logger.Info(userInfoPHI +
                             ". The datacenter processing file state is not available for this user." +
                             " Reset the user sync state to perform a full folder sync.");

                return true;
            }

            string dataCenterFileProcessingState = "Processing state from the datacenter for this user is " + sfs;
            FolderSyncFileStateStatus state = sfs.StateEnum;

            switch (state)
            {
                case FolderSyncFileStateStatus.UploadForProcessing:
                // Both statuses mean the previous payload is not done yet, so the user is skipped
                // in this run with no reset.
                case FolderSyncFileStateStatus.Processing:

                    _logger.Debug(userInfoPHI + ". The datacenter processing file current status: " + sfs.State + ". " +
                                  dataCenterFileProcessingState);

                    folderSyncDataResetMode = FolderSyncDataResetMode.None;
                    continueProcessing = false;
                    break;

                case FolderSyncFileStateStatus.Finished:

                    // Finished is the only status whose reset mode depends on the failure counts.
                    folderSyncDataResetMode = CheckFinishedStatus(fsu, sfs);
                    continueProcessing = true;

                    break;

                case FolderSyncFileStateStatus.Unknown:
                case FolderSyncFileStateStatus.Error:
                // Any status not listed above also lands here and forces a full reset while still
                // letting the sync continue.
                default:

                    folderSyncDataResetMode = FolderSyncDataResetMode.ResetFolderSyncDataFully;
                    _logger.Warn(userInfoPHI +
                                 ". The datacenter processing file state is either in Error, Unknown or other status." +
                                 " Reset the user sync state to perform a full folder sync. " +
                                 dataCenterFileProcessingState);

                    continueProcessing = true;
                    break;
            }

            return continueProcessing;
        }

        private FolderSyncDataResetMode CheckFinishedStatus(TELLERAFolderSyncUser fsu, TELLERASyncFileState sfs)
        {
            // Throws if the state is not Finished. Hierarchy failures are checked first and take
            // priority: FHSFailures 1 with FISFailures 3 gives ResetFolderSyncDataFully,
            // FHSFailures 0 with FISFailures 3 gives ResetFolderSyncDataErrorOnly, and both at 0
            // gives None.
            if (sfs.StateEnum != FolderSyncFileStateStatus.Finished)
            {
                throw new ArgumentException("TELLERASyncFileState state is NOT in Finished state");
            }

            FolderSyncDataResetMode folderSyncDataResetMode = FolderSyncDataResetMode.None;
            string userInfoPHI = "For user: " + fsu;
            string dataCenterFileProcessingState = "Processing state from the datacenter for this user is " + sfs;

            if (sfs.FHSFailures > 0)
            {
                folderSyncDataResetMode = FolderSyncDataResetMode.ResetFolderSyncDataFully;

                _logger.Warn(userInfoPHI +
                             ", FolderSyncDataResetMode is set to ResetFolderSyncDataFully" +
                             " since FHSFailures count is more than 0" +
                             " even though the upload file status is Finished. " +
                             dataCenterFileProcessingState);
            }
            else if (sfs.FISFailures > 0)
            {
                folderSyncDataResetMode = FolderSyncDataResetMode.ResetFolderSyncDataErrorOnly;

                _logger.Warn(userInfoPHI +
                             ", FolderSyncDataResetMode is set to ResetFolderSyncDataErrorOnly" +
                             " since FISFailures: " + sfs.FISFailures + " (more than 0). " +
                             dataCenterFileProcessingState);
            }
            else
            {
                folderSyncDataResetMode = FolderSyncDataResetMode.None;

                // Normal situation
                _logger.Info(userInfoPHI +
                             ", the datacenter processing file state is in a Finished state" +
                             " and things are OK. " +
                             dataCenterFileProcessingState);
            }

            return folderSyncDataResetMode;
        }
        #endregion
    }
}

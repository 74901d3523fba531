/*
 * Downloads file processing states for a list of users in consecutive slices. It calls the folder
 * sync web service once per slice and merges every returned dictionary into one result. The slice
 * size comes from the constructor, and a value of zero or below sends all users in a single
 * request.
 */
using TELLERA.Datacenter.Services.FolderSync;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TELLERA.FolderSync.Core
{
    public class ChunkByChunkFileProcessingStatesDownloader : IFileProcessingStatesDownloader
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof (ClientFolderSync));
        /// <summary>
        /// Number of users per request. A value of zero or below is replaced at call time by the
        /// length of the list.
        /// </summary>
        private readonly int _maxChunkSize;

        private readonly IFolderSyncWebService _folderSyncWebService;

        /// <summary>Constructor.</summary>
        /// <param name="maxChunkSize"> Size of the chunk</param>
        public ChunkByChunkFileProcessingStatesDownloader(int maxChunkSize, IFolderSyncWebService fsws)
        {
            _maxChunkSize = maxChunkSize;
            _folderSyncWebService = fsws;
        }

        /// <summary>
        /// Performs downloading file processing statutes from datacenter by parts via folderSyncWebService
        /// </summary>
        /// <param name="listOfTELLERAFolderSyncUser">List of users which will be sending request to datacenter in downloaded by parts</param>
        /// <returns>Aggregated list of file processing statuses for all list of users</returns>
        public Dictionary<string, TELLERASyncFileState> DownloadFileProcessingStates(List<TELLERAFolderSyncUser> listOfTELLERAFolderSyncUser)
        {
            _logger.Info("Begin chunking downloading file processing statuses");
            var maxChunkSize = _maxChunkSize;
            // A non-positive size falls back to the whole list, so the loop below makes exactly
            // one request for a non-empty list.
            if (maxChunkSize <= 0)
            {
                maxChunkSize = listOfTELLERAFolderSyncUser.Count;
                _logger.Info("Max chunk size parameter is not presented in registry or equal to zero so max chunk size will equal to "+ maxChunkSize);
            }
            else
            {
                _logger.Info("Max chunk size is " + maxChunkSize);
            }
            var fileProcessingStates = new Dictionary<string, TELLERASyncFileState>();
            int usersCount = listOfTELLERAFolderSyncUser.Count;
            int copyStartIndex = 0;
            // For example, 7 users with a chunk size of 3 go out as slices of 3, 3 and 1. An empty
            // list skips the loop and returns an empty dictionary.
            while (usersCount > 0)
            {
                int localChunkSize = usersCount> maxChunkSize? maxChunkSize: usersCount;
                _logger.Debug("For this iteration chunk size will be " + localChunkSize);
                var currentChunkUsers = new TELLERAFolderSyncUser[localChunkSize];
                // copyStartIndex advances by each slice length, so slices are contiguous and never
                // overlap.
                listOfTELLERAFolderSyncUser.CopyTo(copyStartIndex, currentChunkUsers, 0, localChunkSize);

                _logger.Debug("Request file statuses for users: "+ AggregateUserEmails(currentChunkUsers));
                var currentRoundStates = _folderSyncWebService.GetFolderSyncFileProcessingStates(currentChunkUsers.ToList());

                foreach (var fileState in currentRoundStates)
                {
                    // Add throws ArgumentException if a key already came from an earlier slice,
                    // which aborts the whole download.
                    fileProcessingStates.Add(fileState.Key, fileState.Value);
                }

                usersCount -= localChunkSize;
                copyStartIndex += localChunkSize;
            }

            _logger.Info("End of chunking downloading of file processing statuses. Number of file downloaded statuses is "+ fileProcessingStates.Count);
            return fileProcessingStates;
        }

        private string AggregateUserEmails(IEnumerable<TELLERAFolderSyncUser> users)
        {
            var sb = new StringBuilder();
            // The separator is empty before the first email and a comma after that, giving "a,b,c"
            // with no leading or trailing comma.
            string postFix = "";
            foreach (var user in users)
            {
                sb.Append(postFix+user.PrimaryEmail);
                postFix = ",";
            }
            return sb.ToString();
        }
    }
}

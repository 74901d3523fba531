using System.Collections.Generic;
using TELLERA.Datacenter.Services.FolderSync;

namespace TELLERA.FolderSync.Core
{
    /// <summary>
    /// Gets the datacenter's processing state of the last payload of each user, keyed by user id.
    /// </summary>
    public interface IFileProcessingStatesDownloader
    {
        Dictionary<string, TELLERASyncFileState> DownloadFileProcessingStates(List<TELLERAFolderSyncUser> listOfTELLERAFolderSyncUser);
    }
}

using System.IO;
using System.IO.Compression;
using System.Linq;
using log4net;
using TELLERA.Datacenter.Services.FolderSync;

namespace TELLERA.FolderSync.Core
{
    /// <summary>
    /// Packs a user's payload files (hierarchy and items JSON of the drop directory) into the zip the
    /// uploader sends, named after the client registration, the user and the next sequence id.
    /// </summary>
    public class FolderSyncPayloadManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FolderSyncPayloadManager));
        private readonly FolderSyncMetadata _fsm;

        public FolderSyncPayloadManager(FolderSyncMetadata folderSyncMetadata)
        {
            _fsm = folderSyncMetadata;
        }

        public bool IsUserPayloadZipFileExist(TELLERAFolderSyncUser user)
        {
            return UserZipFiles(user.UserId).Any();
        }

        /// <summary>
        /// Zips the payload files under the next sequence id and keeps the user's sync state; with
        /// no payload files the state is kept and no zip is made (returns null). The zip is written
        /// under a temporary name and renamed, which the uploader watches for.
        /// </summary>
        public string CreateUserPayloadZipFile(IFolderSyncWebService fsws, UserSyncState uss)
        {
            string dropDirectory = _fsm.GetUserPayloadDropDirectory(uss.UserId);
            if (!Directory.EnumerateFiles(dropDirectory, "*.json").Any())
            {
                _fsm.SaveUserSyncState(uss);
                return null;
            }
            string zipFile = Path.Combine(_fsm.WorkingDirectory, fsws.GetFolderSyncPayloadZipFilename(uss.UserId, uss.SequenceId + 1));
            string tempFile = zipFile + ".temp";
            File.Delete(tempFile);
            ZipFile.CreateFromDirectory(dropDirectory, tempFile);
            uss.SequenceId++;
            _fsm.SaveUserSyncState(uss);
            File.Move(tempFile, zipFile);
            _logger.Info("For user: " + uss + ", created the payload zip file " + zipFile);
            return Path.GetFileName(zipFile);
        }

        public void DeleteUserPayloadFiles(UserSyncState uss)
        {
            if (uss == null)
            {
                return;
            }
            string dir = Path.Combine(_fsm.PayloadDirectory, uss.UserId.ToString());
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        public void DeleteUserPayloadZipFiles(UserSyncState uss)
        {
            foreach (string zip in UserZipFiles(uss.UserId))
            {
                File.Delete(zip);
            }
        }

        private string[] UserZipFiles(int userId)
        {
            return Directory.Exists(_fsm.WorkingDirectory) ? Directory.GetFiles(_fsm.WorkingDirectory, "*_" + userId + "_*.zip") : new string[0];
        }
    }
}

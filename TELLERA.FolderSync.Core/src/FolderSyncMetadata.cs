using System.Collections.Generic;
using System.IO;
using log4net;
using Newtonsoft.Json;
using TELLERA.Datacenter.Services.FolderSync;

namespace TELLERA.FolderSync.Core
{
    /// <summary>
    /// The working directory of folder sync: payload zips at its top (the folder the uploader
    /// watches), the uploader's tokens in "UploadToken", each user's kept sync state and the last
    /// downloaded user list in "Metadata", and each user's loose payload files in "Payload/&lt;user id&gt;".
    /// </summary>
    public class FolderSyncMetadata
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FolderSyncMetadata));
        private const string USERS_FILE = "users.json";

        public FolderSyncMetadata(string workingDirectory)
        {
            WorkingDirectory = workingDirectory;
        }

        public string WorkingDirectory { get; private set; }
        public bool EnableDownloadUsersFromDatacenter { get; set; }

        public string MetadataDirectory { get { return Path.Combine(WorkingDirectory, "Metadata"); } }
        public string PayloadDirectory { get { return Path.Combine(WorkingDirectory, "Payload"); } }
        public string UploadTokenDirectory { get { return Path.Combine(WorkingDirectory, "UploadToken"); } }

        public void CreateWorkingDirectories()
        {
            foreach (string dir in new[] { WorkingDirectory, MetadataDirectory, PayloadDirectory, UploadTokenDirectory })
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// The users enabled for folder sync: from the datacenter (kept for later runs) or, when
        /// downloading is disabled, the list kept by the last download.
        /// </summary>
        public List<TELLERAFolderSyncUser> GetAllUsersToSync(IFolderSyncWebService fsws)
        {
            string file = Path.Combine(MetadataDirectory, USERS_FILE);
            if (EnableDownloadUsersFromDatacenter)
            {
                List<TELLERAFolderSyncUser> users = fsws.GetUsersEnabledForFolderSync();
                File.WriteAllText(file, JsonConvert.SerializeObject(users));
                return users;
            }
            _logger.Info("EnableDownloadUsersFromDatacenter is false, the users kept in " + file + " are synced");
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<TELLERAFolderSyncUser>>(File.ReadAllText(file)) : new List<TELLERAFolderSyncUser>();
        }

        public string GetUserPayloadDropDirectory(int userId)
        {
            string dir = Path.Combine(PayloadDirectory, userId.ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public UserSyncState LoadUserSyncState(int userId)
        {
            string file = UserFile(userId);
            return File.Exists(file) ? JsonConvert.DeserializeObject<UserSyncState>(File.ReadAllText(file)) : null;
        }

        public void SaveUserSyncState(UserSyncState uss)
        {
            string file = UserFile(uss.UserId);
            File.WriteAllText(file + ".temp", JsonConvert.SerializeObject(uss, Formatting.Indented));
            File.Delete(file);
            File.Move(file + ".temp", file);
        }

        public void DeleteFolderSyncMetadataForUser(UserSyncState uss)
        {
            File.Delete(UserFile(uss.UserId));
        }

        public void DeleteUploadTokenForUser(UserSyncState uss)
        {
            File.Delete(Path.Combine(UploadTokenDirectory, uss.UserId + ".txt"));
        }

        private string UserFile(int userId)
        {
            return Path.Combine(MetadataDirectory, userId + ".json");
        }
    }
}

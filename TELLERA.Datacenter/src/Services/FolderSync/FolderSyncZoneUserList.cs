/*
 * Reads the list of folder-sync users for a zone. Each user carries a primary email, an id and the
 * number of retention days.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TELLERA.Datacenter.Services.FolderSync
{
    public class TELLERAFolderSyncUser
    {
        public string PrimaryEmail;
        public int UserId;
        public int RetentionDays;

        public override string ToString()
        {
            return (PrimaryEmail + ", UserId: " + UserId + ", RetentionDays: " + RetentionDays);
        }
    }

    public class FolderSyncZoneUserList
    {
        public List<TELLERAFolderSyncUser> UserList { get; set; }
    }

    public class FolderSyncZoneUserListResponse
    {
        public FolderSyncZoneUserList FolderSyncZoneUserList { get; set; }

        /// <summary>
        /// Expects {"FolderSyncZoneUserList":{"UserList":[...]}} and returns only the inner list,
        /// so both wrapper objects must be present.
        /// </summary>
        public static List<TELLERAFolderSyncUser> FromJson(string jsonResponse)
        {
            var folderSyncZoneUserList = (FolderSyncZoneUserListResponse)JsonConvert.DeserializeObject(jsonResponse, typeof(FolderSyncZoneUserListResponse));
            return (folderSyncZoneUserList.FolderSyncZoneUserList.UserList);
        }
    }
}

/*
 * Describes the folder-sync-state response: a root holding a list of per-user entries, each with a
 * last successful FHS state and its date plus one sync state per folder. The explicit JsonProperty
 * names map the response's lower-camel keys onto these properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace TELLERA.Datacenter.Services.FolderSync
{
    public class TELLERAFolderSyncStates
    {
        [JsonProperty("userId")]
        public int UserId { get; set; }

        [JsonProperty("lastSuccessfulFHSState")]
        public string LastSuccessfulFHSState { get; set; }

        [JsonProperty("lastSuccessfulFHSStateDate")]
        public string LastSuccessfulFHSStateDate { get; set; }

        /// <summary>
        /// The JSON key is the singular "folderSyncState", but it carries an array of per-folder
        /// states.
        /// </summary>
        [JsonProperty("folderSyncState")]
        public IList<FolderSyncStateResponse> FolderSyncStates { get; set; }
    }

    public class FolderSyncStateResponse
    {
        [JsonProperty("folderId")]
        public string FolderId { get; set; }

        [JsonProperty("syncState")]
        public string SyncState { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
    }

    public class FolderSyncStateResponseList
    {
        [JsonProperty("responses")]
        public List<TELLERAFolderSyncStates> UsersFolderSyncStates { get; set; }
    }

    public class FolderSyncStateResponseRoot
    {
        [JsonProperty("FolderSyncStateResponseList")]
        public FolderSyncStateResponseList SyncStateResponseList { get; set; }

        /// <summary>
        /// Expects {"FolderSyncStateResponseList":{"responses":[...]}} and returns only the
        /// per-user entries, so it requires both wrapper objects in the JSON.
        /// </summary>
        public static List<TELLERAFolderSyncStates> FromJson(string jsonResponse)
        {
            var folderSyncStateResponseRoot = (FolderSyncStateResponseRoot) JsonConvert.DeserializeObject(jsonResponse, typeof (FolderSyncStateResponseRoot));
            return (folderSyncStateResponseRoot.SyncStateResponseList.UsersFolderSyncStates);
        }
    }
}

/*
 * Builds the request body for folder sync states. It lists the folder ids wanted for each user and
 * serializes them through a private root object. One user 7 asking for folder "a" gives
 * {"FolderSyncStateRequestList":{"requests":[{"userId":7,"folderIds":["a"]}]}}.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TELLERA.Datacenter.Services.FolderSync
{
    public class FolderSyncStateRequestList
    {
        [JsonProperty("requests")]
        public List<FolderSyncStateRequest> RequestList { get; set; }

        /// <summary>
        /// Starts with an empty list, so requests can be added without a null check and an unfilled
        /// instance serializes an empty array.
        /// </summary>
        public FolderSyncStateRequestList()
        {
            RequestList = new List<FolderSyncStateRequest>();
        }

        public string ToJsonString()
        {
            var folderStatesRootObject = new FolderStatesRootObject { FolderSyncStateRequestList = this };
            return JsonConvert.SerializeObject(folderStatesRootObject);
        }

        #region Nested type: FolderStatesRootObject

        private class FolderStatesRootObject
        {
            public FolderSyncStateRequestList FolderSyncStateRequestList;
        }

        #endregion
    }

    public class FolderSyncStateRequest
    {
        public FolderSyncStateRequest()
        {
            FolderIds = new List<string>();
        }

        [JsonProperty("userId")]
        public int UserId { get; set; }

        [JsonProperty("folderIds")]
        public IList<string> FolderIds { get; set; }
    }
}

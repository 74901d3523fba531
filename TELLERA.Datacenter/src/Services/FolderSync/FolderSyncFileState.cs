/*
 * Defines the JSON shapes used to query sync-file states. It also maps each file's free-text state
 * to FolderSyncFileStateStatus. Requests are built by FolderSyncFileStatusByTokenList and
 * FolderSyncFileStatesByUserList, each nesting itself in a private root object before serializing.
 * Responses are read by the static FromJson methods, which deserialize into a wrapper and return
 * only the inner list or map. Each reader requires both the outer and the inner object to be
 * present in the JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TELLERA.Datacenter.Services.FolderSync
{
    public class TELLERASyncFileState
    {
        public string FileName;
        public int CustomerId;
        public int UserId;
        public string State;
        public string ReceivedDate;
        public string FinishedDate;
        public string RootFolderId; 
        public int ProcessingTime;
        public int SequenceId;
        public string Token;
        public int FHSSuccesses;
        public int FHSFailures;
        public int FISSuccesses;
        public int FISFailures;

        /// <summary>
        /// Computed from State on every read, so it always follows the current text of State.
        /// </summary>
        public FolderSyncFileStateStatus StateEnum
        {
            get
            {
                return (GetFileStateStatus(this));
            }
        }

        /// <summary>
        /// Matching ignores case and surrounding spaces, so " Finished " maps to Finished. A null
        /// file state, an empty State, or any text not listed maps to Unknown.
        /// </summary>
        public static FolderSyncFileStateStatus GetFileStateStatus(TELLERASyncFileState fileState)
        {
            var status = FolderSyncFileStateStatus.Unknown;
            if (fileState == null || string.IsNullOrEmpty(fileState.State))
            {
                return (status);
            }

            switch (fileState.State.ToLower().Trim())
            {
                case "error":
                    status = FolderSyncFileStateStatus.Error;
                    break;
                case "received":
                    status = FolderSyncFileStateStatus.Received;
                    break;
                case "inprocess":
                    status = FolderSyncFileStateStatus.InProcess;
                    break;
                case "finished":
                    status = FolderSyncFileStateStatus.Finished;
                    break;
                case "unknown":
                    status = FolderSyncFileStateStatus.Unknown;
                    break;
            }

            return (status);
        }

        /// <summary>
        /// Concatenation prints null string fields as empty text, so it can be logged for partly
        /// filled states.
        /// </summary>
        public override string ToString()
        {
            return ("UserId: " + UserId
                + ", Token: " + Token
                + ", State: " + State
                + ", SequenceId: " + SequenceId
                + ", FileName: " + FileName
                + ", ReceivedDate: " + ReceivedDate
                + ", CustomerId: " + CustomerId
                + ", FHSSuccesses: " + FHSSuccesses
                + ", FHSFailures: " + FHSFailures
                + ", FISSuccesses: " + FISSuccesses
                + ", FISFailures: " + FISFailures
                + ", FinishedDate: " + FinishedDate
                + ", RootFolderId: " + RootFolderId
                + ", ProcessingTime: " + ProcessingTime);
        }
    }

    public class SyncFileStateByTokenList
    {
        /// <summary>
        /// Filled by FolderSyncFileStatesByTokenResponse.FromJson from the SyncFiles array of the
        /// response.
        /// </summary>
        public List<TELLERASyncFileState> SyncFiles { get; set; }
    }

    public class FolderSyncFileStatesByTokenResponse
    {
        public SyncFileStateByTokenList SyncFileList { get; set; }

        /// <summary>
        /// Expects JSON shaped as {"SyncFileList":{"SyncFiles":[...]}} and returns the array as a
        /// list, leaving the outer wrapper behind.
        /// </summary>
        public static List<TELLERASyncFileState> FromJson(string jsonResponse)
        {
            var folderSyncFileStatesByTokenResponse = (FolderSyncFileStatesByTokenResponse)JsonConvert.DeserializeObject(jsonResponse, typeof(FolderSyncFileStatesByTokenResponse));
            return (folderSyncFileStatesByTokenResponse.SyncFileList.SyncFiles);
        }
    }

    /// <summary>
    /// The Title does not rename anything in the output, and OptIn limits the JSON to Tokens.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn, Title = "Tokens")]
    public class FolderSyncFileStatusByTokenList
    {
        public FolderSyncFileStatusByTokenList()
        {
            Tokens = new List<string>();
        }

        [JsonProperty]
        public IList<string> Tokens { get; set; }

        public string ToJsonString()
        {
            // Produces {"TokenList":{"Tokens":["a","b"]}} for tokens "a" and "b". The name of the
            // private root's field becomes the outer property.
            var tokenListRootObject = new FolderSyncFileStatusByTokenListRootObject { TokenList = this };
            return JsonConvert.SerializeObject(tokenListRootObject);
        }

        #region Nested type: FolderSyncFileStatusByTokenListRootObject

        private class FolderSyncFileStatusByTokenListRootObject
        {
            public FolderSyncFileStatusByTokenList TokenList;
        }

        #endregion
    }

    public class SyncFileStateByUserList
    {
        /// <summary>
        /// The keys are whatever property names appear in the response's SyncFiles object, as
        /// strings.
        /// </summary>
        public Dictionary<string, TELLERASyncFileState> SyncFiles { get; set; }
    }

    public class FolderSyncFileStatesByUserResponse
    {
        public SyncFileStateByUserList SyncFileMap { get; set; }

        /// <summary>
        /// Expects {"SyncFileMap":{"SyncFiles":{...}}} and returns the inner object as a dictionary
        /// from each key to its file state.
        /// </summary>
        public static Dictionary<string, TELLERASyncFileState> FromJson(string jsonResponse)
        {
            var folderSyncFileStatesByUserResponse = (FolderSyncFileStatesByUserResponse)JsonConvert.DeserializeObject(jsonResponse, typeof(FolderSyncFileStatesByUserResponse));
            return (folderSyncFileStatesByUserResponse.SyncFileMap.SyncFiles);
        }
    }

    [JsonObject(MemberSerialization.OptIn, Title = "UserIds")]
    public class FolderSyncFileStatesByUserList
    {
        /// <summary>
        /// Marked for JSON, so CustomerId is written beside UserIds even though it is a field.
        /// </summary>
        [JsonProperty]
        public int CustomerId;
        public FolderSyncFileStatesByUserList()
        {
            UserIds = new List<int>();
        }

        [JsonProperty]
        public IList<int> UserIds { get; set; }

        public string ToJsonString()
        {
            // For customer 5 and users 1 and 2, produces an object like
            // {"UserIdList":{"CustomerId":5,"UserIds":[1,2]}}.
            var userIdListRootObject = new FolderSyncFileStatesByUserListRootObject { UserIdList = this };
            return JsonConvert.SerializeObject(userIdListRootObject);
        }

        #region Nested type: FolderSyncFileStatesByUserListRootObject

        private class FolderSyncFileStatesByUserListRootObject
        {
            public FolderSyncFileStatesByUserList UserIdList;
        }

        #endregion
    }
}

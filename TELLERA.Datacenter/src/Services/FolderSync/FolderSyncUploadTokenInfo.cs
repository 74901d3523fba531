/*
 * Reads the upload-file response and returns its token entries, each naming a user, a file and its
 * token. Deserializes {"UploadSyncFileResponse":{"ResponseTokens":[...]}} and hands back the inner
 * list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TELLERA.Datacenter.Services.FolderSync
{
    [Serializable]
    public class TELLERAUploadTokenInfo
    {
        public int UserId;
        public string FileName;
        public string Token;
        public DateTime UpdatedDateTime;

        public override string ToString()
        {
            return ("TokenInfo - UserId: " + UserId + ", Token: " + Token + ", Filename: " + FileName + ", UpdatedDateTime: " + UpdatedDateTime);
        }
    }

    public class UploadSyncFileResponse
    {
        public List<TELLERAUploadTokenInfo> ResponseTokens { get; set; }
    }

    public class FolderSyncUploadResponse
    {
        public UploadSyncFileResponse UploadSyncFileResponse { get; set; }

        public static List<TELLERAUploadTokenInfo> FromJson(string jsonResponse)
        {
            var folderSyncUploadResponse = (FolderSyncUploadResponse)JsonConvert.DeserializeObject(jsonResponse, typeof(FolderSyncUploadResponse));

            List<TELLERAUploadTokenInfo> uploadTokenInfo = folderSyncUploadResponse.UploadSyncFileResponse.ResponseTokens;
            // A response without ResponseTokens returns null rather than an empty list.
            if (uploadTokenInfo != null)
            {
                foreach (var tokenInfo in uploadTokenInfo)
                {
                    // Every entry gets the current UTC time at parse time, replacing any
                    // UpdatedDateTime value read from the JSON.
                    tokenInfo.UpdatedDateTime = DateTime.UtcNow;
                }
            }

            return (uploadTokenInfo);
        }
    }
}

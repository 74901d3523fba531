/*
 * Collects one user's item changes per folder and writes them out as JSON for the folder-sync base
 * class. AddFolderItemsChanges merges batches that share a folder id into one entry in a private
 * dictionary and adds each batch's size to TotalItemsCount. The base-class hooks read that same
 * state. CheckBeforeStoring rejects a payload with no folders, GetFileName builds a name pattern
 * from the user id, SerializeToJSON wraps the payload in RootObject, and ResetPayload clears both
 * the folders and the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Newtonsoft.Json;

namespace TELLERA.Datacenter.Services.FolderSync
{
    /// <summary>
    /// OptIn means only the [JsonProperty] members are written, so the private dictionary and
    /// TotalItemsCount stay out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn, Title = "FolderItemsSync")]
    public class FolderItemsSyncPayload : FolderSyncPayloadBase
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(FolderItemsSyncPayload));
        
        public FolderItemsSyncPayload()
        {
            FolderDictionary = new Dictionary<string, FolderItemsSyncChange>();
        }

        [JsonProperty]
        public int CustomerId { get; set; }

        [JsonProperty]
        public int UserId { get; set; }

        [JsonProperty]
        public string PrimarySmtpEmailAddress { get; set; }

        [JsonProperty]
        public List<FolderItemsSyncChange> FolderChangeList
        {
            // Builds a new list from the dictionary values on every read, so changes to the
            // returned list never reach the payload.
            get { return FolderDictionary.Values.ToList(); }
        }

        private Dictionary<string, FolderItemsSyncChange> FolderDictionary { get; set; }

        #region FolderSyncPayloadBase members

        protected override bool CheckBeforeStoring()
        {
            if (FolderChangeList == null)
            {
                logger.Warn("FolderList is null, there is nothing to store, thus exit");
                return (false);
            }
            // A payload with folder entries always has at least one item change, because
            // AddFolderItemsChanges never stores an empty batch.
            if (FolderChangeList.Count <= 0)
            {
                logger.Warn("For user: " + PrimarySmtpEmailAddress + ", FolderChangeList is empty, there is nothing to store, thus exit");
                return (false);
            }

            return (true);
        }

        protected override string GetFileName()
        {
            // The doubled braces give a literal {0} in the result, so for UserId 42 this returns
            // "42_fis_{0}" followed by _jsonExt, a pattern for a later string.Format to fill in.
            return (string.Format("{0}_fis_{{0}}" + _jsonExt, UserId));
        }

        protected override void SerializeToJSON(JsonSerializer serializer, JsonWriter writer)
        {
            var rootObject = new RootObject { FolderItemsSync = this };
            serializer.Serialize(writer, rootObject);
        }

        protected override void ResetPayload()
        {
            FolderDictionary = new Dictionary<string, FolderItemsSyncChange>();
            // The count is reset together with the dictionary so that it keeps matching the
            // folders currently held.
            TotalItemsCount = 0;
        }

        #endregion

        #region AddFolderChanges

        public void AddFolderItemsChanges(FolderItemsSyncChange items)
        {
            // An empty batch creates no folder entry and leaves the count unchanged.
            if (items.ItemChangeList.Count <= 0)
            {
                return;
            }

            FolderItemsSyncChange folderChanges;
            // For a folder already present, the later batch's MoreChangesAvailable and SyncState
            // replace the stored ones and its changes are appended. Batches of 3 and then 2 for
            // one folder give a single entry with 5 changes and the second batch's sync state.
            if (FolderDictionary.TryGetValue(items.FolderId, out folderChanges))
            {
                folderChanges.MoreChangesAvailable = items.MoreChangesAvailable;
                folderChanges.SyncState = items.SyncState;
                folderChanges.ItemChangeList.AddRange(items.ItemChangeList);
                FolderDictionary[items.FolderId] = folderChanges;
            }
            else
            {
                // The first batch for a folder is stored as the caller's own object, so later
                // merges append to that object's ItemChangeList.
                FolderDictionary.Add(items.FolderId, items);
            }

            TotalItemsCount += items.ItemChangeList.Count;
        }

        #endregion

        public int TotalItemsCount { get; private set; }

        #region Nested type: RootObject

        /// <summary>
        /// Wrapping the payload puts it under a top-level "FolderItemsSync" property in the JSON.
        /// </summary>
        internal class RootObject
        {
            public FolderItemsSyncPayload FolderItemsSync;
        }

        #endregion
    }
}

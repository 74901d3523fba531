using System;
using System.Collections.Concurrent;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Datacenter.Services.FolderSync;

namespace TELLERA.FolderSync.Core
{
    /// <summary>
    /// What folder sync keeps of one user between runs: the hierarchy sync state, the folders
    /// enabled for items sync with their sync states, the EWS address and the sequence id of the
    /// last payload. Kept by FolderSyncMetadata.
    /// </summary>
    public class UserSyncState
    {
        public int UserId;
        public string PrimarySmtpEmailAddress;
        public int SequenceId;
        public Uri AutodiscoverUri;
        public ExchangeVersion ExchangeVersion;
        public string FolderHierarchySyncState;
        public string FolderHierarchyLastSyncDateTime;
        public string MsgFolderRootFolderId;
        public string StoreEntryId;
        public ConcurrentDictionary<string, FolderSyncState> Folders = new ConcurrentDictionary<string, FolderSyncState>();

        /// <summary>Items received before this are not synced (the user's retention days; none when 0).</summary>
        [Newtonsoft.Json.JsonIgnore]
        public DateTime OldestRetention;

        /// <summary>
        /// The kept state of the user (a new one when none is kept), its retention and its sequence
        /// id brought up to the datacenter's. A full reset drops the kept hierarchy and folder states;
        /// when the datacenter asks for the folders in error only, the items of those folders are
        /// synced again from the start.
        /// </summary>
        public static UserSyncState GetUserSyncState(IFolderSyncWebService fsws, TELLERAUserToSync uts, FolderSyncMetadata fsm)
        {
            TELLERAFolderSyncUser user = uts.FolderSyncUser;
            UserSyncState uss = fsm.LoadUserSyncState(user.UserId) ?? new UserSyncState { UserId = user.UserId };
            uss.PrimarySmtpEmailAddress = user.PrimaryEmail;
            uss.OldestRetention = user.RetentionDays > 0 ? DateTime.Now.AddDays(-user.RetentionDays) : DateTime.MinValue;
            uss.SequenceId = Math.Max(uss.SequenceId, uts.SequenceIdFromDatacenter);
            if (uts.FolderSyncDataResetMode == FolderSyncDataResetMode.ResetFolderSyncDataFully)
            {
                uss.ResetFolderSyncData(uss.SequenceId);
            }
            else if (uts.FolderSyncDataResetMode == FolderSyncDataResetMode.ResetFolderSyncDataErrorOnly)
            {
                TELLERAFolderSyncStates inError = fsws.GetUserFolderSyncStates(user.UserId, user.PrimaryEmail, true);
                foreach (FolderSyncStateResponse folder in inError.FolderSyncStates ?? new FolderSyncStateResponse[0])
                {
                    FolderSyncState fss;
                    if (folder.FolderId != null && uss.Folders.TryGetValue(folder.FolderId, out fss))
                    {
                        fss.SyncState = null;
                        fss.LastSyncDateTime = string.Empty;
                    }
                }
            }
            return uss;
        }

        /// <summary>Drops the hierarchy and folder states, so the next sync is a full one; the sequence id stays.</summary>
        public void ResetFolderSyncData(int sequenceId)
        {
            SequenceId = sequenceId;
            FolderHierarchySyncState = null;
            FolderHierarchyLastSyncDateTime = null;
            Folders = new ConcurrentDictionary<string, FolderSyncState>();
        }

        public override string ToString()
        {
            return PrimarySmtpEmailAddress + ", UserId: " + UserId;
        }
    }
}

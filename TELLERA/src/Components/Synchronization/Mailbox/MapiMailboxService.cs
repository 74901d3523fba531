using System.Collections.Generic;

using TELLERA.Components.Utils;

namespace TELLERA.Components.Synchronization.Mailbox
{
    /// <summary>
    /// Services for MAPI mailbox folders and stubbed messages.
    /// </summary>
    public interface IMapiMailboxService
    {
        /// <summary>
        /// Compare entry IDs through this method, not by string equality; two different entry ID
        /// strings can name the same MAPI object.
        /// </summary>
        bool CompareEntryIds(string entryId1, string entryId2);
        List<MapiFolderInfo> GetMessageFolders(ICollection<FolderType> excludedFolderTypes);
        /// <summary>
        /// Returns identities only; GetStubbedMessages returns full items for a given user.
        /// </summary>
        IEnumerable<TelleraMessageIdentity> GetStubbedStorageIds(MapiFolderInfo folderInfo);
        IEnumerable<TELLERA.Components.Synchronization.MailScan.StubbableMessageItem> GetStubbedMessages(TELLERA.Components.Synchronization.MailScan.MailScanUser user, MapiFolderInfo folderInfo);
    }
}

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Classifications of MAPI users we can logon with. 
    /// </summary>
    public enum MAPIType
    {
        /// <summary>
        /// Indicates a registry key is not initialize for an instance of a MAPI user configuration. 
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// This profile type is for Exchange mailbox logon.
        /// </summary>
        ExchangeMAPI = 1,

        /// <summary>
        /// This profile type is for Outlook user mailbox logon.
        /// </summary>
        OutlookMAPI = 2,
    }
}

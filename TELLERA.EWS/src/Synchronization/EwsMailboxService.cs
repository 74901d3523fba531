/*
 * Serves a mailbox's message folders and stubbed messages to synchronization through the
 * IMapiMailboxService contract. Folder listing is delegated to a lookup helper built with this
 * class's entry-id comparison. Stub queries wrap the folder's entry id with
 * Folder.CreateUniqueIdFolder, resolve it through the shared folder helper, and query the
 * resulting mail folder.
 */
using System.Collections.Generic;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.MailScan;
using System;

namespace TELLERA.EWS.Synchronization
{
    public class EwsMailboxService : IMapiMailboxService
    {
        private MessageFoldersLookupHelper _messageFoldersLookupHelper;
        private readonly IFolderHelper _folderHelper;

        public EwsMailboxService(IFolderHelper folderHelper)
        {
            _folderHelper = folderHelper;
            // The helper receives CompareEntryIds as a delegate, so its folder matching inherits
            // that method's exception for ids outside the supported form.
            _messageFoldersLookupHelper = new MessageFoldersLookupHelper(CompareEntryIds, _folderHelper);
        }

        public bool CompareEntryIds(string entryId1, string entryId2)
        {
            // Both ids must begin with eight '0' characters, and then they are compared
            // case-sensitively: "00000000AB" matches "00000000AB" but not "00000000ab". An id
            // shorter than eight characters makes Substring throw.
            if (entryId1.Substring(0, 8).Equals("00000000") && entryId2.Substring(0, 8).Equals("00000000"))
            {
                return entryId1.Equals(entryId2);
            }

            throw new NotImplementedException("Comparison of short-term EntryIds is unsupported");
        }

        public List<MapiFolderInfo> GetMessageFolders(ICollection<FolderType> excludedFolderTypes)
        {
            return _messageFoldersLookupHelper.GetMessageFolders(excludedFolderTypes);
        }

        public IEnumerable<TelleraMessageIdentity> GetStubbedStorageIds(MapiFolderInfo folderInfo)
        {
            // The folder is resolved again on every call; nothing is cached between calls.
            var currentFolder = MailFolder.GetMailFolder(Folder.CreateUniqueIdFolder(folderInfo.EntryId), _folderHelper);
            return currentFolder.GetStubbedMessageIds();
        }

        public IEnumerable<StubbableMessageItem> GetStubbedMessages(MailScanUser user, MapiFolderInfo folderInfo)
        {
            var currentFolder = MailFolder.GetMailFolder(Folder.CreateUniqueIdFolder(folderInfo.EntryId), _folderHelper);
            return currentFolder.GetStubbedMessages(user);
        }
    }
}

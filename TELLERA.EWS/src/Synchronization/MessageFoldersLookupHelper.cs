/*
 * Walks a mailbox's folder tree below the message root and returns a flat list of message folders,
 * each with its name, entry ID, backslash-separated path and folder type. The special-folder entry
 * IDs are fetched once, in the constructor. During the walk, each folder's entry ID is compared
 * with them through the caller's comparison delegate, which classifies the folder as Trash,
 * Drafts, Inbox, Outbox, Sent Items or a generic folder. Child folders are requested with a
 * property set built from a static table of three extended properties, so their display name,
 * entry ID and container class are already loaded when read.
 */
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Synchronization.Mailbox;
using System.Collections.Generic;
using System;
using System.Linq;
using Folder = Microsoft.Exchange.WebServices.Data.Folder;
using MailboxFolder = TELLERA.Components.Synchronization.Mailbox.Folder;

namespace TELLERA.EWS.Synchronization
{
    public class MessageFoldersLookupHelper
    {
        private const string NOTE_FOLDER_CLASS = "IPF.Note";

        /// <summary>
        /// Filled in the static constructor with one entry per FolderLoadedProperties value. Its
        /// values also form the property set requested for every child folder.
        /// </summary>
        public static readonly Dictionary<FolderLoadedProperties, ExtendedPropertyDefinition>
                                                FolderProperties = new Dictionary<FolderLoadedProperties,
                                                                ExtendedPropertyDefinition>();

        private readonly MapiSpecialFolders _specialFolders;
        private readonly Func<string, string, bool> _compareEntryId;
        private readonly IFolderHelper _folderHelper;

        /// <summary>
        /// The member names double as keys into ExtendedProperties.NamedDictionary. Adding or
        /// renaming a member therefore needs a matching key there, or the static constructor fails
        /// with a missing key.
        /// </summary>
        public enum FolderLoadedProperties
        {
            PR_ENTRYID,
            PR_DISPLAY_NAME,
            PR_CONTAINER_CLASS
        }

        static MessageFoldersLookupHelper()
        {
            foreach (var property in Enum.GetValues(typeof(FolderLoadedProperties)).Cast<FolderLoadedProperties>())
            {
                FolderProperties.Add(property, ExtendedProperties.NamedDictionary[property.ToString()]);
            }
        }

        /// <summary>
        /// Creating the helper binds the special folders at once through folderHelper.
        /// compareEntryId decides whether two entry ID strings name the same folder.
        /// </summary>
        public MessageFoldersLookupHelper(Func<string, string, bool> compareEntryId, IFolderHelper folderHelper)
        {
            _specialFolders = new MapiSpecialFolders(folderHelper);
            _compareEntryId = compareEntryId;
            _folderHelper = folderHelper;
        }

        private static object GetProperty(Folder folder, FolderLoadedProperties property)
        {
            return folder.TryGetLoadedProperty(FolderProperties[property]);
        }

        public List<MapiFolderInfo> GetMessageFolders(ICollection<FolderType> excludedFolderTypes)
        {
            var messageFolders = new List<MapiFolderInfo>();

            // The root is bound without extra properties, and only its Id is used to list its
            // children. The root itself is never added to the result, and a null bind yields an
            // empty list.
            var ipmSubtreeFolder = _folderHelper.BindToWellKnownFolder(WellKnownFolderName.MsgFolderRoot);
            if (ipmSubtreeFolder != null)
            {
                var childrenFolders = GetFoldersChildren(ipmSubtreeFolder);

                GetMessageFolders(childrenFolders, messageFolders, excludedFolderTypes);
            }

            return messageFolders;
        }

        private IEnumerable<Folder> GetFoldersChildren(Folder parentFolder)
        {
            return _folderHelper.FindAllFolders(parentFolder.Id, new PropertySet(FolderProperties.Values), null);
        }

        /// <summary>
        /// The walk is depth-first and pre-order: each kept folder is added before its descendants.
        /// A folder that is not a message folder, or whose type is excluded, is skipped together
        /// with its whole subtree, so excluding a type also hides every folder nested inside it.
        /// </summary>
        private void GetMessageFolders(IEnumerable<Folder> folders, IList<MapiFolderInfo> messageFolders,
                                                ICollection<FolderType> excludedFolderTypes, string basePath = "")
        {
            foreach (var folder in folders)
            {
                if (IsMessageFolder(folder))
                {
                    var internalFolder = GetInternalFolder(folder);
                    if (!excludedFolderTypes.Contains(internalFolder.FolderType))
                    {
                        // Example: a root child named "Inbox" gets "\Inbox", and its child "Work"
                        // gets "\Inbox\Work". A null display name leaves the path ending in a
                        // backslash.
                        var path = basePath + "\\" + GetProperty(folder, FolderLoadedProperties.PR_DISPLAY_NAME);
                        var folderInfo = CreateMapiFolderInfo(folder, internalFolder, path);
                        messageFolders.Add(folderInfo);

                        var childrenFolders = GetFoldersChildren(folder);
                        GetMessageFolders(childrenFolders, messageFolders, excludedFolderTypes, path);
                    }
                }
            }
        }

        private MapiFolderInfo CreateMapiFolderInfo(Folder folder, MailboxFolder internalFolder, string path)
        {
            // A missing display name becomes an empty name here, even though the path keeps only
            // the trailing backslash.
            var name = GetProperty(folder, FolderLoadedProperties.PR_DISPLAY_NAME) as string ?? string.Empty;
            var id = ConvertHelper.ByteArrayToString((byte[])
                               GetProperty(folder, FolderLoadedProperties.PR_ENTRYID));

            return new MapiFolderInfo(name, id, path, internalFolder.FolderType);
        }

        private MailboxFolder GetInternalFolder(Folder folder)
        {
            var folderEntryId = ConvertHelper.ByteArrayToString(
                                    GetProperty(folder, FolderLoadedProperties.PR_ENTRYID) as byte[]);

            // The checks run in a fixed order and the first match wins. A folder matching none of
            // the five becomes a generic folder keyed by its own entry ID string.
            if (_compareEntryId(folderEntryId, _specialFolders.DeletedItemsEntryId))
            {
                return MailboxFolder.Trash;
            }

            if (_compareEntryId(folderEntryId, _specialFolders.DraftsEntryId))
            {
                return MailboxFolder.Drafts;
            }

            if (_compareEntryId(folderEntryId, _specialFolders.InboxEntryId))
            {
                return MailboxFolder.Inbox;
            }

            if (_compareEntryId(folderEntryId, _specialFolders.OutboxEntryId))
            {
                return MailboxFolder.Outbox;
            }

            if (_compareEntryId(folderEntryId, _specialFolders.SentItemsEntryId))
            {
                return MailboxFolder.SentItems;
            }

            return MailboxFolder.CreateUniqueIdFolder(folderEntryId);
        }

        private static string GetContainerClass(Folder folder)
        {
            return GetProperty(folder, FolderLoadedProperties.PR_CONTAINER_CLASS)
                                    as string;
        }

        /// <summary>
        /// A folder with no container class counts as a message folder. Otherwise the class must
        /// equal "IPF.Note", ignoring case under the current culture. So "ipf.note" passes, while
        /// "IPF.Appointment" or "IPF.Note.X" is rejected.
        /// </summary>
        private bool IsMessageFolder(Folder folder)
        {
            var containerClass = GetContainerClass(folder);

            return containerClass == null ||
                                string.Compare(containerClass, NOTE_FOLDER_CLASS,
                                                    StringComparison.CurrentCultureIgnoreCase) == 0;
        }
    }
}

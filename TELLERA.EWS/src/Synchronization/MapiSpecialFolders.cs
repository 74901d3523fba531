/*
 * Looks up, once at construction, the MAPI entry IDs of a mailbox's message root and five standard
 * folders: Sent Items, Deleted Items, Outbox, Drafts and Inbox. It binds each folder through the
 * given IFolderHelper, requesting only PR_ENTRYID, and turns the raw entry ID bytes into a string
 * with ConvertHelper.ByteArrayToString. The results are exposed as read-only properties, so
 * callers can recognize these folders by comparing entry IDs.
 */
using Microsoft.Exchange.WebServices.Data;
using log4net;

namespace TELLERA.EWS.Synchronization
{
    class MapiSpecialFolders
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(MapiSpecialFolders));

        /// <summary>
        /// Each property holds the string form of one folder's PR_ENTRYID. It keeps its default
        /// null if the constructor stopped before reaching that folder.
        /// </summary>
        public string IpmSubTreeEntryId { get; private set; }
        public string InboxEntryId { get; private set; }
        public string SentItemsEntryId { get; private set; }
        public string DeletedItemsEntryId { get; private set; }
        public string OutboxEntryId { get; private set; }
        public string DraftsEntryId { get; private set; }

        /// <summary>
        /// Every bind asks for a property set containing only PR_ENTRYID, which is what lets
        /// TryGetLoadedProperty read it straight afterwards. Each folder is bound in a separate
        /// call through folderHelper, in the order written.
        /// </summary>
        public MapiSpecialFolders(IFolderHelper folderHelper)
        {
            try
            {
                var ipmSubTreeFolder = folderHelper.BindToWellKnownFolder(
                                                WellKnownFolderName.MsgFolderRoot,
                                                new PropertySet(ExtendedProperties.PR_ENTRYID));
                IpmSubTreeEntryId = ConvertHelper.ByteArrayToString(
                        (byte[])ipmSubTreeFolder.TryGetLoadedProperty(
                                                    ExtendedProperties.PR_ENTRYID));

                var sentItems = folderHelper.BindToWellKnownFolder(
                                                WellKnownFolderName.SentItems,
                                                new PropertySet(ExtendedProperties.PR_ENTRYID));
                SentItemsEntryId = ConvertHelper.ByteArrayToString(
                        (byte[])sentItems.TryGetLoadedProperty(
                                                    ExtendedProperties.PR_ENTRYID));

                var deletedItems = folderHelper.BindToWellKnownFolder(
                                                WellKnownFolderName.DeletedItems,
                                                new PropertySet(ExtendedProperties.PR_ENTRYID));
                DeletedItemsEntryId = ConvertHelper.ByteArrayToString(
                        (byte[])deletedItems.TryGetLoadedProperty(
                                                    ExtendedProperties.PR_ENTRYID));

                var outbox = folderHelper.BindToWellKnownFolder(
                                                WellKnownFolderName.Outbox,
                                                new PropertySet(ExtendedProperties.PR_ENTRYID));
                OutboxEntryId = ConvertHelper.ByteArrayToString(
                        (byte[])outbox.TryGetLoadedProperty(
                                                    ExtendedProperties.PR_ENTRYID));
            
                var drafts = folderHelper.BindToWellKnownFolder(
                                                WellKnownFolderName.Drafts,
                                                new PropertySet(ExtendedProperties.PR_ENTRYID));
                DraftsEntryId = ConvertHelper.ByteArrayToString(
                        (byte[])drafts.TryGetLoadedProperty(
                                                    ExtendedProperties.PR_ENTRYID));

                var inbox = folderHelper.BindToWellKnownFolder(
                                                WellKnownFolderName.Inbox,
                                                new PropertySet(ExtendedProperties.PR_ENTRYID));
                InboxEntryId = ConvertHelper.ByteArrayToString(
                        (byte[])inbox.TryGetLoadedProperty(
                                                    ExtendedProperties.PR_ENTRYID));

            }
            catch (System.Exception ex)
            {
                // One try block covers all six binds, so the first failure stops the rest. For
                // example, a failure at the Outbox bind leaves OutboxEntryId, DraftsEntryId and
                // InboxEntryId null, while the three IDs read before it keep their values. The
                // exception is only logged and never rethrown, so construction still succeeds.
                _logger.Warn("Failed to retrieve entry ID.", ex);
            }
        }
    }
}

/*
 * Reads personal distribution lists (contact groups) from the mailbox's Contacts folder and its
 * subfolders through an injected folder helper. Both public methods first bind to the well-known
 * Contacts folder, then pass its id and the same search filter to the helper: one asks for a
 * count, the other for the items. Each returned item is loaded with a fixed property set and
 * mapped into a DistributionList. Its members come from two binary member properties that are
 * parsed together.
 */
using System.Collections;
using System.Linq;
using TELLERA.Components.Synchronization.Directory;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Class that manages sync session for personal distribution lists.
    /// </summary>
    public class EWSPDLSyncSession
    {
        private readonly IFolderHelper _folderHelper;

        /// <summary>
        /// Create new instance of class <see cref="EWSPDLSyncSession"/>.
        /// </summary>
        /// <param name="folderHelper">helper for managing folders and items.</param>
        public EWSPDLSyncSession(IFolderHelper folderHelper)
        {
            _folderHelper = folderHelper;
        }

        /// <summary>
        /// Get count of personal distributions lists recursively in the Contacts folder.
        /// </summary>
        /// <returns>Count of all personal distributions lists.</returns>
        public int GetCountOfPersonalDistributionLists()
        {
            // The root folder is bound again on every call rather than cached, so the count
            // reflects the folder as it is now.
            var rootFolder = _folderHelper.BindToWellKnownFolder(WellKnownFolderName.Contacts);
            return _folderHelper.RecursiveGetFolderItemsCount(rootFolder.Id, SearchFilters.PersonalDistributionLists);
        }

        /// <summary>
        /// Get all personal distribution recursively in the Contacts folder.
        /// </summary>
        /// <returns>List of <see cref="DistributionList"/></returns>
        public IList GetAllPersonalDistributionLists()
        {
            var rootFolder = _folderHelper.BindToWellKnownFolder(WellKnownFolderName.Contacts);
            // ToList forces the lazy Select. Each conversion issues its own Load, so fetching all
            // lists costs one extra request per group.
            return _folderHelper.RecursiveGetFolderItems<ContactGroup>(rootFolder.Id, SearchFilters.PersonalDistributionLists).Select(ConvertToDistributionList).ToList();
        }

        private DistributionList ConvertToDistributionList(Item item)
        {
            var result = new DistributionList();

            // The reads below depend on these properties being part of this set. Reading a
            // property that is left out here won't return its value.
            item.Load(new PropertySet
                          {
                              ContactGroupSchema.DisplayName,
                              ItemSchema.Body,
                              ItemSchema.DateTimeCreated,
                              ItemSchema.LastModifiedTime,
                              ExtendedProperties.PR_RECORD_KEY,
                              OutlookContactExtendedProps.DISTRIBUTION_LIST_MEMBERS,
                              OutlookContactExtendedProps.DISTRIBUTION_LIST_ONE_OFF_MEMBERS
                          });

            // This cast throws InvalidCastException if the item passed in is not a ContactGroup.
            var group = ((ContactGroup)item);

            result.DisplayName = group.DisplayName;
            result.Description = (string)group.Body;
            result.CreatedTime = group.DateTimeCreated;
            result.LastModifiedTime = @group.LastModifiedTime;
            // The record key bytes, converted to a string, are stored as the list's distinguished
            // name.
            result.DistinguishedName = ConvertHelper.ByteArrayToString(@group.TryGetLoadedProperty<byte[]>(ExtendedProperties.PR_RECORD_KEY, null));

            // These empty defaults mean the parser always receives non-null arrays, even when a
            // group has no member property loaded.
            var emailsMembers = new string[0];
            var emailsOfMembers = (byte[][])group.TryGetLoadedProperty(OutlookContactExtendedProps.DISTRIBUTION_LIST_MEMBERS, null);
            if (emailsOfMembers != null)
            {
                emailsMembers = emailsOfMembers.Select(ConvertHelper.ByteArrayToString).ToArray();
            }

            var oneOffEmailsMembers = new string[0];
            var oneOffEmailsOfMembers = (byte[][])group.TryGetLoadedProperty(OutlookContactExtendedProps.DISTRIBUTION_LIST_ONE_OFF_MEMBERS, null);
            if (oneOffEmailsOfMembers != null)
            {
                oneOffEmailsMembers = oneOffEmailsOfMembers.Select(ConvertHelper.ByteArrayToString).ToArray();
            }

            // Both member lists are passed to the parser together, and the result replaces any
            // members the new list already held.
            result.ReplaceMembers(PDLMembersParser.ParseMembers(emailsMembers, oneOffEmailsMembers));

            return result;
        }
    }
}

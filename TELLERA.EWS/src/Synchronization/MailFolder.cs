/*
 * Wraps one bound Exchange Web Services folder so synchronization code can save messages into it,
 * query its messages and find messages marked by stubbing properties. The static factory turns a
 * folder description into an EWS folder through the IFolderHelper. It may bind a well-known
 * folder, open one by entry id, or open or create one by path. The instance keeps that folder and
 * helper for later calls. Message queries build an EWS search filter, load only a few properties,
 * run the search through the helper and convert each item into an IMailMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Components.Utils;
using log4net;
using Microsoft.Exchange.WebServices.Data;
using Folder = Microsoft.Exchange.WebServices.Data.Folder;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Instances come only from GetMailFolder, because the constructor is private, so every
    /// instance holds an already bound folder.
    /// </summary>
    public class MailFolder : IDisposable
    {
        #region Members

        // Log
        private static readonly ILog logger = LogManager.GetLogger(typeof(MailFolder));

        /// <summary>
        /// Compared against PR_MESSAGE_CLASS: it is required when SearchOnlyStandardMessageClass is
        /// set, and it is excluded in the stubbed-message search.
        /// </summary>
        private const string NOTE_MESSAGE_CLASS = "IPM.Note";

        /// <summary>
        /// Its Id scopes every save and every search this instance performs.
        /// </summary>
        private readonly Folder _folder;
        private readonly IFolderHelper _folderHelper;
        private bool _isDisposed;

        #endregion

        #region Properties

        public FolderType FolderType { get; private set; }

        #endregion

        #region Constructors
        #region MailFolder constructor

        private MailFolder(Folder ewsFolder, Components.Synchronization.Mailbox.Folder telleraFolder, IFolderHelper folderHelper)
        {
            _folder = ewsFolder;
            _folderHelper = folderHelper;
            // FolderType comes from ActingFolderType, while GetEwsMailFolder chooses the folder to
            // bind by telleraFolder.FolderType.
            FolderType = telleraFolder.ActingFolderType;
        }

        #endregion

        #region GetMailFolder()
        /// <summary>
        /// GetMailFolder support the creation of MailFolder objects. It opens the Exchange folder
        /// described by the given folder and wraps it in a MailFolder
        /// </summary>
        /// <param name="telleraFolder">Folder from which mail will be processed</param>
        /// <param name="folderHelper"></param>
        public static MailFolder GetMailFolder(Components.Synchronization.Mailbox.Folder telleraFolder, IFolderHelper folderHelper)
        {
            // Binding happens before construction, so a folder that can't be opened throws and no
            // instance is created.
            Folder ewsFolder = GetEwsMailFolder(telleraFolder, folderHelper);
            return new MailFolder(ewsFolder, telleraFolder, folderHelper);
        }
        #endregion
        #endregion

        #region CreateFolder
        /// <summary>
        /// Create the new folder using the given full path separated by the folder delimiter forward slash or backslash.
        /// If the folder already exists, no exception shall be thrown.
        /// </summary>
        /// <param name="fullPath">Full path of folder to create (i.e. Inbox/project/subfolder or Inbox\project\subfolder)
        /// </param>
        /// <param name="folderHelper"></param>
        public static void CreateFolder(string fullPath, IFolderHelper folderHelper)
        {
            // Splits on both separators and drops empty entries, so "Inbox//a/" gives ["Inbox",
            // "a"]; an empty or separator-only path gives no names and nothing is opened.
            string[] folders = fullPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            // Holds the path of the current parent, starting at the IPM subtree marker; it becomes
            // the Parent of each hierarchy-defined level.
            string hierarchy = "@PR_IPM_SUBTREE_ENTRYID";
            string parent = null;
            if (folders.Length > 0)
            {
                var firstFolder = 0;
                // A leading "inbox" segment, in any case, anchors the path under Inbox; that
                // segment is skipped and later levels become hierarchy-defined under ".../inbox".
                if ("inbox".Equals(folders[firstFolder].ToLowerInvariant()))
                {
                    parent = Components.Synchronization.Mailbox.Folder.Inbox.Name;
                    firstFolder++;
                    hierarchy += "/inbox";
                }

                for (int folder = firstFolder; folder < folders.Length; folder++)
                {
                    string name = folders[folder];
                    // A level with no parent yet is user-defined under the subtree; later levels
                    // are hierarchy-defined. For "Inbox/project/sub", project gets hierarchy
                    // "@PR_IPM_SUBTREE_ENTRYID/inbox", then sub gets
                    // "@PR_IPM_SUBTREE_ENTRYID/inbox/project". For "a/b", a is user-defined and
                    // b's hierarchy is "@PR_IPM_SUBTREE_ENTRYID/a".
                    Components.Synchronization.Mailbox.Folder telleraFolder = parent == null
                        ? Components.Synchronization.Mailbox.Folder.CreateUserDefinedFolder(name, FolderType.UserDefined)
                        : Components.Synchronization.Mailbox.Folder.CreateHierarchyDefinedFolder(hierarchy, name);

                    try
                    {
                        // Opening is what creates the level, since both user-defined and
                        // hierarchy-created folders go through OpenOrCreateFolder; an existing
                        // folder is just opened.
                        MailFolder mailFolder = GetMailFolder(telleraFolder, folderHelper);
                        // The hierarchy and parent advance only after the level opened, so the
                        // next level is built under a folder that exists.
                        hierarchy = hierarchy + "/" + name;
                        parent = name;
                        mailFolder.Dispose();
                    }
                    catch (Exception e)
                    {
                        // Any failure stops the walk at this level; levels opened before it stay
                        // in place.
                        throw new ApplicationException("Can't open folder " + telleraFolder, e);
                    }
                }
            }
        }
        #endregion

        #region GetEWSMailStore
        /// <summary>
        /// Get Exchange Web Services Folder
        /// </summary>
        /// <param name="folder">Folder name</param>
        /// <param name="folderHelper"></param>
        private static Folder GetEwsMailFolder(Components.Synchronization.Mailbox.Folder folder,
            IFolderHelper folderHelper)
        {
            logger.Debug("Begin GetEwsMailFolder " + folder.Name + "'");

            // Root is bound on every call and serves as the base for user-defined and
            // hierarchy-created paths.
            Folder root = folderHelper.BindToWellKnownFolder(WellKnownFolderName.Root);

            Folder mailFolder;
            switch (folder.FolderType)
            {
                // Folder types map to well-known folders as Drafts to Drafts, Inbox to Inbox,
                // SentItems to SentItems and Trash to DeletedItems.
                case FolderType.Drafts:
                    mailFolder = folderHelper.BindToWellKnownFolder(WellKnownFolderName.Drafts);
                    break;
                case FolderType.Inbox:
                    mailFolder = folderHelper.BindToWellKnownFolder(WellKnownFolderName.Inbox);
                    break;
                case FolderType.SentItems:
                    mailFolder = folderHelper.BindToWellKnownFolder(WellKnownFolderName.SentItems);
                    break;
                case FolderType.Trash:
                    mailFolder = folderHelper.BindToWellKnownFolder(WellKnownFolderName.DeletedItems);
                    break;
                case FolderType.UniqueId:
                    // For UniqueId, Name holds an entry id in string form, which ConvertHelper
                    // turns into bytes before opening.
                    mailFolder = folderHelper.OpenByEntryId(ConvertHelper.ConvertByteArray(folder.Name));
                    break;
                case FolderType.UserDefined:
                    // A user-defined folder is opened or created by its path under the IPM subtree
                    // marker, relative to root.
                    mailFolder = folderHelper.OpenOrCreateFolder("@PR_IPM_SUBTREE_ENTRYID" + "/" + folder.Name, root);
                    break;
                case FolderType.HierarchyCreated:
                    // The parent path is opened or created first; a null result stops here, before
                    // the child is touched.
                    Folder parentFolder = folderHelper.OpenOrCreateFolder(folder.Parent, root);
                    if (parentFolder == null)
                        throw new ApplicationException("Unable to open parent folder: " + folder.Parent);
                    mailFolder = folderHelper.OpenOrCreateFolder(folder.Name, parentFolder);
                    break;

                default:
                    // Any folder type not listed above cannot be opened.
                    throw new ApplicationException("Unable to open folder " + folder);
            }

            logger.Debug("End GetEwsMailFolder " + folder.Name + "'");

            return mailFolder;
        }
        #endregion

        #region Mail functions

        /// <summary>
        /// Saves the message into this instance's folder by its Id.
        /// </summary>
        public void SaveMessage(EmailMessage emailMessage)
        {
            emailMessage.Save(_folder.Id);
        }

        public IEnumerable<IMailMessage> GetMessages(MailMessageFilter filter)
        {
            // DateTime.MinValue as the modification bound lets every modification time pass, so
            // only the filter restricts the results.
            return GetModifiedMessages(filter, DateTime.MinValue);
        }

        public IEnumerable<IMailMessage> GetModifiedMessages(MailMessageFilter filter, DateTime modifiedSince)
        {
            logger.Debug("Enter GetMessages");
            if (filter == null)
                throw new ArgumentNullException("filter");

            try
            {
                // Both conditions must hold: last modification at or after modifiedSince, and
                // every restriction built from the filter.
                var composite = new SearchFilter.SearchFilterCollection(LogicalOperator.And,
                    new SearchFilter.IsGreaterThanOrEqualTo(ExtendedProperties.PR_LAST_MODIFICATION_TIME, modifiedSince),
                    GetSearchFilter(filter));

                // Loads only entry id, delivery time and modification time with each found item.
                var loadedPropertySet = new PropertySet(ExtendedProperties.PR_ENTRYID,
                    ExtendedProperties.PR_MESSAGE_DELIVERY_TIME,
                    ExtendedProperties.PR_LAST_MODIFICATION_TIME);

                // Newest delivered messages come first.
                var sortConstraint =
                    new Dictionary
                        <PropertyDefinitionBase, SortDirection>
                        {
                            {ExtendedProperties.PR_MESSAGE_DELIVERY_TIME, SortDirection.Descending}
                        };

                var messages = this._folderHelper.FindAllItems(_folder.Id, loadedPropertySet, composite,
                    sortConstraint);

                IEnumerable<IMailMessage> mailMessages = messages.Select(ConvertMessage);

                // Materializing inside the try runs the conversions now, before "Exit" is logged;
                // errors surface here instead of during later enumeration.
                return mailMessages.ToArray();
            }
            finally
            {
                logger.Debug("Exit GetMessages");
            }
        }

        public IMailMessage ConvertMessage(Item messageItem)
        {
            // Items that are not EmailMessage reach CreateMessage as null.
            EmailMessage message = messageItem as EmailMessage;
            return _folderHelper.CreateMessage(message);
        }

        private SearchFilter GetSearchFilter(MailMessageFilter filter)
        {
            // A DateRange is required, because both date bounds below read it.
            if (filter.DateRange == null)
                throw new ArgumentNullException("filter");

            var messageRestrictionCollection = new List<SearchFilter>();
            Range<DateTime> dateTimeRange = filter.DateRange;

            // DateTime.MinValue means no minimum was set; a set minimum is converted to UTC and is
            // exclusive.
            if (!dateTimeRange.Minimum.Equals(DateTime.MinValue))
            {
                DateTime fromDateTimeUtc = dateTimeRange.Minimum.ToUniversalTime();
                messageRestrictionCollection.Add(
                    new SearchFilter.IsGreaterThan(ExtendedProperties.PR_MESSAGE_DELIVERY_TIME, fromDateTimeUtc));
                logger.Debug("AddRestriction, adding minimum date time filter: " + fromDateTimeUtc);
            }
            else
            {
                // if not set then we will default it to UNIX_DATE
                DateTime unixDate = new DateTime(1970, 1, 1).ToUniversalTime();
                messageRestrictionCollection.Add(
                    new SearchFilter.IsGreaterThan(ExtendedProperties.PR_MESSAGE_DELIVERY_TIME, unixDate));
                logger.Debug("AddRestriction, Minimum time range was not set, defaulting to " + unixDate);
            }

            // DateTime.MaxValue means no maximum was set; a set maximum is inclusive. The default
            // moves with each call, because it is computed from the current time.
            if (!dateTimeRange.Maximum.Equals(DateTime.MaxValue))
            {
                DateTime toDateTimeUtc = dateTimeRange.Maximum.ToUniversalTime();
                messageRestrictionCollection.Add(new SearchFilter.IsLessThanOrEqualTo(
                    ExtendedProperties.PR_MESSAGE_DELIVERY_TIME, toDateTimeUtc));
                logger.Debug("AddRestriction, Adding maximum date time filter: " + toDateTimeUtc);
            }
            else
            {
                // if not set then we will default it to one year from now
                DateTime dateInOneYear = DateTime.Now.AddYears(1).ToUniversalTime();
                messageRestrictionCollection.Add(new SearchFilter.IsLessThanOrEqualTo(
                    ExtendedProperties.PR_MESSAGE_DELIVERY_TIME, dateInOneYear));
                logger.Debug("AddRestriction, Maximum time range was not set, defaulting to " + dateInOneYear);
            }

            // Zero or less leaves that size side open, and both bounds are exclusive: with minimum
            // 1000 and maximum 5000, only sizes 1001 to 4999 match.
            if (filter.MinimumMessageSize > 0)
            {
                messageRestrictionCollection.Add(new SearchFilter.IsGreaterThan(ExtendedProperties.PR_MESSAGE_SIZE,
                    filter.MinimumMessageSize));
                logger.Debug("AddRestriction, PR_MESSAGE_SIZE is greater than minimum message size");
            }

            if (filter.MaximumMessageSize > 0)
            {
                messageRestrictionCollection.Add(new SearchFilter.IsLessThan(ExtendedProperties.PR_MESSAGE_SIZE,
                    filter.MaximumMessageSize));
                logger.Debug("AddRestriction, PR_MESSAGE_SIZE is less than maximum message size");
            }

            if (filter.SearchOnlyMailWithAttachments)
            {
                messageRestrictionCollection.Add(new SearchFilter.IsEqualTo(ExtendedProperties.PR_HASATTACH, true));
                logger.Debug("AddRestriction, PR_HASATTACH is equal to true");
            }

            if (filter.SearchOnlyStandardMessageClass)
            {
                messageRestrictionCollection.Add(new SearchFilter.IsEqualTo(ExtendedProperties.PR_MESSAGE_CLASS,
                    NOTE_MESSAGE_CLASS));
                logger.Debug("AddRestriction, Restrict IPM class to IPM.Note");
            }

            // All restrictions are And-ed, and the collection always holds at least the two
            // delivery-time restrictions.
            return new SearchFilter.SearchFilterCollection(LogicalOperator.And, messageRestrictionCollection);
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls return early.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
        }

        /// <summary>
        /// The finalizer goes through the same path with isDisposing false.
        /// </summary>
        ~MailFolder()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Loads only the stub address property and builds one identity per matching item.
        /// </summary>
        public IEnumerable<TelleraMessageIdentity> GetStubbedMessageIds()
        {
            ExtendedPropertyDefinition addressProp = TelleraExtendedProperties.StubbingProperties.MESSAGE_ADDRESS;
            PropertySet propertySet = new PropertySet(addressProp);
            // If the address property is not loaded, null is passed to TelleraMessageIdentity.Create.
            return GetStubbedMessageItems<TelleraMessageIdentity>(propertySet, item => TelleraMessageIdentity.Create(item.TryGetLoadedProperty(addressProp, (byte[])null)));
        }

        /// <summary>
        /// Loads the address and entry id, then pairs each item's identity with the given user and
        /// a converted message.
        /// </summary>
        public IEnumerable<StubbableMessageItem> GetStubbedMessages(MailScanUser user)
        {
            ExtendedPropertyDefinition addressProp = TelleraExtendedProperties.StubbingProperties.MESSAGE_ADDRESS;
            ExtendedPropertyDefinition entryIdProp = ExtendedProperties.PR_ENTRYID;
            PropertySet propertySet = new PropertySet(addressProp, entryIdProp);
            return GetStubbedMessageItems<StubbableMessageItem>(propertySet,
                item =>
                {
                    TelleraMessageIdentity telleraMessageAddress =
                        TelleraMessageIdentity.Create(item.TryGetLoadedProperty(addressProp, (byte[])null));
                    // The identity's P and ID are passed separately, and the raw item goes through
                    // the same CreateMessage conversion that the message queries use.
                    return new StubbableMessageItem(user, telleraMessageAddress.P, telleraMessageAddress.ID,
                        _folderHelper.CreateMessage(item as EmailMessage));
                });
        }

        public IEnumerable<T> GetStubbedMessageItems<T>(PropertySet loadedPropertySet, Func<Item, T> converter)
        {
            // An item counts as stubbed when it has attachments, its stubbing status exists and is
            // not NOT_STUBBED, and its class is not IPM.Note.
            var composite = new SearchFilter.SearchFilterCollection(LogicalOperator.And,
                new SearchFilter.IsEqualTo(ExtendedProperties.PR_HASATTACH, true),
                new SearchFilter.Exists(TelleraExtendedProperties.StubbingProperties.MESSAGE_STUBBING_STATUS),
                new SearchFilter.IsNotEqualTo(TelleraExtendedProperties.StubbingProperties.MESSAGE_STUBBING_STATUS, (uint)StubStatus.NOT_STUBBED),
                new SearchFilter.IsNotEqualTo(ExtendedProperties.PR_MESSAGE_CLASS, NOTE_MESSAGE_CLASS));

            // No sort constraint is passed here, unlike in GetModifiedMessages.
            var messages = _folderHelper.FindAllItems(_folder.Id, loadedPropertySet, composite);
            // ToList runs the converter on every item now, rather than on each later enumeration.
            return messages.Select(converter).ToList();
        }
    }
}

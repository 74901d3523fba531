using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using TELLERA.Components.Interop;
using TELLERA.Components.Synchronization.MailScan;
using MapiWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// A mail folder of a MAPI mailbox, opened (and, for a user-defined or hierarchy folder,
    /// created when missing) from its <see cref="Folder"/> description. It lists the folder's
    /// messages through the message filter's restrictions, finds its stubbed messages and imports
    /// messages into it.
    /// </summary>
    internal class MailFolder : IDisposable
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(MailFolder));

        private const string NOTE_MESSAGE_CLASS = "IPM.Note";
        private const string SUBTREE_PATH = "@PR_IPM_SUBTREE_ENTRYID";
        private const uint PT_ERROR = 10;

        // The relation of a restriction that only asks for the property to exist.
        private const uint RELOP_EXISTS = uint.MaxValue;

        private IFolder m_folder;
        private readonly PropMapCache m_propertyMaps;

        /// <exception cref="System.Runtime.InteropServices.COMException">The folder can't be opened.</exception>
        public MailFolder(IMailbox mailbox, Folder folderDesc, PropMapCache propertyMaps)
        {
            m_propertyMaps = propertyMaps;
            m_folder = OpenFolder(mailbox, folderDesc);
        }

        private static IFolder OpenFolder(IMailbox mailbox, Folder folderDesc)
        {
            switch (folderDesc.FolderType)
            {
                case FolderType.Inbox:
                    return mailbox.OpenInbox();
                case FolderType.Trash:
                    return mailbox.OpenFolderByProperty((uint)MapiPropTags.PR_IPM_WASTEBASKET_ENTRYID);
                case FolderType.SentItems:
                    return mailbox.OpenFolderByProperty((uint)MapiPropTags.PR_IPM_SENTMAIL_ENTRYID);
                case FolderType.Outbox:
                    return mailbox.OpenFolderByProperty((uint)MapiPropTags.PR_IPM_OUTBOX_ENTRYID);
                case FolderType.Drafts:
                    // The drafts folder's entry id is a property of the inbox.
                    IFolder inbox = mailbox.OpenInbox();
                    using (ComScope.Create(inbox))
                    {
                        return mailbox.OpenFolderByEntryId((string)inbox.GetProperty((uint)MapiPropTags.PR_IPM_DRAFTS_ENTRYID));
                    }
                case FolderType.UniqueId:
                    return mailbox.OpenFolderByEntryId(folderDesc.Name);
                case FolderType.UserDefined:
                    return OpenOrCreateChild(mailbox.OpenFolderByProperty((uint)MapiPropTags.PR_IPM_SUBTREE_ENTRYID), folderDesc.Name);
                case FolderType.HierarchyCreated:
                    return OpenOrCreateChild(OpenPath(mailbox, folderDesc.Parent), folderDesc.Name);
                default:
                    throw new ArgumentException("Not a mail folder: " + folderDesc.FolderType, "folderDesc");
            }
        }

        /// <summary>
        /// Opens a hierarchy path such as "@PR_IPM_SUBTREE_ENTRYID/inbox/Projects": the top of the
        /// message folders, then each named child in turn, creating those that are missing.
        /// </summary>
        private static IFolder OpenPath(IMailbox mailbox, string path)
        {
            string[] names = (path ?? SUBTREE_PATH).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            IFolder folder = mailbox.OpenFolderByProperty((uint)MapiPropTags.PR_IPM_SUBTREE_ENTRYID);
            for (int i = names.Length > 0 && names[0] == SUBTREE_PATH ? 1 : 0; i < names.Length; i++)
            {
                folder = OpenOrCreateChild(folder, names[i]);
            }
            return folder;
        }

        /// <summary>Opens the child folder of that name (ignoring case), creating it when missing; releases the parent.</summary>
        private static IFolder OpenOrCreateChild(IFolder parent, string name)
        {
            using (ComScope.Create(parent))
            {
                IFolders children = parent.ChildFolders;
                using (ComScope.Create(children))
                {
                    foreach (IFolder child in ComScope.NewEnum<IFolder>(children.GetEnumerator()))
                    {
                        if (string.Equals(child.Name as string, name, StringComparison.OrdinalIgnoreCase))
                        {
                            return child;
                        }
                        ComScope.Create(child).Dispose();
                    }
                }

                s_logger.Debug("Creating folder " + name);
                return parent.CreateFolder(name);
            }
        }

        private IFolder MapiFolder
        {
            get
            {
                if (m_folder == null)
                {
                    throw new ObjectDisposedException(typeof(MailFolder).Name);
                }
                return m_folder;
            }
        }

        /// <summary>The messages that pass the filter; their entry ids are read at once, each message is opened as it is reached.</summary>
        public IEnumerable<IMailMessage> GetMessages(IMapiConnection connection, MailMessageFilter filter)
        {
            Restrict(filter);
            return OpenMessages(connection, ReadEntryIds(MapiFolder.GetAllObjects(new uint[] { (uint)MapiPropTags.PR_ENTRYID })));
        }

        /// <summary>The messages that pass the filter and were modified after modifiedSince.</summary>
        public IEnumerable<IMailMessage> GetModifiedMessages(IMapiConnection connection, MailMessageFilter filter, DateTime modifiedSince)
        {
            Restrict(filter);
            return OpenMessages(connection, ReadEntryIds(MapiFolder.GetModifiedObjects(modifiedSince, new uint[] { (uint)MapiPropTags.PR_ENTRYID })));
        }

        /// <summary>
        /// Restricts the folder's contents to the filter: delivery time within the date range (an
        /// open end is not restricted), size above the minimum and below the maximum (0: none),
        /// with attachments, and of the standard message class and its subclasses.
        /// </summary>
        private void Restrict(MailMessageFilter filter)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");

            IFolder folder = MapiFolder;
            folder.ClearRestrictions();
            if (filter.DateRange.Minimum != DateTime.MinValue)
                folder.AddRestriction((uint)MapiPropTags.PR_MESSAGE_DELIVERY_TIME, (uint)RelOp.RES_GT, filter.DateRange.Minimum.ToUniversalTime());
            if (filter.DateRange.Maximum != DateTime.MaxValue)
                folder.AddRestriction((uint)MapiPropTags.PR_MESSAGE_DELIVERY_TIME, (uint)RelOp.RES_LE, filter.DateRange.Maximum.ToUniversalTime());
            if (filter.MinimumMessageSize > 0)
                folder.AddRestriction((uint)MapiPropTags.PR_MESSAGE_SIZE, (uint)RelOp.RES_GT, filter.MinimumMessageSize);
            if (filter.MaximumMessageSize > 0)
                folder.AddRestriction((uint)MapiPropTags.PR_MESSAGE_SIZE, (uint)RelOp.RES_LT, filter.MaximumMessageSize);
            if (filter.SearchOnlyMailWithAttachments)
                folder.AddRestriction((uint)MapiPropTags.PR_HASATTACH, (uint)RelOp.RES_EQ, true);
            if (filter.SearchOnlyStandardMessageClass)
                folder.RestrictIpmClass(NOTE_MESSAGE_CLASS);
        }

        private static List<object[]> ReadRows(IResultSet rows, int columns)
        {
            List<object[]> result = new List<object[]>();
            using (ComScope.Create(rows))
            {
                while (rows.MoveNext())
                {
                    IRow row = rows.Current();
                    using (ComScope.Create(row))
                    {
                        object[] values = new object[columns];
                        for (int i = 0; i < columns; i++)
                        {
                            values[i] = row.Item(i);
                        }
                        result.Add(values);
                    }
                }
            }
            return result;
        }

        private static List<string> ReadEntryIds(IResultSet rows)
        {
            return ReadRows(rows, 1).ConvertAll(values => values[0] as string);
        }

        private IEnumerable<IMailMessage> OpenMessages(IMapiConnection connection, List<string> entryIds)
        {
            foreach (string entryId in entryIds)
            {
                yield return new MapiMailMessage(connection, MapiFolder.OpenMessage(entryId), m_propertyMaps);
            }
        }

        /// <summary>
        /// Restricts the folder to stubbed messages: with attachments, a stubbing status other than
        /// not stubbed, and a class other than the plain note class. Returns false when the
        /// mailbox has no stubbing properties yet, so nothing in it is stubbed.
        /// </summary>
        private bool RestrictStubbed(out uint addressTag)
        {
            NamedPropMap map = m_propertyMaps.Create(MapiFolder, TELLERANamedProps.PropertySet, typeof(TELLERANamedProps.StubbingProperties));
            uint statusTag = map.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_STUBBING_STATUS);
            addressTag = map.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_ADDRESS);
            if (statusTag == PT_ERROR || addressTag == PT_ERROR)
            {
                return false;
            }

            IFolder folder = MapiFolder;
            folder.ClearRestrictions();
            folder.AddRestriction((uint)MapiPropTags.PR_HASATTACH, (uint)RelOp.RES_EQ, true);
            folder.AddRestriction(statusTag, RELOP_EXISTS, null);
            folder.AddRestriction(statusTag, (uint)RelOp.RES_NE, (int)StubStatus.NOT_STUBBED);
            folder.AddRestriction((uint)MapiPropTags.PR_MESSAGE_CLASS, (uint)RelOp.RES_NE, NOTE_MESSAGE_CLASS);
            return true;
        }

        private static TelleraMessageIdentity ToIdentity(object address)
        {
            return TelleraMessageIdentity.Create(ResultRowAdapter.ConvertByteArray((address as string) ?? string.Empty));
        }

        /// <summary>The archive identities (partition and storage id) of the folder's stubbed messages.</summary>
        public IEnumerable<TelleraMessageIdentity> GetStubbedMessageIds()
        {
            uint addressTag;
            if (!RestrictStubbed(out addressTag))
            {
                return new TelleraMessageIdentity[0];
            }

            return ReadRows(MapiFolder.GetAllObjects(new uint[] { addressTag }), 1).ConvertAll(values => ToIdentity(values[0]));
        }

        /// <summary>The folder's stubbed messages, each with its archive identity.</summary>
        public IEnumerable<StubbableMessageItem> GetStubbedMessages(IMapiConnection connection, MailScanUser user)
        {
            uint addressTag;
            if (!RestrictStubbed(out addressTag))
            {
                return new StubbableMessageItem[0];
            }

            List<object[]> rows = ReadRows(MapiFolder.GetAllObjects(new uint[] { (uint)MapiPropTags.PR_ENTRYID, addressTag }), 2);
            return rows.ConvertAll(values =>
            {
                TelleraMessageIdentity identity = ToIdentity(values[1]);
                return new StubbableMessageItem(user, identity.P, identity.ID,
                    new MapiMailMessage(connection, MapiFolder.OpenMessage(values[0] as string), m_propertyMaps));
            });
        }

        /// <summary>Creates a message in the folder from the given message's MIME, subject and times.</summary>
        public void ImportMessage(IMailMessage message, bool recoveringMessage)
        {
            IMapiMessage created = MapiFolder.CreateMessage();
            using (ComScope.Create(created))
            {
                using (MemoryStream mime = new MemoryStream())
                {
                    message.WriteMimeMessage(mime);
                    created.ImportMimeMessage(mime.ToArray());
                }
                created.Subject = message.Subject;
                created.SetProperty((uint)MapiPropTags.PR_MESSAGE_DELIVERY_TIME, message.TimeReceived);
                created.SetProperty((uint)MapiPropTags.PR_CLIENT_SUBMIT_TIME, message.TimeSent);
                created.Save();
            }
        }

        public void Dispose()
        {
            if (m_folder != null)
            {
                ComScope.Create(m_folder).Dispose();
                m_folder = null;
            }
        }
    }
}

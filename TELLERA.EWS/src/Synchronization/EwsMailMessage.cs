/*
 * Wraps one Exchange Web Services email message for the mailbox synchronization layer.
 * Construction loads a fixed set of extended properties and the attachment collection in one
 * request, and the read-only properties answer from that data, with defaults when a value is
 * absent. The hashing methods combine identity keys with hashes of attachment streams, recursing
 * into embedded messages, to build criteria that StubAttachments later uses to swap attachments
 * for small HTML redirect attachments and mark the message as stubbed. UnstubAttachments reverses
 * this from local files keyed by hash. Tagging and archiving write their status properties and
 * save at once, and all writes reach the server only through Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Utils.Collections;
using log4net;
using Microsoft.Exchange.WebServices.Data;
using MapiAttachMethod = TELLERA.Components.Synchronization.Mailbox.Exchange.MapiAttachMethod;

using IExWSExtendedPropertyProvider = TELLERA.Components.Synchronization.IExtendedPropertyProvider;
using IMapiMessageStubable = TELLERA.Components.Synchronization.Mailbox.IMailMessageStubbable;
using IMapiMessageTaggable = TELLERA.Components.Synchronization.Mailbox.IMailMessageTaggable;
using Path = TELLERA.Components.IO.PathUtils;
using StubbableMessageHashCriteria = TELLERA.Components.Synchronization.Mailbox.StubbableMessageHashCriteria;
using GenericAlgs = TELLERA.Utils.Collections.Algorithms;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Implements the stubbing, tagging, archiving and extended-property contracts over a single
    /// loaded EmailMessage. The debugger display reads two values from the loaded data, so a
    /// message lacking them shows the default date and an empty subject instead of failing.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("TimeReceived: {TimeReceived}, Subject: {Subject}")]
    public class EwsMailMessage : IMapiMessageStubable, IMapiMessageTaggable, IArchivableMessage, IExWSExtendedPropertyProvider
    {
        /// <summary>
        /// Narrows the EWS message to the calls this class needs and forces the property load in
        /// its constructor. Reads through TryGetLoadedProperty then find values that were actually
        /// requested, rather than falling back to defaults because a property was never fetched.
        /// </summary>
        private class EmailMessageWrapper
        {
            /// <summary>
            /// Maps each LoadedProps member to the extended property it reads. The constructor
            /// requests every value in this map, and TryGetLoadedProperty indexes it directly, so
            /// each of the 20 enum members needs an entry here or its lookup throws
            /// KeyNotFoundException. MESSAGE_ORIGINAL_SIZE is written by MarkStubbed but is not
            /// listed, so it is not read back through this map.
            /// </summary>
            private static readonly Dictionary<LoadedProps, ExtendedPropertyDefinition> props = new Dictionary<LoadedProps, ExtendedPropertyDefinition>
                                                                                                    {
                                                                                                        {
                                                                                                            LoadedProps.PR_SEARCH_KEY,
                                                                                                            ExtendedProperties.PR_SEARCH_KEY
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                PR_INTERNET_MESSAGE_ID,
                                                                                                            ExtendedProperties.
                                                                                                                PR_INTERNET_MESSAGE_ID
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                PR_MESSAGE_SIZE
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_MESSAGE_SIZE
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                PR_SENT_REPRESENTING_NAME
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_SENT_REPRESENTING_NAME
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                PR_SENT_REPRESENTING_EMAIL_ADDRESS
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_SENT_REPRESENTING_EMAIL_ADDRESS
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                PR_SENDER_NAME
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_SENDER_NAME
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                PR_SENDER_EMAIL_ADDRESS
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_SENDER_EMAIL_ADDRESS
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.PR_SUBJECT
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_SUBJECT
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.PR_BODY
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_BODY
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                PR_CLIENT_SUBMIT_TIME
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_CLIENT_SUBMIT_TIME
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                PR_MESSAGE_DELIVERY_TIME
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_MESSAGE_DELIVERY_TIME
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                MESSAGE_STUBBING_STATUS
                                                                                                            ,
                                                                                                            TelleraExtendedProperties
                                                                                                                .
                                                                                                                StubbingProperties
                                                                                                                .
                                                                                                                MESSAGE_STUBBING_STATUS
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                MESSAGE_KEEP_LOCAL
                                                                                                            ,
                                                                                                            TelleraExtendedProperties
                                                                                                                .
                                                                                                                StubbingProperties
                                                                                                                .
                                                                                                                MESSAGE_KEEP_LOCAL
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                PR_MESSAGE_CLASS
                                                                                                            ,
                                                                                                            ExtendedProperties.
                                                                                                                PR_MESSAGE_CLASS
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                MESSAGE_ADDRESS
                                                                                                            ,
                                                                                                            TelleraExtendedProperties
                                                                                                                .
                                                                                                                StubbingProperties
                                                                                                                .MESSAGE_ADDRESS
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                MESSAGE_ATTACHMENTS_WERE_HIDDEN
                                                                                                            ,
                                                                                                            TelleraExtendedProperties
                                                                                                                .
                                                                                                                StubbingProperties
                                                                                                                .
                                                                                                                MESSAGE_ATTACHMENTS_WERE_HIDDEN
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                HIDE_ATTACHMENTS
                                                                                                            ,
                                                                                                            OutlookCommonExtendedProps
                                                                                                                .
                                                                                                                HIDE_ATTACHMENTS
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                MESSAGE_TAGGING_STATUS
                                                                                                            ,
                                                                                                            TelleraExtendedProperties
                                                                                                                .
                                                                                                                TaggingProperties
                                                                                                                .
                                                                                                                MESSAGE_TAGGING_STATUS
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                MESSAGE_POLICY_TAG
                                                                                                            ,
                                                                                                            TelleraExtendedProperties
                                                                                                                .
                                                                                                                TaggingProperties
                                                                                                                .
                                                                                                                MESSAGE_POLICY_TAG
                                                                                                            },
                                                                                                        {
                                                                                                            LoadedProps.
                                                                                                                MESSAGE_ARCHIVING_STATUS
                                                                                                            ,
                                                                                                            TelleraExtendedProperties
                                                                                                                .
                                                                                                                ArchivingProperties
                                                                                                                .
                                                                                                                MESSAGE_ARCHIVING_STATUS
                                                                                                            }
                                                                                                    };

            /// <summary>
            /// The single underlying EWS item. Every read, property set, attachment change and
            /// Update goes through this instance, so changes pile up on it until Update sends them
            /// together.
            /// </summary>
            private readonly EmailMessage _emailMessage;

            public ItemId Id { get { return _emailMessage.Id; } }

            public EmailMessageWrapper(EmailMessage emailMessage)
            {
                _emailMessage = emailMessage;
                // Builds one property set from all mapped extended properties plus the attachment
                // collection, so one Load call fetches everything the getters and the attachment
                // enumeration need. A failing Load throws out of the EwsMailMessage constructor.
                var propSet = new List<PropertyDefinitionBase>();
                propSet.AddRange(props.Values);
                propSet.Add(ItemSchema.Attachments);
                _emailMessage.Load(new PropertySet(propSet));
            }

            /// <summary>
            /// Exposes the item's own attachment collection, which MapiAttachments enumerates once
            /// to build its cached entry list.
            /// </summary>
            public IEnumerable<Attachment> Attachments { get { return _emailMessage.Attachments; } }

            public T TryGetLoadedProperty<T>(LoadedProps prop, T defaultValue = default(T))
            {
                T result;
                // TryGetProperty reports false when the property is absent from the loaded item,
                // and the caller's default is returned then. For example, Size on a message
                // without PR_MESSAGE_SIZE yields 0, and TimeSent without a submit time yields
                // DateTime.MinValue.
                if (_emailMessage.TryGetProperty(props[prop], out result))
                    return result;
                return defaultValue;
            }

            public void SetProperty(ExtendedPropertyDefinition prop, object value)
            {
                // The value exists only on the local item until Update sends it, so several
                // property sets can be grouped into one save.
                _emailMessage.SafelySetExtendedProperty(prop, value);
            }

            public void RemoveAttachment(Attachment attachment)
            {
                // Removes by reference from the loaded collection, so the argument must be the
                // very object held there. DeleteAttachment(Attachment) first looks that object up
                // by Id for saved attachments.
                _emailMessage.Attachments.Remove(attachment);
            }

            public FileAttachment AddFileAttachment(string fileName)
            {
                // Reads the file named by fileName as the attachment content.
                // RestoreFromStubAttachment uses this overload with the local copy of an archived
                // attachment.
                return _emailMessage.Attachments.AddFileAttachment(fileName);
            }

            public FileAttachment AddFileAttachment(string fileName, byte[] content)
            {
                // Takes content already in memory, which lets CreateStubAttachment delete its temp
                // file right after adding the stub.
                return _emailMessage.Attachments.AddFileAttachment(fileName, content);
            }

            public void Update(ConflictResolutionMode mode)
            {
                // Sends all pending property and attachment changes for the item. SaveChanges
                // always passes AlwaysOverwrite, so values changed on the server since the load
                // are replaced.
                _emailMessage.Update(mode);
            }
        }
        /// <summary>
        /// Gives AttachmentCustomPropertiesStore the attachment's ContentId as the string it reads
        /// and writes. Stub attachments therefore carry their custom stubbing properties inside
        /// ContentId.
        /// </summary>
        private class AttachmentStoreAdapter : ISerializedDataStore
        {
            private readonly Attachment _attachment;

            public AttachmentStoreAdapter(Attachment attachment)
            {
                _attachment = attachment;
            }

            public string GetSerializedData() { return _attachment.ContentId; }

            public void SetSerializedData(string serializedData)
            {
                _attachment.ContentId = serializedData;
            }
        }

        /// <summary>
        /// Keys into the props map. Getters name a member of this enum instead of a property
        /// definition, so only properties included in the constructor's load can be read.
        /// </summary>
        internal enum LoadedProps
        {
            PR_SEARCH_KEY,
            PR_INTERNET_MESSAGE_ID,
            PR_MESSAGE_SIZE,
            PR_SENT_REPRESENTING_NAME,
            PR_SENT_REPRESENTING_EMAIL_ADDRESS,
            PR_SENDER_NAME,
            PR_SENDER_EMAIL_ADDRESS,
            PR_SUBJECT,
            PR_BODY,
            PR_CLIENT_SUBMIT_TIME,
            PR_MESSAGE_DELIVERY_TIME,
            MESSAGE_STUBBING_STATUS,
            MESSAGE_KEEP_LOCAL,
            PR_MESSAGE_CLASS,
            MESSAGE_ADDRESS,
            MESSAGE_ATTACHMENTS_WERE_HIDDEN,
            HIDE_ATTACHMENTS,
            MESSAGE_TAGGING_STATUS,
            MESSAGE_POLICY_TAG,
            MESSAGE_ARCHIVING_STATUS
        }

        /// <summary>
        /// Length of the MacBinary header that is skipped before hashing MacBinary-encoded
        /// attachments, so the hash starts after that header.
        /// </summary>
        private const int MACBinaryHeaderLength = 128;

        /// <summary>
        /// Stub attachments are named prefix + original file name + suffix. UnstubAttachments
        /// strips exactly these lengths, 17 and 5 characters, to recover the name, so changing
        /// either constant breaks unstubbing of stubs already written.
        /// </summary>
        private const string STUB_NAME_PREFIX = "ArchivedMessages-";
        private const string STUB_NAME_SUFFIX = ".html";

        /// <summary>
        /// {0} is the server root and {1} is the URL-encoded download query, appended directly
        /// after the fixed redirect target.
        /// </summary>
        private static readonly string STUB_REDIRECT_FORMAT = "{0}/wfe/redirect.do?target=downloadAttachment.do{1}";
        /// <summary>
        /// Download query with the file name, the storage id as msgId, the partition id and the
        /// attachment hash. WriteStubFile fills every placeholder with a URL-encoded value.
        /// </summary>
        private static readonly string STUB_URL_FORMAT = "?filename={0}&msgId={1}&partitionId={2}&hash={3}";
        /// <summary>
        /// HTML body of a stub. {0} is the HTML-encoded file name used as the title and link text,
        /// and {1} is the redirect URL used both by the zero-delay meta refresh and by the fallback
        /// link.
        /// </summary>
        private static readonly string STUB_CONTENT_FORMAT = "<html>\n<head>\n<title>Redirection to {0}</title><META HTTP-EQUIV=\"Refresh\"CONTENT=\"0; URL={1}\">\n</head>\n<body>\n\n<blockquote>\n<p>This attachment is stored in your archive, and this page will attempt to redirect so that it can be viewed.  If it does not, please try clicking the following hyperlink to download the attachment.</p>\n<a href=\"{1}\">{0}</a>.\n</blockquote>\n</body>\n</html>";
        /// <summary>
        /// Shared zero-length result that StubAttachments returns when nothing was stubbed or a
        /// step reported failure. Because it has no elements, callers cannot alter it.
        /// </summary>
        private static readonly long[] empty = new long[0];

        /// <summary>
        /// Kept for WriteMimeMessage, which binds a fresh copy of the item through this service.
        /// </summary>
        public ExchangeService Service { get; private set; }

        private readonly ILog _logger = LogManager.GetLogger(typeof(EwsMailMessage));
        /// <summary>
        /// Each instance creates its own wrapper. DeleteAttachment(IAttachment) compares an entry's
        /// owning wrapper against this reference.
        /// </summary>
        private readonly EmailMessageWrapper _emailMessage;
        /// <summary>
        /// Set once by Dispose(bool), after which further calls return immediately.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Filled on the first MapiAttachments access and reused afterwards.
        /// </summary>
        private IList<EwsAttachmentEntry> _attachmentList;

        public EwsMailMessage(EmailMessage emailMessage, ExchangeService service)
        {
            // Creating the wrapper performs the server load, so constructing an EwsMailMessage
            // costs one EWS request and can throw.
            _emailMessage = new EmailMessageWrapper(emailMessage);
            Service = service;
        }

        private T TryGetLoadedProperty<T>(LoadedProps prop, T defaultValue = default(T))
        {
            return _emailMessage.TryGetLoadedProperty(prop, defaultValue);
        }

        #region IMailMessage Members

        public void WriteMimeMessage(Stream stream)
        {
            // Binds the same item again and asks only for MimeContent, because the constructor's
            // property set does not include it. Each call therefore costs an extra request.
            var mimedMessage = EmailMessage.Bind(Service, _emailMessage.Id, new PropertySet(ItemSchema.MimeContent));
            var mimeContent = mimedMessage.MimeContent.Content;
            // Writes the whole MIME byte array at the stream's current position. The stream is
            // neither flushed nor closed here.
            stream.Write(mimeContent, 0, mimeContent.Length);
        }

        public string UniqueID
        {
            get
            {
                // Base64 of PR_SEARCH_KEY, or null when the key is missing. For example, key bytes
                // 01 02 03 give "AQID". AddKeysToHash uses it as MailServerKey.
                var key = TryGetLoadedProperty(LoadedProps.PR_SEARCH_KEY, (byte[])null);
                return key == null ? null : Convert.ToBase64String(key);
            }
        }

        public string SMTPID
        {
            // Returns an empty string, not null, when the message has no internet message id.
            get { return TryGetLoadedProperty(LoadedProps.PR_INTERNET_MESSAGE_ID, string.Empty); }
        }

        public int Size
        {
            get { return TryGetLoadedProperty<int>(LoadedProps.PR_MESSAGE_SIZE); }
        }

        /// <summary>
        /// Adds one hash per file-data attachment to hashTable, in MapiAttachments order. Embedded
        /// messages add the hashes of their own attachments, not of themselves, and recursion goes
        /// as deep as the messages are nested. Calling this private method on the embedded message
        /// works because GetAsMapiMessage yields this same type.
        /// </summary>
        private void AddAttachmentHashes(ImportableMessageHashList hashTable)
        {
            foreach (var entry in MapiAttachments)
                using (var att = entry.EwsAttachment)
                {
                    if (entry.IsMessage)
                        using (var emb = att.GetAsMapiMessage())
                            emb.AddAttachmentHashes(hashTable);
                    else
                        using (var stream = att.GetStream())
                        {
                            // Attachments whose stream is null are skipped rather than hashed.
                            if (stream != null)
                                hashTable.AddHashOfStream(stream);
                        }
                }
        }

        public MessageHashCriteria CalculateHash()
        {
            // Keys are added first, then attachment hashes. Both land in the same
            // ImportableMessageHashCriteria, whose MessageHashes list collects the attachment
            // hashes.
            var criteria = new ImportableMessageHashCriteria();
            AddKeysToHash(criteria);
            var hashTable = criteria.MessageHashes;
            AddAttachmentHashes(hashTable);
            return criteria;
        }

        /// <summary>
        /// Fills the five identity keys shared by both hash calculations. A message missing
        /// properties gives a null MailServerKey, an empty subject and DateTime.MinValue as
        /// SentDate.
        /// </summary>
        public void AddKeysToHash(MessageHashCriteria hash)
        {
            hash.MailServerKey = UniqueID;
            // The internet message id is passed through PathUtils.FilterFileName, then trimmed and
            // lowercased, so ids that differ only in case or surrounding whitespace give the same
            // key.
            hash.SmtpKey = SMTPID != null ? Path.FilterFileName(SMTPID).Trim().ToLower() : null;
            hash.SentDate = TimeSent;
            // Uses the actual sender's address, not the sent-representing address returned by
            // From.
            hash.Sender = Sender.SMTPAddress;
            hash.Subject = Subject;
        }

        public IList To
        {
            get { throw new NotImplementedException(); }
        }

        public IList CC
        {
            get { throw new NotImplementedException(); }
        }

        public IList BCC
        {
            get { throw new NotImplementedException(); }
        }

        public Address From
        {
            get
            {
                // Built from the sent-representing name and address. Absent values become empty
                // strings.
                return new Address(
                    TryGetLoadedProperty(LoadedProps.PR_SENT_REPRESENTING_NAME, string.Empty),
                    TryGetLoadedProperty(LoadedProps.PR_SENT_REPRESENTING_EMAIL_ADDRESS, string.Empty));
            }
        }

        public string FromUserName
        {
            get { return string.Empty; }
        }

        public Address Sender
        {
            get
            {
                // Built from the sender properties. Absent values become empty strings, and
                // AddKeysToHash reads its SMTPAddress.
                return new Address(
                    TryGetLoadedProperty(LoadedProps.PR_SENDER_NAME, string.Empty),
                    TryGetLoadedProperty(LoadedProps.PR_SENDER_EMAIL_ADDRESS, string.Empty));
            }
        }

        public Address ReplyTo
        {
            get { throw new NotImplementedException(); }
        }

        public Components.Synchronization.Importance Importance
        {
            get { throw new NotImplementedException(); }
        }

        public Components.Synchronization.Sensitivity Sensitivity
        {
            get { throw new NotImplementedException(); }
        }

        public string Subject
        {
            get { return TryGetLoadedProperty(LoadedProps.PR_SUBJECT, string.Empty); }
        }

        public string BodyText
        {
            get { return TryGetLoadedProperty(LoadedProps.PR_BODY, string.Empty); }
        }

        public string HTMLBodyText
        {
            get { throw new NotImplementedException(); }
        }

        public string BodyCharset
        {
            get { throw new NotImplementedException(); }
        }

        public DateTime TimeSent
        {
            get { return TryGetLoadedProperty<DateTime>(LoadedProps.PR_CLIENT_SUBMIT_TIME); }
        }

        public DateTime TimeReceived
        {
            get { return TryGetLoadedProperty<DateTime>(LoadedProps.PR_MESSAGE_DELIVERY_TIME); }
        }

        public string AllHeaders
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsRead
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsRepliedTo
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsFlagged
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsSMIMEMessage
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsForwarded
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IMapiMessageStubable Members

        public StubStatus StubbingStatus
        {
            // The stored integer is cast to StubStatus. A message never stubbed has no value and
            // reads as NOT_STUBBED.
            get { return (StubStatus)TryGetLoadedProperty(LoadedProps.MESSAGE_STUBBING_STATUS, (int)StubStatus.NOT_STUBBED); }
        }

        public bool KeepLocal
        {
            // False when the property is absent.
            get { return TryGetLoadedProperty<bool>(LoadedProps.MESSAGE_KEEP_LOCAL); }
        }

        public bool IsStubbableMessageType
        {
            get
            {
                // Exact, case-sensitive match. Plain notes and notes already carrying the stubbed
                // class written by MarkStubbed qualify, so a stubbed message can be stubbed again.
                // Any other class, or a missing one, does not qualify.
                switch (TryGetLoadedProperty(LoadedProps.PR_MESSAGE_CLASS, string.Empty))
                {
                    case "IPM.Note":
                    case "IPM.Note.DalroNexStubbed":
                        return true;
                    default:
                        return false;
                }
            }
        }

        public Components.Synchronization.MailScan.StubbedMessageInfo GetStubIdentity
        {
            get
            {
                // Reads the address bytes written by MarkStubbed from the partition and storage
                // ids. When the property is absent, an empty array is passed to the identity
                // parser as is.
                var stubAddress = TryGetLoadedProperty(LoadedProps.MESSAGE_ADDRESS, new byte[0]);
                var stubParts = TelleraMessageIdentity.Create(stubAddress);
                return new Components.Synchronization.MailScan.StubbedMessageInfo(stubParts.P, stubParts.ID);
            }
        }

        public IEnumerable<IAttachment> Attachments
        {
            // Exposes the cached entries as IAttachment through a conversion helper, so it shares
            // the same lazily built list.
            get { return GenericAlgs.ConvertAll<EwsAttachmentEntry, IAttachment>(MapiAttachments); }
        }

        public IEnumerable<EwsAttachmentEntry> MapiAttachments
        {
            get
            {
                // The list is built once per instance from the attachments loaded at construction.
                // Later additions or removals on the message, such as stubs added by
                // StubAttachments, do not appear in it.
                if (_attachmentList == null)
                {
                    _attachmentList = new List<EwsAttachmentEntry>();
                    MapiAttachMethod method;
                    foreach (var attachment in _emailMessage.Attachments)
                    {
                        // Reset for each attachment. Attachments that are neither file nor item
                        // attachments keep NO_ATTACHMENT but still get an entry.
                        method = MapiAttachMethod.NO_ATTACHMENT;

                        if (attachment is FileAttachment)
                        {
                            method = MapiAttachMethod.ATTACH_BY_VALUE;
                        }
                        else if (attachment is ItemAttachment)
                        {
                            method = MapiAttachMethod.ATTACH_EMBEDDED_MSG;
                        }

                        // Each entry keeps a back-reference to this message, which
                        // DeleteAttachment(IAttachment) checks before deleting.
                        _attachmentList.Add(new EwsAttachmentEntry(this, attachment, method, attachment.Name, attachment.ContentType));
                    }
                }

                return _attachmentList;
            }
        }

        public IMailMessagePart RootPart
        {
            get { throw new NotImplementedException(); }
        }

        public StubbableMessageHashCriteria CalculateStubbableHashes(int attachThreshold, int embeddedThreshold, bool recurseEmbeddedMessages)
        {
            // Uses the same identity keys as CalculateHash, then hashes only the attachments that
            // pass the stubbability check. The thresholds go unchanged to the attachment checks,
            // and recurseEmbeddedMessages decides whether attachments inside embedded messages are
            // considered.
            var criteria = new StubbableMessageHashCriteria();
            AddKeysToHash(criteria);
            criteria.MailServerKey = UniqueID;
            criteria.SmtpKey = SMTPID != null ? Path.FilterFileName(SMTPID).Trim().ToLower() : null;
            criteria.SentDate = TimeSent;
            criteria.Sender = Sender.SMTPAddress;
            criteria.Subject = Subject;
            var hashTable = criteria.MessageHashes;
            // criteria is passed by ref so that nested calls for embedded messages set their flags
            // on this same object.
            criteria.HasStubbableAttachments = AddStubbableAttachmentHashes(ref criteria, hashTable, attachThreshold, embeddedThreshold, recurseEmbeddedMessages);
            return criteria;
        }
        private bool AddStubbableAttachmentHashes(ref StubbableMessageHashCriteria criteria, StubbableMessageHashList hashTable, int attachThreshold, int embeddedThreshold, bool recurseEmbeddedMessages)
        {
            // Becomes true once at least one attachment, at any depth reached, has been hashed.
            // Embedded messages are never hashed themselves. With recursion on, their attachments
            // are handled with recursion forced to true, so every deeper level is searched.
            bool result = false;
            foreach (var entry in MapiAttachments)
                using (var att = entry.EwsAttachment)
                {
                    if (entry.IsMessage)
                    {
                        if (recurseEmbeddedMessages)
                            using (var emb = att.GetAsMapiMessage())
                            {
                                var foundStubbable = emb.AddStubbableAttachmentHashes(ref criteria, hashTable, attachThreshold, embeddedThreshold, true);
                                result |= foundStubbable;
                            }
                    }
                    //Main file data attachment, embedded msg not stubbable
                    else
                    {
                        // Stubbable attachments are hashed under their AttachmentKey, and
                        // StubAttachments later finds each hash by that same key.
                        if (att.IsStubbable(attachThreshold, embeddedThreshold))
                        {
                            using (var stream = att.GetStream())
                            {
                                if (stream != null)
                                {
                                    string key = att.AttachmentKey;
                                    // Position moves to 128 only when the stream is longer than
                                    // the header. A stream of 128 bytes or fewer keeps its
                                    // position, and only an error is logged.
                                    if (att.IsMACBinaryFormat)
                                    {
                                        _logger.Debug(
                                            "The attachment has MacBinary format attach encoding, going to calculate the attachment hash by skipping the Mac Binary header (128 bytes) ");
                                        // skip the mac-binary header 128 bytes 

                                        if (stream.Length > MACBinaryHeaderLength)
                                            stream.Position = MACBinaryHeaderLength;
                                        else
                                            _logger.Error(
                                                "Unable to skip the Mac binary header, the attachment length is too short");
                                    }

                                    hashTable.AddHashOfStream(key, stream);
                                    result = true;
                                }
                            }
                        }
                        else
                        {
                            // A non-stubbable attachment can set both flags at once. The flags are
                            // only ever set here, so they build up across all attachments and
                            // embedded levels.
                            if (!att.IsSupportedSize(attachThreshold, embeddedThreshold))
                            {
                                criteria.HasUndersizedAttachments = true;
                            }

                            if (!att.IsSupportedType())
                            {
                                criteria.HasUnspportedAttachmentTypes = true;
                            }
                        }
                    }
                }

            return result; // whether any attachments were actually hashed
        }

        /// <summary>
        /// Replaces each stubbable attachment that has a hash in hashes with an HTML stub. Returns
        /// the original sizes of the replaced attachments, or the empty array when none were
        /// replaced or a step reported failure. Originals are removed first, then the message is
        /// marked stubbed if it was not already, then stub attachments are added, and a single
        /// SaveChanges sends it all.
        /// </summary>
        public IList<long> StubAttachments(int partitionID, long storageID, int attachThreshold, int embeddedThreshold, string server, StubbableMessageHashCriteria hashes)
        {
            Dictionary<string, byte[]> hashTable = hashes.MessageHashes.AttachmentHashTable;
            var stubs = new List<StubInfo>();
            // Size and status are read before any change, so MarkStubbed records the size before
            // stubbing and only a first stubbing writes the stubbing markers.
            var originalSize = Size;
            var status = StubbingStatus;
            foreach (var entry in MapiAttachments)
                using (var att = entry.EwsAttachment)
                {
                    if (att.IsStubbable(attachThreshold, embeddedThreshold))
                    {
                        var key = att.AttachmentKey;
                        byte[] hash;
                        // A stubbable attachment whose key is missing from the hash table, for
                        // example because the hashes were calculated with other thresholds, is
                        // left in place.
                        if (hashTable.ContainsKey(key))
                            hash = hashTable[key];
                        else
                            continue;

                        string attFileName;
                        // The hash travels base64-encoded as the stub's content info. It becomes
                        // the hash in the download query and the ATTACHMENT_HASH value that
                        // CreateStubAttachment stores on the stub.
                        stubs.Add(new StubInfo(entry.Name, Convert.ToBase64String(hash), att.GetPreservableProperties(false, out attFileName), att.Size));
                        // The removal waits on the loaded item until SaveChanges. The cached entry
                        // list is a separate collection, so the loop keeps iterating safely over
                        // it.
                        DeleteAttachment(entry);
                    }
                }
            if (stubs.Count == 0)
                return empty;
            // Only a message not yet stubbed gets its attachments made visible and the stubbing
            // markers written. Restubbing keeps the hidden flag and original size recorded the
            // first time.
            if (status != StubStatus.STUBBED)
            {
                var attachmentsWereInvisible = MakeAttachmentsVisible();
                if (!MarkStubbed(partitionID, storageID, attachmentsWereInvisible, originalSize))
                    return empty;
            }

            foreach (var stub in stubs)
            {
                // Each stub gets its own temp file, which CreateStubAttachment reads back as
                // bytes. The finally block deletes the file even when adding fails or throws.
                var fileName = System.IO.Path.GetTempFileName();
                try
                {
                    WriteStubFile(fileName, server, partitionID, storageID, stub.AttachContentInfo, stub.Filename);
                    // Stub name example: report.pdf becomes ArchivedMessages-report.pdf.html, the
                    // form that UnstubAttachments parses.
                    if (!CreateStubAttachment(STUB_NAME_PREFIX + stub.Filename + STUB_NAME_SUFFIX, fileName, stub.AttachContentInfo, stub.Props))
                    {
                        return empty;
                    }
                }
                finally
                {
                    File.Delete(fileName);
                }
            }

            // One Update sends the removals, the new stubs and the marker properties together. The
            // returned array holds stub.Size for each stub, in the order the originals were found.
            SaveChanges();
            return GenericAlgs.BuildArray(stubs, stub => stub.Size);
        }

        /// <summary>
        /// files maps a stub's hash to the path of a local copy of the original attachment. Each
        /// stubbed attachment is restored from its file and then removed. If any stub lacks a hash,
        /// has no file or fails to restore, the method returns STUBS_REMAIN without saving.
        /// Otherwise the message markers are reset and saved, even when no stubs were found.
        /// </summary>
        public UnstubResult UnstubAttachments(IDictionary<string, string> files)
        {
            var foundStubs = false;
            var noMatches = false;
            try
            {
                foreach (var entry in MapiAttachments)
                    using (var att = entry.EwsAttachment)
                    {
                        if (att.StubbingStatus() == StubStatus.STUBBED)
                        {
                            foundStubs = true;

                            string attachmentName;
                            // With true, GetPreservableProperties returns the saved attachment
                            // properties and, when recorded, the original name through
                            // attachmentName.
                            var props = att.GetPreservableProperties(true, out attachmentName);
                            if (attachmentName == null)
                            {
                                var dbname = entry.Name;
                                // Strips the 17-character prefix and 5-character suffix:
                                // ArchivedMessages-report.pdf.html has 32 characters, giving
                                // length 10 and the name report.pdf. A name shorter than 22
                                // characters makes Substring throw, and the outer catch turns that
                                // into STUBS_REMAIN.
                                var length = dbname.Length - STUB_NAME_PREFIX.Length - STUB_NAME_SUFFIX.Length;
                                attachmentName = entry.Name.Substring(STUB_NAME_PREFIX.Length, length);
                                if (attachmentName.Length == 0)
                                {
                                    attachmentName = "Untitled";
                                }
                            }

                            var hash = att.StubbingHash;
                            string fileName;
                            // Stubs with no hash or no matching file are skipped but counted as
                            // unmatched, which stops the final save.
                            if (hash == null || !files.TryGetValue(hash, out fileName))
                            {
                                noMatches = true;
                                continue;
                            }

                            try
                            {
                                // The restored attachment is added before the stub is removed. A
                                // failure is logged and marks the result as unmatched, and the
                                // loop moves on to the next attachment.
                                RestoreFromStubAttachment(attachmentName, fileName, props);
                                DeleteAttachment(entry);
                            }
                            catch (Exception e)
                            {
                                noMatches = true;
                                _logger.Error("Error occured unstubbing", e);
                            }
                        }
                    }
            }
            catch (Exception e)
            {
                _logger.Error("Error occured unstubbing", e);
                return UnstubResult.STUBS_REMAIN;
            }
            if (noMatches)
                return UnstubResult.STUBS_REMAIN;

            // Reached only when every stub found was restored, or when none existed. The message
            // class goes back to plain IPM.Note and the hidden flag saved at stubbing time is put
            // back, all in one save.
            _emailMessage.SetProperty(TelleraExtendedProperties.StubbingProperties.MESSAGE_STUBBING_STATUS, StubStatus.NOT_STUBBED);
            _emailMessage.SetProperty(ExtendedProperties.PR_MESSAGE_CLASS, "IPM.Note");
            RestoreAttachmentVisibility();
            SaveChanges();

            // NO_STUBS_FOUND is returned only after the reset and save above have run.
            if (!foundStubs)
                return UnstubResult.NO_STUBS_FOUND;
            return UnstubResult.UNSTUB_COMPLETE;
        }

        /// <summary>
        /// Migrate the stubbing option from Native to TELLERA
        /// </summary>
        /// <returns></returns>
        public bool MigrateStubbing()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes back the hidden-attachments flag that MarkStubbed saved. An absent value reads as
        /// false, so attachments are shown. Only when the read throws does wereHidden stay null,
        /// leaving HIDE_ATTACHMENTS as it is.
        /// </summary>
        private void RestoreAttachmentVisibility()
        {
            object wereHidden = null;
            try
            {
                wereHidden = TryGetLoadedProperty<bool>(LoadedProps.MESSAGE_ATTACHMENTS_WERE_HIDDEN);
            }
            catch
            {
            }
            if (wereHidden != null)
                _emailMessage.SetProperty(OutlookCommonExtendedProps.HIDE_ATTACHMENTS, wereHidden);
        }

        /// <summary>
        /// Adds the local file as a new attachment and copies the saved properties onto it by
        /// reflection. Each AttachmentStubbedProps member name must name a public settable property
        /// of the attachment and have an entry in props. Its string is converted to the property's
        /// type with Convert.ChangeType, and a missing entry or property throws to the caller.
        /// props is modified in place: Name is added from attachmentName only when absent, so a
        /// saved Name wins.
        /// </summary>
        private void RestoreFromStubAttachment(string attachmentName, string fileName, IDictionary<string, string> props)
        {
            var attachment = _emailMessage.AddFileAttachment(fileName);
            if (string.IsNullOrEmpty(attachmentName))
            {
                attachmentName = "Untitled";
            }
            if (!props.ContainsKey(AttachmentStubbedProps.Name.ToString()))
            {
                props.Add(AttachmentStubbedProps.Name.ToString(), attachmentName);
            }
            foreach (var name in Enum.GetNames(typeof(AttachmentStubbedProps)))
            {
                var info = attachment.GetType().GetProperty(name);
                var value = Convert.ChangeType(props[name], info.PropertyType);
                info.SetValue(attachment, value);
            }
        }

        private void SaveChanges()
        {
            // The only point where pending changes reach the server. AlwaysOverwrite replaces any
            // values changed on the server since the load.
            _emailMessage.Update(ConflictResolutionMode.AlwaysOverwrite);
        }

        /// <summary>
        /// Adds the stub HTML bytes and records on the stub, through the custom properties store
        /// kept in its ContentId, the stubbed status, the hash and every preserved property.
        /// RestoreFromStubAttachment later reapplies those properties.
        /// </summary>
        private bool CreateStubAttachment(string attachmentName, string fileName, string hash, IDictionary<string, string> props)
        {
            var attachment = _emailMessage.AddFileAttachment(attachmentName, File.ReadAllBytes(fileName));
            if (string.IsNullOrEmpty(attachmentName))
            {
                attachmentName = "Untitled";
            }
            // The Untitled fallback takes effect only through this assignment, because the
            // attachment was added under the original argument.
            attachment.Name = attachmentName;
            var atsAttachmentStore = GetAttachmentCustomPropertiesStore(attachment);
            // The status is stored as the enum's integer value in text form.
            atsAttachmentStore.SetPropertyValue("ATTACHMENT_STUBBING_STATUS", ((int)StubStatus.STUBBED).ToString());
            atsAttachmentStore.SetPropertyValue("ATTACHMENT_HASH", hash);
            foreach (var prop in props)
            {
                atsAttachmentStore.SetPropertyValue(prop.Key, prop.Value);
            }

            return true;
        }

        /// <summary>
        /// Writes all message-level stubbing markers: the status, whether attachments had been
        /// hidden, the packed partition and storage ids that GetStubIdentity reads back, the size
        /// before stubbing, and the stubbed class that IsStubbableMessageType still accepts.
        /// Nothing is saved here; StubAttachments saves after adding the stubs.
        /// </summary>
        private bool MarkStubbed(int partitionID, long storageID, bool attachmentsWereInvisible, int originalMessageSize)
        {
            _emailMessage.SetProperty(TelleraExtendedProperties.StubbingProperties.MESSAGE_STUBBING_STATUS, StubStatus.STUBBED);

            _emailMessage.SetProperty(TelleraExtendedProperties.StubbingProperties.MESSAGE_ATTACHMENTS_WERE_HIDDEN, attachmentsWereInvisible);
            var msgIdentity = new TelleraMessageIdentity(partitionID, storageID);
            var address = msgIdentity.ToByteArray();
            _emailMessage.SetProperty(TelleraExtendedProperties.StubbingProperties.MESSAGE_ADDRESS, address);
            _emailMessage.SetProperty(TelleraExtendedProperties.StubbingProperties.MESSAGE_ORIGINAL_SIZE, originalMessageSize);
            _emailMessage.SetProperty(ExtendedProperties.PR_MESSAGE_CLASS, "IPM.Note.DalroNexStubbed");

            return true;
        }


        /// <summary>
        /// Builds the redirect page with two layers of URL encoding. The file name and hash are
        /// encoded into the query, then the whole query is encoded again so it travels inside the
        /// target parameter. For file a b.pdf, storage id 42 and partition 3, the inner query
        /// begins ?filename=a+b.pdf&amp;msgId=42&amp;partitionId=3.
        /// </summary>
        private static void WriteStubFile(string fileName, string server, int partitionID, long storageID, string attachmentHash, string attFileName)
        {
            var encFilename = HttpUtility.UrlEncode(attFileName);
            var encHash = HttpUtility.UrlEncode(attachmentHash);
            var encURL = string.Format(STUB_URL_FORMAT, encFilename, storageID, partitionID, encHash);
            var encRedirect = string.Format(STUB_REDIRECT_FORMAT, server, HttpUtility.UrlEncode(encURL));

            var result = string.Format(STUB_CONTENT_FORMAT, HttpUtility.HtmlEncode(attFileName), encRedirect);
            // The writer overwrites the empty temp file created by GetTempFileName, using UTF-8 by
            // default.
            using (TextWriter writer = new StreamWriter(fileName))
            {
                writer.WriteLine(result);
            }
        }

        private bool MakeAttachmentsVisible()
        {
            // Clears HIDE_ATTACHMENTS when it is set, so the stubs can be seen, and returns the
            // previous value for MarkStubbed to record. An absent value reads as false and nothing
            // is written.
            var hidden = TryGetLoadedProperty<bool>(LoadedProps.HIDE_ATTACHMENTS);
            if (hidden)
                _emailMessage.SetProperty(OutlookCommonExtendedProps.HIDE_ATTACHMENTS, false);
            return hidden;
        }

        #endregion

        #region IAttachment Members

        private void DeleteAttachment(IAttachment attachment)
        {
            // Accepts only entries built by this instance's MapiAttachments. The entry's owner
            // must share this instance's wrapper, which is private to each EwsMailMessage, so an
            // entry from another wrapper of the same item is rejected.
            var entryToDelete = attachment as EwsAttachmentEntry;
            if (entryToDelete == null)
                throw new ArgumentException("Attachment is not a MAPI attachment", "attachment");
            if (entryToDelete.Message._emailMessage != _emailMessage)
                throw new ArgumentException("Attachment is not attached to this message", "attachment");
            entryToDelete.Delete();
        }

        public void DeleteAttachment(Attachment attachment)
        {
            // Unsaved attachments, which have a null Id, are removed by reference. Saved ones are
            // looked up by Id, so another object for the same attachment still removes the right
            // one. An Id that is not found throws ArgumentException.
            if (attachment.Id == null)
            {
                _emailMessage.RemoveAttachment(attachment);
                return;
            }
            var attToDelete = _emailMessage.Attachments.FirstOrDefault(a => a.Id == attachment.Id);
            if (attToDelete == null)
                throw new ArgumentException("Attachment is not a MAPI attachment", "attachment");
            _emailMessage.RemoveAttachment(attToDelete);
        }

        #endregion

        #region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            // Returns this instance for the three message capability interfaces and null for any
            // other type, including this class itself and IExtendedPropertyProvider.
            if (serviceType == typeof(IMapiMessageStubable)) return this;
            if (serviceType == typeof(IMapiMessageTaggable)) return this;
            if (serviceType == typeof(IArchivableMessage)) return this;
            return null;
        }

        #endregion


        #region IMapiMessageTaggable Members


        public TagStatus TagStatus
        {
            // The stored integer is cast to TagStatus, with NOT_TAGGED when the property is
            // absent.
            get { return (TagStatus)TryGetLoadedProperty(LoadedProps.MESSAGE_TAGGING_STATUS, (int)TagStatus.NOT_TAGGED); }
        }

        public string Tag
        {
            get { return TryGetLoadedProperty(LoadedProps.MESSAGE_POLICY_TAG, string.Empty); }
        }

        public IList<TagInfo> TagList
        {
            get
            {
                var tags = Tag;
                // Tags are colon-separated, so a value of 3:7 gives two TagInfo objects. An empty
                // Tag still gives one entry, built from an empty string.
                var tagList = new List<string>(tags.Split(':'));
                return tagList.Select(tag => new TagInfo(tag)).ToList();
            }
        }


        public TagStatus TagMessage(TagInfo tagInfo)
        {
            // Puts the new tag first and keeps every existing tag except copies of the new one and
            // entries whose tag is -1, joined with colons. With existing tags A:B and new tag B,
            // the stored value is B:A. Status and tag are saved together, and TAGGED is returned
            // in every case.
            _emailMessage.SetProperty(TelleraExtendedProperties.TaggingProperties.MESSAGE_TAGGING_STATUS,
                                             TagStatus.TAGGED);

            //For multiple tags keep the current tags
            string tagPropValue = tagInfo.ToString();
            var tagList = TagList;
            foreach (var item in tagList)
            {
                if (tagInfo.tag != item.tag && item.tag != -1)
                {
                    tagPropValue += ":" + item;
                }
            }
            _emailMessage.SetProperty(TelleraExtendedProperties.TaggingProperties.MESSAGE_POLICY_TAG, tagPropValue);

            SaveChanges();
            return TagStatus.TAGGED;
        }

        public UntagResult UntagMessage()
        {
            throw new NotImplementedException();
        }
#endregion
        #region IExtendedPropertyProvider Members

        public IAttachmentCustomPropertiesStore GetAttachmentCustomPropertiesStore(Attachment attachment)
        {
            // Each call creates a new store over the given attachment's ContentId.
            // CreateStubAttachment writes its stub properties through one of these.
            return new AttachmentCustomPropertiesStore(new AttachmentStoreAdapter(attachment));
        }

        #endregion


        #region IDisposable Members



        /// <summary>
        /// Disposing only sets the disposed flag; nothing else is released.
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (_isDisposed) return;
            _isDisposed = true;
        }

        ~EwsMailMessage()
        {
            // Do not re-create Dispose clean-up code here.
            Dispose(false);
        }
        #endregion

        #region IArchivableMessage Members


        public void MarkAsArchived()
        {
            // Sets the archiving status and saves at once, so any other change waiting on the item
            // goes out in the same update.
            _emailMessage.SetProperty(TelleraExtendedProperties.ArchivingProperties.MESSAGE_ARCHIVING_STATUS,
                                             (int)Components.Synchronization.Mailbox.MessageArchivingStatus.Archived);
            SaveChanges();
        }

        public bool WasMarkedAsArchived()
        {
            // A missing status reads as NotArchived, so only a stored Archived value returns true.
            return TryGetLoadedProperty(LoadedProps.MESSAGE_ARCHIVING_STATUS,
                                               (int)Components.Synchronization.Mailbox.MessageArchivingStatus.NotArchived) ==
                   (int)Components.Synchronization.Mailbox.MessageArchivingStatus.Archived;
        }
        #endregion


    }
}

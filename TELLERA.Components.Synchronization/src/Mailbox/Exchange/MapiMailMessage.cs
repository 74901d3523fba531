/*
 * Wraps one Exchange message reached through a MAPI COM wrapper and exposes it to the
 * synchronization code as a message that can be read, hashed, stubbed and tagged. Simple
 * properties read MAPI tags and fall back to defaults; named properties go through NamedPropMap
 * objects that are created lazily under a lock on the message and fetched from a shared
 * PropMapCache. Stubbing starts with CalculateStubbableHashes, which hashes eligible attachments;
 * StubAttachments then replaces the matching ones with small HTML redirect attachments and marks
 * the message. UnstubAttachments and MigrateStubbing later walk those stub attachments again. Each
 * instance owns its message and attachment list and releases them in Dispose, while the connection
 * is shared with instances made by CreateMessageReusingConnection.
 */
namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Runtime.InteropServices;
  using System.Runtime.InteropServices.ComTypes;
  using System.Text;
  using System.Threading;
  using System.Web;
  using TELLERA.Components.Interop;
  using TELLERA.Components.IO;
  using TELLERA.Components.Synchronization.MailScan;
  using TELLERA.Utils.Collections;
  using log4net;
  using MapiWrapper;

  /// <summary>
  /// A Mapi mail message wrapper.
  /// </summary>
  [DebuggerDisplay("TimeReceived: {TimeReceived}, Subject: {Subject}")]
  internal class MapiMailMessage : IMailMessageStubbable, IMailMessageTaggable, IMailMessage, IDisposable, IServiceProvider
  {
    /// <summary>
    /// A stub attachment's name is this prefix, then the original file name, then the suffix;
    /// UnstubAttachments strips both to recover the name when no preserved name was stored.
    /// </summary>
    private const string STUB_NAME_PREFIX = "ArchivedMessages-";
    private const string STUB_NAME_SUFFIX = ".html";

    /// <summary>
    /// Length of the MacBinary header that is skipped before hashing attachments in that encoding,
    /// so the hash covers only the data after it.
    /// </summary>
    private const int MACBinaryHeaderLength = 128;

    /// <summary>
    /// When a mapped tag equals this value, MarkStubbed, TagMessage and RestoreAttachmentVisibility
    /// skip their writes or reads.
    /// </summary>
    private const uint PT_ERROR = 10;

    /// <summary>
    /// MarkStubbed writes the stubbed message class under this tag, and UnstubAttachments sets it
    /// back to IPM.Note; IsStubbableMessageType accepts both values.
    /// </summary>
    private const uint PR_MESSAGE_CLASS_USED_FOR_LRC_FILTERING = 0x001A001E;

    /// <summary>
    /// Shared with the wrappers that CreateMessageReusingConnection makes; Dispose does not release
    /// it.
    /// </summary>
    private MapiWrapper.IMapiConnection m_connection;
    /// <summary>
    /// The COM message this instance owns. Dispose sets it to null, after which the Message
    /// property throws ObjectDisposedException.
    /// </summary>
    private MapiWrapper.IMapiMessage m_message;

    /// <summary>
    /// SetPropMap asks this cache for named-property maps, and it is passed on to wrappers built
    /// with CreateMessageReusingConnection.
    /// </summary>
    private PropMapCache m_propertyMaps;

    /// <summary>
    /// Lazily filled caches of the named-property maps for stubbing, tagging and Outlook common
    /// properties; see SetPropMap.
    /// </summary>
    private NamedPropMap m_telleraPropMap;
    private NamedPropMap m_telleraTaggingPropMap;
    private NamedPropMap m_outlookCommonPropMap;
    /// <summary>
    /// Built on the first access to MapiAttachments and disposed in Dispose.
    /// </summary>
    private MapiAttachmentList m_atts;
    private readonly ILog m_logger;

    /// <summary>
    /// Zero-length result shared by every StubAttachments path that stubs nothing or gives up.
    /// </summary>
    private static readonly long[] EMPTY = new long[0];

    public MapiMailMessage(IMapiConnection connection, IMapiMessage message, PropMapCache propertyMaps)
    {
      m_logger = LogManager.GetLogger(GetType());

      m_connection = connection;
      m_message = message;

      m_propertyMaps = propertyMaps;
    }

    /// <summary>
    /// Wraps another message on the same connection and property-map cache. The new wrapper owns
    /// the message passed in and must be disposed on its own.
    /// </summary>
    public MapiMailMessage CreateMessageReusingConnection(IMapiMessage message)
    {
      return new MapiMailMessage(
        this.m_connection, message, m_propertyMaps);
    }

    #region IDisposable Members

    /// <summary>
    /// Performs application-defined tasks associated with 
    /// freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      // The attachments are released before the message that holds them.
      if (m_atts != null)
      {
        m_atts.Dispose();
        m_atts = null;
      }

      if (m_message != null)
      {
        // Releases the message through a ComScope before the field is cleared, so any later access
        // goes through the Message guard.
        ComScope.Create(m_message).Dispose();
        m_message = null;
      }
    }

    #endregion

    public void WriteMimeMessage(Stream stream)
    {
      if (stream == null)
      {
        throw new ArgumentNullException("stream");
      }

      // ComScope releases the session when the block ends. The message's WriteMimeMessage
      // (ICustomMapiMessage) is called late bound, through its dispatch interface.
      object session = m_connection.GetSession();
      using (ComScope.Create(session))
      {
        // ManagedStream adapts the caller's .NET stream to the COM IStream that the native method
        // writes into.
        IStream s = new TELLERA.Components.IO.ManagedStream(stream);
        m_message.GetType().InvokeMember("WriteMimeMessage", System.Reflection.BindingFlags.InvokeMethod, null, m_message, new object[] { session, s });
      }
    }

    #region Base types

    /// <summary>
    /// A unique identifier for the message stored in Exchange.
    /// </summary>
    public string UniqueID
    {
      get
      {
        try
        {
          // The entry ID comes back as a string, which ConvertByteArray turns into bytes before
          // Base64 encoding, so the key is plain text inside the hash criteria.
          string value = Message.GetProperty(MapiPropTags.PR_ENTRYID) as string;
          if (value == null)
          {
            return null;
          }

          return Convert.ToBase64String(ResultRowAdapter.ConvertByteArray(value));
        }
        catch (COMException comex)
        {
          // A message with no entry ID gets a null key instead of an error; all other COM failures
          // propagate.
          if (comex.ErrorCode == (int)MapiWrapper.HR.MAPI_E_NOT_FOUND)
          {
            return null;
          }
          throw;
        }
      }
    }

    /// <summary>
    /// The internet message ID.
    /// </summary>
    public string SMTPID
    {
      get { return MapiUtility.GetPropertyValue<string>(Message, MapiPropTags.PR_INTERNET_MESSAGE_ID, String.Empty); }
    }

    /// <summary>Gets the size of the message object as a whole.</summary>
    /// <value>The message size.</value>
    /// <remarks>This size is only approximate. The sum total of all message
    /// object sizes, as stored in the message store, is equal to the size of 
    /// the message store. Some properties of a message object, particularly 
    /// its attachments, are often stored outside the message store database.
    /// These values are not reflected in the value of this property.</remarks>
    public int Size
    {
      get { return MapiUtility.GetPropertyValue<int>(Message, MapiPropTags.PR_MESSAGE_SIZE, 0); }
    }

    /// <summary>
    /// Generates hashes of all attachments and adds them to the provided hash table.
    /// </summary>
    /// <param name="hashTable">The hash table.</param>
    private void AddAttachmentHashes(ImportableMessageHashList hashTable)
    {
      // Hashes the content of every attachment that is not a message. Embedded messages are opened
      // and walked recursively, so their attachments land in the same hash list. Each attachment
      // and inner message is disposed as soon as it has been used.
      foreach (MapiAttachmentEntry att in MapiAttachments)
      {
        MapiAttachment attachment = att.MapiAttachment;
        using (attachment)
        {
          if (att.IsMessage)
          {
            using (MapiMailMessage innerMessage = attachment.GetAsMapiMessage())
            {
              innerMessage.AddAttachmentHashes(hashTable);
            }
          }
          else
          {
            using (Stream stream = attachment.GetStream())
            {
              // An attachment with no content stream adds nothing.
              if (stream != null)
              {
                hashTable.AddHashOfStream(stream);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns true when at least one stubbable attachment got a hash keyed by its AttachmentKey,
    /// counting those in embedded messages when recurseEmbeddedMessages is set. Attachments that
    /// are not stubbable are only checked to flag undersized or unsupported types in criteria.
    /// Nested calls update criteria through the same reference.
    /// </summary>
    private bool AddStubbableAttachmentHashes(ref StubbableMessageHashCriteria criteria,
      StubbableMessageHashList hashTable, int attachThreshold, int embeddedThreshold,
      bool recurseEmbeddedMessages)
    {
      bool isStubbable = false;

      foreach (MapiAttachmentEntry att in this.MapiAttachments)
      {
        MapiAttachment attachment = att.MapiAttachment;
        using (attachment)
        {
          if (att.IsMessage)
          {
            // Must recurse to see nested attachments
            if (recurseEmbeddedMessages)
            {
              using (MapiMailMessage innerMessage = attachment.GetAsMapiMessage())
              {
                bool stubbableParent = innerMessage.AddStubbableAttachmentHashes(ref criteria,
                  hashTable, attachThreshold, embeddedThreshold, true);

                // The OR keeps a true result from any nested message.
                isStubbable |= stubbableParent;
              }
            }
          }
          else
          {
            bool stubbableAttachment = attachment.IsStubbable(attachThreshold, embeddedThreshold);
            if (stubbableAttachment)
            {
              using (Stream stream = attachment.GetStream())
              {
                if (stream != null)
                {
                  string key = attachment.AttachmentKey;

                  // Example: a 5000-byte MacBinary attachment is hashed from byte 128 on, so two
                  // copies that differ only in the header hash the same. With 128 bytes or fewer
                  // the header cannot be skipped; an error is logged and the stream is hashed from
                  // its current position.
                  if (attachment.IsMACBinaryFormat)
                  {
                    m_logger.Debug(
                      "The attachment has MacBinary format attach encoding, going to calculate the attachment hash by skipping the Mac Binary header (128 bytes) ");
                    if (stream.Length > MACBinaryHeaderLength)
                    {
                      stream.Position = MACBinaryHeaderLength;
                    }
                    else
                    {
                      m_logger.Error(
                        "Unable to skip the Mac binary header, the attachment length is too short");
                    }
                  }

                  // Keying the hash by attachment lets StubAttachments look it up later through
                  // AttachmentKey.
                  hashTable.AddHashOfStream(key, stream);

                  isStubbable = true;
                }

              }

            }
            else
            {
              // These flags are only ever set to true here, so they accumulate across all
              // attachments and nested messages.
              if (!attachment.IsSupportedSize(attachThreshold, embeddedThreshold))
              {
                criteria.HasUndersizedAttachments = true;
              }

              if (!attachment.IsSupportedType())
              {
                criteria.HasUnspportedAttachmentTypes = true;
              }
            }
          }
        }
      }

      return isStubbable;
    }

    /// <summary>
    /// Calculates the hash criteria for this message.
    /// </summary>
    /// <returns>The message keys and attachment hashes.</returns>
    public MessageHashCriteria CalculateHash()
    {
      // Builds the import criteria: the message keys plus hashes of all attachments. Embedded
      // messages are always recursed, unlike in the stubbable variant.
      ImportableMessageHashCriteria criteria = new ImportableMessageHashCriteria();

      AddKeysToHash(criteria);

      ImportableMessageHashList hashTable = criteria.MessageHashes;
      AddAttachmentHashes(hashTable);

      return criteria;
    }

    /// <summary>
    /// Calculates the message keys that are exposed through the <see cref="IMailMessage"/> interface.
    /// </summary>
    /// <param name="hash">The hash into which to place the keys.</param>
    public void AddKeysToHash(MessageHashCriteria hash)
    {
      // Null when the message has no entry ID; see UniqueID.
      hash.MailServerKey = UniqueID;

      if (SMTPID != null)
      {
        // The SMTP key passes through PathUtils.FilterFileName and is then trimmed and lowercased,
        // so IDs that differ only in case or surrounding spaces compare equal.
        hash.SmtpKey = PathUtils.FilterFileName(SMTPID).Trim().ToLower();
      }
      else
      {
        hash.SmtpKey = null;
      }

      hash.SentDate = TimeSent;
      // Sender comes from the sender name and address properties, while From uses the
      // sent-representing ones.
      hash.Sender = Sender.SMTPAddress;
      hash.Subject = Subject;
    }
    #endregion

    #region IMailMessage Members

    /// <summary>
    /// Only part of IMailMessage is read from MAPI. This member, and the others that throw
    /// NotSupportedException, must not be called on this wrapper.
    /// </summary>
    public IList To
    {
      get { throw new NotSupportedException(); }
    }

    public IList CC
    {
      get { throw new NotSupportedException(); }
    }

    public IList BCC
    {
      get { throw new NotSupportedException(); }
    }

    public Address From
    {
      get { return MapiUtility.GetAddressPropertyValue(Message, MapiPropTags.PR_SENT_REPRESENTING_NAME, MapiPropTags.PR_SENT_REPRESENTING_EMAIL_ADDRESS); }
    }

    public string FromUserName
    {
      // Always empty for MAPI messages.
      get { return string.Empty; }
    }

    public Address Sender
    {
      get { return MapiUtility.GetAddressPropertyValue(Message, MapiPropTags.PR_SENDER_NAME, MapiPropTags.PR_SENDER_EMAIL_ADDRESS); }
    }

    public Address ReplyTo
    {
      get { throw new NotSupportedException(); }
    }

    public TELLERA.Components.Synchronization.Importance Importance
    {
      get { throw new NotSupportedException(); }
    }

    public TELLERA.Components.Synchronization.Sensitivity Sensitivity
    {
      get { throw new NotSupportedException(); }
    }

    public string Subject
    {
      get { return MapiUtility.GetPropertyValue<string>(Message, MapiPropTags.PR_SUBJECT, String.Empty); }
    }

    public string BodyText
    {
      get { return MapiUtility.GetPropertyValue<string>(Message, MapiPropTags.PR_BODY, String.Empty); }
    }

    public string HTMLBodyText
    {
      get { throw new NotSupportedException(); }
    }

    public string BodyCharset
    {
      get { throw new NotSupportedException(); }
    }

    public DateTime TimeSent
    {
      // A missing date reads as DateTime.MinValue instead of throwing.
      get { return MapiUtility.GetPropertyValue<DateTime>(Message, MapiPropTags.PR_CLIENT_SUBMIT_TIME, DateTime.MinValue); }
    }

    public DateTime TimeReceived
    {
      get { return MapiUtility.GetPropertyValue<DateTime>(Message, MapiPropTags.PR_MESSAGE_DELIVERY_TIME, DateTime.MinValue); }
    }

    public string AllHeaders
    {
      get { throw new NotSupportedException(); }
    }

    public bool IsRead
    {
      get { throw new NotSupportedException(); }
    }

    public bool IsRepliedTo
    {
      get { throw new NotSupportedException(); }
    }

    public bool IsFlagged
    {
      get { throw new NotSupportedException(); }
    }

    public bool IsSMIMEMessage
    {
      get { throw new NotSupportedException(); }
    }

    public bool IsForwarded
    {
      get { throw new NotSupportedException(); }
    }

    public StubStatus StubbingStatus
    {
      get
      {
        // A message without the status property counts as NOT_STUBBED.
        return (StubStatus)MapiUtility.GetPropertyValue<int>(Message,
          TelleraPropertyMap.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_STUBBING_STATUS),
          (int)StubStatus.NOT_STUBBED);
      }
    }

    public bool KeepLocal
    {
      get
      {
        return MapiUtility.GetPropertyValue<bool>(Message,
          TelleraPropertyMap.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_KEEP_LOCAL),
          false);
      }
    }

    /// <summary>
    /// Gets whether this is a stubbable message type.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is stubbable message type; otherwise, <c>false</c>.
    /// </value>
    public bool IsStubbableMessageType
    {
      get
      {
        switch (MapiUtility.GetPropertyValue<string>(
          Message, MapiPropTags.PR_MESSAGE_CLASS, String.Empty))
        {
          // Both plain notes and notes that already carry the stubbed class qualify, so a stubbed
          // message can be processed again.
          case "IPM.Note":
          case "IPM.Note.DalroNexStubbed":
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Gets the MDB partition and storage identifier from the stub link.
    /// </summary>
    public StubbedMessageInfo GetStubIdentity
    {
      get
      {
        uint prop = TelleraPropertyMap.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_ADDRESS);
        string identifierBlob = MapiUtility.GetPropertyValue<string>(Message, prop, String.Empty);
        // A missing address yields an empty blob; how TelleraMessageIdentity.Create treats it decides
        // the result for unstubbed messages.
        TelleraMessageIdentity identity = TelleraMessageIdentity.Create(ResultRowAdapter.ConvertByteArray(identifierBlob));
        return new StubbedMessageInfo(identity.P, identity.ID);
      }
    }

    /// <summary>
    /// Writes the stub markers: the stubbing status, whether attachments had been hidden, the
    /// packed partition and storage identity, the original size and the stubbed message class.
    /// Returns false before writing anything if any needed named tag cannot be mapped. The changes
    /// are saved only by the caller's SaveChanges.
    /// </summary>
    private bool MarkStubbed(int partitionID, long storageID,
      bool attachmentsWereInvisible, int originalMessageSize)
    {
      NamedPropMap map = TelleraPropertyMap;
      // If the cached map lacks entries, the cache field is cleared and a map is built directly on
      // the message with NamedPropMap.Create's flag set; the rebuilt map is used only here.
      if (map.HasUnmappedEntries())
      {
        m_telleraPropMap = null;
        map = NamedPropMap.Create(m_message, TELLERANamedProps.PropertySet,
          typeof(TELLERANamedProps.StubbingProperties), true);

        if (map.HasUnmappedEntries())
        {
          return false;
        }
      }

      uint statusProp = map.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_STUBBING_STATUS);
      if (statusProp == PT_ERROR)
      {
        return false;
      }

      uint visibleProp = map.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_ATTACHMENTS_WERE_HIDDEN);
      if (visibleProp == PT_ERROR)
      {
        return false;
      }

      uint messageAddressProp = map.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_ADDRESS);
      if (messageAddressProp == PT_ERROR)
      {
        return false;
      }

      uint messageOriginalSizeProp = map.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_ORIGINAL_SIZE);
      if (messageOriginalSizeProp == PT_ERROR)
      {
        return false;
      }

      m_message.SetProperty(statusProp, StubStatus.STUBBED);
      m_message.SetProperty(visibleProp, attachmentsWereInvisible);

      // The identity is serialized to bytes and stored as a string via ConvertByteArrayToString,
      // the reverse of what GetStubIdentity reads back.
      TelleraMessageIdentity endpoint = new TelleraMessageIdentity(partitionID, storageID);
      byte[] identifier = endpoint.ToByteArray();
      string identifierBlob = ResultRowAdapter.ConvertByteArrayToString(identifier);
      m_message.SetProperty(messageAddressProp, identifierBlob);

      m_message.SetProperty(messageOriginalSizeProp, originalMessageSize);


      m_message.SetProperty(PR_MESSAGE_CLASS_USED_FOR_LRC_FILTERING, "IPM.Note.DalroNexStubbed");

      return true;
    }

    #endregion

    internal NamedPropMap TelleraPropertyMap
    {
      get
      {
        if (m_telleraPropMap != null)
        {
          return m_telleraPropMap;
        }

        return SetPropMap(ref m_telleraPropMap, TELLERANamedProps.PropertySet, typeof(TELLERANamedProps.StubbingProperties));
      }
    }

    internal NamedPropMap TelleraTaggingPropertyMap
    {
      get
      {
        if (m_telleraTaggingPropMap != null)
        {
          return m_telleraTaggingPropMap;
        }

        return SetPropMap(ref m_telleraTaggingPropMap, TELLERANamedProps.PropertySet, typeof(TELLERANamedProps.TaggingProperties));
      }
    }

    /// <summary>
    /// Fills a given cache field at most once. The null check and PropMapCache.Create both run
    /// under a lock on the message object, so concurrent callers get the same map. The ref
    /// parameter lets this one helper fill any of the three cache fields.
    /// </summary>
    private NamedPropMap SetPropMap(ref NamedPropMap map, Guid set, Type entryList)
    {
      bool lockTaken = false;
      IMapiMessage lockObject = m_message;
      try
      {
        // With lockTaken, Exit runs only if the lock was actually acquired, even when Enter is
        // interrupted by an exception.
        Monitor.Enter(lockObject, ref lockTaken);
        if (map == null)
        {
          map = m_propertyMaps.Create(m_message, set, entryList);
        }

        return map;
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(lockObject);
      }

    }

    internal IMessageAttachment OpenAttachment(uint attachmentNumber)
    {
      return m_message.OpenAttachment(attachmentNumber);
    }

    #region IMailMessageStubbable Members

    public IEnumerable<IAttachment> Attachments
    {
      // Exposes the cached MAPI attachment entries as IAttachment.
      get { return Algorithms.ConvertAll<MapiAttachmentEntry, IAttachment>(this.MapiAttachments); }
    }

    public IEnumerable<MapiAttachmentEntry> MapiAttachments
    {
      get
      {
        // The list is built once and the same list object is reused until Dispose.
        if (m_atts == null)
        {
          m_atts = new MapiAttachmentList(this.m_message, this);
        }

        return m_atts.MapiAttachments;
      }
    }

    public IMailMessagePart RootPart
    {
      get { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Used by the read-only properties, so any access after Dispose fails with
    /// ObjectDisposedException.
    /// </summary>
    private IMapiMessage Message
    {
      get
      {
        if (m_message == null)
        {
          throw new ObjectDisposedException(typeof(IMapiMessage).Name);
        }

        return m_message;
      }
    }

    private NamedPropMap OutlookCommonPropMap
    {
      get
      {
        if (m_outlookCommonPropMap != null)
        {
          return m_outlookCommonPropMap;
        }

        return SetPropMap(ref m_outlookCommonPropMap, OutlookPropSets.Common, typeof(OutlookCommonNamedProps));
      }
    }

    /// <summary>
    /// Creates a new attachment from the HTML stub file, names it, and tags it as stubbed with the
    /// content hash. The preserved properties are copied in under named tags. Returns false only
    /// when the stubbing map cannot be completed; ComScope releases the attachment on every path.
    /// </summary>
    private bool CreateStubAttachment(string attachmentName, string fileName, string hash,
      IEnumerable<TelleraNamedPropValue> props)
    {
      IMessageAttachment att = m_message.CreateAttachment();
      using (ComScope.Create(att))
      {
        att.LoadFromFile(fileName);

        if (attachmentName == null || attachmentName.Length == 0)
        {
          attachmentName = "Untitled";
        }

        att.fileName = attachmentName;
        att.Name = attachmentName;

        NamedPropMap map = TelleraPropertyMap;
        // Same rebuild as in MarkStubbed, except that the fresh map is created on the attachment
        // object.
        if (map.HasUnmappedEntries())
        {
          m_telleraPropMap = null;
          map = NamedPropMap.Create(
            att, TELLERANamedProps.PropertySet, typeof(TELLERANamedProps.StubbingProperties), true);

          if (map.HasUnmappedEntries())
          {
            return false;
          }
        }

        uint statusProp = map.GetMappedTag(TELLERANamedProps.StubbingProperties.ATTACHMENT_STUBBING_STATUS);
        uint hashProp = map.GetMappedTag(TELLERANamedProps.StubbingProperties.ATTACHMENT_HASH);

        att.SetProperty(statusProp, StubStatus.STUBBED);
        att.SetProperty(hashProp, hash);
        // Preserved properties are written through the TELLERA named-property mapping, so they can be
        // restored after the archived content comes back.
        foreach (TelleraNamedPropValue nprop in props)
        {
          uint prop = map.GetMappedTag(nprop.PropId.TelleraPropTag);
          att.SetProperty(prop, nprop.Value);
        }

        // Save commits the attachment to the message; the message itself is saved later by
        // StubAttachments.
        att.Save();
        att.Close();
      }
      return true;
    }

    internal void DeleteAttachment(uint attachmentNumber)
    {
      m_message.DeleteAttachment(attachmentNumber);
    }

    private void DeleteAttachment(IAttachment attachment)
    {
      MapiAttachmentEntry mapiAttachment = attachment as MapiAttachmentEntry;
      if (mapiAttachment == null)
      {
        throw new ArgumentException("Attachment is not a MAPI attachment", "attachment");
      }

      // Comparing references to the underlying COM messages makes sure the index belongs to this
      // message and not to one wrapped by another instance.
      if (mapiAttachment.Message.m_message != m_message)
      {
        throw new ArgumentException("Attachment is not attached to this message", "attachment");
      }

      // Attachments are deleted by their index in this message.
      DeleteAttachment(mapiAttachment.Index);
    }

    private void SaveChanges()
    {
      m_message.Save();
    }
    #endregion

    #region IMailMessageStubbable Members

    /// <summary>
    /// Fills the message keys, then hashes every stubbable attachment and records why the others
    /// were skipped. StubAttachments later matches attachments against these hashes by attachment
    /// key and leaves any attachment without a hash in place.
    /// </summary>
    public StubbableMessageHashCriteria CalculateStubbableHashes(int attachThreshold, int embeddedThreshold, bool recurseEmbeddedMessages)
    {
      StubbableMessageHashCriteria criteria = new StubbableMessageHashCriteria();

      AddKeysToHash(criteria);

      criteria.MailServerKey = UniqueID;

      if (SMTPID != null)
      {
        criteria.SmtpKey = PathUtils.FilterFileName(SMTPID).Trim().ToLower();
      }
      else
      {
        criteria.SmtpKey = null;
      }

      criteria.SentDate = TimeSent;
      criteria.Sender = Sender.SMTPAddress;
      criteria.Subject = Subject;

      StubbableMessageHashList hashTable = criteria.MessageHashes;

      bool stubbable = AddStubbableAttachmentHashes(ref criteria, hashTable,
        attachThreshold, embeddedThreshold, recurseEmbeddedMessages);

      // True if any attachment was hashed, including nested ones when recursion is on.
      criteria.HasStubbableAttachments = stubbable;

      return criteria;

    }

    /// <summary>
    /// Replaces each stubbable attachment that has a hash from CalculateStubbableHashes with an
    /// HTML stub pointing at the archive, marks the message on its first stubbing, then saves.
    /// Returns the original sizes of the replaced attachments, or EMPTY when nothing was stubbed or
    /// a step failed. A failing step returns before SaveChanges, so this method does not save the
    /// deletions already made.
    /// </summary>
    public IList<long> StubAttachments(int partitionID, long storageID, int attachThreshold,
      int embeddedThreshold, string server, StubbableMessageHashCriteria hashes)
    {
      Dictionary<string, byte[]> attachmentStreams = hashes.MessageHashes.AttachmentHashTable;
      List<StubInfo> stubbedAttachments = new List<StubInfo>();

      // Size and status are read before any attachment is removed, so MarkStubbed records the size
      // of the original message.
      int originalMsgSize = this.Size;
      StubStatus originalStubState = this.StubbingStatus;

      // Loop through all unstubbed attachments
      foreach (MapiAttachmentEntry attach in this.MapiAttachments)
      {
        MapiAttachment att = attach.MapiAttachment;
        using (att)
        {
          // If the attachment is already stubbed or it is smaller
          // than the threshold, move to the next attachment
          if (!att.IsStubbable(attachThreshold, embeddedThreshold))
          {
            continue;
          }

          byte[] hash;

          string attachmentKey = att.AttachmentKey;

          // Attachments missing from the precomputed hash table are left in place.
          if (attachmentStreams.ContainsKey(attachmentKey))
          {
            hash = attachmentStreams[attachmentKey];
          }
          else
          {
            continue;
          }

          string serializedProperties;
          // The preservable properties and the size are captured before the deletion, since the
          // attachment is gone afterwards; the out string is not used here.
          stubbedAttachments.Add(
            new StubInfo(attach.Name, Convert.ToBase64String(hash),
            att.GetPreservableProperties(false, out serializedProperties), att.Size)
          );

          DeleteAttachment(attach);

        }
      }

      // Nothing was stubbed
      if (stubbedAttachments.Count == 0)
      {
        return EMPTY; // empty array -- not the "not stubbable" flag
      }

      // Mark the message as stubbed
      if (originalStubState != StubStatus.STUBBED)
      {
        // An already stubbed message keeps its existing markers; only the first stubbing clears
        // the hide flag and records its earlier value.
        bool hadHiddenAttachments = MakeAttachmentsVisible();

        if (!MarkStubbed(partitionID, storageID, hadHiddenAttachments, originalMsgSize))
        {
          return EMPTY; // empty array -- not the "not stubbable" flag
        }
      }

      // Write each attachment into the message
      foreach (StubInfo stub in stubbedAttachments)
      {
        // Write the attachment to a temp file
        string tempFile = Path.GetTempFileName();
        // Each stub goes through its own temp file, which finally deletes even when
        // CreateStubAttachment fails or throws.
        try
        {
          WriteStubFile(tempFile, server, partitionID,
            storageID, stub.AttachContentInfo, stub.Filename);

          // Example: an attachment named report.pdf becomes a stub named
          // ArchivedMessages-report.pdf.html.
          if (!CreateStubAttachment(STUB_NAME_PREFIX + stub.Filename + STUB_NAME_SUFFIX,
            tempFile, stub.AttachContentInfo, stub.Props)
            )
          {
            return EMPTY; // empty array -- not the "not stubbable" flag
          }
        }
        finally
        {
          File.Delete(tempFile);
        }
      }

      SaveChanges();

      // One size for each stubbed attachment, in the order the attachments were stubbed.
      return
        Algorithms.BuildArray(stubbedAttachments,
        delegate(StubInfo stub) { return stub.Size; });
    }

    private Dictionary<string, string> ConvertPreservablesForMigration(
      IEnumerable<TelleraNamedPropValue> preservables)
    {
      Dictionary<string, string> preservablesDict = new Dictionary<string, string>();

      // Maps TELLERA property ids to EWS attachment property names. Ids 43 and 46 both map to "Name",
      // and the first one met wins because duplicates are skipped.
      Dictionary<uint, string> telleraPropTagToExchangeAttPropTag = new Dictionary<uint, string>
                                                                 {
                                  {48, "ContentId"},
                                  {50, "ContentType"},
                                  {51, "ContentLocation"},
                                  {43, "Name"},
                                  {44, "IsInline"},
                                  {46, "Name"}
                                        };

      // Properties with an unmapped id or a null value are skipped, and kept values are stored as
      // strings through ToString.
      foreach (var prop in preservables)
      {
        if (!(telleraPropTagToExchangeAttPropTag.ContainsKey(prop.PropId.TelleraPropTag.PropertyId))
            || prop.Value == null) continue;

        string newPropName = telleraPropTagToExchangeAttPropTag[prop.PropId.TelleraPropTag.PropertyId];

        if (preservablesDict.ContainsKey(newPropName))
        {
          continue;
        }

        m_logger.DebugFormat(
          "Add preservable property with id {0} as EWS attachment property '{1}' with value '{2}'",
          prop.PropId, newPropName, prop.Value);

        preservablesDict.Add(telleraPropTagToExchangeAttPropTag[prop.PropId.TelleraPropTag.PropertyId],
          prop.Value.ToString());
      }

      return preservablesDict;
    }

    /// <summary>
    /// Builds a flat JSON object from the dictionary, writing only entries with non-empty values,
    /// in enumeration order. Example: ContentType text/plain, an empty ContentId and Name a.pdf
    /// give {"ContentType":"text/plain","Name":"a.pdf"}; an empty dictionary gives {}. Keys and
    /// values go between the quotes unchanged.
    /// </summary>
    private static string SerializeStringDictionaryAsJson(Dictionary<string, string> dictionary)
    {
      StringBuilder serializedDictionary = new StringBuilder("{");
      // Empty before the first written entry and a comma after it, so skipped entries never leave
      // stray commas.
      string tokenReminder = "";
      foreach (var prop in dictionary)
      {
        if (!String.IsNullOrEmpty(prop.Value))
        {
          serializedDictionary.AppendFormat(tokenReminder + "\"{0}\":\"{1}\"",
            prop.Key, prop.Value);
          tokenReminder = ",";
        }
      }
      serializedDictionary.Append("}");
      return serializedDictionary.ToString();

    }

    #endregion

    #region IMailMessageStubbable Members

    /// <summary>
    /// Rewrites every stubbed attachment so that its preserved properties, hash and stubbed status
    /// are stored as JSON in the attachment's content ID, saving each attachment as it goes.
    /// Returns true only if stubbed attachments were found and every write succeeded. A failure on
    /// one attachment still lets the others be processed, but then the message is not saved and
    /// false is returned.
    /// </summary>
    public bool MigrateStubbing()
    {
      bool hasStubbedAttachments = false;
      bool hasHashCalculationFailed = false;
      try
      {
        foreach (var attach in this.MapiAttachments)
        {

          MapiAttachment attachment = attach.MapiAttachment;
          using (attachment)
          {
            bool isStubbedAttachment = attachment.StubbingStatus() == StubStatus.STUBBED;
            if (!isStubbedAttachment) continue;
     
            hasStubbedAttachments = true;

            string hash;

            // The out value is used here only for logging.
            IEnumerable<TelleraNamedPropValue> preservables =
              attachment.GetPreservableProperties(true, out hash);

            if (!String.IsNullOrEmpty(hash))
              m_logger.Debug("Process attachment " + hash);

            var preservablesDict = ConvertPreservablesForMigration(preservables);

            // These keys come from the stubbing ids and differ from the property names the
            // conversion produces, so Add does not collide with them.
            preservablesDict.Add(TELLERANamedProps.StubbingPropIDs.ATTACHMENT_HASH.ToString(), attachment.StubbingHash);
            m_logger.Debug(
              "Add property ATTACHMENT_HASH with value '" + attachment.StubbingHash + "'");

            preservablesDict.Add(TELLERANamedProps.StubbingPropIDs.ATTACHMENT_STUBBING_STATUS.ToString(),
              ((int)StubStatus.STUBBED).ToString());
            m_logger.Debug(
              "Add property ATTACHMENT_STUBBING_STATUS with value '" + ((int)StubStatus.STUBBED).ToString() + "'");


            string serializedDictionary = SerializeStringDictionaryAsJson(preservablesDict);
            m_logger.Debug("Resulted JSON for saving to ContentId:\n" + serializedDictionary);

            try
            {
              var attHandle = attachment.AttHandle;
              // A null handle is turned into an exception, so it is logged and counted like any
              // other write failure.
              if (attHandle == null)
              {
                throw new NullReferenceException("attachment.AttHandle is nulls");
              }
              attHandle.SetProperty(MapiPropTags.PR_ATTACH_CONTENT_ID_W, serializedDictionary);
              attHandle.Save();
            }
            catch (Exception e)
            {
              hasHashCalculationFailed = true;
              m_logger.Error("Error occured during setting property PR_ATTACH_CONTENT_ID_W to JSON:" + serializedDictionary, e);
            }

          }
        }
      }
      catch (Exception e)
      {
        // Failures outside the per-attachment write, such as while enumerating or reading
        // attachments, abort the migration with false.
        m_logger.Error("Error occured stubmigration", e);
        return false;
      }

      if (hasHashCalculationFailed)
      {
        return false;
      }

      SaveChanges();

      return hasStubbedAttachments;
    }

    /// <summary>
    /// Replaces each stubbed attachment with the archived file that files maps to under its stub
    /// hash, restoring its name and preserved properties. Only when every stub was restored is the
    /// message reset to NOT_STUBBED, its class set back to IPM.Note and its hide flag restored
    /// before saving. A missing file or any failure returns STUBS_REMAIN without saving; a message
    /// with no stubs is still reset and saved and reports NO_STUBS_FOUND.
    /// </summary>
    public UnstubResult UnstubAttachments(IDictionary<string, string> files)
    {
      bool hasStubbedAttachments = false;
      bool hasUnstubFailed = false;
      try
      {
        foreach (var attach in this.MapiAttachments)
        {

          MapiAttachment attachment = attach.MapiAttachment;
          using (attachment)
          {
            bool isStubbedAttachment = attachment.StubbingStatus() == StubStatus.STUBBED;
            if (!isStubbedAttachment) continue;

            hasStubbedAttachments = true;

            string attachmentName;

            // The out value is the preserved original name, when one was stored.
            var preservables =
              attachment.GetPreservableProperties(true, out attachmentName);

            // Otherwise the name is cut out of the stub name. Example:
            // ArchivedMessages-report.pdf.html has length 32, so 32 - 17 - 5 = 10 characters taken
            // from index 17 give report.pdf. A name shorter than prefix plus suffix makes
            // Substring throw, and the outer catch turns that into STUBS_REMAIN.
            if (attachmentName == null)
            {
              string fullAttachmentName = attach.Name;
              int attachmentNameLength = fullAttachmentName.Length - STUB_NAME_PREFIX.Length - STUB_NAME_SUFFIX.Length;
              attachmentName = attach.Name.Substring(STUB_NAME_PREFIX.Length, attachmentNameLength);
              if (attachmentName.Length == 0)
              {
                attachmentName = "Untitled";
              }
            }

            string filename;
            string hash = attachment.StubbingHash;
            // The stub hash is the key into files; stubs with no hash or no archived file stay in
            // place.
            if (hash == null || !files.TryGetValue(hash, out filename))
            {
              hasUnstubFailed = true;
              continue;
            }


            try
            {
              // The restored attachment is created before the stub is deleted, so a restore that
              // throws leaves the stub in place.
              this.RestoreFromStubAttachment(attachmentName, filename, preservables);

              DeleteAttachment(attach);
            }
            catch
            {
              hasUnstubFailed = true;
              m_logger.Error(String.Format("Error occured unstubbing"));

            }

          }
        }
      }
      catch (Exception e)
      {
        m_logger.Error(String.Format("Error occured unstubbing"), e);
        return UnstubResult.STUBS_REMAIN;
      }

      if (hasUnstubFailed)
      {
        return UnstubResult.STUBS_REMAIN;
      }

      // Reached only when no stub failed.
      uint prop = TelleraPropertyMap.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_STUBBING_STATUS);
      m_message.SetProperty(prop, StubStatus.NOT_STUBBED);
      m_message.SetProperty(PR_MESSAGE_CLASS_USED_FOR_LRC_FILTERING, "IPM.Note");

      RestoreAttachmentVisibility();

      SaveChanges();

      if (!hasStubbedAttachments)
      {
        return UnstubResult.NO_STUBS_FOUND;
      }

      if (!hasUnstubFailed)
      {
        return UnstubResult.UNSTUB_COMPLETE;
      }

      return UnstubResult.STUBS_REMAIN;
    }

    /// <summary>
    /// Reconstructs an attachment from a stub attachment
    /// </summary>
    /// <param name="attachmentName">The name of the reconstructed attachment</param>
    /// <param name="fileName">The file holding the archived attachment content</param>
    /// <param name="props">The properties to restore on the attachment</param>
    private void RestoreFromStubAttachment(string attachmentName, string fileName, IEnumerable<TelleraNamedPropValue> props)
    {
      IMessageAttachment att = m_message.CreateAttachment();

      // ComScope releases the new attachment once it is saved and closed.
      using (ComScope.Create(att))
      {
        att.LoadFromFile(fileName);

        if (attachmentName == null || attachmentName.Length == 0)
        {
          attachmentName = "Untitled";
        }

        att.fileName = attachmentName;
        att.Name = attachmentName;

        foreach (var nprop in props)
        {
          // When unstubbing, preserved properties are written back under their original MAPI tags
          // rather than the TELLERA named tags.
          att.SetProperty((uint)nprop.PropId.MapiPropTag, nprop.Value);
        }
        att.Save();
        att.Close();
      }
    }

    #endregion

    #region IMailMessageStubbable Members

    /// <summary>
    /// Builds the stub page. The file name and hash are URL-encoded into a query, and the whole
    /// query is URL-encoded again as the redirect target on server. Example: file a b.pdf, storage
    /// 42 and partition 3 give ?filename=a+b.pdf&amp;msgId=42&amp;partitionId=3&amp;hash=..., which
    /// becomes %3ffilename%3da%2bb.pdf%26msgId%3d42... after the target parameter. The page embeds
    /// that URL HTML-attribute-encoded.
    /// </summary>
    private static void WriteStubFile(string fileName, string server, int partitionID,
      long storageID, string attachmentHash, string attFileName)
    {
      // Generate the attachment URL
      string encFileName = HttpUtility.UrlEncode(attFileName);
      string encHash = HttpUtility.UrlEncode(attachmentHash);
      string urlParams =
        String.Format(STUB_URL_FORMAT, encFileName, storageID, partitionID, encHash);
      string attUrl =
        String.Format(STUB_REDIRECT_FORMAT, server, HttpUtility.UrlEncode(urlParams));

      // Generate the HTML for the stub
      string fileContents =
        String.Format(STUB_CONTENT_FORMAT, HttpUtility.HtmlEncode(attFileName), HttpUtility.HtmlAttributeEncode(attUrl));

      // Write it to disk
      TextWriter writer = new StreamWriter(fileName);
      try
      {
        // The writer is closed in finally, so the file is complete and released before
        // CreateStubAttachment loads it.
        writer.WriteLine(fileContents);
      }
      finally
      {
        writer.Close();
      }
    }

    /// <summary>
    /// {0} is the server prefix and {1} the encoded query built from STUB_URL_FORMAT.
    /// </summary>
    private static readonly String STUB_REDIRECT_FORMAT =
      @"{0}/wfe/redirect.do?target=downloadAttachment.do{1}";

    /// <summary>
    /// {0} is the URL-encoded file name, {1} the storage ID, {2} the partition ID and {3} the
    /// URL-encoded hash.
    /// </summary>
    private static readonly String STUB_URL_FORMAT =
      @"?filename={0}&msgId={1}&partitionId={2}&hash={3}";

    /// <summary>
    /// {0} is the HTML-encoded file name, shown as the title and the link text; {1} is the download
    /// URL, used both by a zero-delay refresh and by the fallback link.
    /// </summary>
    private static readonly String STUB_CONTENT_FORMAT = "<html>\n" +
      "<head>\n" +
      "<title>Redirection to {0}</title>" +
      @"<META HTTP-EQUIV=""Refresh""" +
      @"CONTENT=""0; URL={1}"">" +
      "\n</head>\n" +
      "<body>\n\n" +
      "<blockquote>\n" +
      "<p>This attachment is stored in your archive, and " +
      "this page will attempt to redirect so that it can be viewed." +
      "  If it does not, please try clicking the following hyperlink to download " +
      "the attachment.</p>\n" +
      @"<a href=""{1}"">{0}</a>." +
      "\n</blockquote>\n" +
      "</body>\n</html>";

    #endregion

    /// <summary>
    /// Clear the attachment visibility flag.
    /// </summary>
    /// <returns>Returns the original value of the flag.</returns>
    /// <exception cref="COMException">For unexpected and unsupported errors.</exception>
    private bool MakeAttachmentsVisible()
    {
      // The hide flag is an Outlook common named property; a missing flag counts as not hidden.
      bool wasHidden = MapiUtility.GetPropertyValue<bool>(
        Message, OutlookCommonPropMap.GetMappedTag(OutlookCommonNamedProps.HIDE_ATTACHMENTS), false);

      // The flag is written only when it was set, so messages without it are left untouched.
      if (wasHidden)
      {
        m_message.SetProperty(
          OutlookCommonPropMap.GetMappedTag(OutlookCommonNamedProps.HIDE_ATTACHMENTS), false);
      }

      return wasHidden;
    }

    /// <summary>
    /// Restore the attachment visibility flag.
    /// </summary>
    /// <exception cref="COMException">For unsupported errors.</exception>
    /// <remarks>This should complement <see cref="MakeAttachmentsVisible"/>.</remarks>
    private void RestoreAttachmentVisibility()
    {
      // Stays null only when the stored tag is PT_ERROR or reading it throws. Otherwise the boxed
      // value is copied back to the Outlook hide flag, and that value is false when the property
      // is missing.
      object valueOrNull = null;
      uint hideAttPropTag =
        TelleraPropertyMap.GetMappedTag(TELLERANamedProps.StubbingProperties.MESSAGE_ATTACHMENTS_WERE_HIDDEN);

      if (hideAttPropTag != PT_ERROR)
      {
        try
        {
          valueOrNull = MapiUtility.GetPropertyValue<bool>(m_message, hideAttPropTag, false);
        }
        catch
        {
        }
      }

      if (valueOrNull != null)
      {
        m_message.SetProperty(
          OutlookCommonPropMap.GetMappedTag(OutlookCommonNamedProps.HIDE_ATTACHMENTS), valueOrNull);
      }
    }

    #region IMailMessageTaggable Members

    /// <summary>
    /// Tag the specified message with a policy tag.
    /// </summary>
    /// <param name="tagInfo">The tag value.</param>
    /// <returns>Whether the operation succeeded.</returns>
    public TagStatus TagMessage(TagInfo tagInfo)
    {
      // Same rebuild pattern as MarkStubbed, but it resets m_telleraPropMap rather than
      // m_telleraTaggingPropMap, so the tagging cache keeps its old map.
      NamedPropMap map = TelleraTaggingPropertyMap;
      if (map.HasUnmappedEntries())
      {
        m_telleraPropMap = null;
        map = NamedPropMap.Create(m_message, TELLERANamedProps.PropertySet,
          typeof(TELLERANamedProps.TaggingProperties), true);

        if (map.HasUnmappedEntries())
        {
          m_logger.Debug("Could not build entries");
          return TagStatus.NOT_TAGGED;
        }
      }

      uint statusProp = map.GetMappedTag(TELLERANamedProps.TaggingProperties.MESSAGE_TAGGING_STATUS);
      if (statusProp == PT_ERROR)
      {
        m_logger.Debug("Could not find TELLERANamedProps.StubbingProperties.MESSAGE_TAGGING_STATUS");
        return TagStatus.NOT_TAGGED;
      }

      uint tagProp = map.GetMappedTag(TELLERANamedProps.TaggingProperties.MESSAGE_POLICY_TAG);
      if (tagProp == PT_ERROR)
      {
        m_logger.Debug("Could not find TELLERANamedProps.StubbingProperties.MESSAGE_POLICY_TAG");
        return TagStatus.NOT_TAGGED;
      }

      // The status is written before the tag list is read, and the message is saved only after
      // both writes.
      m_message.SetProperty(statusProp, TagStatus.TAGGED);
      string valueToWrite = tagInfo.ToString();
      // The new tag comes first, and every stored tag that differs from it and is not -1 follows
      // after a colon, so tagging again with the same tag does not duplicate it. Example: stored
      // tags 3 and 5 with new tag 5 write the new tag's text, then ":" and tag 3's text.
      IList<TagInfo> taginfolist = TagList;
      foreach (var taginfo in taginfolist)
      {
        if (tagInfo.tag != taginfo.tag && taginfo.tag != -1)
        {
          valueToWrite += ":" + taginfo;
        }

      }
      m_message.SetProperty(tagProp, valueToWrite);

      SaveChanges();

      return TagStatus.TAGGED;
    }

    /// <summary>
    /// Determine whether or not a message is tagged.
    /// </summary>
    public TagStatus TagStatus
    {
      get
      {
        // A missing tagging status reads as NOT_TAGGED.
        return (TagStatus)MapiUtility.GetPropertyValue<int>(Message,
          TelleraTaggingPropertyMap.GetMappedTag(TELLERANamedProps.TaggingProperties.MESSAGE_TAGGING_STATUS),
          (int)TagStatus.NOT_TAGGED);
      }
    }

    /// <summary>
    /// Gets the tag on a message.
    /// </summary>
    /// <value>The tag, or an empty string if the message is not tagged.</value>
    public string Tag
    {
      get
      {
        return MapiUtility.GetPropertyValue<string>(
          Message, TelleraTaggingPropertyMap.GetMappedTag(TELLERANamedProps.TaggingProperties.MESSAGE_POLICY_TAG), "");
      }
    }

    public IList<TagInfo> TagList
    {
      get {
        // Splits the stored tag string on colons into TagInfo entries. An untagged message has an
        // empty string, which Split still returns as one empty element, so the list then holds one
        // entry.
        var taglist = Tag;
        var tagStringArray = new List<string>(taglist.Split(':'));
        var taglistarray = new List<TagInfo>();

        foreach (var tagStringElement in tagStringArray)
        {
          taglistarray.Add(new TagInfo(tagStringElement));
        }

        return taglistarray;
      }
    }

    /// <summary>
    /// Remove a policy tag from the message.
    /// </summary>
    public UntagResult UntagMessage()
    {
      throw new NotSupportedException();
    }

    #endregion

    #region IServiceProvider Members

    /// <summary>
    /// Returns this instance for the stubbing and tagging interfaces, and null for any other type.
    /// </summary>
    public object GetService(Type serviceType)
    {
      if (serviceType == typeof(IMailMessageStubbable))
      {
        return this;
      }

      if (serviceType == typeof(IMailMessageTaggable))
      {
        return this;
      }

      return null;
    }

    #endregion

    #region Nested types
    /// <summary>
    /// Allows hosting in unmanaged containers.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
    Guid("78908301-573C-4B05-B1FF-0E2EC73C7EF8")]
    private interface ICustomMapiMessage
    {
      /// <summary>
      /// Dispatch member matching the late-bound WriteMimeMessage call: the session is passed as
      /// IUnknown and the target stream as IStream.
      /// </summary>
      [DispId(26)]
      void WriteMimeMessage(
        [MarshalAs(UnmanagedType.IUnknown), In] object lpSession,
        [MarshalAs(UnmanagedType.Interface), In()] IStream lpStream);
    }
    #endregion

  }
}

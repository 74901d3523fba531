/*
 * Wraps an Exchange Web Services attachment of a mail message so the mailbox synchronization layer
 * can read its content, open an attached mail item as a message, and decide whether it may be
 * stubbed. The stubbing status and hash come from a custom-properties store that the owning
 * message supplies at construction, and GetPreservableProperties reads the same store when
 * restoring. File content and attached items are fetched from the server only when GetStream or
 * GetAsMapiMessage is called. Stubbability combines the attach method, the stored stub status and
 * a size threshold chosen by whether the attachment is referenced from HTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TELLERA.Components.Synchronization.Mailbox;
using Microsoft.Exchange.WebServices.Data;
using MapiAttachMethod = TELLERA.Components.Synchronization.Mailbox.Exchange.MapiAttachMethod;

namespace TELLERA.EWS.Synchronization
{
    public class EwsAttachment : IDisposable
    {
        #region Private fields

        private readonly Attachment _attachment;
        private readonly EwsMailMessage _message;
        private readonly MapiAttachMethod _attachMethod;
        private readonly IAttachmentCustomPropertiesStore _customPropertiesStore;
        private bool _isDisposed;

        #endregion

        #region Constructors

        public EwsAttachment(EwsMailMessage message, Attachment attachment, MapiAttachMethod attachMethod)
        {
            _message = message;
            _attachment = attachment;
            _attachMethod = attachMethod;

            // Resolved once here; every custom-property read below goes through this store rather
            // than the EWS attachment object.
            _customPropertiesStore = _message.GetAttachmentCustomPropertiesStore(_attachment);
        }

        #endregion

        #region Properties

        internal EwsMailMessage Message
        {
            get { return _message; }
        }

        public string AttachmentKey
        {
            get
            {
                return _attachment.Id;
            }
        }

        public int Size
        {
            get
            {
                return _attachment.Size;
            }
        }

        public bool IsMACBinaryFormat
        {
            get
            {
                //NOTE: Exchange always store attachment as file in 'native' format
                return false;
            }
        }
        
        #endregion

        #region Public methods and functions

        /// <summary>
        /// Returns null for anything that is not a file attachment; otherwise loads the content and
        /// wraps the loaded byte array in a new MemoryStream, which the caller owns and should
        /// dispose.
        /// </summary>
        public Stream GetStream()
        {
            var fileAttachment = _attachment as FileAttachment;
            if (fileAttachment == null) return null;

            // Content is filled only after Load fetches it from the server, and each call performs
            // that load again.
            fileAttachment.Load();
            return new MemoryStream(fileAttachment.Content);
        }

        public IMailMessage GetAsMessage()
        {
            return GetAsMapiMessage();
        }

        public EwsMailMessage GetAsMapiMessage()
        {
            // Only items attached as EmailMessage qualify; file attachments and other item types
            // give null. The new wrapper reuses the parent message's service.
            var msgAttachment = _attachment as ItemAttachment<EmailMessage>;
            if (msgAttachment == null) return null;

            // Item is filled only after Load fetches it from the server.
            msgAttachment.Load();
            return new EwsMailMessage(msgAttachment.Item, _message.Service);
        }

        /// <summary>
        /// For each name in AttachmentStubbedProps, collects a string value: from the
        /// custom-properties store when restore is true, otherwise from the attachment's same-named
        /// property via reflection. Null values stay null in the dictionary, and name always
        /// receives the attachment's Name.
        /// </summary>
        public Dictionary<string, string> GetPreservableProperties(bool restore, out string name)
        {
            var props = new Dictionary<string, string>();
            foreach (var propertyName in Enum.GetNames(typeof(AttachmentStubbedProps)))
            {
                object value;

                if (restore)
                {
                    value = _customPropertiesStore.GetPropertyValue(propertyName);
                }
                else
                {
                    // Looks up the property on the runtime type, so members declared on
                    // FileAttachment or ItemAttachment subclasses are found too.
                    var property = _attachment.GetType().GetProperty(propertyName);
                    value = property.GetValue(_attachment);
                }
                props.Add(propertyName, value == null ? null : value.ToString());
            }
            name = _attachment.Name;
            return props;
        }

        #endregion

        #region Private methods and functions

        /// <summary>
        /// A missing value yields defaultValue; otherwise Convert.ChangeType converts it, so a
        /// stored string "2" requested as int becomes 2.
        /// </summary>
        private T GetCustomProperty<T>(string propertyName, T defaultValue)
        {
            var value = _customPropertiesStore.GetPropertyValue(propertyName);
            if (value == null) return defaultValue;

            return (T)Convert.ChangeType(value, typeof(T));
        }

        public StubStatus StubbingStatus()
        {
            // The status is kept as an integer, and its absence means NOT_STUBBED.
            return (StubStatus) GetCustomProperty(
                "ATTACHMENT_STUBBING_STATUS", 
                (int)StubStatus.NOT_STUBBED);
        }

        public string StubbingHash
        {
            get
            {
                // Null when no hash has been stored for this attachment.
                return GetCustomProperty(
                    "ATTACHMENT_HASH", 
                    (string)null);
            }
        }

        private bool IsHtmlEmbedded()
        {
            // Either a content location or a content id marks the attachment as referenced from an
            // HTML body.
            return _attachment.ContentLocation != null || _attachment.ContentId != null;
        }

        #endregion

        #region Internal methods and functions
        
        internal bool IsStubbable(int attachThreshold, int embeddedThreshold)
        {
            return (_attachMethod == MapiAttachMethod.ATTACH_BY_VALUE)
                && (StubbingStatus() == StubStatus.NOT_STUBBED)
                && IsSupportedSize(attachThreshold, embeddedThreshold);
        }

        internal bool IsSupportedType()
        {
            return _attachMethod == MapiAttachMethod.ATTACH_BY_VALUE;
        }

        internal bool IsSupportedSize(int attachThreshold, int embeddedThreshold)
        {
            // Example: with attachThreshold 100000 and embeddedThreshold 50000, an inline image of
            // 60000 bytes qualifies, while a regular attachment of the same size does not.
            var threshold = IsHtmlEmbedded() ? embeddedThreshold : attachThreshold;
            return Size >= threshold;
        }

        #endregion
        
        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets the flag; no resources are released here, so repeated calls do nothing
        /// further.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_isDisposed) return;
            _isDisposed = true;
        }

        ~EwsAttachment()
        {
            Dispose(false);
        }

        #endregion
    }
}

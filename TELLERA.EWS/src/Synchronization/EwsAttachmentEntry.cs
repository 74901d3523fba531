/*
 * Exposes one EWS attachment of a mail message through IAttachment, keeping its attach method,
 * file name and MIME type alongside the container message. Operations that need the attachment
 * content build a fresh EwsAttachment from these parts, while deletion is handed to the owning
 * message.
 */
using TELLERA.Components.Synchronization.Mailbox;
using Microsoft.Exchange.WebServices.Data;
using MapiAttachMethod = TELLERA.Components.Synchronization.Mailbox.Exchange.MapiAttachMethod;

namespace TELLERA.EWS.Synchronization
{
    public class EwsAttachmentEntry : IAttachment
    {
        private readonly Attachment _attachment;
        private readonly EwsMailMessage _message;
        private readonly MapiAttachMethod _attachMethod;
        private readonly string _fileName;
        private readonly string _mimeType;

        internal EwsAttachmentEntry(EwsMailMessage container, Attachment attachment, MapiAttachMethod attachMethod, string fileName, string mimeType)
        {
            _message = container;
            _attachment = attachment;
            _attachMethod = attachMethod;
            _fileName = fileName;
            _mimeType = mimeType;
        }

        internal EwsMailMessage Message
        {
            get { return _message; }
        }

        #region IAttachment Members

        public void SaveToFile(string fileName)
        {
        }

        public bool IsMessage
        {
            // Only the embedded-message attach method counts as a message; every other method
            // returns false.
            get { return _attachMethod == MapiAttachMethod.ATTACH_EMBEDDED_MSG; }
        }

        public string MimeType
        {
            get { return _mimeType; }
        }

        public string Name
        {
            get { return _fileName; }
        }

        /// <summary>
        /// Each read builds a new EwsAttachment, so disposing one, as StubbingStatus and
        /// StubbingHash do, does not affect later reads.
        /// </summary>
        public EwsAttachment EwsAttachment
        {
            get
            {
                return new EwsAttachment(_message, _attachment, _attachMethod);
            }
        }

        public IMailMessage GetAsMessage()
        {
            return EwsAttachment.GetAsMessage();
        }

        public StubStatus StubbingStatus()
        {
            // The temporary wrapper is disposed as soon as the status has been read.
            using (var attachment = EwsAttachment)
            {
                return attachment.StubbingStatus();
            }
        }

        public string StubbingHash
        {
            get
            {
                using (var attachment = EwsAttachment)
                {
                    return attachment.StubbingHash;
                }
            }
        }

        public void Delete()
        {
            // Removal goes through the container message, passing the original EWS attachment,
            // rather than through the wrapper.
            _message.DeleteAttachment(_attachment);
        }

        #endregion
    }
}

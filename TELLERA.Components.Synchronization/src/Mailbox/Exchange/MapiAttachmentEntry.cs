using System.IO;
using MapiWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// One row of a message's attachment table: the attachment's number, method, name and MIME
    /// type, read once when the message's attachments are listed. The attachment itself is opened
    /// by <see cref="MapiAttachment"/>, which the caller disposes.
    /// </summary>
    internal class MapiAttachmentEntry : IAttachment
    {
        private readonly MapiMailMessage m_message;
        private readonly uint m_index;
        private readonly MapiAttachMethod m_method;
        private readonly string m_name;
        private readonly string m_mimeType;

        public MapiAttachmentEntry(MapiMailMessage message, uint index, MapiAttachMethod method, string name, string mimeType)
        {
            m_message = message;
            m_index = index;
            m_method = method;
            m_name = name;
            m_mimeType = mimeType;
        }

        /// <summary>The attachment number (PR_ATTACH_NUM) on its message.</summary>
        public uint Index
        {
            get { return m_index; }
        }

        public MapiMailMessage Message
        {
            get { return m_message; }
        }

        /// <summary>Opens the attachment; each call opens it anew.</summary>
        public MapiAttachment MapiAttachment
        {
            get { return new MapiAttachment(m_message, m_message.OpenAttachment(m_index)); }
        }

        public bool IsMessage
        {
            get { return m_method == MapiAttachMethod.ATTACH_EMBEDDED_MSG; }
        }

        public string MimeType
        {
            get { return m_mimeType; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public void SaveToFile(string fileName)
        {
            using (MapiAttachment attachment = MapiAttachment)
            using (Stream stream = attachment.GetStream())
            using (FileStream file = File.Create(fileName))
            {
                if (stream != null)
                {
                    stream.CopyTo(file);
                }
            }
        }

        public IMailMessage GetAsMessage()
        {
            using (MapiAttachment attachment = MapiAttachment)
            {
                return attachment.GetAsMapiMessage();
            }
        }

        public StubStatus StubbingStatus()
        {
            using (MapiAttachment attachment = MapiAttachment)
            {
                return attachment.StubbingStatus();
            }
        }

        public string StubbingHash
        {
            get
            {
                using (MapiAttachment attachment = MapiAttachment)
                {
                    return attachment.StubbingHash;
                }
            }
        }
    }
}

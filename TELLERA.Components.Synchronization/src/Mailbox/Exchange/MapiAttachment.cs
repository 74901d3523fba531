using System;
using System.Collections.Generic;
using System.IO;
using TELLERA.Components.Interop;
using MapiWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// An opened attachment of a <see cref="MapiMailMessage"/>: its content, its stubbing state
    /// (the TELLERA named properties of the message's property map) and the properties a stub
    /// preserves. Disposing it releases the opened attachment.
    /// </summary>
    internal class MapiAttachment : IDisposable
    {
        /// <summary>PR_ATTACH_ENCODING of a MacBinary attachment: the OID 1.2.840.113556.3.11.1.1.</summary>
        private const string OID_MAC_BINARY = "2A864886F714030B0101";

        private readonly MapiMailMessage m_message;
        private IMessageAttachment m_attachment;

        public MapiAttachment(MapiMailMessage message, IMessageAttachment attachment)
        {
            m_message = message;
            m_attachment = attachment;
        }

        public IMessageAttachment AttHandle
        {
            get { return m_attachment; }
        }

        /// <summary>Keys the attachment's hash between hashing and stubbing: its attachment number.</summary>
        public string AttachmentKey
        {
            get { return MapiUtility.GetPropertyValue<int>(m_attachment, MapiPropTags.PR_ATTACH_NUM, -1).ToString(); }
        }

        public int Size
        {
            get { return MapiUtility.GetPropertyValue<int>(m_attachment, MapiPropTags.PR_ATTACH_SIZE, 0); }
        }

        public bool IsMACBinaryFormat
        {
            get
            {
                string encoding = MapiUtility.GetPropertyValue<string>(m_attachment, MapiPropTags.PR_ATTACH_ENCODING, string.Empty);
                return string.Equals(encoding, OID_MAC_BINARY, StringComparison.OrdinalIgnoreCase);
            }
        }

        public string StubbingHash
        {
            get
            {
                uint tag = m_message.TelleraPropertyMap.GetMappedTag(TELLERANamedProps.StubbingProperties.ATTACHMENT_HASH);
                return MapiUtility.GetPropertyValue<string>(m_attachment, tag, null);
            }
        }

        private MapiAttachMethod Method
        {
            get { return (MapiAttachMethod)MapiUtility.GetPropertyValue<int>(m_attachment, MapiPropTags.PR_ATTACH_METHOD, 0); }
        }

        /// <summary>The content of an attachment by value, or null for any other kind.</summary>
        public Stream GetStream()
        {
            if (Method != MapiAttachMethod.ATTACH_BY_VALUE)
            {
                return null;
            }

            string data = MapiUtility.GetPropertyValue<string>(m_attachment, MapiPropTags.PR_ATTACH_DATA_BIN, string.Empty);
            return new MemoryStream(ResultRowAdapter.ConvertByteArray(data));
        }

        public MapiMailMessage GetAsMapiMessage()
        {
            return m_message.CreateMessageReusingConnection(m_attachment.OpenEmbeddedMessage());
        }

        public StubStatus StubbingStatus()
        {
            uint tag = m_message.TelleraPropertyMap.GetMappedTag(TELLERANamedProps.StubbingProperties.ATTACHMENT_STUBBING_STATUS);
            return (StubStatus)MapiUtility.GetPropertyValue<int>(m_attachment, tag, (int)StubStatus.NOT_STUBBED);
        }

        /// <summary>Only attachments by value that are not stubbed yet and reach their threshold.</summary>
        public bool IsStubbable(int attachThreshold, int embeddedThreshold)
        {
            return IsSupportedType()
                && StubbingStatus() == StubStatus.NOT_STUBBED
                && IsSupportedSize(attachThreshold, embeddedThreshold);
        }

        public bool IsSupportedType()
        {
            return Method == MapiAttachMethod.ATTACH_BY_VALUE;
        }

        /// <summary>
        /// An attachment the body refers to (it has a content id or location) is measured against
        /// the embedded threshold, any other against the attachment threshold.
        /// </summary>
        public bool IsSupportedSize(int attachThreshold, int embeddedThreshold)
        {
            bool embedded =
                !string.IsNullOrEmpty(MapiUtility.GetPropertyValue<string>(m_attachment, MapiPropTags.PR_ATTACH_CONTENT_ID_A, null))
                || !string.IsNullOrEmpty(MapiUtility.GetPropertyValue<string>(m_attachment, MapiPropTags.PR_ATTACH_CONTENT_LOCATION_A, null));
            return Size >= (embedded ? embeddedThreshold : attachThreshold);
        }

        /// <summary>
        /// The preservable properties that have a value. Before stubbing (restore false) they are
        /// read from the attachment's own properties and name is its current name; from a stub
        /// (restore true) only those to restore are read, from the TELLERA named properties, and
        /// name is the preserved file name, or null when none was kept.
        /// </summary>
        public IEnumerable<TelleraNamedPropValue> GetPreservableProperties(bool restore, out string name)
        {
            List<TelleraNamedPropValue> values = new List<TelleraNamedPropValue>();
            NamedPropMap map = m_message.TelleraPropertyMap;
            foreach (PreservableProperty property in TELLERANamedProps.PreservableProperties)
            {
                if (restore && !property.Restore)
                {
                    continue;
                }

                uint tag = restore ? map.GetMappedTag(property.TelleraPropTag) : (uint)property.MapiPropTag;
                object value = MapiUtility.GetPropertyValue<object>(m_attachment, tag, null);
                if (value != null)
                {
                    values.Add(new TelleraNamedPropValue(property, value));
                }
            }

            if (restore)
            {
                name = MapiUtility.GetPropertyValue<string>(m_attachment,
                    map.GetMappedTag(TELLERANamedProps.StubbingProperties.ATTACHMENT_PRESERVE_LONG_FILENAME_W), null);
            }
            else
            {
                name = m_attachment.Name;
            }

            return values;
        }

        public void Dispose()
        {
            if (m_attachment != null)
            {
                ComScope.Create(m_attachment).Dispose();
                m_attachment = null;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using TELLERA.Components.Interop;
using MapiWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// The attachments of a message, read from its attachment table once, when first asked for.
    /// The list is a snapshot: attachments deleted or created afterwards do not change it.
    /// </summary>
    internal class MapiAttachmentList : IDisposable
    {
        private static readonly uint[] COLUMNS = new uint[]
        {
            (uint)MapiPropTags.PR_ATTACH_NUM,
            (uint)MapiPropTags.PR_ATTACH_METHOD,
            (uint)MapiPropTags.PR_ATTACH_LONG_FILENAME,
            (uint)MapiPropTags.PR_DISPLAY_NAME,
            (uint)MapiPropTags.PR_ATTACH_MIME_TAG
        };

        private IMapiMessage m_message;
        private readonly MapiMailMessage m_owner;
        private List<MapiAttachmentEntry> m_entries;

        public MapiAttachmentList(IMapiMessage message, MapiMailMessage owner)
        {
            m_message = message;
            m_owner = owner;
        }

        public IEnumerable<MapiAttachmentEntry> MapiAttachments
        {
            get
            {
                if (m_message == null)
                {
                    throw new ObjectDisposedException(typeof(MapiAttachmentList).Name);
                }

                if (m_entries == null)
                {
                    m_entries = new List<MapiAttachmentEntry>();
                    IResultSet rows = m_message.QueryAttachments(COLUMNS);
                    using (ComScope.Create(rows))
                    {
                        while (rows.MoveNext())
                        {
                            IRow row = rows.Current();
                            using (ComScope.Create(row))
                            {
                                // The long file name is the attachment's name; the display name
                                // stands in when there is none.
                                string name = row.Item(2) as string;
                                if (string.IsNullOrEmpty(name))
                                {
                                    name = (row.Item(3) as string) ?? string.Empty;
                                }

                                m_entries.Add(new MapiAttachmentEntry(m_owner, Convert.ToUInt32(row.Item(0)),
                                    (MapiAttachMethod)Convert.ToUInt32(row.Item(1) ?? 0), name, row.Item(4) as string));
                            }
                        }
                    }
                }

                return m_entries;
            }
        }

        public void Dispose()
        {
            m_entries = null;
            m_message = null;
        }
    }
}

// Part of the MapiWrapper stand-in (see MapiWrapper.cs): the changed occurrences of a recurring
// appointment as its embedded messages. In the store a changed occurrence is an appointment of the
// same folder marked as exception (PidLidIsException) with the series' clean global object id,
// as the EWS stand-in reads it too.
using System;
using System.Collections.Generic;
using System.Linq;
using ExchangeStandIn;

namespace MapiWrapper
{
    public partial class MapiMessage
    {
        private const string MeetingSet = "{6ED8DA90-450B-101B-98DA-00AA003F1305}:", CleanGlobalIdKey = MeetingSet + "0x0023", IsExceptionKey = MeetingSet + "0x000A";
        private const uint PR_ATTACH_NUM = 0x0E210003, PR_EXCEPTION_STARTTIME = 0x7FFB0040;
        // The changed occurrences follow the message's own attachments in its attachment table.
        private const uint FirstOccurrence = 0x10000;
        private const string StartKey = "{00062002-0000-0000-C000-000000000046}:0x820D";

        private List<StoreItem> ChangedOccurrences()
        {
            var series = (string)_item.Get(CleanGlobalIdKey);
            if (series == null) return new List<StoreItem>();
            return _item.Folder.Items().Where(i => i.Id != _item.Id && (string)i.Get(CleanGlobalIdKey) == series && ((bool?)i.Get(IsExceptionKey) ?? false))
                .OrderBy(i => i.Id, StringComparer.Ordinal).ToList();
        }

        /// <summary>The rows of the changed occurrences: the attachment number and the occurrence's start; other columns are empty.</summary>
        private IEnumerable<IRow> OccurrenceRows(Array propTags)
        {
            var tags = propTags.Cast<object>().Select(Convert.ToUInt32).ToArray();
            return ChangedOccurrences().Select((occurrence, n) => (IRow)new Row(tags.Select(t =>
                t == PR_ATTACH_NUM ? FirstOccurrence + (uint)n : t == PR_EXCEPTION_STARTTIME ? Mapi.Read(occurrence.Get(StartKey), t) : null).ToArray()));
        }

        private IMessageAttachment OpenOccurrence(uint attachmentNumber)
        {
            var occurrences = ChangedOccurrences();
            if (attachmentNumber < FirstOccurrence || attachmentNumber - FirstOccurrence >= occurrences.Count) return null;
            return new EmbeddedMessage(occurrences[(int)(attachmentNumber - FirstOccurrence)], _mailbox);
        }

        /// <summary>The attachment holding an occurrence; its times are the occurrence's.</summary>
        private class EmbeddedMessage : PropertyContainer, IMessageAttachment
        {
            private readonly StoreItem _occurrence;
            private readonly StoreFolder _mailbox;
            public EmbeddedMessage(StoreItem occurrence, StoreFolder mailbox) { _occurrence = occurrence; _mailbox = mailbox; }
            internal override StoreObject Stored { get { return _occurrence; } }
            internal override StoreFolder StoreMailbox { get { return _mailbox; } }
            public IMapiMessage OpenEmbeddedMessage() { return new MapiMessage(_occurrence, _mailbox); }
            public string fileName { get { return null; } set { } }
            public string Name { get { return (string)_occurrence.Get(Tags.Subject); } set { } }
            public void LoadFromFile(string fileName) { throw new NotSupportedException("An occurrence is changed through its own message"); }
            public void Save() { }
            public void Close() { }
        }
    }
}

// Calendar part of the EWS Managed API stand-in: the items of a calendar folder are appointments,
// their start and end are the appointment named properties of the store, and a changed occurrence
// is an appointment of the same folder marked as exception with the series' clean global object id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExchangeStandIn;
using Newtonsoft.Json.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public class Appointment : Item
    {
        private const string AppointmentSet = "{00062002-0000-0000-C000-000000000046}:", MeetingSet = "{6ED8DA90-450B-101B-98DA-00AA003F1305}:";
        internal const string StartKey = AppointmentSet + "0x820D", EndKey = AppointmentSet + "0x820E", OriginalStartKey = AppointmentSet + "0x8228";
        private const string CleanGlobalIdKey = MeetingSet + "0x0023", IsExceptionKey = MeetingSet + "0x000A";

        public Appointment(ExchangeService service) : base(service) { }

        internal static DateTime Time(StoreItem item, string key) { JToken t = item.Get(key); return t == null ? DateTime.MinValue : t.ToObject<DateTime>(); }

        public DateTime Start { get { return Time(Stored, StartKey); } }
        public DateTime End { get { return Time(Stored, EndKey); } }

        public OccurrenceInfoCollection ModifiedOccurrences
        {
            get
            {
                string seriesId = (string)Stored.Get(CleanGlobalIdKey);
                if (seriesId == null) return null;
                var changed = Stored.Folder.Items().Where(i => i.Id != Stored.Id && (string)i.Get(CleanGlobalIdKey) == seriesId && ((bool?)i.Get(IsExceptionKey) ?? false));
                return new OccurrenceInfoCollection(changed.Select(i => new OccurrenceInfo(new ItemId(i.Id), Time(i, StartKey), Time(i, EndKey), Time(i, OriginalStartKey))).ToList());
            }
        }
    }

    public class OccurrenceInfo
    {
        internal OccurrenceInfo(ItemId itemId, DateTime start, DateTime end, DateTime originalStart) { ItemId = itemId; Start = start; End = end; OriginalStart = originalStart; }
        public ItemId ItemId { get; private set; }
        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
        public DateTime OriginalStart { get; private set; }
    }

    public class OccurrenceInfoCollection : IEnumerable<OccurrenceInfo>
    {
        private readonly IList<OccurrenceInfo> _items;
        internal OccurrenceInfoCollection(IList<OccurrenceInfo> items) { _items = items; }
        public int Count { get { return _items.Count; } }
        public IEnumerator<OccurrenceInfo> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class CalendarView : PagedView
    {
        public CalendarView(DateTime startDate, DateTime endDate) : base(Int32.MaxValue) { StartDate = startDate; EndDate = endDate; MaxItemsReturned = Int32.MaxValue; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int MaxItemsReturned { get; set; }
    }
}

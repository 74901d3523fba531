using System;
using System.Xml.Serialization;

namespace TELLERA.Components.Database
{
    /// <summary>
    ///     Describes an entry in the XML database.
    /// </summary>
    [XmlRoot("CalMDD")]
    public class CalendarDatabaseData : IMailboxDatabaseData
    {
        /// <summary>
        ///     Creates CalendarDatabaseData() object
        /// </summary>
        public CalendarDatabaseData()
        {
            //Default constructor
        }

        /// <summary>
        ///     Creates CalendarDatabaseData() object
        /// </summary>
        public CalendarDatabaseData(string systemID, int totalCalendarEntries, DateTime lastSyncTime,
            DateTime lastFullSyncTime)
        {
            // SystemID is XmlIgnore with a private setter, so an instance created by
            // deserialization keeps it null.
            SystemID = systemID;
            NumberCalendarEntries = totalCalendarEntries;
            LastSyncTime = lastSyncTime;
            // Only this overload sets LastFullSyncTime; the other leaves it at DateTime.MinValue.
            LastFullSyncTime = lastFullSyncTime;
        }

        /// <summary>
        ///     Creates CalendarDatabaseData() object
        /// </summary>
        public CalendarDatabaseData(string systemID, int totalCalendarEntries)
        {
            // Does not set a full sync time, so LastFullSyncTime serializes as DateTime.MinValue.
            SystemID = systemID;
            NumberCalendarEntries = totalCalendarEntries;
            // Uses UTC, which matches the contact entries.
            LastSyncTime = DateTime.UtcNow;
        }

        /// <summary>
        ///     Gets the system ID.
        /// </summary>
        [XmlIgnore]
        public string SystemID { get; private set; }

        /// <summary>
        ///     Gets or sets the number of calendar entries.
        /// </summary>
        [XmlAttribute("NumCal")]
        public int NumberCalendarEntries { get; set; }

        /// <summary>
        /// Gets or sets the LastSyncTime.
        /// </summary>
        [XmlAttribute("LST")]
        public DateTime LastSyncTime { get; set; }

        /// <summary>
        ///     Gets or sets the LastFullSyncTime
        /// </summary>
        [XmlAttribute("LFST")]
        public DateTime LastFullSyncTime { get; set; }

        /// <summary>
        ///     Gets the total number of items in the mailbox.
        /// </summary>
        /// <value>
        ///     The total count.
        /// </value>
        [XmlIgnore]
        public int TotalCount
        {
            // The total is the calendar entry count alone.
            get { return NumberCalendarEntries; }
        }

    }
}

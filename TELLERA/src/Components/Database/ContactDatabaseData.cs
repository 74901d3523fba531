using System;
using System.Xml.Serialization;

namespace TELLERA.Components.Database
{
    /// <summary>
    ///     Describes an entry in the XML database.
    /// </summary>
    [XmlRoot("ConMDD")]
    public class ContactDatabaseData : IMailboxDatabaseData
    {
        /// <summary>
        ///     Creates ContactDatabaseData() object
        /// </summary>
        public ContactDatabaseData()
        {
            //Default constructor
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="ContactDatabaseData" /> class with the given last sync time.
        /// </summary>
        /// <param name="systemID">The system ID.</param>
        /// <param name="totalContacts">The total contacts (NumberContactEntries).</param>
        /// <param name="totalPDLS">The total PDLs (NumberPDLS).</param>
        /// <param name="lastSyncTime">The time of the last sync</param>
        public ContactDatabaseData(string systemID, int totalContacts, int totalPDLS, DateTime lastSyncTime)
        {
            // SystemID has a private setter and is XmlIgnore, so it can only be set by these
            // constructors.
            SystemID = systemID;
            NumberContactEntries = totalContacts;
            NumberPDLS = totalPDLS;
            LastSyncTime = lastSyncTime;
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="ContactDatabaseData" /> class. Sets LastSyncTime to current time.
        /// </summary>
        /// <param name="systemID">The system ID.</param>
        /// <param name="totalContacts">The total contacts (NumberContactEntries).</param>
        /// <param name="totalPDLS">The total PDLs (NumberPDLS).</param>
        public ContactDatabaseData(string systemID, int totalContacts, int totalPDLS)
        {
            // This overload stamps the sync time itself, so callers cannot pass a sync time
            // through it.
            SystemID = systemID;
            NumberContactEntries = totalContacts;
            NumberPDLS = totalPDLS;
            // Stored as UTC. Any comparison with local times must convert first, or the values
            // will be off by the zone offset.
            LastSyncTime = DateTime.UtcNow;
        }

        /// <summary>
        ///     Gets the system ID.
        /// </summary>
        [XmlIgnore]
        public string SystemID { get; private set; }

        /// <summary>
        ///     Gets or sets the number of contact entries.
        /// </summary>
        [XmlAttribute("NumCon")]
        public int NumberContactEntries { get; set; }

        /// <summary>
        ///     Gets or sets the number of PDLs.
        /// </summary>
        [XmlAttribute("NumPDLs")]
        public int NumberPDLS { get; set; }

        /// <summary>
        /// Gets or sets the LastSyncTime.
        /// </summary>
        [XmlAttribute("LST")]
        public DateTime LastSyncTime { get; set; }

        /// <summary>
        ///     Gets the total number of items in the mailbox.
        /// </summary>
        /// <value>
        ///     The total count.
        /// </value>
        [XmlIgnore]
        public int TotalCount
        {
            // Counts contact entries only. PDLs are kept separately and are not added in, so 10
            // contacts and 3 PDLs give 10.
            get { return NumberContactEntries; }
        }

    }
}

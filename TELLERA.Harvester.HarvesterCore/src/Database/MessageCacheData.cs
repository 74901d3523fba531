using System;
using System.Collections.Generic;
using TELLERA.Harvester.HarvesterCore.MessageMatch;

namespace TELLERA.Harvester.HarvesterCore.Database
{
    /// <summary>
    /// One row of the local message cache (table MessageCache, mapped in MessageCache.hbm.xml): what
    /// the data center answered for the message with this mail server key, and where it stores it.
    /// </summary>
    public class MessageCacheData
    {
        public virtual int MessageCacheID { get; set; }
        public virtual string MessageID { get; set; }
        public virtual MessageImportStatus ImportStatus { get; set; }
        public virtual int PartitionID { get; set; }
        public virtual long StorageID { get; set; }
        /// <summary>
        /// Set on every insert and update, so the oldest rows are trimmed first.
        /// </summary>
        public virtual DateTime Rowstamp { get; set; }
    }

    /// <summary>
    /// Orders cache rows by MessageID (ordinal), the key GetMessageCacheID searches on.
    /// </summary>
    public class MessageCacheDataComparer : IComparer<MessageCacheData>
    {
        public int Compare(MessageCacheData x, MessageCacheData y)
        {
            return string.CompareOrdinal(x == null ? null : x.MessageID, y == null ? null : y.MessageID);
        }
    }
}

namespace TELLERA.Components.Database
{
    using System;

    /// <summary>
    /// This interface defines the minimum data that is required to identify
    /// and manage the data for a mailbox. It is meant to be implemented by any
    /// mailbox wrapper classes that store mailbox data in the database.
    /// </summary>
    public interface IMailboxDatabaseData
    {
        /// <summary>
        /// This is the 11 character identifier for the system. This value
        /// is persisted in the database and is not changed once it has been
        /// set.
        /// </summary>
        string SystemID
        {
            // There is no setter, which matches the rule that the stored ID never changes after it
            // is first set.
            get;
        }

        /// <summary>
        /// This is the time the mailbox was last synchronized. This value is stored
        /// in the database.
        /// </summary>
        DateTime LastSyncTime
        {
            // Writable, unlike SystemID, so each synchronization can update the stored time.
            get;
            set;
        }

    }
}

/*
 * Stores contact records as XML in the contacts sync database, keyed by each record's SystemID,
 * and reads them back by that key through one shared instance.
 */
using TELLERA.Components.Synchronization.Utils;
using TELLERA.Components.Database;
namespace TELLERA.Components.Database
{
    public sealed class ContactsInfoDB : SyncDBObjectSerializer
    {      
        public static ContactsInfoDB Instance { get { return instance; } }

        private static readonly ContactsInfoDB instance = new ContactsInfoDB(SyncDatabaseSettings.Instance.ContactDBSetting);

        private ContactsInfoDB(DatabaseSetting dbsetting) : base(dbsetting, typeof(ContactDatabaseData)) { }

        public bool SaveData(ContactDatabaseData mailboxData)
        {
            return SaveData(mailboxData.SystemID, mailboxData);
        }

        public ContactDatabaseData GetDatabaseObject(string systemID)
        {
            // Returns null when no row exists for the key or the stored XML cannot be read.
            return (ContactDatabaseData)GetFromDatabase(systemID);
        }
    }
}

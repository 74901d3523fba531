/*
 * Stores calendar records as XML in the calendar sync database, keyed by each record's SystemID,
 * and reads them back by that key through one shared instance.
 */
using TELLERA.Components.Synchronization.Utils;
namespace TELLERA.Components.Database
{
    public sealed class CalendarInfoDB : SyncDBObjectSerializer
    {      
        public static CalendarInfoDB Instance { get { return instance; } }

        private static readonly CalendarInfoDB instance = new CalendarInfoDB(SyncDatabaseSettings.Instance.CalendarDBSetting);

        private CalendarInfoDB(DatabaseSetting dbsetting) : base(dbsetting, typeof(CalendarDatabaseData)) {}

        public bool SaveData(CalendarDatabaseData mailboxData)
        {
            // A null record throws here when SystemID is read, before the base null check can log
            // it.
            return SaveData(mailboxData.SystemID, mailboxData);
        }

        public CalendarDatabaseData GetDatabaseObject(string systemID)
        { 
            return (CalendarDatabaseData)GetFromDatabase(systemID);
        }
    }
}

using System.Data.Common;
using Mono.Data.Sqlite;

namespace TELLERA.Harvester.HarvesterCore.Database
{
    /// <summary>
    /// NHibernate's driver for Mono's SQLite provider (Mono.Data.Sqlite), on which the Harvester's
    /// local databases are kept.
    /// </summary>
    public class SqliteDriver : NHibernate.Driver.DriverBase
    {
        public override DbConnection CreateConnection()
        {
            return new SqliteConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqliteCommand();
        }

        public override bool UseNamedPrefixInSql { get { return true; } }

        public override bool UseNamedPrefixInParameter { get { return true; } }

        public override string NamedPrefix { get { return "@"; } }

        public override bool SupportsMultipleOpenReaders { get { return false; } }
    }
}

// Stand-in for SQL Server Compact's SqlCeConnection: a connection to the SQLite file named by the
// connection string's Data Source.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        internal SqliteConnection Sqlite { get; private set; }

        public string DataSource { get; private set; }

        internal string FilePath { get; private set; }

        public SqlCeConnection(string connectionString) : this(connectionString, true)
        {
        }

        /// <summary>
        /// Keeps only the file path of SQL CE's keys (Max Database Size, flush interval and lock timeout
        /// have no SQLite counterpart here). Unlike SQLite, SQL CE opens no missing file.
        /// </summary>
        internal SqlCeConnection(string connectionString, bool failIfMissing)
        {
            var keys = new Common.DbConnectionStringBuilder { ConnectionString = connectionString };
            DataSource = (string)keys["Data Source"];
            FilePath = IO.Path.DirectorySeparatorChar == '/' ? DataSource.Replace('\\', '/') : DataSource;
            var sqlite = new Common.DbConnectionStringBuilder { { "Data Source", FilePath }, { "FailIfMissing", failIfMissing } };
            Sqlite = new SqliteConnection(sqlite.ConnectionString);
        }

        public ConnectionState State
        {
            get { return Sqlite.State; }
        }

        public void Open()
        {
            SqlCeException.Run(() => { Sqlite.Open(); return 0; });
        }

        public void Close()
        {
            Sqlite.Close();
        }

        public SqlCeTransaction BeginTransaction()
        {
            return SqlCeException.Run(() => new SqlCeTransaction(Sqlite.BeginTransaction()));
        }

        public void Dispose()
        {
            Sqlite.Dispose();
        }
    }
}

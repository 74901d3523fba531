// Stand-in for SQL Server Compact's SqlCeConnection: an ADO.NET connection (as NHibernate's SQL CE
// driver takes it) to the SQLite file named by the connection string's Data Source.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string m_connectionString;
        private string m_dataSource;
        private readonly bool m_failIfMissing = true;

        internal SqliteConnection Sqlite { get; private set; }

        public override string DataSource { get { return m_dataSource; } }

        internal string FilePath { get; private set; }

        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString) : this(connectionString, true)
        {
        }

        /// <summary>
        /// Keeps only the file path of SQL CE's keys (Max Database Size, flush interval and lock timeout
        /// have no SQLite counterpart here). Unlike SQLite, SQL CE opens no missing file.
        /// </summary>
        internal SqlCeConnection(string connectionString, bool failIfMissing)
        {
            m_failIfMissing = failIfMissing;
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return m_connectionString; }
            set
            {
                m_connectionString = value;
                var keys = new DbConnectionStringBuilder { ConnectionString = value };
                m_dataSource = (string)keys["Data Source"];
                FilePath = IO.Path.DirectorySeparatorChar == '/' ? m_dataSource.Replace('\\', '/') : m_dataSource;
                var sqlite = new DbConnectionStringBuilder { { "Data Source", FilePath }, { "FailIfMissing", m_failIfMissing } };
                Sqlite = new SqliteConnection(sqlite.ConnectionString);
            }
        }

        public override string Database { get { return string.Empty; } }

        public override string ServerVersion { get { return Sqlite.ServerVersion; } }

        public override ConnectionState State
        {
            get { return Sqlite.State; }
        }

        public override void Open()
        {
            SqlCeException.Run(() => { Sqlite.Open(); return 0; });
        }

        public override void Close()
        {
            Sqlite.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public new SqlCeTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        /// <summary>
        /// SQL CE reads committed rows by default and locks only what it writes: SQLite's deferred
        /// transaction, which takes its write lock with the first write. Only Serializable and
        /// RepeatableRead lock the file from the start.
        /// </summary>
        public new SqlCeTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            bool locking = isolationLevel == IsolationLevel.Serializable || isolationLevel == IsolationLevel.RepeatableRead;
            return SqlCeException.Run(() => new SqlCeTransaction(this, Sqlite.BeginTransaction(locking ? IsolationLevel.Serializable : IsolationLevel.ReadCommitted)));
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand(null, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Sqlite != null)
            {
                Sqlite.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

// Stand-in for SQL Server Compact's SqlCeTransaction: a SQLite transaction, which every command of its
// connection joins.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection m_connection;
        private readonly SqliteTransaction m_transaction;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction transaction)
        {
            m_connection = connection;
            m_transaction = transaction;
        }

        protected override DbConnection DbConnection { get { return m_connection; } }

        public override IsolationLevel IsolationLevel { get { return m_transaction.IsolationLevel; } }

        public override void Commit()
        {
            SqlCeException.Run(() => { m_transaction.Commit(); return 0; });
        }

        public override void Rollback()
        {
            SqlCeException.Run(() => { m_transaction.Rollback(); return 0; });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_transaction.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

// Stand-in for SQL Server Compact's SqlCeTransaction: a SQLite transaction, which every command of its
// connection joins.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeTransaction : IDisposable
    {
        private readonly SqliteTransaction m_transaction;

        internal SqlCeTransaction(SqliteTransaction transaction)
        {
            m_transaction = transaction;
        }

        public void Commit()
        {
            SqlCeException.Run(() => { m_transaction.Commit(); return 0; });
        }

        public void Rollback()
        {
            SqlCeException.Run(() => { m_transaction.Rollback(); return 0; });
        }

        public void Dispose()
        {
            m_transaction.Dispose();
        }
    }
}

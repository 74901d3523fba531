using System;
using System.Data.SqlServerCe;

namespace TELLERA.Components.Database
{
    /// <summary>
    /// One transaction on a wrapped connection, begun only when the setting asks for transactions.
    /// Dispose rolls back what was not committed.
    /// </summary>
    public sealed class TransactionWrapper : IDisposable
    {
        private SqlCeTransaction m_transaction;

        private TransactionWrapper(SqlCeTransaction transaction)
        {
            m_transaction = transaction;
        }

        public static TransactionWrapper CreateTransaction(SqlCeConnectionWrapper connection, TransactionProperties properties)
        {
            return new TransactionWrapper(properties.UseTransaction ? connection.Connection.BeginTransaction() : null);
        }

        public void Commit()
        {
            if (m_transaction != null)
            {
                m_transaction.Commit();
                m_transaction.Dispose();
                m_transaction = null;
            }
        }

        public void Dispose()
        {
            if (m_transaction != null)
            {
                m_transaction.Rollback();
                m_transaction.Dispose();
                m_transaction = null;
            }
        }
    }
}

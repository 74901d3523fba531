// Stand-in for SQL Server Compact's SqlCeException: every SQLite failure reaches the caller as this type.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        internal SqlCeException(string message, Exception inner) : base(message, inner)
        {
        }

        internal static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SqliteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }
    }
}

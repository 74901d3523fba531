// Stand-in for SQL Server Compact's SqlCeEngine: creates and verifies the SQLite file named by the
// connection string.
using System.IO;

namespace System.Data.SqlServerCe
{
    public enum VerifyOption
    {
        Default = 0,
    }

    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string m_connectionString;

        public SqlCeEngine(string connectionString)
        {
            m_connectionString = connectionString;
        }

        /// <summary>
        /// Like SQL CE, refuses a file that is already there.
        /// </summary>
        public void CreateDatabase()
        {
            using (var connection = new SqlCeConnection(m_connectionString, false))
            {
                if (File.Exists(connection.FilePath))
                {
                    throw new SqlCeException("The database file already exists: " + connection.DataSource, null);
                }
                connection.Open();
            }
        }

        /// <summary>
        /// True when the file opens as a database and SQLite's quick check finds it sound.
        /// </summary>
        public bool Verify(VerifyOption option)
        {
            using (var connection = new SqlCeConnection(m_connectionString))
            using (var command = new SqlCeCommand("PRAGMA quick_check", connection))
            {
                connection.Open();
                return "ok".Equals(command.ExecuteScalar());
            }
        }

        public void Dispose()
        {
        }
    }
}

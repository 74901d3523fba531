// Stand-in for SQL Server Compact's SqlCeDataReader: reads the rows of a SQLite query.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : IDisposable
    {
        private readonly SqliteCommand m_command;
        private readonly SqliteDataReader m_reader;

        internal SqlCeDataReader(SqliteCommand command, SqliteDataReader reader)
        {
            m_command = command;
            m_reader = reader;
        }

        public bool IsClosed
        {
            get { return m_reader.IsClosed; }
        }

        public bool Read()
        {
            return SqlCeException.Run(() => m_reader.Read());
        }

        public string GetString(int ordinal)
        {
            return m_reader.GetString(ordinal);
        }

        /// <summary>
        /// With a null buffer it gives the field's whole length, as SQL CE does.
        /// </summary>
        public long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return m_reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public void Close()
        {
            m_reader.Close();
            m_command.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }
}

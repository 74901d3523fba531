// Stand-in for SQL Server Compact's SqlCeDataReader: reads the rows of a SQLite query.
using System.Collections;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteCommand m_command;
        private readonly SqliteDataReader m_reader;

        internal SqlCeDataReader(SqliteCommand command, SqliteDataReader reader)
        {
            m_command = command;
            m_reader = reader;
        }

        public override bool IsClosed
        {
            get { return m_reader.IsClosed; }
        }

        public override bool Read()
        {
            return SqlCeException.Run(() => m_reader.Read());
        }

        public override bool NextResult()
        {
            return SqlCeException.Run(() => m_reader.NextResult());
        }

        public override string GetString(int ordinal)
        {
            return m_reader.GetString(ordinal);
        }

        /// <summary>
        /// With a null buffer it gives the field's whole length, as SQL CE does.
        /// </summary>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return m_reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override void Close()
        {
            m_reader.Close();
            m_command.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return m_reader.Depth; } }
        public override int FieldCount { get { return m_reader.FieldCount; } }
        public override bool HasRows { get { return m_reader.HasRows; } }
        public override int RecordsAffected { get { return m_reader.RecordsAffected; } }
        public override bool GetBoolean(int ordinal) { return m_reader.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return m_reader.GetByte(ordinal); }
        public override char GetChar(int ordinal) { return m_reader.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return m_reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override string GetDataTypeName(int ordinal) { return m_reader.GetDataTypeName(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return m_reader.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return m_reader.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return m_reader.GetDouble(ordinal); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override Type GetFieldType(int ordinal) { return m_reader.GetFieldType(ordinal); }
        public override float GetFloat(int ordinal) { return m_reader.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return m_reader.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return m_reader.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return m_reader.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return m_reader.GetInt64(ordinal); }
        public override string GetName(int ordinal) { return m_reader.GetName(ordinal); }
        public override int GetOrdinal(string name) { return m_reader.GetOrdinal(name); }
        public override DataTable GetSchemaTable() { return m_reader.GetSchemaTable(); }
        public override object GetValue(int ordinal) { return m_reader.GetValue(ordinal); }
        public override int GetValues(object[] values) { return m_reader.GetValues(values); }
        public override bool IsDBNull(int ordinal) { return m_reader.IsDBNull(ordinal); }
    }
}

// Stand-in for SQL Server Compact's SqlCeParameter and its collection.
using System.Collections.Generic;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeParameter
    {
        public string ParameterName { get; set; }

        public object Value { get; set; }

        public SqlCeParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        /// <summary>
        /// SQLite keeps any value whole, so the type and size only matter to SQL CE.
        /// </summary>
        public SqlCeParameter(string name, SqlDbType type, int size)
        {
            ParameterName = name;
        }
    }

    public sealed class SqlCeParameterCollection : List<SqlCeParameter>
    {
        public SqlCeParameter AddWithValue(string name, object value)
        {
            var parameter = new SqlCeParameter(name, value);
            Add(parameter);
            return parameter;
        }
    }
}

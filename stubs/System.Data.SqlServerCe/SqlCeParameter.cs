// Stand-in for SQL Server Compact's SqlCeParameter and its collection.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeParameter : DbParameter
    {
        public SqlCeParameter()
        {
        }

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
            SqlDbType = type;
            Size = size;
        }

        public override string ParameterName { get; set; }

        public override object Value { get; set; }

        public override DbType DbType { get; set; }

        /// <summary>
        /// Set by NHibernate's SQL CE driver for large values; SQLite needs no such hint.
        /// </summary>
        public SqlDbType SqlDbType { get; set; }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.String;
        }
    }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> m_parameters = new List<SqlCeParameter>();

        public SqlCeParameter AddWithValue(string name, object value)
        {
            var parameter = new SqlCeParameter(name, value);
            m_parameters.Add(parameter);
            return parameter;
        }

        public override int Count { get { return m_parameters.Count; } }

        public override object SyncRoot { get { return ((ICollection)m_parameters).SyncRoot; } }

        public override int Add(object value)
        {
            m_parameters.Add((SqlCeParameter)value);
            return m_parameters.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (SqlCeParameter value in values)
            {
                m_parameters.Add(value);
            }
        }

        public override void Clear() { m_parameters.Clear(); }

        public override bool Contains(object value) { return m_parameters.Contains((SqlCeParameter)value); }

        public override bool Contains(string value) { return IndexOf(value) >= 0; }

        public override void CopyTo(Array array, int index) { ((ICollection)m_parameters).CopyTo(array, index); }

        public override IEnumerator GetEnumerator() { return m_parameters.GetEnumerator(); }

        public override int IndexOf(object value) { return m_parameters.IndexOf((SqlCeParameter)value); }

        public override int IndexOf(string parameterName) { return m_parameters.FindIndex(p => p.ParameterName == parameterName); }

        public override void Insert(int index, object value) { m_parameters.Insert(index, (SqlCeParameter)value); }

        public override void Remove(object value) { m_parameters.Remove((SqlCeParameter)value); }

        public override void RemoveAt(int index) { m_parameters.RemoveAt(index); }

        public override void RemoveAt(string parameterName) { RemoveAt(IndexOf(parameterName)); }

        protected override DbParameter GetParameter(int index) { return m_parameters[index]; }

        protected override DbParameter GetParameter(string parameterName) { return m_parameters[IndexOf(parameterName)]; }

        protected override void SetParameter(int index, DbParameter value) { m_parameters[index] = (SqlCeParameter)value; }

        protected override void SetParameter(string parameterName, DbParameter value) { SetParameter(IndexOf(parameterName), value); }
    }
}

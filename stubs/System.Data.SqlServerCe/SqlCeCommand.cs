// Stand-in for SQL Server Compact's SqlCeCommand: runs the caller's T-SQL on SQLite, translated by
// TSql where the two differ.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection m_parameters = new SqlCeParameterCollection();

        public override string CommandText { get; set; }

        public override CommandType CommandType { get; set; }

        public override int CommandTimeout { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeConnection Connection { get; set; }

        public new SqlCeParameterCollection Parameters { get { return m_parameters; } }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return m_parameters; } }

        /// <summary>
        /// SQLite runs every command of a connection in its open transaction.
        /// </summary>
        protected override DbTransaction DbTransaction { get; set; }

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        private SqliteCommand ToSqlite()
        {
            var command = Connection.Sqlite.CreateCommand();
            command.CommandText = TSql.Translate(CommandText);
            foreach (SqlCeParameter parameter in m_parameters)
            {
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value));
            }
            return command;
        }

        public override int ExecuteNonQuery()
        {
            using (var command = ToSqlite())
            {
                return SqlCeException.Run(() => command.ExecuteNonQuery());
            }
        }

        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            var command = ToSqlite();
            return SqlCeException.Run(() => new SqlCeDataReader(command, command.ExecuteReader(behavior)));
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// SQLite gives every integer as Int64; T-SQL gives COUNT and int columns as Int32, and only
        /// bigint columns as Int64.
        /// </summary>
        public override object ExecuteScalar()
        {
            using (var command = ToSqlite())
            using (var reader = SqlCeException.Run(() => command.ExecuteReader()))
            {
                if (!reader.Read())
                {
                    return null;
                }
                object value = reader.GetValue(0);
                bool bigint = string.Equals(reader.GetDataTypeName(0), "bigint", StringComparison.OrdinalIgnoreCase);
                return value is long && !bigint ? (object)checked((int)(long)value) : value;
            }
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        public override void Prepare()
        {
        }

        public override void Cancel()
        {
        }
    }
}

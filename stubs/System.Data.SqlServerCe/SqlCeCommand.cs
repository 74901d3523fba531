// Stand-in for SQL Server Compact's SqlCeCommand: runs the caller's T-SQL on SQLite, translated by
// TSql where the two differ.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : IDisposable
    {
        public string CommandText { get; set; }

        public CommandType CommandType { get; set; }

        public SqlCeConnection Connection { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        public SqlCeCommand()
        {
            Parameters = new SqlCeParameterCollection();
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        private SqliteCommand Prepare()
        {
            var command = Connection.Sqlite.CreateCommand();
            command.CommandText = TSql.Translate(CommandText);
            foreach (var parameter in Parameters)
            {
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value));
            }
            return command;
        }

        public int ExecuteNonQuery()
        {
            using (var command = Prepare())
            {
                return SqlCeException.Run(() => command.ExecuteNonQuery());
            }
        }

        public SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            var command = Prepare();
            return SqlCeException.Run(() => new SqlCeDataReader(command, command.ExecuteReader(behavior)));
        }

        /// <summary>
        /// SQLite gives every integer as Int64; T-SQL gives COUNT and int columns as Int32, and only
        /// bigint columns as Int64.
        /// </summary>
        public object ExecuteScalar()
        {
            using (var command = Prepare())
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

        public void Dispose()
        {
        }
    }
}

/*
 * Runs a text SQL query on a wrapped SQL CE connection and returns a single-result data reader. It
 * opens the connection first if it is not open. Any exception is logged and turns into a null
 * return. Clean closes a reader held in DataReader before the base cleanup runs. Dispose routes to
 * Clean, so a using block releases the command.
 */
using System;

using System.Collections.Generic;
using System.Data.SqlServerCe;
using log4net;
using System.Data;

namespace TELLERA.Components.Database
{
    public class QueryCommand: SqlCommonCommand,IDisposable
    {
        public QueryCommand(SqlCeConnectionWrapper con):base(con)
        {
        }

        public SqlCeDataReader DataReader { get; set; }
        public SqlCeDataReader Execute(string sql, params SqlCeParameter[] parameters)
        {
            SqlCeDataReader reader = null;
            try
            {
                if(!Connection.IsOpen)
                {
                    Connection.Open();
                }
                // Replaces the base Command on every call, so one instance keeps only the most
                // recent query's command.
                Command = new SqlCeCommand(sql, Connection.Connection);
                Command.CommandText = sql;
                Command.CommandType = CommandType.Text;
                if (parameters != null && parameters.Length > 0)
                {
                    Command.Parameters.AddRange(parameters);
                }
                // SingleResult tells the provider that only the first result set is wanted. The
                // caller owns the returned reader and must close it.
                reader = Command.ExecuteReader(CommandBehavior.SingleResult);
            }
            catch (SqlCeException e)
            {
                Logger.Error("SqlCeDatabaseCommand.Execute encoutered an SqlCeException:\r\n", e);
            }
            catch (Exception e)
            {
                Logger.Error("SqlCeDatabaseCommand.Execute encoutered an exception:\r\n", e);
            }
            // Null when opening or executing failed, so callers must check it before calling Read.
            return reader;
        }
        public SqlCeDataReader Execute(string sql)
        {
            return Execute(sql, null);
        }
        /// <summary>
        /// Only a reader stored in DataReader and still open is closed here. Execute returns its
        /// reader without storing it.
        /// </summary>
        public override void Clean()
        {
            try
            {
                if (DataReader != null && DataReader.IsClosed == false)
                {
                    DataReader.Close();
                    DataReader = null;
                }
            }
            catch (Exception e)
            {
                Logger.Error("QueryCommnad.Discard encounted an exception closing datareader:\r\n", e);
            }
            base.Clean();
        }
        /// <summary>
        /// Explicit implementation: Dispose is reachable only through an IDisposable reference or a
        /// using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            Clean();
        }
    }
}

/*
 * Writes to a SQL Server Compact database inside transactions. Update picks an update or an insert
 * command by first running an existence check. Execute runs one or more statements, each committed
 * in its own transaction. Both open the wrapped connection on demand and close it before
 * returning. Both log errors and report failure through their return value instead of throwing.
 */
using System;
using System.Data.SqlServerCe;

namespace TELLERA.Components.Database {
    public class TransactedNonQueryCommand : SqlCommonCommand, IDisposable {
        private bool _isDisposed = false;

        /// <summary>
        /// Result of Update. Failed also covers a command that ran but affected no rows.
        /// </summary>
        public enum UpdateType {
            Failed = 0,
            Updated = 1,
            Inserted = 2
        }

        public TransactedNonQueryCommand(SqlCeConnectionWrapper con)
            : base(con) {
        }

        /// <summary>
        /// Each command is bound to the wrapped connection here. The check must return an int
        /// count. If it throws, returns null or returns another type, the error is logged,
        /// existvalue stays 0 and the insert path runs. The check and insert commands are disposed
        /// here, but the update command is not.
        /// </summary>
        public UpdateType Update(SqlCeCommand checkExistenceCommand, SqlCeCommand updatecommand, SqlCeCommand insertcommand) {
            UpdateType returntype = UpdateType.Failed;

            try {
                if (!base.Connection.IsOpen)
                    base.Connection.Open();

                int existvalue = 0;
                try {
                    checkExistenceCommand.Connection = base.Connection.Connection;
                    existvalue = (int)checkExistenceCommand.ExecuteScalar();
                    checkExistenceCommand.Dispose();
                }
                catch (Exception qx) {
                    base.Logger.Error("SqlCeDatabaseCommand.Update encoutered an SqlCeException while checking:\r\n", qx);
                }

                // The transaction begins after the check, so the check runs outside it. Commit is
                // reached only when the chosen command does not throw.
                using (TransactionWrapper tran = base.Connection.BeginTransaction()) {

                    if (existvalue > 0) {
                        updatecommand.Connection = base.Connection.Connection;

                        int rowsaffected = updatecommand.ExecuteNonQuery();

                        if (rowsaffected > 0)
                            returntype = UpdateType.Updated;
                    }
                    else {
                        insertcommand.Connection = base.Connection.Connection;

                        int rowsaffected = insertcommand.ExecuteNonQuery();

                        if (rowsaffected > 0)
                            returntype = UpdateType.Inserted;

                        insertcommand.Dispose();
                    }

                    if (base.Logger.IsDebugEnabled) base.Logger.Debug("SqlCeDatabaseCommand.Update trying to do transaction commit.");
                    tran.Commit();
                }
            }
            catch (SqlCeException ex) {
                base.Logger.Error("SqlCeDatabaseCommand.Update encoutered an SqlCeException:\r\n", ex);
            }
            catch (Exception ex) {
                base.Logger.Error("SqlCeDatabaseCommand.Update encoutered an exception:\r\n", ex);
            }
            finally {
                if (base.Connection != null && base.Connection.IsOpen) {
                    base.Connection.Close();
                }
            }

            return returntype;
        }
        
        public bool Execute(string command) {
            // The null lands in the params overload as a null array, which its null check skips.
            return this.Execute(command, null);
        }

        /// <summary>
        /// success becomes true once any statement commits and stays true. If GetCommands yields
        /// three statements and the second throws, the first stays committed, the third never runs
        /// and true is returned. An empty list returns false.
        /// </summary>
        public bool Execute(string command, params SqlCeParameter[] parameters) {
            bool success = false;
            
            try {
                if (!base.Connection.IsOpen)
                    base.Connection.Open();

                string[] querycommands = SqlHelpers.GetCommands(command);

                foreach (string querycommand in querycommands) {

                    using (TransactionWrapper tran = base.Connection.BeginTransaction()) {
                        this.Command = new SqlCeCommand(querycommand, base.Connection.Connection);
                        this.Command.CommandType = System.Data.CommandType.Text;

                        if (parameters != null && parameters.Length > 0)
                            this.Command.Parameters.AddRange(parameters);

                        this.Command.ExecuteNonQuery();
                        // The same parameter objects go to every statement, and they are removed
                        // from the finished command before the next one is built.
                        this.Command.Parameters.Clear();
                        tran.Commit();
                        success = true;
                    }
                }
            }
            catch (SqlCeException ex) {
                base.Logger.Error("SqlCeDatabaseCommand.ExecuteNonQuery encoutered an SqlCeException:\r\n", ex);
            }
            catch (Exception ex) {
                base.Logger.Error("SqlCeDatabaseCommand.ExecuteNonQuery encoutered an exception:\r\n", ex);
            }
            finally {
                if (base.Connection != null) {
                    // Unlike Update, this closes without checking IsOpen.
                    base.Connection.Close();
                }
            }
            return success;
        }

        #region IDisposable Members

        void IDisposable.Dispose() {
            //go ahead and clean up references
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path logs and calls Clean. The finalizer just marks the object
        /// disposed.
        /// </summary>
        protected virtual void Dispose(bool isDisposing) {
            if (_isDisposed)
                return;

            if (isDisposing) {
                if (base.Logger.IsDebugEnabled) base.Logger.Debug("SqlCeDatabaseCommand.Dispose has been called");
                this.Clean();
            }
            _isDisposed = true;
        }

        ~TransactedNonQueryCommand() {
            Dispose(false);
        }

        #endregion
    }
}

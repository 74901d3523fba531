/*
 * Runs one SQL Server Compact query lazily and hands out its rows one at a time through
 * IEnumerator, turning each row into an object with a caller-supplied callback. The first MoveNext
 * opens the connection and executes the reader. Each later call reads one row. Reaching the end,
 * or a failure to start or read, closes the reader and connection and returns to the reset
 * position. The members are explicit interface implementations, so callers must use an IEnumerator
 * reference. After a reset, the next MoveNext runs the query again from the start.
 */
using System;
using System.Collections;
using System.Data.SqlServerCe;

namespace TELLERA.Components.Database {
    public class EnumeratedQueryCommand : SqlCommonCommand, IDisposable, IEnumerator {
        private bool _isDisposed = false;
        /// <summary>
        /// True whenever no row is current: before the first MoveNext, after the last row and after
        /// any reset. Current throws while it is set.
        /// </summary>
        private bool _resetposition = true;
        /// <summary>
        /// Called once per row read, and its return value becomes Current. The reader moves on at
        /// the next MoveNext, so any values must be taken from it during the call.
        /// </summary>
        public delegate object ParseDataCallBack(SqlCeDataReader datareader);

        protected ParseDataCallBack DataParser { get; set; }
        protected SqlCeDataReader DataReader { get; set; }
        private SqlCeParameter[] QueryParameters { get; set; }
        protected object CurrentDataValue { get; set; }
        protected string QueryCommand { get; set; }

        public EnumeratedQueryCommand(SqlCeConnectionWrapper con, ParseDataCallBack callback, string command, params SqlCeParameter[] parameters)
            : base (con) {
                QueryCommand = command;
                QueryParameters = parameters;
                DataParser = callback;
        }

        /// <summary>
        /// Opens the connection if needed and starts a single-result reader over a fresh command.
        /// Errors are logged, not thrown, and false makes MoveNext reset.
        /// </summary>
        private bool ExecuteReader() {
            bool success = false;
            
            try {
                if (!base.Connection.IsOpen)
                    base.Connection.Open();

                this.Command = new SqlCeCommand(this.QueryCommand, base.Connection.Connection);
                this.Command.CommandType = System.Data.CommandType.Text;

                if (this.QueryParameters != null && this.QueryParameters.Length > 0)
                    this.Command.Parameters.AddRange(this.QueryParameters);

                this.DataReader = this.Command.ExecuteReader(System.Data.CommandBehavior.SingleResult);

                success = true;
            }
            catch (SqlCeException sx) {
                base.Logger.Error("EnumeratedQueryCommnad.Execute encoutered an SqlCeException:\r\n", sx);
            }
            catch (Exception ex) {
                base.Logger.Error("EnumeratedQueryCommnad.Execute encoutered an exception:\r\n", ex);
            }
            return success;
        }
        
        /// <summary>
        /// Reads the next row and parses it into CurrentDataValue. It returns false at the end,
        /// when no open reader exists, or after logging an exception from reading or parsing.
        /// </summary>
        private bool AdvancePosition() {
            bool hasvalue = false;

            try {
                if (this.DataReader != null && !this.DataReader.IsClosed) {
                    if (this.DataReader.Read()) {
                        this.CurrentDataValue = this.DataParser.Invoke(this.DataReader);

                        hasvalue = true;
                    }
                    else {
                        // if we are at the end of the results clean up
                        this.DataReader.Close();
                    }
                }
            }
            catch (SqlCeException sx) {
                base.Logger.Error("EnumeratedQueryCommnad.AdvancePosition encoutered an SqlCeException:\r\n", sx);
            }
            catch (Exception ex) {
                base.Logger.Error("EnumeratedQueryCommnad.AdvancePosition encoutered an exception:\r\n", ex);
            }
            return hasvalue;
        }

        #region IEnumerator Members
        
        /// <summary>
        /// Implements IEnumerator.Current
        /// gets the current value of a query
        /// </summary>
        /// <returns>By default returns the raw data</returns>
        /// <remarks>You can override this method by implementing a different ParseDataCallBack delegate</remarks>  
        object IEnumerator.Current {
            get {
                if (this._resetposition) {
                    base.Logger.Error("EnumeratedQueryCommnad.Current was called while at reset position throwing a InvalidOperationException exception");
                    throw new InvalidOperationException("EnumeratedQueryCommnad.Current is at reset position");
                }
                return this.CurrentDataValue;
            }
        }

        /// <summary>
        /// For a query returning two rows, the first call executes it and reads row one, and the
        /// second reads row two. The third finds no row, closes the reader and connection, and
        /// returns false. A fourth call would execute the query again.
        /// </summary>
        bool IEnumerator.MoveNext() {

            try {
                if (_resetposition) {
                    _resetposition = false;
                    if (this.ExecuteReader()) {
                        if (!AdvancePosition()) {
                            this.DoReset();
                        }
                    }
                    else {
                        this.DoReset();
                    }
                }
                else {
                    if (!AdvancePosition()) {
                        this.DoReset();
                    }
                }
            }
            catch (Exception ex) {
                base.Logger.Error("EnumeratedQueryCommnad.MoveNext encountered an exception", ex);
                _resetposition = false;
            }
            
            return !_resetposition;
        }

        /// <summary>
        /// Closes the reader and connection only when leaving a positioned state, so a second reset
        /// does nothing more. The finally block sets the flag even if closing throws.
        /// </summary>
        private void DoReset() {
            try {
                if (!this._resetposition) {
                    // When AdvancePosition already closed the reader at the end, this close is
                    // skipped and the reference is kept, but the connection below is still closed.
                    if (this.DataReader != null && !this.DataReader.IsClosed) {
                        this.DataReader.Close();
                        this.DataReader = null;
                    }
                    if (base.Connection.IsOpen)
                        base.Connection.Close();
                }
            }
            catch (SqlCeException SCEx) {
                base.Logger.Error("EnumeratedQueryCommnad.Reset encountered an SqlCeException", SCEx);
            }
            catch (Exception ex) {
                base.Logger.Error("EnumeratedQueryCommnad.Reset encountered an exception", ex);
            }
            finally {
                _resetposition = true;
            }
        }

        void IEnumerator.Reset() {
            DoReset();
        }
        #endregion

        #region IDisposable Members

        void IDisposable.Dispose () {
            //go ahead and clean up references
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Only the disposing path calls Clean. The finalizer just marks the object disposed, and
        /// the flag makes repeat calls return at once.
        /// </summary>
        protected virtual void Dispose(bool isDisposing) {   
            if (_isDisposed)
                return;

            if (isDisposing) {
                this.Clean();
            }
            _isDisposed = true;
        }

        ~EnumeratedQueryCommand() {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Closes a reader left open, for example when enumeration stops before the end, then
        /// passes the rest of the cleanup to the base class.
        /// </summary>
        public override void Clean() {
            try {
                if (this.DataReader != null && !this.DataReader.IsClosed) {
                    this.DataReader.Close();
                    this.DataReader = null;
                }
            }
            catch (Exception ex) {
                base.Logger.Error("QueryCommnad.Discard encounted an exception closing datareader:\r\n", ex);
            }

            base.Clean();
        }
    }
}

/*
 * Wraps one SqlCeConnection built from a DatabaseSetting and handles its lifetime: Create builds
 * the connection from the setting's connection string, Open opens it, and Close or
 * CloseConnectionSafely shut it down. Connection stays null until Create succeeds, so Create must
 * run before Open. Open reports failures by throwing, while Close, IsOpen and Create log errors
 * and return quietly. Explicit Dispose goes through the virtual OnCleanUp, which derived classes
 * can extend. The pool manager reaches the same cleanup through CloseConnectionSafely when it is
 * disposed.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using log4net;

namespace TELLERA.Components.Database
{
    public class SqlCeConnectionWrapper : IDisposable
    {
        // Connection Caching variables
        private  DatabaseSetting        m_dbSettting            = null;

        // SqlCe Connection to access database
        private SqlCeConnection         m_connection            = null;

        //  Dispose handling variables
        private bool                    m_isDisposed            = false;

        /// <summary>
        /// Public and static, so every instance writes to this one logger.
        /// </summary>
        public static ILog              s_logger                = LogManager.GetLogger(typeof(SqlCeConnectionWrapper));

        public DatabaseSetting DatabaseSetting
        {
            get { return m_dbSettting;}
            set { m_dbSettting = value;}
        }

        //  this is SQL database connection; make sure user is open for business
        //  before using this connection.
        public SqlCeConnection Connection
        {
            get { return m_connection; }
        }

        /// <summary>
        /// The setter is private, so only Create (which sets it) and CloseConnectionSafely (which
        /// clears it) replace the underlying connection.
        /// </summary>
        private  SqlCeConnection InternalConnection { set  { m_connection = value; } }

        /// <summary>
        /// DatabaseSetting starts out null here, so a derived class must assign it through the
        /// property before Create or BeginTransaction reads it.
        /// </summary>
        protected SqlCeConnectionWrapper()
        {
        }

        protected SqlCeConnectionWrapper(DatabaseSetting dbSetting)
        {
            m_dbSettting = dbSetting;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When called from the finalizer, isDisposing is false and OnCleanUp is skipped. The flag
        /// is set either way, so any later call returns at once.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (m_isDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                OnCleanUp();
            }
            m_isDisposed = true;
        }

        ~SqlCeConnectionWrapper()
        {
            Dispose(false);
        }

        public TransactionWrapper BeginTransaction()
        {
            // The transaction takes its settings from this wrapper's
            // DatabaseSetting.TransactionProperties, so that setting must already be assigned.
            return TransactionWrapper.CreateTransaction(this, this.DatabaseSetting.TransactionProperties);
        }

        public virtual void Open()
        {
            if ( !IsOpen )
            {
                // Both catch blocks log the error and rethrow it as SqlCeConnectionException,
                // carrying the data source and the original exception text, so callers only need
                // to handle one exception type. Opening a connection that is already open only
                // logs a warning.
                try
                {
                    this.Connection.Open();
                }
                catch(SqlCeException sqlCeEx)
                {
                    s_logger.Error("SqlCeConnectionWrapper.Open: encounted SqlCeException", sqlCeEx);
                    throw new SqlCeConnectionException(string.Format("Unable to open a database connection:{0}",  this.Connection.DataSource),
                                                       sqlCeEx.ToString());
                }
                catch (Exception ex)
                {
                    s_logger.Error("SqlCeConnectionWrapper.Open: encounted Exception", ex);
                    throw new SqlCeConnectionException(string.Format("Unable to open a database connection:{0}",  this.Connection.DataSource), 
                                                          ex.ToString());
                }
            }
            else
            {
                s_logger.Warn("SqlCeDatabase.Open: attempt to open database will be ignored because database is already open" + this.Connection.DataSource);
            }
        }

        /// <summary>
        /// Virtual cleanup hook called only from an explicit Dispose. By default it closes and
        /// disposes the connection.
        /// </summary>
        protected virtual void OnCleanUp()
        {
            CloseConnectionSafely();        
        }

        public void CloseConnectionSafely()
        {
            try
            {
                // The connection is closed before it is disposed. Setting it to null afterwards
                // makes IsOpen return false and lets Create build a new one.
                Close();

                if (Connection != null)
                {
                    Connection.Dispose();
                    InternalConnection = null;
                }
            }
            catch (Exception ex)
            {
                s_logger.Error("Exception SqlCeConnectionWrapper.Dispose encounted an exception." , ex);
            }
        }

        //  find out if database connection is open and close it if open
        public virtual void Close()
        {
            // Exceptions are logged and swallowed, so Close never throws to its caller.
            try
            {
                if (Connection != null && IsOpen )
                {
                     Connection.Close();
                }
            }
            catch (Exception ex)
            {
                s_logger.Error("Exception SqlCeConnectionWrapper.Dispose encountered an exception.", ex);
            }
        }

        public bool IsOpen
        {
            get
            {
                try
                {
                    // Returns false both when no connection exists and when reading State throws.
                    if ( Connection != null )
                    {
                        return (ConnectionState.Open == Connection.State);
                    }
                }
                catch (Exception ex)
                {
                    s_logger.Error("SqlCeConnectionWrapper.IsOpen.", ex);
                }
                return false;
            }
        }

        private string GetConnectionString()
        {
            return GetConnectionString(this.DatabaseSetting);
        }

        public static string GetConnectionString(DatabaseSetting setting)
        {
            return SqlHelpers.GetConnectionString(setting);
        }

        public bool Create()
        {
            bool         connectionCreate   = false;

            try
            {
                string   connectionString   = this.GetConnectionString();

                // A null or empty connection string leaves the current connection in place and
                // returns false.
                if (!string.IsNullOrEmpty(connectionString))
                {
                    InternalConnection = new SqlCeConnection(connectionString);
                    connectionCreate   = true;
                }

                // Any exception thrown while building the connection skips this return and falls
                // through to the final return false.
                return connectionCreate;
            }
            catch (SqlCeException ex)
            {
                s_logger.Error("SqlCeConnectionWrapper.Create encountered an SqlCeException", ex);
            }
            catch (Exception ex)
            {
                s_logger.Error("SqlCeConnectionWrapper.Create encountered an exception", ex);
            }

            return connectionCreate;
        }

        public static SqlCeConnectionWrapper CreateConnection(DatabaseSetting dbSetting)
        {
            SqlCeConnectionWrapper           connection = new SqlCeConnectionWrapper(dbSetting);

            // Returns null rather than a wrapper whose Connection is null, so callers check the
            // result for null.
            if (!connection.Create())
            {
                connection = null;
            }

            return connection;
        }
    }
}

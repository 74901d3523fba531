using System;
using log4net;
using System.Threading;

namespace TELLERA.Components.Database
{
    /// <summary>
    /// Manages the connections to the database.
    /// May not be useful for regular database usage, 
    /// but this will be useful for ultra lite db and replication,
    /// i.e. basically where ever you use connection pooled database
    /// </summary>
    public class ConnectionPoolManager : IDisposable
    {
        protected ILog                  Logger                      { get { return m_logger; } }
        private readonly ILog           m_logger                    = LogManager.GetLogger(typeof(ConnectionPoolManager));

        /// <summary>
        /// Closing makes up to DatabaseCloseSpinCount passes with DatabaseCloseWait ms between
        /// them: at most 9 sleeps of 10 ms, about 90 ms of waiting.
        /// </summary>
        private const  int              DatabaseCloseWait = 10;
        private const  int              DatabaseCloseSpinCount  = 10;
        /// <summary>
        /// Acquiring makes up to DatabaseAcquireSpinCount passes over the pool with
        /// DatabaseAcquireWait ms between them: 10 passes and 9 sleeps of 5 ms, about 45 ms of
        /// waiting before null is returned.
        /// </summary>
        private const int               DatabaseAcquireSpinCount = 10;
        private const int               DatabaseAcquireWait = 5;

        //  This timer would make sure that idle 
        //  db connection is closed
        //  Idle DB connection means long open
        //  connection lying unused
        private System.Timers.Timer     m_cleanerTimer          = null;

        //  Pooled Connections
        private PoolOwnedConnection[]   m_connections           = null;

        //  Pool Manager has its own copy of db setting so that
        //  it can continue to operate to create new database
        //  connection even if db Setting is changed in Database
        //  this would let existing application to continue without
        //  a break.
        private DatabaseSetting         m_setting               = null;

        //  Dispose handling variables
        private bool                    m_isDisposed            = false;

        public ConnectionPoolManager(DatabaseSetting setting)
        {
            int   i = 0;

            ConnectionPropertiesExtended connectionProperty = setting.ConnectionProperties;

            // With a count of zero or less, m_connections stays null. GetConnection then throws
            // inside its try, logs and returns null, and every cleaner tick logs an exception.
            if (connectionProperty.ConnectionsInPool > 0 )
            {
                m_connections = new PoolOwnedConnection[setting.ConnectionProperties.ConnectionsInPool];
                {
                    for ( i = 0; i < m_connections.Length; i++)
                    {
                        m_connections[i] = new PoolOwnedConnection();
                    }
                }
            }
            else
            {
                // The log call is wrapped so that a failing logger cannot stop the constructor.
                try
                {
                    Logger.Error(string.Format("Database PoolManager Error. Connections {0} must be greater than 0",
                                               setting.ConnectionProperties.ConnectionsInPool));
                }
                catch(Exception ex)
                {
                    Logger.Error("ConnectionPoolManager constructor error", ex);
                }
            }

            //  this will create timer to close idle connections 
            //  in the database connection pool.
            m_setting = setting;

            {       
                ConnectionPropertiesExtended connection = m_setting.ConnectionProperties;

                // A value of 1 or less starts no cleaner, so idle connections stay open until
                // CloseAllConnections or Dispose.
                if ( connection.ConnectionIdleLifeCycle > 1 )
                {
                    // Ticking at half the idle lifetime bounds how long an idle connection
                    // lingers. With 60000 ms the timer ticks every 30000 ms, so a connection is
                    // closed between 60000 and 90000 ms after it was released.
                    m_cleanerTimer = new System.Timers.Timer(m_setting.ConnectionProperties.ConnectionIdleLifeCycle/2);
                    m_cleanerTimer.AutoReset = true;
                    m_cleanerTimer.Enabled = true;
                    m_cleanerTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnCleanerTimer);
                }
                else
                {
                    Logger.Error("ConnectionPoolManager failed to start connection cleaner because ConnectionIdleLifeCycle");
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        //  start operation ignore if already disposed
        protected virtual void Dispose(bool isDisposing)
        {
            if (m_isDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                //  stop timers pooling
                //  close all connections
                //  physically dispose all connection to release resources
                if ( m_cleanerTimer != null )
                {
                    m_cleanerTimer.Close();
                    m_cleanerTimer.Dispose();
                }

                //  Close all idle connection in the pool
                if (m_connections != null)
                {
                    foreach (PoolOwnedConnection connection in m_connections)
                    {
                        connection.CloseConnectionSafely();
                    }
                }
            }

            m_isDisposed = true;
        }

        /// <summary>
        /// The finalizer passes false, so the timer and connections are not touched from the
        /// finalizer thread.
        /// </summary>
        ~ConnectionPoolManager()
        {
            Dispose(false);
        }
        // check each DB connection in the pool and see 
        // if any connection has been idle for a long time
        // if so then attempt to close it
        // we would rather not close busy connection and attempt
        // to close connection which is mark as not in USE.
        private void OnCleanerTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                //  timer cleanup is not called at the flood speed
                //  we attempt to maintain the pool connection so that timer
                //  to get connection can process as fast as required 
                
                TimeSpan      timeSpan ;

                foreach(PoolOwnedConnection connection in m_connections)
                {
                    if ( !connection.IsMarkedTaken && !connection.OmitForCleanup)
                    {
                        timeSpan = DateTime.Now - connection.UnMarkedTime.Time;
                        
                        if ( timeSpan.TotalMilliseconds >= m_setting.ConnectionProperties.ConnectionIdleLifeCycle)
                        {
                            connection.CloseIdleConnection();
                        }
                    }
                }

            }
            catch( Exception ex)
            {
                Logger.Error("ConnectionPoolManager.GetConnection encountered an exception" , ex);
            }
        }

        /// <summary>
        /// Returns a database connection from the connection pool.
        /// Use this method to get the database connection.
        /// </summary>
        /// <returns></returns>
        public PoolOwnedConnection GetConnection()
        {
            PoolOwnedConnection           connection = null;
            try
            {
                //  attempt to acquire connection such as when connections are marked busy 
                //  due to long running transactions or operations
                //  we attempt to check the connection few more times before
                //  returning null.

                //  Reality wise we would return null only when we were able to 
                //  acquire any connection because they are all really busy.
                for (int i = 0; connection == null && i < DatabaseAcquireSpinCount; i++)
                {
                    //  if this is not first time attempt then sleep 5 ms
                    //  so that database connection attempt does not go into 
                    //  continuous CPU Hog                           
                    if ( i > 0 )
                    {
                        System.Threading.Thread.Sleep(DatabaseAcquireWait);
                    }

                    foreach (PoolOwnedConnection poolconnection in m_connections)
                    {
                        // Only a true result from MarkTaken hands the slot to this caller. The
                        // IsMarkedTaken test merely skips taken slots before trying.
                        if (!poolconnection.IsMarkedTaken && poolconnection.MarkTaken())
                        {
                            //  if already created then return;
                            //  don't go looking for more changes to create connection
                            if (poolconnection.IsConnectionCreated)
                            {
                                connection = poolconnection;
                                break;
                            }
                            //  if attempt to create created fails then un mark it.
                            //  so that it can be retried next time
                            else if (poolconnection.Create(m_setting))
                            {
                                connection = poolconnection;
                                break;
                            }
                            else
                            {
                                //  unexpected error while creating connection
                                //  unmark and attempt a while parameters again
                                poolconnection.MarkAsUnTaken();
                            }
                        }
                    }
                }                
            }
            catch(Exception ex)
            {
                Logger.Error("ConnectionPoolManager.GetConnection encountered an exception", ex);
            }

            //  we have tired the best.
            if ( connection == null )
            {
                Logger.Error("ConnectionPoolManager.GetConnection is returning null connection because multiple tries failed to acquire a new connection");
            }

            return connection;
        }

        /// <summary>
        /// Closes open connections in slots not marked taken. Taken slots are counted busy and left
        /// open, and another pass follows after a wait. The loop stops early once a pass finds no
        /// busy slot. Exceptions are logged, never thrown.
        /// </summary>
        public void CloseAllConnections()
        {
            try
            {
                if (m_connections != null && m_connections.Length > 0)
                {
                    int busyConnections = 0;

                    //  wait 10 ms every time we attempt to close the connection 
                    //  attempt to close connection few times to make sure busy ones
                    //  are also closed. If connection can not be closed in few attempts
                    //  then client is in trouble :( !!
                    for (int j = 0; j < DatabaseCloseSpinCount; j++)
                    {
                        if ( j > 0 )
                        {
                            //  Wait few ms to get a busy database connections
                            //  close operation to go through.
                            System.Threading.Thread.Sleep(DatabaseCloseWait);
                            Logger.Debug("ConnectionPoolManager.CloseAllConnections waiting for 10 mili-seconds");
                        }

                        foreach (PoolOwnedConnection connection in m_connections)
                        {
                            //  DB Object is not locked; attempt to close it
                            //  we would not attempt to close if DB connection object is locked
                            //  due to other reasons such as long running transactions or operations
                            if (!connection.IsMarkedTaken )
                            {
                                //  just close database if its open; no need to waste a CPU cycle
                                //  to dispose object anyways it woudl not do much harm 
                                //  because these are managed objects; but just being safe
                                //  and borderline stingy :)
                                if (connection.IsOpen)
                                {
                                    connection.CloseIdleConnection();
                                }
                            }
                            else
                            {
                                busyConnections++;
                            }
                        }

                        if ( busyConnections == 0 )
                        {
                            break;
                        }
                    }
                }
            }
            catch( Exception ex)
            {
                  Logger.Error("ConnectionPoolManager.CloseAllConnections", ex);
            }
        }
    }
} 

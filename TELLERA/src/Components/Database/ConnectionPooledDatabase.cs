using System;
using System.Linq;
using System.Data.SqlServerCe;
using log4net;

namespace TELLERA.Components.Database
{
    /// <summary>
    /// Database whose Connection comes from a ConnectionPoolManager when pooling is enabled in the
    /// setting, and from the base class otherwise.
    /// </summary>
    public class ConnectionPooledDatabase : SqlCeDatabase, IDisposable
    {

        private ConnectionPoolManager    m_poolmanager      = null;
        private bool                     m_isDisposed       = false;

        public ConnectionPoolManager ConnectionPoolManager { get { return m_poolmanager; } }
        public ConnectionPooledDatabase(DatabaseSetting setting)
            : base(setting)
        {

            if ( this.DatabaseSetting.ConnectionProperties.ConnectionPoolEnabled )
            {                 
                // The manager exists only if pooling was enabled at construction. CloseAllPools
                // checks for null for that reason.
                m_poolmanager = new ConnectionPoolManager(setting);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the pool manager is released. With isDisposing false, from the finalizer, managed
        /// members are left alone and only the flag is set. A second call returns at once.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (m_isDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                if (m_poolmanager != null )
                    m_poolmanager.Dispose();
            }
            m_isDisposed = true;
        }

        ~ConnectionPooledDatabase()
        {
            Dispose(false);
        }
        
        public override SqlCeConnectionWrapper Connection
        {
            get 
            {
                SqlCeConnectionWrapper    connection = null;

                if ( this.DatabaseSetting.ConnectionProperties.ConnectionPoolEnabled)
                {
                    //  Preopen pool manager makes sure that we attempt to create pool manager
                    //  in case it failed for some reason earlier.
                    PreOpen();
 
                    PoolOwnedConnection  pooledConnection = m_poolmanager.GetConnection();

                    // A null here means every pool slot stayed taken or failed to create, and the
                    // getter then returns null.
                    if (pooledConnection != null)
                    {
                        //  This method actually opens the connection
                        PostOpen(pooledConnection); 

                        //  PostOpen makes sures that we have created connection
                        //  now we must see it this is open and valid conneciton
                        //  and mark it taken; otherwise we default to creating a new database connection
                        //  this will allow the consumer to continue with usual 
                        //  functionality. 
                        //  Any database failure or even a small issue is not 
                        //  going to stop consumer from using the database connection.
                        if ( pooledConnection.IsMarkedTaken )
                        {
                            connection = pooledConnection;
                        }
                        else
                        {
                            connection = base.Connection;
                        } 
                    }
                }
                else
                {
                    // With pooling disabled, the base class supplies the connection.
                    connection = base.Connection;
                }

                return connection;
            }
        }


        /// <summary>
        /// Closes only connections not marked taken. See ConnectionPoolManager.CloseAllConnections.
        /// </summary>
        public void CloseAllPools()
        {
            if ( this.DatabaseSetting.ConnectionProperties.ConnectionPoolEnabled && m_poolmanager != null)
            {
                Logger.Debug("ConnectionPooledDatabase.CloseAllPools being called");
                m_poolmanager.CloseAllConnections();
                Logger.Debug("ConnectionPooledDatabase.CloseAllPools exiting");
            }
        }
    }
}

/*
 * Holds a database's connection-pool settings. Clone returns a copy made field by field through
 * the copy constructor, boxed as object.
 */
namespace TELLERA.Components.Database
{
    using System;

    public struct ConnectionPropertiesExtended : ICloneable
    {
        public int ConnectionsInPool { get; set; }

        public bool ConnectionPoolEnabled { get; set; }

        public int ConnectionIdleLifeCycle { get; set; }

        /// <summary>
        /// Chaining to this() is what allows the auto-properties to be assigned inside a struct
        /// constructor.
        /// </summary>
        public ConnectionPropertiesExtended(ConnectionPropertiesExtended src)
            : this()
        {
            this.ConnectionPoolEnabled = src.ConnectionPoolEnabled;
            this.ConnectionsInPool = src.ConnectionsInPool;
            this.ConnectionIdleLifeCycle = src.ConnectionIdleLifeCycle;
        }
        
        public object Clone()
        {
            return new ConnectionPropertiesExtended(this);
        }
    }
}

/*
 * Builds fixed placeholder topology records for a cloud mailbox tier: an admin group, a routing
 * group, one server and one mailbox store. Each record is created fresh on every property read, so
 * callers can modify it without affecting later reads. The records point at each other through
 * shared distinguished names: the server carries the admin and routing group names, and the
 * store's home server name equals the server's own distinguished name.
 */
using TELLERA.Components.Synchronization;

namespace TELLERA.Components.Synchronization.Directory.Exchange
{
    static internal class CloudTopologyInfo
    {
        /// <summary>
        /// The suffix constants below start with a space, so concatenation gives names such as
        /// "CLOUD DN Admin Group" or "CLOUD Admin Group".
        /// </summary>
        public const string CLOUD_DISTINGUISHED_NAME = "CLOUD DN";
        public const string CLOUD_DISPLAY_NAME = "CLOUD";
        public const string ADMIN_GROUP = " Admin Group";
        public const string ROUTING_GROUP = " Routing Group";
        public const string STORE = " Store";
        public const string SERVER = " Server";
        public const string USERS = " Users";

        public static Site CloudAdminGroup
        {
            get
            {
                Site admg = new Site();
                admg.displayName = CLOUD_DISPLAY_NAME;
                admg.distinguishedName = CLOUD_DISTINGUISHED_NAME + ADMIN_GROUP;
                admg.legacyExchangeDN = CLOUD_DISPLAY_NAME + ADMIN_GROUP;
                admg.internalName = CLOUD_DISPLAY_NAME + ADMIN_GROUP;
                return admg;
            }
        }

        public static Site CloudRoutingGroup
        {
            get
            {
                Site routing = new Site();
                routing.displayName = CLOUD_DISPLAY_NAME;
                routing.distinguishedName = CLOUD_DISTINGUISHED_NAME + ROUTING_GROUP;
                routing.internalName = CLOUD_DISTINGUISHED_NAME + ROUTING_GROUP;
                return routing;
            }
        }

        /// <summary>
        /// The server is reported as an unclustered Edge role server whose serial number reads
        /// "version " followed by the Office365 enum name. Its group names are read from fresh
        /// CloudAdminGroup and CloudRoutingGroup instances.
        /// </summary>
        public static Server Office365Server
        {
            get
            {
                Server server = new Server();
                server.serialNumber = "version " + TELLERACloudType.Office365.ToString();
                server.displayName = TELLERACloudType.Office365.ToString();
                server.distinguishedName = CLOUD_DISTINGUISHED_NAME + SERVER;
                server.legacyExchangeDN = CLOUD_DISTINGUISHED_NAME + SERVER;
                server.internalName = CLOUD_DISTINGUISHED_NAME + SERVER;
                server.adminGroupDistinguishedName = CloudAdminGroup.distinguishedName;
                server.routingGroupDistinguishedName = CloudRoutingGroup.distinguishedName;
                server.serverRole = TelleraServerRole.Edge;
                server.isClustered = false;
                return server;
            }
        }

        public static Store Office365Store
        {
            get
            {
                Store store = new Store();
                store.displayName = TELLERACloudType.Office365.ToString() + USERS;
                store.distinguishedName = CLOUD_DISTINGUISHED_NAME + STORE;
                store.legacyExchangeDN = CLOUD_DISTINGUISHED_NAME + STORE;
                store.internalName = CLOUD_DISTINGUISHED_NAME + STORE;
                // This matches Office365Server's distinguished name, "CLOUD DN Server", and that
                // shared value is what ties the store to that server.
                store.homeServerDistinguishedName = CLOUD_DISTINGUISHED_NAME + SERVER;
                return store;
            }
        }
    }
}

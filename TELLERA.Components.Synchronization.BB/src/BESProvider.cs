/*
 * Keeps the list of BES databases a provider syncs from under HKLM, one subkey per server below
 * REGISTRY_LOCATION\ProviderID, and turns that list into database objects. BESProviderConfig loads
 * the list lazily the first time BesServers is read. It writes the list back with Persist, clears
 * it with RemoveConfiguredBesServers, and hands it to GetBesDatabases, which creates a database
 * for each entry. BesConfig is the per-server record that RegistrySerializer reads and writes,
 * holding the SQL Server host, instance, database name and a forced MDS host.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using Microsoft.Win32;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Utils;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.Components.Synchronization.BB
{
    /// <summary>
    /// m_besServers doubles as a loaded flag: null means this instance has not read the registry
    /// yet.
    /// </summary>
    [Serializable()]
    public class BESProviderConfig : ProviderConfig, IBESProviderConfig
    {
        //
        // Private local data
        //
        private static readonly ILog s_logger;
        private IList<BesConfig> m_besServers;
        /// <summary>
        /// Built once in the static constructor from the brand company and product names, as
        /// Software\&lt;company&gt;\&lt;product&gt;\Providers. Each provider's servers sit below it
        /// in a subkey named by ProviderID.
        /// </summary>
        public static string REGISTRY_LOCATION;

        public BESProviderConfig() : base()
        {
            // A non-null empty list would read as "loaded, no servers", and BesServers would then
            // never read the registry.
            m_besServers = null; // Important:  leave as null!!
        }

        static BESProviderConfig()
        {
            //
            // Setup the ILog interface
            //
            s_logger = LogManager.GetLogger(typeof(BESProviderConfig));


            //
            // Initialize local data.
            //
            REGISTRY_LOCATION =
                "Software\\" + Brander.GetBrandCompanyName() + "\\" + Brander.GetBrandProductName() + "\\Providers";
        }

        //
        // Helper method to create BES database instances from our configuration information
        //
        public IList<IBESDatabaseContent> GetBesDatabases() 
        {
            //
            // Enumerate the configured databses
            //
            IList<BesConfig> servers = this.BesServers;
            // Reading BesServers just above loads the registry list on first use. The capacity
            // matches it because at most one database is added per entry.
            List<IBESDatabaseContent> besDBContents = new List<IBESDatabaseContent>(servers.Count);

            foreach (BesConfig config in servers)
            {
                //
                // Create the database
                //
                BESDatabase besDB = BESDatabase.CreateDatabase(config.serverName, config.instanceName, config.dbName);

                // One database that cannot be created fails the whole call. Each database already
                // created is disposed, and the exception names server:instance:database.
                if (besDB == null)
                {
                    //
                    // Unable to connect to DB, need to abort the sync
                    // Clean up what we've created thus far
                    //
                    foreach (IBESDatabaseContent cleanupItem in besDBContents)
                    {
                        cleanupItem.Dispose();
                    }
                    
                    //
                    // Unable to connect to our DB, need to alert the user
                    //
                    throw new System.ApplicationException(
                        "Unable to connect to BES Database " + 
                        config.serverName + ":" +
                        config.instanceName + ":" +
                        config.dbName);
                }


                //
                // Store the MDS Host ID
                //
                besDB.ForceMdsHost = config.ForceMdsHost;

                //
                // Add the BES Database
                //
                besDBContents.Add(besDB);
            }

            return besDBContents;
        }

        //
        // Implementation details
        //

        public bool DoRealPushTest() { return true; }

        public bool FailPushTests() { return false; }



        //
        // Persistence handlers
        //

        [RegistryIgnore()]
        public IList<BesConfig> BesServers
        {
            get
            {
                //
                // Load configured servers if necessary
                //
                if (m_besServers == null)
                {
                    LoadConfiguredBesServers();
                }

                return m_besServers;
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the registry cannot be written; servers already
        /// written by that point stay written.
        /// </summary>
        public override bool Persist()
        {
            RegistrySerializer serializer = new RegistrySerializer(typeof(BesConfig));
            RegistryKey key = null;
            bool rtnVal = true;
            try
            {
                key = Registry.LocalMachine.OpenSubKey(REGISTRY_LOCATION + "\\" + this.ProviderID, true);
                if (key == null)
                {
                    key = Registry.LocalMachine.CreateSubKey(REGISTRY_LOCATION + "\\" + this.ProviderID);
                }


                //
                // Loop through our servers list and store all servers
                //
                for (int i = 0; i < BesServers.Count; ++i)
                {
                    // The loop condition reads BesServers, which loads the list if it is still
                    // null. That sets m_besServers before it is indexed here and in the cleanup
                    // pass below.
                    BesConfig config = m_besServers[i];

                    // Subkeys are named BesHost0, BesHost1 and so on. Subkeys that no longer match a
                    // server in the list are removed below.
                    serializer.Serialize(config, key, "BesHost" + i, true);
                }

                // Any subkey not named BesHost0 to BesHost(Count-1), compared case-insensitively,
                // is deleted with its tree. With three servers stored earlier and two now,
                // BesHost0 and BesHost1 are rewritten and BesHost2 is removed.
                foreach (string name in key.GetSubKeyNames())
                {
                    bool kept = false;
                    for (int j = 0; j < m_besServers.Count; ++j)
                    {
                        if (string.Equals(name, "BesHost" + j, StringComparison.OrdinalIgnoreCase))
                            kept = true;
                    }
                    if (!kept)
                        key.DeleteSubKeyTree(name);
                }
            }
            catch (Exception e)
            {
                s_logger.Warn("Unable to store configured bes servers", e);
                rtnVal = false;
            }
            finally
            {
                if (key != null)
                    key.Close();
            }

            return rtnVal;
        }

        /// <summary>
        /// Every subkey under the provider key is read as a BesConfig whatever its name, and
        /// entries the serializer returns as null are dropped. An error is only logged, so the
        /// entries read before it are kept.
        /// </summary>
        public IList<BesConfig> LoadConfiguredBesServers()
        {
            RegistrySerializer serializer = new RegistrySerializer(typeof(BesConfig));
            IList<BesConfig> serverList = new List<BesConfig>();
            RegistryKey key = null;
            try
            {
                key = Registry.LocalMachine.OpenSubKey(REGISTRY_LOCATION + "\\" + this.ProviderID, false);
                if (key == null)
                {
                    // Creating when missing means a first load makes the
                    // provider key exist.
                    key = Registry.LocalMachine.CreateSubKey(REGISTRY_LOCATION + "\\" + this.ProviderID);
                }

                string[] serverNames = key.GetSubKeyNames();
                foreach (string serverName in serverNames)
                {
                    BesConfig config = (BesConfig)serializer.Deserialize(Registry.LocalMachine,
                            REGISTRY_LOCATION + "\\" + this.ProviderID + "\\" + serverName);
                    if (config != null)
                    {
                        serverList.Add(config);
                    }
                }
            }
            catch (Exception e)
            {
                s_logger.Warn("Unable to enumerate configured bes servers", e);
            }
            finally
            {
                if (key != null)
                    key.Close();
            }

            // The result replaces the cached list even after an error, so BesServers then returns
            // this possibly partial list without reading the registry again.
            m_besServers = serverList;
            return serverList;
        }

        /// <summary>
        /// Deletes every server subkey of this provider. A missing provider key is a no-op, and
        /// errors are only logged.
        /// </summary>
        public void RemoveConfiguredBesServers()
        {
            RegistryKey key = null;
            try
            {

                // This works on this provider's own key, so only its server subkeys are deleted.
                key = Registry.LocalMachine.OpenSubKey(REGISTRY_LOCATION + "\\" + this.ProviderID, true);
                if (key != null)
                {
                    //
                    // Get a list of our sub-keys and remove the providers
                    //
                    string[] serverNames = key.GetSubKeyNames();
                    foreach (string serverName in serverNames)
                    {
                        key.DeleteSubKeyTree(serverName);
                    }
                }
            }
            catch (Exception e)
            {
                s_logger.Warn("Unable to remove bes servers from configuration", e);
            }
            finally
            {
                if (key != null)
                    key.Close();
            }   
        }
    }


    /// <summary>
    /// One configured BES database. The properties carrying RegistryElement are what
    /// RegistrySerializer reads and writes; displayInstanceName is excluded by RegistryIgnore.
    /// </summary>
    [Serializable()]
    public class BesConfig
    {
        //
        // Private local data
        //
        private string m_serverName;
        private string m_instanceName;
        private string m_dbName;
        private string m_forceMdsHost;

        /// <summary>
        /// ForceMdsHost is not set here, so it also starts as null.
        /// </summary>
        public BesConfig() 
        {
            m_serverName = null;
            m_instanceName = null;
            m_dbName = null;

        }

        public BesConfig(string serverName, string instanceName, string dbName)
        {
            m_serverName = serverName;
            m_instanceName = instanceName;
            m_dbName = dbName;
        }


        [RegistryElement("ServerName")]
        public string serverName
        {
            get { return m_serverName; }
            set { m_serverName = value; }
        }

        [RegistryIgnore()]
        public string displayInstanceName
        {
            get
            {
                // Null and empty both display as "<Default>". Only the display changes;
                // instanceName still returns the stored value.
                if (m_instanceName == null || m_instanceName.Length == 0)
                    return "<Default>";
                else
                    return m_instanceName;
            }
        }

        [RegistryElement("InstanceName")]
        public string instanceName
        {
            get { return m_instanceName; }
            set { m_instanceName = value; }
        }

        [RegistryElement("DatabaseName")]
        public string dbName
        {
            get { return m_dbName; }
            set { m_dbName = value; }
        }
        
        /// <summary>
        /// Copied onto each created database's ForceMdsHost by GetBesDatabases.
        /// </summary>
        [RegistryElement("ForceMdsHost")]
        public string ForceMdsHost
        {
            get { return m_forceMdsHost; }
            set { m_forceMdsHost = value; }
        }
    }
}

/*
 * Sends Valdera requests through an IValderaService and turns the service's transport objects into
 * component types. Vault box lookups return a Hashtable that maps each customer ID to a
 * CustomerVaultBoxInformation. Config lookups send the caller's known customer and version pairs
 * and get back CustomerConfigVersion objects with their active inbox users. Every public method
 * handles errors the same way: on any exception it disconnects the service and then rethrows the
 * original exception.
 */
using System;
using System.Collections;
using TELLERA.Components.Registration;
using TELLERA.Datacenter;
using TELLERA.Datacenter.Legacy.ValderaService;
using TELLERA.Datacenter.Services;
using TELLERA.Datacenter.Services.Valdera;

namespace TELLERA.Components.Valdera
{
    public class ValderaComponent
    {
        private IValderaService Service { get; set; }

        /// <summary>
        /// Takes the service from the ServicesManager singleton and passes it to the other
        /// constructor.
        /// </summary>
        public ValderaComponent(RegistrationComponent registration)
            : this (registration, ServicesManager.GetInstance().Valdera)
        {
        }

        public ValderaComponent(RegistrationComponent registration, IValderaService valderaService)
        {
            // Every public method calls through the service stored here.
            this.Service = valderaService;
        }

        /// <summary>
        /// gets a hashtable of CustomerVaultBoxInformation
        /// this method calls the service method to do this.
        /// </summary>
        /// <param name="registrationKey"></param>
        /// <returns></returns>
        public Hashtable GetAllCustomerVaultBoxInformation(string registrationKey)
        {
            Hashtable ht = new Hashtable();
            try
            {
                SharedVaultBoxInformation[] sharedVaultBoxInformation = Service.getAllReplicationInformation(registrationKey);
                if (sharedVaultBoxInformation != null)
                {
                    ht = new Hashtable();
                    foreach (SharedVaultBoxInformation info in sharedVaultBoxInformation)
                    {
                        // When the service lists a customer ID more than once, only the first
                        // entry is kept, so Add never meets a duplicate key.
                        if (!ht.ContainsKey(info.customerID))
                        {
                            // When publicKeyXML is non-null, the constructor imports the key and
                            // throws CryptographicException if it cannot parse it; that exception
                            // reaches the catch below.
                            ht.Add(info.customerID, new CustomerVaultBoxInformation(info.registrationKey, info.publicKeyXML, info.customerID));
                        }
                    }
                }
                else
                {
                    // A null array from the service returns null, which differs from the empty
                    // table returned for an empty array.
                    return null;
                }
                return ht;
            }
            catch (Exception)
            {
                // Disconnect runs before the bare throw, which rethrows the original exception
                // with its stack trace.
                Service.Disconnect();
                throw;
            }
        }

        /// <summary>
        /// this method returns a list of replication configs.  The entries
        /// of the list are CustomerConfigVersion objects built from the
        /// configurations the service returns for the given config versions.
        /// </summary>
        /// <param name="configVersions"></param>
        /// <param name="registrationKey"></param>
        /// <returns></returns>
        public ArrayList getAllReplicationConfigs(Hashtable configVersions, string registrationKey)
        {
            try
            {
                
                ArrayList configs = new ArrayList();
            
                int counter = 0;
                // Only the values of configVersions are read, and each must be a
                // CustomerConfigVersion or the cast throws InvalidCastException.
                IDictionaryEnumerator iter = configVersions.GetEnumerator();
                // The array is sized to Count and filled in enumeration order, so a table with two
                // entries fills exactly indexes 0 and 1.
                ReplicationConfigVersion[] configVersionsAry = new ReplicationConfigVersion[configVersions.Count];
                while (iter.MoveNext())
                {
                    CustomerConfigVersion customerConfigVersion = (CustomerConfigVersion) iter.Value;  
                    configVersionsAry[counter] = new ReplicationConfigVersion();
                    configVersionsAry[counter].customerID = customerConfigVersion.CustomerID;
                    configVersionsAry[counter].version = customerConfigVersion.Version;
                    counter++;
                }
                // The server receives the registration key and the versions the caller already
                // holds.
                ReplicationConfigSet replicationConfigSet = Service.getAllReplicationConfigs(registrationKey, configVersionsAry);

                // A null set leaves the list empty, so the caller gets an empty list rather than
                // null.
                if (replicationConfigSet != null)
                    foreach (ReplicationConfig config in replicationConfigSet.configurations)
                    {
                        // Each result takes the customer ID and version number from the server's
                        // config, not from the versions that were sent.
                        configs.Add(new CustomerConfigVersion(config.customerID, config.versionNumber, GetActiveInboxUsers(config)));
                    }

                return configs;
            }
            catch (Exception)
            {
                Service.Disconnect();
                // The original exception is rethrown unchanged after the disconnect.
                throw;
            }
        }

        private ActiveInboxUser[] GetActiveInboxUsers(ReplicationConfig config)
        {
            // Returns null rather than an empty array when the config or its enabledUsers is null
            // or empty. An enabledUsers list of two addresses yields two ActiveInboxUser objects
            // in the same order.
            if (config == null || config.enabledUsers == null || config.enabledUsers.Length == 0)
                return null;

            ActiveInboxUser[] users = new ActiveInboxUser[config.enabledUsers.Length];

            int index = 0;
            foreach (string email in config.enabledUsers)
            {
                users[index] = new ActiveInboxUser(email);
                index++;
            }

            return users; 
        }

        /// <summary>
        /// Gets the VALDERA configurations for this install from the server.
        /// </summary>
        /// <param name="registrationKey">registration key.</param>
        /// <returns>A configuration object.</returns>
        public ValderaDataResponse getValderaConfig(string registrationKey)
        {
            
            ValderaDataResponse config = null;
            try
            {
                config = Service.getValderaConfig(registrationKey);
            }
            catch (Exception)
            {
                Service.Disconnect();
                throw;
            }

            // The service's response is returned as it is, including null.
            return config;
        }
    }
}

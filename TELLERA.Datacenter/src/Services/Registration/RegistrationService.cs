using TELLERA.Datacenter.Legacy.RegistrationService;

namespace TELLERA.Datacenter.Services.Registration
{
    /// <summary>
    /// Pass-through to the SOAP registration service proxy; overloads map to the numbered
    /// operations, and login and capability replies are wrapped.
    /// </summary>
    public class RegistrationService : BaseWebService<TELLERA.Datacenter.Legacy.RegistrationService.RegistrationService>, IRegistrationService
    {
        internal RegistrationService(IServicesConfiguration config) : base(new TELLERA.Datacenter.Legacy.RegistrationService.RegistrationService("https://datacenter.example/tellera"), "/registration", config)
        {
        }

        public VersionDetail checkClientVersion(string clientSoftwareVersion) { return WebServiceObject.checkClientVersion(clientSoftwareVersion); }

        public LoginResponse checkLoginStatus(string username) { return new LoginResponse(WebServiceObject.checkLoginStatus(username)); }

        public string[] getActiveMailBoxZones(string registrationKey) { return WebServiceObject.getActiveMailBoxZones(registrationKey); }

        public BrandingInfo getBrandingInfo(string userName, string password) { return WebServiceObject.getBrandingInfo(userName, password); }

        public BrandingInfo getBrandingInfo3(string userName, string password, string version) { return WebServiceObject.getBrandingInfo3(userName, password, version); }

        public VersionInfo getCurrentVersion() { return WebServiceObject.getCurrentVersion(); }

        public CustomerCapabilities getCustomerCapabilitiesByKey(string String_1) { return new CustomerCapabilities(WebServiceObject.getCustomerCapabilitiesByKey(String_1)); }

        public CustomerCapabilities getCustomerCapabilitiesByLogin(string String_1, string String_2) { return new CustomerCapabilities(WebServiceObject.getCustomerCapabilitiesByLogin(String_1, String_2)); }

        public string getPrivateXmlKey(string username, string password) { return WebServiceObject.getPrivateXmlKey(username, password); }

        public RegistrationData getRegistration(string registrationKey) { return WebServiceObject.getRegistration(registrationKey); }

        public string getReplicationScopeKey(string registrationKey) { return WebServiceObject.getReplicationScopeKeyByKey(registrationKey); }

        public string getReplicationScopeKey(string username, string password) { return WebServiceObject.getReplicationScopeKey(username, password); }

        public ReplicationRSAKeys getReplicationRSAKeys(string vbRegistrationKey) { return WebServiceObject.getReplicationRSAKeys(vbRegistrationKey); }

        public CustomerReplicationInfo getReplicationTransferInfo(string vbRegistrationKey) { return WebServiceObject.getReplicationTransferInfo(vbRegistrationKey); }

        public RegistrationData[] getSyncManagerInstances(int customerId) { return WebServiceObject.getSyncManagerInstances(customerId); }

        public string logDistributedSyncData(string registrationKey, string[] included, string[] excluded, string[] orphans) { return WebServiceObject.logDistributedSyncData(registrationKey, included, excluded, orphans); }

        public LoginResponse login(string user, string password) { return new LoginResponse(WebServiceObject.login(user, password)); }

        public LoginResponse login(string user, string password, string originator) { return new LoginResponse(WebServiceObject.login2(user, password, originator)); }

        public LoginResponse login(string user, string password, string originator, bool adminAccessRequired) { return new LoginResponse(WebServiceObject.login3(user, password, originator, adminAccessRequired)); }

        public LoginResponse login(RegistrationData registration) { return new LoginResponse(WebServiceObject.loginUsingRegistration(registration)); }

        public bool renameSyncManagerInstance(string registrationKey, string oldOrganizationName, string newOrganizationName) { return WebServiceObject.renameSyncManagerInstance(registrationKey, oldOrganizationName, newOrganizationName); }

        public RegistrationResp registerAuthController(string username, string password, string friendlyName, string fullMachineName, string clientSoftwareVersion) { return WebServiceObject.registerAuthController(username, password, friendlyName, fullMachineName, clientSoftwareVersion); }

        public string[] registerOutlookUsers(string registrationKey, string[] systemIds) { return WebServiceObject.registerOutlookUsers(registrationKey, systemIds); }

        public RegistrationResp registerSyncManager(int customerId, string instanceName, bool isPrimary, string machineName) { return WebServiceObject.registerSyncManager(customerId, instanceName, isPrimary, machineName); }

        public RegisterValderaResp registerValdera(string username, string password, string name, string address, int port) { return WebServiceObject.registerValdera(username, password, name, address, port); }

        public CustomerReplicationInfo registerVaultBox(string login, string password, string vaultBoxDisplayName, string vaultBoxAddress, string version) { return WebServiceObject.registerVaultBox(login, password, vaultBoxDisplayName, vaultBoxAddress, version); }

        public CustomerReplicationInfo registerVaultBox(string username, string password, string originator, string displayName, string address, string softwareVersion, int attributes) { return WebServiceObject.registerVaultBox2(username, password, originator, displayName, address, softwareVersion, attributes); }

        public CustomerReplicationInfo registerVaultBox(string username, string password, string originator, string displayName, string address, string softwareVersion, int attributes, string registrationKey) { return WebServiceObject.registerVaultBox3(username, password, originator, displayName, address, softwareVersion, attributes, registrationKey); }

        public void saveClientVersion(string registrationKey, string softwareVersion) { WebServiceObject.saveClientVersion(registrationKey, softwareVersion); }

        public bool unregisterAuthController(string registrationKey) { return WebServiceObject.unregisterAuthController(registrationKey); }

        public bool unregisterClient(string registrationKey) { return WebServiceObject.unregisterClient(registrationKey); }

        public bool unregisterValdera(string registrationKey) { return WebServiceObject.unregisterValdera(registrationKey); }

        public bool unregisterVaultBox(string registrationKey) { return WebServiceObject.unregisterVaultBox(registrationKey); }
    }
}

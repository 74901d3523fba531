/*
 * Registration, login and client-version calls over the legacy registration service. Auth
 * controllers, VALDERA instances and vault boxes are registered with a username and password, and
 * sync managers with a customer id. Most later calls identify the caller by a registration key,
 * and each unregister call takes only that key and returns a bool.
 */
namespace TELLERA.Datacenter.Services.Registration
{
	public interface IRegistrationService : ITelleraWebService
	{
		#region Methods

		TELLERA.Datacenter.Legacy.RegistrationService.VersionDetail checkClientVersion(string clientSoftwareVersion);

		LoginResponse checkLoginStatus(string username);

		string[] getActiveMailBoxZones(string registrationKey);

		TELLERA.Datacenter.Legacy.RegistrationService.BrandingInfo getBrandingInfo(string userName, string password);

		TELLERA.Datacenter.Legacy.RegistrationService.BrandingInfo getBrandingInfo3(string userName, string password, string version);

		TELLERA.Datacenter.Legacy.RegistrationService.VersionInfo getCurrentVersion();

		/// <summary>
		/// String_1 and String_2 are positional; the login variant takes two strings where the key
		/// variant takes one.
		/// </summary>
		CustomerCapabilities getCustomerCapabilitiesByKey(string String_1);

		CustomerCapabilities getCustomerCapabilitiesByLogin(string String_1, string String_2);

		string getPrivateXmlKey(string username, string password);

		TELLERA.Datacenter.Legacy.RegistrationService.RegistrationData getRegistration(string registrationKey);

		/// <summary>
		/// The one-string overload takes a registration key and the two-string overload takes a
		/// username and password, so the argument count alone picks the overload.
		/// </summary>
		string getReplicationScopeKey(string registrationKey);

		string getReplicationScopeKey(string username, string password);

		TELLERA.Datacenter.Legacy.RegistrationService.ReplicationRSAKeys getReplicationRSAKeys(string vbRegistrationKey);

		TELLERA.Datacenter.Legacy.RegistrationService.CustomerReplicationInfo getReplicationTransferInfo(string vbRegistrationKey);

		/// <summary>
		/// Returns the same RegistrationData type that getRegistration returns for a single key.
		/// </summary>
		TELLERA.Datacenter.Legacy.RegistrationService.RegistrationData[] getSyncManagerInstances(int customerId);

		string logDistributedSyncData(string registrationKey, string[] included, string[] excluded, string[] orphans);

		/// <summary>
		/// Each overload adds a parameter, first originator and then adminAccessRequired; the
		/// fourth takes a RegistrationData in place of credentials.
		/// </summary>
		LoginResponse login(string user, string password);
		LoginResponse login(string user, string password, string originator);
		LoginResponse login(string user, string password, string originator, bool adminAccessRequired);
		LoginResponse login(TELLERA.Datacenter.Legacy.RegistrationService.RegistrationData registration);

		bool renameSyncManagerInstance(string registrationKey, string oldOrganizationName, string newOrganizationName);

		TELLERA.Datacenter.Legacy.RegistrationService.RegistrationResp registerAuthController(string username, string password, string friendlyName, string fullMachineName, string clientSoftwareVersion);

		string[] registerOutlookUsers(string registrationKey, string[] systemIds);

		TELLERA.Datacenter.Legacy.RegistrationService.RegistrationResp registerSyncManager(int customerId, string instanceName, bool isPrimary, string machineName);

		TELLERA.Datacenter.Legacy.RegistrationService.RegisterValderaResp registerValdera(string username, string password, string name, string address, int port);

		/// <summary>
		/// This five-string overload names its first parameter login; the longer overloads add
		/// originator and an int attributes, and the last one also adds a registrationKey.
		/// </summary>
		TELLERA.Datacenter.Legacy.RegistrationService.CustomerReplicationInfo registerVaultBox(string login, string password, string vaultBoxDisplayName, string vaultBoxAddress, string version);

		TELLERA.Datacenter.Legacy.RegistrationService.CustomerReplicationInfo registerVaultBox(string username, string password, string originator, string displayName,
			string address, string softwareVersion, int attributes);

		TELLERA.Datacenter.Legacy.RegistrationService.CustomerReplicationInfo registerVaultBox(string username, string password, string originator, string displayName, string address, string softwareVersion, int attributes, string registrationKey);

		/// <summary>
		/// Returns nothing, matching the generated completion handler for this call, which receives
		/// a plain AsyncCompletedEventArgs.
		/// </summary>
		void saveClientVersion(string registrationKey, string softwareVersion);

		bool unregisterAuthController(string registrationKey);

		bool unregisterClient(string registrationKey);

		bool unregisterValdera(string registrationKey);

		bool unregisterVaultBox(string registrationKey);
		#endregion
	}
}

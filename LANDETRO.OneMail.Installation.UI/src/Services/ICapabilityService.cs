using System;

namespace LANDETRO.OneMail.Installation.UI.Services
{
	public interface ICapabilityService
	{
        /// <summary>
        /// Returns the capabilities of the service reached at webServiceUrl for this account.
        /// </summary>
        ServiceCapabilities Authenticate(string accountEmailAddress, string accountPassword, Uri webServiceUrl);
        /// <summary>
        /// Authenticates a local account
        /// </summary>
        bool AuthenticateLocalAccount(string domain, string username, string password);

        /// <summary>
        /// Registers the sync manager URL
        /// </summary>
        /// <param name="isPrimary">True if the service instance is the primary; False if the service instance is not the primary (the default instance)</param>
        bool RegisterSyncManager(string instanceName, bool isPrimary);
	}
}

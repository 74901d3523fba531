using System;
using log4net;
using TELLERA.Customer;
using TELLERA.Datacenter;

namespace LANDETRO.OneMail.Installation.UI.Services
{
    /// <summary>
    /// The installer's calls to the Datacenter and to the local accounts, through the customer
    /// library (009) and the core's registration.
    /// </summary>
    public class DataCenterCapabilityService : ICapabilityService
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(DataCenterCapabilityService));

        /// <summary>
        /// Null when the Datacenter refuses the account or cannot be reached.
        /// </summary>
        public ServiceCapabilities Authenticate(string accountEmailAddress, string accountPassword, Uri webServiceUrl)
        {
            try
            {
                return new ServiceCapabilities(Capabilities.GetCustomerCapabilities(accountEmailAddress, accountPassword, webServiceUrl));
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to authenticate " + accountEmailAddress, ex);
                return null;
            }
        }

        public bool AuthenticateLocalAccount(string domain, string username, string password)
        {
            return Capabilities.AuthenticateUser(username, domain, password);
        }

        /// <summary>
        /// Registers with the Datacenter that the installation just wrote to the registry.
        /// </summary>
        public bool RegisterSyncManager(string instanceName, bool isPrimary)
        {
            try
            {
                return new TELLERA.Components.Registration.RegistrationComponent(ServicesManager.GetInstance().Registration).RegisterSyncManager(isPrimary, instanceName);
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to register the SyncManager " + instanceName, ex);
                return false;
            }
        }
    }
}

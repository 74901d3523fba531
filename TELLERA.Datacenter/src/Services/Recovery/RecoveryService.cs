/*
 * Exposes the recovery service through IRecoveryService by forwarding each call to the legacy
 * proxy in WebServiceObject. The proxy and the "/recovery" path are handed to BaseWebService when
 * the service is built.
 */
using TELLERA.Datacenter.Legacy.RecoveryService;

namespace TELLERA.Datacenter.Services.Recovery
{
	public class RecoveryService : BaseWebService<TELLERA.Datacenter.Legacy.RecoveryService.RecoveryService>, IRecoveryService
	{
		private const string constRelativePath = "/recovery";

        internal RecoveryService(IServicesConfiguration config) : base(new TELLERA.Datacenter.Legacy.RecoveryService.RecoveryService("https://datacenter.example/tellera"), "/recovery", config)
		{
		}

		public RecoveryArchive[] listAvailableArchives(int customerID)
		{
			return WebServiceObject.listAvailableArchives(customerID);
		}

		public RecoveryArchive[] listAvailableIndexFiles(int customerID)
		{
			return WebServiceObject.listAvailableIndexFiles(customerID);
		}

        /// <summary>
        /// The credential overload goes to the proxy's listAvailableIndexFiles2. The customer-id
        /// overload goes to listAvailableIndexFiles.
        /// </summary>
        public RecoveryArchive[] listAvailableIndexFiles(string username, string password, string recoveryType)
		{
            return WebServiceObject.listAvailableIndexFiles2(username, password, recoveryType);
		}

        /// <summary>
        /// Unlike the other methods, this one returns RecoveryArchive2 entries.
        /// </summary>
        public RecoveryArchive2[] listAvailableIndexFiles3(string username, string password, string recoveryType)
		{
            return WebServiceObject.listAvailableIndexFiles3(username, password, recoveryType);
		}
	}
}

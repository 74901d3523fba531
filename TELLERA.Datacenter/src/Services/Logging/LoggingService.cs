/*
 * Exposes the log service through ILoggingService. Each method forwards its arguments unchanged to
 * the legacy proxy held in WebServiceObject and returns its result. The proxy, the "/log" path and
 * the configuration are handed to BaseWebService in the constructor.
 */
using TELLERA.Datacenter.Legacy.LogService;

namespace TELLERA.Datacenter.Services.Logging
{
	public class LoggingService : BaseWebService<TELLERA.Datacenter.Legacy.LogService.LogService>, ILoggingService
	{
		private const string constRelativePath = "/log";

		/// <summary>
		/// Internal, so instances can only be created inside this assembly.
		/// </summary>
		internal LoggingService(IServicesConfiguration config) : base(new LogService("https://datacenter.example/tellera"), "/log", config)
		{
		}

		public void log(string registrationKey, string message)
		{
			WebServiceObject.log(registrationKey, message);
		}

		public LogResult logDebuggingInformation(string vbRegistrationKey, SystemMeasurement systemMeasurementInformation)
		{
			return WebServiceObject.logDebuggingInformation(vbRegistrationKey, systemMeasurementInformation);
		}

		/// <summary>
		/// The overload without an id calls the proxy's ForCustomer method. The overload with an id
		/// calls the per-id method.
		/// </summary>
		public MessageStatus[] retrieveActiveMailboxMessageStatus(string registrationKey)
		{
			return WebServiceObject.retrieveActiveMailboxMessageStatusForCustomer(registrationKey);
		}

		public MessageStatus[] retrieveActiveMailboxMessageStatus(string registrationKey, string id)
		{
			return WebServiceObject.retrieveActiveMailboxMessageStatus(registrationKey, id);
		}

		public void sendInformation(string registrationKey, string email, string message)
		{
			WebServiceObject.sendInformation(registrationKey, email, message);
		}

		public void sendVaultBoxStatus(string registrationKey, StatusEntry[] statusEntries)
		{
			WebServiceObject.sendVaultBoxStatus(registrationKey, statusEntries);
		}

		public void storeActiveMailboxMessageStatus(string registrationKey, string id, string stageType, string stageName, string description)
		{
			WebServiceObject.storeActiveMailboxMessageStatus(registrationKey, id, stageType, stageName, description);
		}
	}
}

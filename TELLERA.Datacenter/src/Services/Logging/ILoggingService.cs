/*
 * Logging and status-reporting calls over the legacy log service; every method takes a
 * registration key as its first argument.
 */
namespace TELLERA.Datacenter.Services.Logging
{
	public interface ILoggingService : ITelleraWebService
	{
		#region Methods
		void log(string registrationKey, string message);

		/// <summary>
		/// Names its key vbRegistrationKey but, like the other methods, takes it first.
		/// </summary>
		TELLERA.Datacenter.Legacy.LogService.LogResult logDebuggingInformation(string vbRegistrationKey, TELLERA.Datacenter.Legacy.LogService.SystemMeasurement systemMeasurementInformation);

		TELLERA.Datacenter.Legacy.LogService.MessageStatus[] retrieveActiveMailboxMessageStatus(string registrationKey);

		/// <summary>
		/// Adds an id, a parameter that storeActiveMailboxMessageStatus below also takes, alongside
		/// stage type, stage name and description.
		/// </summary>
		TELLERA.Datacenter.Legacy.LogService.MessageStatus[] retrieveActiveMailboxMessageStatus(string registrationKey, string id);

		void sendInformation(string registrationKey, string email, string message);

		void sendVaultBoxStatus(string registrationKey, TELLERA.Datacenter.Legacy.LogService.StatusEntry[] statusEntries);

		void storeActiveMailboxMessageStatus(string registrationKey, string id, string stageType, string stageName, string description);
		#endregion
	}
}

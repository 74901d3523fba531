/*
 * Lists recovery archives and index files, either for a customer id or for a username, password
 * and recovery type, returning legacy proxy types.
 */
namespace TELLERA.Datacenter.Services.Recovery
{
	public interface IRecoveryService : ITelleraWebService
	{
		#region Methods
		TELLERA.Datacenter.Legacy.RecoveryService.RecoveryArchive[] listAvailableArchives(int customerID);
		TELLERA.Datacenter.Legacy.RecoveryService.RecoveryArchive[] listAvailableIndexFiles(int customerID);
		TELLERA.Datacenter.Legacy.RecoveryService.RecoveryArchive[] listAvailableIndexFiles(string username, string password, string recoveryType);
		/// <summary>
		/// Takes the same inputs as the credential overload above but returns RecoveryArchive2
		/// items.
		/// </summary>
		TELLERA.Datacenter.Legacy.RecoveryService.RecoveryArchive2[] listAvailableIndexFiles3(string username, string password, string recoveryType);
		#endregion
	}
}

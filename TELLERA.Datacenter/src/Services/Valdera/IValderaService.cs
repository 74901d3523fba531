using TELLERA.Datacenter.Legacy.ValderaService;

namespace TELLERA.Datacenter.Services.Valdera
{
	/// <summary>
	/// Fetches configuration and replication data and reports server data for the VALDERA component.
	/// </summary>
	public interface IValderaService : ITelleraWebService
	{
		#region Methods
		/// <summary>
		/// The versions argument passes the config versions the caller already holds.
		/// </summary>
		ReplicationConfigSet getAllReplicationConfigs(string registrationKey, ReplicationConfigVersion[] versions);

		SharedVaultBoxInformation[] getAllReplicationInformation(string registrationKey);

		RimDataResponse getRimConfig(string registrationKey, RimDataRequest request);

		ValderaDataResponse getValderaConfig(string registrationKey);

		string[] sendServerData(string registrationKey, int valderaConfigVersion, int sinkConfigVersion, ServerData[] serverData);
		#endregion
	}
}

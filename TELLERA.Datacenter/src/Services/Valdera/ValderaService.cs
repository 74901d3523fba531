using TELLERA.Datacenter.Legacy.ValderaService;

namespace TELLERA.Datacenter.Services.Valdera
{
    /// <summary>
    /// Pass-through to the SOAP VALDERA service proxy.
    /// </summary>
    public class ValderaService : BaseWebService<TELLERA.Datacenter.Legacy.ValderaService.ValderaService>, IValderaService
    {
        internal ValderaService(IServicesConfiguration config) : base(new TELLERA.Datacenter.Legacy.ValderaService.ValderaService("https://datacenter.example/tellera"), "/valdera", config)
        {
        }

        public ReplicationConfigSet getAllReplicationConfigs(string registrationKey, ReplicationConfigVersion[] versions)
        {
            // The proxy takes the versions before the registration key.
            return WebServiceObject.getAllReplicationConfigs(versions, registrationKey);
        }

        public SharedVaultBoxInformation[] getAllReplicationInformation(string registrationKey)
        {
            return WebServiceObject.getAllReplicationInformation(registrationKey);
        }

        public RimDataResponse getRimConfig(string registrationKey, RimDataRequest request)
        {
            return WebServiceObject.getRimConfig(registrationKey, request);
        }

        public ValderaDataResponse getValderaConfig(string registrationKey)
        {
            return WebServiceObject.getValderaConfigByKey(registrationKey);
        }

        public string[] sendServerData(string registrationKey, int valderaConfigVersion, int sinkConfigVersion, ServerData[] serverData)
        {
            return WebServiceObject.sendServerData(registrationKey, valderaConfigVersion, sinkConfigVersion, serverData);
        }
    }
}

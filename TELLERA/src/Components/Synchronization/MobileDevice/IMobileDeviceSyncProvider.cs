using System.Collections.Generic;
using TELLERA.Datacenter.Legacy.DirectoryService;

namespace TELLERA.Components.Synchronization.MobileDevice
{
    /// <summary>
    /// This contract models the required services required by the front end to populate the rim
    /// synchronization operation details based on a specific provider.
    /// </summary>
    public interface IMobileDeviceSyncProvider : ISyncProvider
    {
        IList<IMobileDeviceUser> GetMobileDeviceUsers();
        IList<IMobileDeviceServer> GetMobileDeviceServers();
        /// <summary>
        /// errorMsg is an out parameter, so every returning call assigns it.
        /// </summary>
        IList<RimUserMapping> GetUserPinMappings(out string errorMsg);
    }
}

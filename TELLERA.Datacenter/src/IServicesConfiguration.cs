using System;

namespace TELLERA.Datacenter
{
    /// <summary>
    /// The Datacenter addresses a ServicesManager builds its service clients from.
    /// </summary>
    public interface IServicesConfiguration
    {
        Uri DiscoveryServiceURL { get; set; }

        Uri WebServicesBaseURL { get; set; }

        string ClientVersion { get; }
    }
}

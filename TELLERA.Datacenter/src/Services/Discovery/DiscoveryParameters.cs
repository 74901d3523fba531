using System;

namespace TELLERA.Datacenter.Services.Discovery
{
    /// <summary>
    /// Holds the values sent to service discovery; Name defaults to "TELLERAClient" and every other
    /// property starts unset.
    /// </summary>
    public class DiscoveryParameters
    {
        public DiscoveryParameters()
        {
            if(string.IsNullOrEmpty(Name))
            {
                Name = "TELLERAClient";
            }
        }

        public int? CustomerId { get; set; }

        public string DiscoveryServiceUrl { get; set; }

        public string Name { get; set; }

        public string RegistrationKey { get; set; }

        public string Version { get; set; }
    }
}

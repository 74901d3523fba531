using TELLERA.Datacenter.Services.Registration;

namespace LANDETRO.OneMail.Installation.UI.Services
{
    /// <summary>
    /// What the Datacenter grants the signed-in customer.
    /// </summary>
    public class ServiceCapabilities
    {
        public ServiceCapabilities(CustomerCapabilities customerCapabilities)
        {
            CustomerCapabilities = customerCapabilities;
        }

        public CustomerCapabilities CustomerCapabilities { get; private set; }

        /// <summary>
        /// Several sync managers per customer; without it this installation is the only, primary one.
        /// </summary>
        public bool DistributedSyncEnabled
        {
            get { return CustomerCapabilities.DistributedSyncEnabled; }
        }
    }
}

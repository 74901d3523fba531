using TELLERA.Components.Registration;
using TELLERA.Datacenter.Legacy.RegistrationService;

namespace TELLERA.Datacenter.Services.Registration
{
    /// <summary>
    /// The account features the Datacenter sent with a status; the features are read through
    /// Capabilities.
    /// </summary>
    public class CustomerCapabilities : Capabilities
    {
        public CustomerCapabilities(LoginResp response)
            : base(response.capabilities ?? new CustomerCapability[0])
        {
            Status = response.status;
        }

        public int? Status { get; private set; }
    }
}

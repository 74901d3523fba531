using System;
using TELLERA.Datacenter.Services.Authentication;
using TELLERA.Datacenter.Services.Directory;
using TELLERA.Datacenter.Services.Discovery;
using TELLERA.Datacenter.Services.Logging;
using TELLERA.Datacenter.Services.Messaging;
using TELLERA.Datacenter.Services.Recovery;
using TELLERA.Datacenter.Services.Registration;
using TELLERA.Datacenter.Services.Valdera;

namespace TELLERA.Datacenter
{
    /// <summary>
    /// Hands out the Datacenter service clients of one configuration.
    /// </summary>
    public interface IServicesManager : IDisposable
    {
        IServicesConfiguration Configuration { get; }
        IRegistrationService Registration { get; }
        IValderaService Valdera { get; }
        IRecoveryService Recovery { get; }
        IMessagingService Messaging { get; }
        IAuthService Authentication { get; }
        IDirectoryService Directory { get; }
        ILoggingService Logging { get; }
        IDiscoveryService Discovery { get; }
    }
}

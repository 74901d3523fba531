using TELLERA.Datacenter.Services;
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
    /// Creates each service client on first use, pointed at the configuration's addresses, and
    /// disposes them with itself. GetInstance shares one manager over ServicesConfiguration.Default.
    /// </summary>
    public class ServicesManager : IServicesManager
    {
        private static ServicesManager instance;

        private RegistrationService registration;
        private ValderaService valdera;
        private RecoveryService recovery;
        private MessagingService messaging;
        private AuthService authentication;
        private DirectoryService directory;
        private LoggingService logging;
        private DiscoveryService discovery;

        public static ServicesManager GetInstance()
        {
            if (instance == null)
                instance = new ServicesManager(ServicesConfiguration.Default);
            return instance;
        }

        public ServicesManager(ServicesConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IServicesConfiguration Configuration { get; private set; }

        public IRegistrationService Registration
        {
            get { return registration ?? (registration = new RegistrationService(Configuration)); }
        }

        public IValderaService Valdera
        {
            get { return valdera ?? (valdera = new ValderaService(Configuration)); }
        }

        public IRecoveryService Recovery
        {
            get { return recovery ?? (recovery = new RecoveryService(Configuration)); }
        }

        public IMessagingService Messaging
        {
            get { return messaging ?? (messaging = new MessagingService(Configuration)); }
        }

        public IAuthService Authentication
        {
            get { return authentication ?? (authentication = new AuthService(Configuration)); }
        }

        public IDirectoryService Directory
        {
            get { return directory ?? (directory = new DirectoryService(Configuration)); }
        }

        public ILoggingService Logging
        {
            get { return logging ?? (logging = new LoggingService(Configuration)); }
        }

        public IDiscoveryService Discovery
        {
            get
            {
                return discovery ?? (discovery = new DiscoveryService(new DiscoveryParameters
                {
                    DiscoveryServiceUrl = Configuration.DiscoveryServiceURL.ToString(),
                    Version = Configuration.ClientVersion
                }));
            }
        }

        public void Dispose()
        {
            foreach (ITelleraWebService service in new ITelleraWebService[] { registration, valdera, recovery, messaging, authentication, directory, logging })
            {
                if (service != null)
                    service.Dispose();
            }
        }
    }
}

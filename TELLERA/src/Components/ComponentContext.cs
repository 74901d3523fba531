using TELLERA.Components.Synchronization;
using TELLERA.Components.Registration;
using TELLERA.Components.Logging;
using TELLERA.Components.Recovery;
using TELLERA.Components.Valdera;
using TELLERA.Components.Authentication;
using TELLERA.Datacenter;

namespace TELLERA.Components
{
    /// <summary>
    /// Class that holds the components and "wires" them together.
    /// </summary>
    public class ComponentContext
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the services manager is ready
        /// when registration and logging are built.
        /// </summary>
        private TELLERA.Datacenter.ServicesManager _servicesManagerInstance = TELLERA.Datacenter.ServicesManager.GetInstance();
        /// <summary>
        /// Constructor
        /// Creates the registration and logging components.
        /// </summary>
        private ComponentContext()
        {
            // Registration is built first because logging takes it as a dependency.
            m_registrationComponent = new RegistrationComponent(_servicesManagerInstance.Registration);
            m_logComponent = new LoggingComponent(m_registrationComponent, _servicesManagerInstance.Logging);
        }

        /// <summary>
        /// Every call builds a new context with its own components. Nothing is shared between
        /// contexts.
        /// </summary>
        public static ComponentContext newInstance()
        {
            return new ComponentContext();
        }

        private SynchronizationComponent m_syncComponent;
        private LoggingComponent m_logComponent;
        private RecoveryComponent m_recoveryComponent;
        private RegistrationComponent m_registrationComponent;
        private ValderaComponent m_valderaComponent;
        private AuthenticationComponent m_authComponent;

        /// <summary>
        /// The Registration Component.
        /// </summary>
        public RegistrationComponent registrationComponent
        {
            // Created in the constructor, so this is never null.
            get { return m_registrationComponent; }
        }

        /// <summary>
        /// The Logging Component.
        /// </summary>
        public LoggingComponent logComponent
        {
            get { return m_logComponent; }
        }

        /// <summary>
        /// The Synchronization Component.
        /// </summary>
        public SynchronizationComponent synchronizationComponent
        {
            get
            {
                // Built on first access and cached afterwards. It is wired to the registration
                // component and the directory service.
                if (m_syncComponent == null)
                {
                    m_syncComponent = new SynchronizationComponent(m_registrationComponent, _servicesManagerInstance.Directory);
                }

                return m_syncComponent;
            }
        }

        /// <summary>
        /// The Recovery Component.
        /// It is not created until somebody tries to get the recovery component.
        /// Then it is given the registration component.
        /// </summary>
        public RecoveryComponent recoveryComponent
        {
            get
            {
                // Created on first access. Later calls return the same instance.
                if (m_recoveryComponent == null)
                {
                    m_recoveryComponent = new RecoveryComponent(m_registrationComponent);
                }

                return m_recoveryComponent;
            }
        }

        /// <summary>
        /// The VALDERA Component.
        /// It is not created until somebody tries to get the valdera component.
        /// Then it is given the registration component.
        /// </summary>
        public ValderaComponent valderaComponent
        {
            get
            {
                if (m_valderaComponent == null)
                {
                    m_valderaComponent = new ValderaComponent(m_registrationComponent);
                }

                return m_valderaComponent;
            }
        }

        /// <summary>
        /// The Authentication Component.
        /// It is not created until somebody tries to get the auth component.
        /// Then it is given the registration component.
        /// </summary>
        public AuthenticationComponent authComponent
        {
            get
            {
                if (m_authComponent == null)
                {
                    m_authComponent = new AuthenticationComponent(m_registrationComponent);
                }

                return m_authComponent;
            }
        }
    }
}

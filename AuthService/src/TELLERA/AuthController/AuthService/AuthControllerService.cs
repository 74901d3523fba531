/*
 * Hosts the authentication server as a Windows service. Main hands a single instance to the
 * service control manager. OnStart sets up logging from the registry and loads the authentication
 * settings. It then registers an unhandled exception handler with the component context and the
 * settings' registration key, and creates and starts the server. OnStop stops the server if one
 * exists. The context is created in the constructor, so it is ready before OnStart uses it.
 */
using System.ServiceProcess;
using System.Security.Principal;

using TELLERA.AuthController.AuthCore;
using log4net;
using TELLERA.Components.Logging;
using TELLERA.Components.Authentication;
using TELLERA.Components.Utils;

namespace TELLERA.AuthController.AuthService
{
	public class AuthControllerService : ServiceBase
	{
        private ILog m_logger;
        private AuthServer m_server;

        private TELLERA.Components.ComponentContext m_context;
        /// <summary>
        /// The settings are empty until OnStart calls Load, and RegistrationKey is read only after
        /// that.
        /// </summary>
        private TELLERA.Components.Authentication.AuthenticationSettings m_authSettings = new AuthenticationSettings();

        //register TELLERA common logging entry
        private static readonly string AUTH_CONTROLLER_LOGGING_ENTRY = "AuthenticationManager";  //don't translate the logging entry

		public AuthControllerService()
		{
            m_context = TELLERA.Components.ComponentContext.newInstance();
		}
       
		private static void Main()
		{
			ServiceBase[] ServicesToRun;
			ServicesToRun = new ServiceBase[] { new AuthControllerService() };
			ServiceBase.Run(ServicesToRun);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

        protected override void OnStart(string[] args)
        {            
            //do emslogging init
            InitializeLog4Net.InitializeFromRegistry(AUTH_CONTROLLER_LOGGING_ENTRY);

            //load the settings
            m_authSettings.Load();

            // attempt to register unhandled exception handler
            TELLERAUnhandledExceptionHandler.RegisterUnhandledExceptionHandler(m_context, m_authSettings.RegistrationKey);       

            // m_logger is assigned only here, so OnStop's logging depends on OnStart having
            // reached this line.
            m_logger = LogManager.GetLogger(this.GetType());
            m_server = new AuthServer();
            m_server.StartServer();
            m_logger.Info("Authentication service started");
        }

        protected override void OnStop()
        {
            // shut down server if it is running
            if (m_server != null)
            {
                m_server.StopServer();
            }

            m_logger.Info("Authentication service stopped");
        }

    }

}

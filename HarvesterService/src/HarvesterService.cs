/*
 * Runs the harvester server as a Windows service. The constructor creates a component context;
 * OnStart sets up logging, then registers an unhandled-exception handler with that context, and
 * only then creates and starts the server; OnStop stops it. Logging is configured before the
 * logger is fetched, so the logger picks up that configuration.
 */
using TELLERA.Components;
using TELLERA.Components.Logging;
using TELLERA.Components.Replication;
using TELLERA.Components.Utils;
using TELLERA.Harvester.HarvesterCore.Server;
using log4net;
using System.ComponentModel;
using System.ServiceProcess;

namespace TELLERA.Harvester.HarvesterService
{
    public class HarvesterService : ServiceBase
    {
        private static readonly string HARVESTER_SERVICE_LOGGING_ENTRY = "HarvesterService";
        private ILog m_logger = null;
        private HarvesterServer m_server = null;
        private ComponentContext m_context = null;
        private IContainer components = null;

        public HarvesterService()
        {
            // Created in the constructor so the context already exists when OnStart hands it to
            // the exception handler.
            this.m_context = ComponentContext.newInstance();
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            //Initialize log4net
            InitializeLog4Net.InitializeFromRegistry(HARVESTER_SERVICE_LOGGING_ENTRY);

            //Register Unhandled Exception handler
            VaultBoxParameters vbParams = VaultBoxParameters.LoadVaultBoxConfigurationData();
            // Registered before the server is created, so the handler is in place for everything
            // the server does from its start onward.
            TELLERAUnhandledExceptionHandler.RegisterUnhandledExceptionHandler(
                        this.m_context,
                        vbParams.VBRegistration);

            //Get a reference to the logger
            this.m_logger = LogManager.GetLogger(typeof(HarvesterService));

            this.m_server = new HarvesterServer();

            this.m_server.StartServer();
            this.m_logger.Info("Harvester service started");
        }

        protected override void OnStop()
        {
            // Covers the case where OnStart never got as far as creating the server.
            if (this.m_server != null)
            {
                this.m_server.StopServer();
            }
            this.m_logger.Info("Harvester service stopped");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the name the service controller uses for this service; it equals the ServiceName
        /// the installer registers, "m1harvester", and the two must stay the same.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // HarvesterService
            //
            this.ServiceName = "m1harvester";
        }
    }
}

namespace TELLERA.VaultBoxMonitor.Service {
    using TELLERA.Components;
    using TELLERA.Components.Utils;
    using TELLERA.Components.Logging;
    using TELLERA.Components.Replication;
    using TELLERA.VaultBoxMonitor.Core;
    using System.Runtime.CompilerServices;
    using System.ComponentModel;
    using System.ServiceProcess;

    public partial class VaultBoxMonitorService : ServiceBase {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        public VaultBoxMonitorService() {
            // Create the Component context provider
            m_context = ComponentContext.newInstance();

            InitializeComponent();
        }

        static void Main() {
            ServiceBase[] ServicesToRun = new ServiceBase[] { new VaultBoxMonitorService() };

            Run(ServicesToRun);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent() {
            // 
            // VaultBoxMonitorService
            // 
            this.AutoLog = false;
            this.ServiceName = "m1vbmon";
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Logging entry of the VB Monitor Service.
        /// </summary>
        private static string VBMONITOR_SERVICE_LOGGING_ENTRY = "VaultBoxMonitor";

        /// <summary>
        /// Starts the Vault Box Monitor service and starts the monitor.
        /// </summary>
        protected override void OnStart(string[] args) {
            VaultBoxMonitorServer.InitializeLogger();

            // Initialize Log4Net from configuration data
            InitializeLog4Net.InitializeFromRegistry(VBMONITOR_SERVICE_LOGGING_ENTRY);

            VaultBoxParameters vaultBoxParam = VaultBoxParameters.LoadVaultBoxConfigurationData();

            // Register callback for unhandled exceptions
            TELLERAUnhandledExceptionHandler.RegisterUnhandledExceptionHandler(m_context, vaultBoxParam.VBRegistration);

            m_VBMonitor = new VaultBoxMonitorServer();
            m_VBMonitor.StartMonitoring();
        }

        /// <summary>
        /// Stops the Vault Box Monitor service and stops the monitor.
        /// </summary>
        protected override void OnStop() {
            if (m_VBMonitor == null)
                return;
            m_VBMonitor.StopMonitoring();
            m_VBMonitor.Dispose();
        }
    }
}

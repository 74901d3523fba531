using TELLERA.Components.Logging;
using TELLERA.Components.Registration;
using TELLERA.Components.Utils;
using TELLERA.Components;
using TELLERA.SyncManager.Core.Server;
using System;
using System.ComponentModel;
using System.ServiceProcess;

namespace TELLERA.SyncManager.Service
{
    /// <summary>
    /// Windows service wrapper around SyncManagerServer. Logging is configured in OnStart, not the
    /// constructor, so nothing is logged before the service is started.
    /// </summary>
    public class PrivoTraService : ServiceBase
    {
        private log4net.ILog m_logger;
        private ComponentContext m_context;
        static readonly string SYNC_SERVICE_LOGGING_ENTRY = "SyncManagerService";
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private SyncManagerServer m_server = null;
        public PrivoTraService()
        {
            m_context = ComponentContext.newInstance();
            
            // This call is required by the designer.
            InitializeComponent();
        }

        // The main entry point for the process
        static void Main()
        {
            System.ServiceProcess.ServiceBase[] ServicesToRun;

            ServicesToRun = new System.ServiceProcess.ServiceBase[] { new PrivoTraService() };

            System.ServiceProcess.ServiceBase.Run(ServicesToRun);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            // 
            // PrivoTraService
            // 
            this.AutoLog = false;
            this.ServiceName = "Syncmgrsvc";

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        protected override void OnStart(string[] args)
        {
            
            //Expect to find logging entries for SyncManagerService in the registry
            InitializeLog4Net.InitializeFromRegistry(SYNC_SERVICE_LOGGING_ENTRY);
            
            // The logger is fetched only after log4net has been configured from the registry, so
            // it uses those settings.
            m_logger = log4net.LogManager.GetLogger(typeof(PrivoTraService));

            try
            {
                m_server = new SyncManagerServer();
                LocalRegistration localLicense = new LocalRegistration();
                localLicense.Load();
                // This needs the licence key, so it runs after Load, and before StartServer so
                // that failures during start-up are covered.
                TELLERAUnhandledExceptionHandler.RegisterUnhandledExceptionHandler(this.m_context, localLicense.Key);
                m_server.StartServer();
            }
            catch (Exception e)
            {
                m_logger.Error("Error in initialization", e);
                // Rethrowing makes the service control manager treat the start as failed.
                throw;
            }
            
        }
        protected override void OnStop()
        {
            // m_server is null if OnStart never got as far as creating it.
            if (m_server != null)
            {
                m_server.StopServer();
            }
            m_logger.Info("SyncManager service stopped");
        }
    }
}

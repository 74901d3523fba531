/*
 * Installer that installation tools find through the RunInstaller attribute. It registers the
 * service to run under the LocalSystem account with automatic start, and its process and service
 * installers are added in InitializeComponent.
 */
using System.Configuration.Install;
using System.ServiceProcess;

namespace TELLERA.FolderSyncService
{
    [System.ComponentModel.RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private System.ServiceProcess.ServiceProcessInstaller serviceProjectInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;

        private void InitializeComponent()
        {
            this.serviceProjectInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.serviceProjectInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProjectInstaller1.Password = null;
            this.serviceProjectInstaller1.Username = null;
            this.serviceInstaller1.Description = "Synchronizes folder hierarchy and items to DalroNex datacenters.";
            this.serviceInstaller1.DisplayName = "DalroNex Folder Sync Service";
            this.serviceInstaller1.ServiceName = "DalroNex Folder Sync Service";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
                serviceProjectInstaller1,
                serviceInstaller1});
        }
    }
}

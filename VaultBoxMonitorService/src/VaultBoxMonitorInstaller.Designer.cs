namespace TELLERA.VaultBoxMonitor.Service {
	using System.ComponentModel;
	using System.ServiceProcess;
	using System.Configuration.Install;

	[RunInstaller(true)]
    public class VaultBoxMonitorInstaller : Installer {
        private ServiceInstaller m_vbMonServiceInstaller;
        private ServiceProcessInstaller m_vbServiceProcessInsaller;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public VaultBoxMonitorInstaller()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
        void InitializeComponent() {
            this.m_vbServiceProcessInsaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.m_vbMonServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            //
            // m_vbServiceProcessInsaller
            //
            this.m_vbServiceProcessInsaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.m_vbServiceProcessInsaller.Password = null;
            this.m_vbServiceProcessInsaller.Username = null;
            this.m_vbServiceProcessInsaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceProcessInstaller1_AfterInstall);
            //
            // m_vbMonServiceInstaller
            //
            this.m_vbMonServiceInstaller.DisplayName = "DalroNex Vault Box Monitor";
            this.m_vbMonServiceInstaller.ServiceName = "m1vbmon";
            this.m_vbMonServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.m_vbMonServiceInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.m_vbMonServiceInstaller_AfterInstall);
            // 
            // VaultBoxMonitorInstaller
            //
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
                                                                                          this.m_vbServiceProcessInsaller,
                                                                                          this.m_vbMonServiceInstaller});
        }
		#endregion

        private void serviceProcessInstaller1_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {

        }

        private void m_vbMonServiceInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {

        }
	}
}

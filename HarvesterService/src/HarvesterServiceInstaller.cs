/*
 * Installs the harvester as an automatically starting Windows service that runs under an account
 * given on the installer command line. InitializeComponent builds a process installer and a
 * service installer and adds both to Installers. Install then fills the process installer's
 * account from the emsdomain, emsusername and emspassword context parameters before base.Install
 * runs the child installers. Rollback discards any exception raised while undoing the install.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;

namespace TELLERA.Harvester.HarvesterService
{
    [System.ComponentModel.RunInstaller(true)]
    public class HarvesterServiceInstaller : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller m_serviceProcessInstaller;
        private System.ServiceProcess.ServiceInstaller m_serviceInstaller;

        #region Constructors and Public Methods
        public HarvesterServiceInstaller()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary savedState)
        {
            string emsdomain = "";
            string emsusername = "";
            string emspassword = "";

            //Setup Get the user account information
            emsdomain = this.Context.Parameters["emsdomain"];
            emsusername = this.Context.Parameters["emsusername"];
            emspassword = this.Context.Parameters["emspassword"];

            // Each parameter is trimmed only when supplied; a missing one stays null.
            if (emsdomain != null)
            {
                emsdomain = emsdomain.Trim();
            }
            if (emsusername != null)
            {
                emsusername = emsusername.Trim();
            }
            if (emspassword != null)
            {
                emspassword = emspassword.Trim();
            }

            this.m_serviceProcessInstaller.Password = emspassword;
            // For example, emsdomain " CORP " and emsusername "svc" give "CORP\svc"; a missing
            // domain yields "\svc", because a null string concatenates as empty.
            this.m_serviceProcessInstaller.Username = emsdomain + "\\" + emsusername;
            //END: Setup Get the user account information

            base.Install(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            try
            {
                // Any exception from the base rollback is caught and dropped, so Rollback itself
                // never throws.
                base.Rollback(savedState);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The account fields start out null here and are filled in only when Install runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.m_serviceInstaller = new System.ServiceProcess.ServiceInstaller();

            // 
            // m_serviceProcessInstaller
            // 
            this.m_serviceProcessInstaller.Password = null;
            this.m_serviceProcessInstaller.Username = null;
            // 
            // m_serviceInstaller
            // 
            this.m_serviceInstaller.DisplayName = "DalroNex TELLERA Harvester";
            this.m_serviceInstaller.ServiceName = "m1harvester";
            this.m_serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // HarvesterServiceInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.m_serviceProcessInstaller,
            this.m_serviceInstaller});
        }
        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Collections;
using System.Security.Principal;
using TELLERA.Components;

namespace TELLERA.SyncManager.Service
{
	[RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{
		private System.ServiceProcess.ServiceProcessInstaller dmServiceProcessInstaller;
		private System.ServiceProcess.ServiceInstaller dmServiceInstaller;
		private System.ComponentModel.Container components = new System.ComponentModel.Container();
     
		public ProjectInstaller()
		{
      InitializeComponent();
       
      BeforeInstall += new InstallEventHandler(beforeInstall);
      BeforeUninstall += new InstallEventHandler(beforeUnInstall);
		}

    private void beforeInstall(object sender, InstallEventArgs e)
    {
    }

    private void beforeUnInstall(object sender, InstallEventArgs e)
    {
    }
    

    //overridden methods for the uninstalling, installation and roll back.
    public override void Uninstall(IDictionary savedState)
    {
      base.Uninstall(savedState);
    }

    public override void Install(IDictionary savedState)
    {
       string winDomain = "";
       string account = "";
       string password = "";

       winDomain = Context.Parameters["emsdomain"];
       account = Context.Parameters["emsusername"];
       password = Context.Parameters["emspassword"];

       // The installer parameters are trimmed of surrounding whitespace. An absent parameter stays
       // null.
       if (winDomain != null)
         winDomain = winDomain.Trim();
       if (account != null)
         account = account.Trim();
       if (password != null)
         password = password.Trim();

      // Set before base.Install, which is where the process installer applies the account.
      this.dmServiceProcessInstaller.Password = password;
      this.dmServiceProcessInstaller.Username = winDomain + "\\" + account ;

      

      base.Install(savedState);
    }
    
    public override void Commit(IDictionary savedState)
    {
      base.Commit(savedState);
    }
    
    public override void Rollback(IDictionary savedState)
    {
      try
      {
        base.Rollback(savedState);
      }
      catch (Exception)
      {
        //ignore this if the rollback fails. most of the time this is due to the fact that all the files are not installed.
      }
    }

    #region Windows Installer generated code
		/// <summary>
		/// The ServiceName here must equal the one set in PrivoTraService, or the registered
		/// service would not match the running one.
		/// </summary>
		private void InitializeComponent()
		{
            this.dmServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.dmServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // dmServiceProcessInstaller
            // 
            this.dmServiceProcessInstaller.Password = null;
            this.dmServiceProcessInstaller.Username = null;
            // 
            // dmServiceInstaller
            // 
            this.dmServiceInstaller.DisplayName = "DalroNex TELLERA SyncManager Service";
            this.dmServiceInstaller.ServiceName = "Syncmgrsvc";
            this.dmServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // Installers
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.dmServiceProcessInstaller,
            this.dmServiceInstaller});

    }
		#endregion
	}
}

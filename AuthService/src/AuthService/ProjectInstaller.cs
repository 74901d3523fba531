/*
 * Sets up installation of the authentication Windows service. Install reads the domain, account
 * and password from the installer context parameters, trims them, and sets them as the service
 * logon account before the base install runs the child installers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
namespace AuthService
{

	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private Container components = null;
		private ServiceProcessInstaller serviceProcessInstaller1;
		public ServiceInstaller serviceInstaller1;

		public ProjectInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
			BeforeInstall += new InstallEventHandler(beforeInstall);
		}

		private void beforeInstall(object sender, InstallEventArgs e)
		{
		}

		public override void Install(IDictionary savedState)
		{
			string domain = "";
			string account = "";
			string password = "";
			
			domain = Context.Parameters["emsdomain"];
			account = Context.Parameters["emsusername"];
			password = Context.Parameters["emspassword"];

			if (domain != null)
				domain = domain.Trim(); 

			if (account != null)
				account = account.Trim(); 

			if (password != null)
				password = password.Trim(); 

			this.serviceProcessInstaller1.Password = password;
			// The username is built as domain\account. A missing domain parameter leaves that part
			// empty, so an account of "svc" gives "\svc".
			this.serviceProcessInstaller1.Username = domain + "\\" + account;
			
			// The credentials must be set before this call, because base.Install runs the process
			// installer added in InitializeComponent.
			base.Install (savedState);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
			// 
			// serviceProcessInstaller1
			// 

			// the account has been specified in the custom actions definition
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;
			// 
			// serviceInstaller1
			// 
			this.serviceInstaller1.DisplayName = "DalroNex Authentication Manager";
			this.serviceInstaller1.ServiceName = "emsauthmanager";
			this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

			// Add installers to collection. Order is not important.
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
																					this.serviceProcessInstaller1,
																					this.serviceInstaller1});

		}

		#endregion
	}
}

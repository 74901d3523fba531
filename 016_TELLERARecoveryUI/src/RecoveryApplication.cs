using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using log4net.Config;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// The recovery wizard's start: its log4net config, then the wizard over the recovery context.
	/// </summary>
	public class RecoveryApplication
	{
		public static RecoveryApplication Instance { get; private set; }

		public static RecoveryContext Context
		{
			get { return RecoveryContext.Instance; }
		}

		[STAThread]
		public static void Main(string[] args)
		{
			XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RecoveryUI.log4net.config")));
			Application.EnableVisualStyles();
			Instance = new RecoveryApplication();
			Application.Run(new RecoveryWizard());
		}

		/// <summary>Opens the recovery log of the current session.</summary>
		public void ViewLog()
		{
			string log = Context.Session.RecoveryLog.LogFileName;
			if (!string.IsNullOrEmpty(log) && File.Exists(log))
			{
				Process.Start(log);
			}
		}
	}
}

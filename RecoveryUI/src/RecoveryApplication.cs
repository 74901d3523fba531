using System;
using System.IO;
using System.Windows.Forms;

using TELLERA.Components.Logging;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// The recovery wizard's start: its log4net config (RecoveryManager's), then the wizard over the recovery context.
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
			// The LoggingManager's RecoveryManager entry names this config; without it, the one beside the program.
			InitializeLog4Net.InitializeFromRegistry("RecoveryManager", "RecoveryManager.log4net.config");
			Application.EnableVisualStyles();
			Instance = new RecoveryApplication();
			Application.Run(new RecoveryWizard());
		}

		/// <summary>Opens the recovery log at the current session.</summary>
		public void ViewLog()
		{
			string log = Context.Session.RecoveryLog.LogFileName;
			if (!string.IsNullOrEmpty(log) && File.Exists(log))
			{
				new Util.WebBrowser().Navigate(Context.Session.RecoveryLog.LastSessionUrl);
			}
		}
	}
}

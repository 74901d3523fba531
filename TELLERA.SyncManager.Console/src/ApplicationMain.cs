using System;
using System.Linq;
using System.Windows.Forms;
using System.Net;

using TELLERA.SyncManager.Core;
using TELLERA.Datacenter;
using TELLERA.Components.Logging;
using TELLERA.Components;
using TELLERA.SyncManager.Core.Client;
using log4net;
using log4net.Config;
using TELLERA.Components.Config;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using TELLERA.SyncManager.Console.Wizard;
using TELLERA.SyncManager.Console.SetupWizard;
using System.Windows.Forms.Integration;

namespace TELLERA.SyncManager.Console
{
	public class ApplicationMain
	{
        /// <summary>
        /// The name of the logging entry in the logging registry entry, which specifies the location of the log output file
        /// </summary>
        private static readonly string SYNC_CONSOLE_LOGGING_ENTRY = "SyncManagerConsole";
        /// <summary>
        /// The logger for this class
        /// </summary>
        private static readonly ILog s_logger;
        
        /// <summary> Static constructor, executed once only. Contains necessary initialization. */
        /// <para> Important: Do not call the logging framework AT ALL in this function, since it is not yet initialized! </para> </summary>
        static ApplicationMain()
        {
            // Must do this first so that the logger sees the registry
            TELLERA.Components.Logging.InitializeLog4Net.InitializeFromRegistry(SYNC_CONSOLE_LOGGING_ENTRY);
            // Logger is fetched only after the registry initialization above, so it picks up the
            // configured log output.
            s_logger = LogManager.GetLogger(typeof(ApplicationMain));

            // Accept only server certificates that pass the standard validation
            ServicePointManager.ServerCertificateValidationCallback = 
                new RemoteCertificateValidationCallback ( 
                    delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    { return sslPolicyErrors == SslPolicyErrors.None; }); 
        }

		[STAThread]
		public static void Main()
		{
			// Add the event handler for handling all UI thread exceptions
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(GlobalExceptionHandler);

			// Both calls must come before any window is created; SetCompatibleTextRenderingDefault
			// throws once a window exists.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			
            try
            {
                // First access runs ApplicationState's static constructor; a failure there lands
                // in the catch below instead of crashing silently.
                ApplicationState appState = ApplicationState.getInstance();
                LaunchWelcomeScreen();
                // SafeToOpenSyncManager defaults to false, so unless the welcome screen sets it
                // the application exits here without a main window.
                if (!appState.SafeToOpenSyncManager)
                {
                    return;
                }

                Console.Main.MainForm mainForm = new Console.Main.MainForm();
                mainForm.Show();
                // Run has no form argument, so closing the main form does not end the message
                // loop; only Application.Exit does.
                Application.Run();
            }
            catch (Exception ex)
            {
                // Only startup failures reach here; exceptions on the UI thread during Run go to
                // GlobalExceptionHandler instead.
                System.Windows.Forms.MessageBox.Show(
                    "Unable to start SyncManager: " + ex.Message,
                    "SyncManager",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private static void LaunchWelcomeScreen()
        {
            MainWindow mainWindow = new MainWindow();
            // Needed so the WPF welcome window receives keyboard input while Windows Forms owns
            // the message handling.
            ElementHost.EnableModelessKeyboardInterop(mainWindow);
            // Blocks until the welcome window closes; its choices are read from ApplicationState
            // afterwards.
            mainWindow.ShowDialog();

            if (ApplicationState.getInstance().LaunchWebAdminConsoleInstead)
            {
                s_logger.Info("Launching web administration console and exiting SyncManager...");
                LaunchWebAdminConsole();
                // Exits immediately, so Main never reaches the main form in this case.
                Environment.Exit(0);
            }
        }

        private static void LaunchWebAdminConsole()
        {
            string siteUrlToLaunch = string.Empty;

            // Load the pre-defined, but up-to-date, console URL from 
            // our DI 
            //
            string discoveryUrl = ServicesManager.GetInstance().Configuration.DiscoveryServiceURL.ToString();

            // The console URL is appended to the end of the discovery URL, 
            // ending up with https://site.example/wfe/
            //
            if (!string.IsNullOrEmpty(discoveryUrl))
            {
                siteUrlToLaunch = string.Format("{0}wfe/", discoveryUrl);
            }
            else
            {
                siteUrlToLaunch = "https://console.example/wfe/";
            }
            s_logger.InfoFormat("Launching page '{0}'...", siteUrlToLaunch);

            System.Diagnostics.Process.Start(string.Format("\"{0}\"", siteUrlToLaunch));
        }

        internal static SetupWizardState runWizard()
        {
            WizardRootForm[] wizardScreens = new WizardRootForm[] 
            {   
                new LoginWizardForm(),
                new ServerInfoWizardForm(),
                new SyncManagerRegistrationWizardForm(),
                new DirectoryScheduleWizardForm(),
                new ManualRunInfoWizardForm(),
                new ManualRunResultsWizardForm(),
                new SetupFinishedWizardForm()
            };

            // populate state on each screen
            for (int loop_var = 0; loop_var < wizardScreens.Length; loop_var++)
            {
                // Array order is the wizard order; with seven screens MaxSteps is 7 and StepNumber
                // runs 0 to 6.
                wizardScreens[loop_var].MaxSteps = wizardScreens.Length;
                wizardScreens[loop_var].StepNumber = loop_var;
            }

            SetupWizardState wizardState = new SetupWizardState(wizardScreens);
            wizardState.start();
            return wizardState;
        }

        // Handle all UI thread exceptions
        private static void GlobalExceptionHandler(object sender, System.Threading.ThreadExceptionEventArgs args)
        {
            try
            {
                s_logger.Fatal("Unhandled exception", args.Exception);

                Form form;
                // Socket errors show a fixed reconnect message instead of the exception details.
                if (args.Exception is System.Net.Sockets.SocketException)
                {
                    form = new ErrorForm(
                        "Lost connection to the SyncManager service. Please restart the application.",
                        true,
                        ApplicationState.getInstance().componentContext.logComponent);
                }
                else
                {
                    form = new ErrorForm(
                        args.Exception,
                        true,
                        ApplicationState.getInstance().componentContext.logComponent);
                }
                using (form)
                {
                    form.ShowDialog();
                }
            }
            catch (Exception exc)
            {
                // Showing the error form failed, so fall back to a plain message box and end the
                // message loop.
                s_logger.Fatal("Exception in ErrorForm", exc);

                System.Windows.Forms.MessageBox.Show(
                    "Internal error: " + exc.Message,
                    "Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Application.Exit();
            }
        }
	}
}

/*
 * Runs the welcome page's startup checks as a chain of background steps, each followed by a
 * continuation on the UI thread that decides whether to go on. CheckForUpdates compares this
 * version with the registration component's, and if it is not current the user sees the version
 * dialog. InitializeClient then starts the SyncManager service, connects the client, imports a
 * registration file if one is present and loads the task definitions. ValidateRegistration logs in
 * remotely, and its outcome sets either NeedToLogin or SafeToOpenSyncManager before the wizard is
 * forced to the next page. Earlier failures close the window instead.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using TELLERA.Components.Config;
using TELLERA.Components.Registration;
using TELLERA.Components.Utils;
using TELLERA.SyncManager.Console.Main;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using TELLERA.SyncManager.Core;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public class WelcomePageChecks
    {
        private const string safeRegistrationFileName = "SyncManager.xml";
        public IMainWindow MainWindow;

        //these are the values that are pushed to the UI for data binding
        WelcomeViewModel model;

        /// <summary>
        /// Points at Registration\SyncManager.xml inside the branded company and product folders
        /// under the user's roaming application data folder.
        /// </summary>
        string safeRegistrationFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Brander.GetBrandCompanyName(), Brander.GetBrandProductName(), "Registration", "SyncManager.xml");

        // init client
        string missingSyncMgr = "Could not find the SyncManager Service. Please reinstall the application.";
        string unableToStartSyncMgr = "The service could not be started. Check the Event Viewer's Application Log for additional information.";

        public WelcomePageChecks(IMainWindow mainWindow, WelcomeViewModel model)
        {
            this.MainWindow = mainWindow;
            this.model = model;
            Brander brander = Brander.getInstance();
            // The field's initial English text is passed to getBrandedText together with the
            // message's branding key.
            this.missingSyncMgr = brander.getBrandedText("BrandingText", "SyncManager.Console.SplashScreen.missingSyncMgr", missingSyncMgr);
            this.unableToStartSyncMgr = brander.getBrandedText("BrandingText", "SyncManager.Console.SplashScreen.unableToStartSyncMgr", unableToStartSyncMgr);
        }

        public void StartDoingChecksInBackground()
        {
            // The continuations use the synchronization context current at this call, so this must
            // be called on the UI thread; FromCurrentSynchronizationContext throws
            // InvalidOperationException where no context exists.
            Task.Run(() =>
            {
                return CheckForUpdates(); // the data returned is passed to the next method via parameter t
            }).ContinueWith(parent =>
            {
                // The version dialog is shown only when the version is not current, and it runs on
                // the UI thread because of the continuation's scheduler.
                if (parent.Result.ThisIsTheLatestVersion || UserAcceptsThisVersion(parent.Result.Detail))
                {
                    LaunchInitializeClient();
                }
                else
                {
                    this.MainWindow.CloseWindow();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void LaunchInitializeClient()
        {
            Task.Run(() => {
                return InitializeClient();
            }).ContinueWith(parent =>
            {
                // On failure the message from InitializeClient or StartService is shown and the
                // window closes.
                if (parent.Result.Result)
                {
                    this.LaunchValidateRegistration();
                }
                else
                {
                    System.Windows.MessageBox.Show(parent.Result.Message);
                    this.MainWindow.CloseWindow();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        
        bool UserAcceptsThisVersion(VersionDetail versionDetail)
        {
            // OutOfDate makes the update mandatory; any other status that is not current is
            // optional.
            bool isMandatory = versionDetail.status == VersionStatus.OutOfDate;

            /// grab the version data and bring up the version info window
            NewVersionForm form = new NewVersionForm();
            VersionData vData = this.MainWindow.AppState.componentContext.registrationComponent.getCurrentVersionInfo();
            form.SetVersionInfo(vData,isMandatory);
                    
            // OK returns false, so the window closes. Otherwise a mandatory update returns false
            // and an optional one returns true; for example, dismissing an optional update
            // continues startup.
            if (form.ShowDialog() == DialogResult.OK)
            {
                return false;
            }
            return !isMandatory;
        }

        void LaunchValidateRegistration()
        {
            Task.Run(() => {

                return ValidateRegistration();

            }).ContinueWith(parent =>
            {
                // A failed login only sets NeedToLogin, and a successful one marks SyncManager as
                // ready to open; ForceNext follows in both cases.
                if (!parent.Result)
                {
                    this.MainWindow.ConfigData.NeedToLogin = true;
                } else
                {
                    this.MainWindow.AppState.SafeToOpenSyncManager = true;
                }

                this.MainWindow.ForceNext();
            }, TaskScheduler.FromCurrentSynchronizationContext());

            return;
        }
        private InitializeClientTaskResult InitializeClient()
        {
            // Result starts false, so each early return reports failure with whatever Message
            // holds.
            InitializeClientTaskResult itsr = new InitializeClientTaskResult();
            
            MarkProgress("Initializing...", 50);
            if (!StartService(out itsr.Message))
            {
                return itsr;
            }

            if (!TELLERA.SyncManager.Console.ApplicationState.getInstance().SyncManagerClient.Initialize())
            {
                itsr.Message = "Unable to connect to SyncManager service";
                return itsr;
            }
            if (System.IO.File.Exists(this.safeRegistrationFilePath))
            {
                XDocument doc;
                // DTD processing is prohibited and no resolver is set, so the file cannot pull in
                // external entities or resources.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(this.safeRegistrationFilePath, readerSettings))
                {
                    doc = XDocument.Load(reader);
                }
                XElement component = doc.Element("registration").Element("component");
                bool isPrim;
                // A value that does not parse as a boolean makes this instance primary.
                if (!Boolean.TryParse(component.Attribute("isPrimary").Value, out isPrim))
                {
                    isPrim = true;
                }
                LocalRegistration dest = TELLERA.SyncManager.Console.ApplicationState.getInstance().componentContext.registrationComponent.LocalRegistration;
                // The stored registration is loaded, then its key, organisation name and machine
                // name are overwritten from the file and this machine before saving.
                dest.Load();
                dest.Key = component.Attribute("registrationKey").Value;
                dest.OrgName = component.Attribute("instanceName").Value;
                dest.MachineName = Environment.MachineName;
                dest.Save();
                // The parsed flag is stored as 1 or 0 in the SYNC_MANAGER_COMPONENT section.
                ConfigManager.Instance.SetValue<int>("SYNC_MANAGER_COMPONENT", "IsPrimary", isPrim ? 1 : 0);
            }
            this.MainWindow.ConfigData.InitializeSyncTaskDefinitions();
            SyncManagerConfigurationData scd = TELLERA.SyncManager.Console.ApplicationState.LoadSyncManagerConfigurationData();
            // An IsConfigured of 0 makes the post-install wizard run; any other value skips it.
            this.MainWindow.AppState.ShouldRunPostInstallWizard = (scd.IsConfigured == 0);
            itsr.Result = true;
            return itsr;
        }
        private bool StartService(out string message)
        {
            message = String.Empty;
            ServiceController svc = SyncManagerServiceUtils.GetService();
            if (svc == null)
            {
                message = this.missingSyncMgr;
                return false;
            }
            // A service that is already running returns true at once with an empty message.
            if (svc.Status != ServiceControllerStatus.Running)
            {
                try
                {
                    svc.Start();
                    // Polls every 500 ms until the service leaves StartPending; a start attempt
                    // that throws returns the exception's message.
                    do
                    {
                        System.Threading.Thread.Sleep(500);
                        svc.Refresh();
                    }
                    while (svc.Status == ServiceControllerStatus.StartPending);
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    return false;
                }
                // A service that leaves StartPending in any state other than Running counts as a
                // failure.
                if (svc.Status != ServiceControllerStatus.Running)
                {
                    message = this.unableToStartSyncMgr;
                    return false;
                }
            }
            return true;
        }
        
        void UpdateCloudConfigurationData(RegistrationComponent rc)
        {
            CloudConfigurationData cfgData = ApplicationState.LoadCloudConfigurationData();
            // The cloud configuration is saved only when the Office 365 flag changed.
            if (rc.CustomerCapabilities.Office365Enabled != cfgData.IsOffice365Enabled)
            {
                cfgData.IsOffice365Enabled = rc.CustomerCapabilities.Office365Enabled;
                ApplicationState.SaveCloudConfigurationData(cfgData);
            }
        }

        internal void DemoteCurrentInstanceIfNeeded(RegistrationComponent rc)
        {
            // If the current instance is not in the SyncManager instances list, it is demoted from primary.

            if (rc.GetSyncManagerInstances().Count(x => x.MachineName.Equals(rc.LocalRegistration.MachineName, StringComparison.InvariantCultureIgnoreCase)) == 0)
            {
                // This only ever clears IsPrimary and never sets it. Machine names are compared
                // case-insensitively, so SYNC01 and sync01 count as the same instance.
                ConfigManager.Instance.SetValue<int>("SYNC_MANAGER_COMPONENT", "IsPrimary", 0);
            }
        }

        void MarkProgress(string message, int progress)
        {
            this.model.ProgressText = message;
            this.model.Progress = progress;
            // Each call runs on the background thread of its step, so the one-second sleep delays
            // that step and not the UI; a full run through all four stages adds at least four
            // seconds.
            System.Threading.Thread.Sleep(1000);
        }

        CheckForUpdatesTaskResult CheckForUpdates()
        {
            MarkProgress("Checking for updates...", 25);
            CheckForUpdatesTaskResult ctsr = new CheckForUpdatesTaskResult();

            VersionDetail versionData = this.MainWindow.AppState.componentContext.registrationComponent.checkThisVersionInfo();
            ctsr.Detail = versionData;
            // Only VersionStatus.Current skips the version dialog.
            ctsr.ThisIsTheLatestVersion = (versionData.status == VersionStatus.Current);
            return ctsr;
        }

        bool ValidateRegistration()
        {
            MarkProgress("Checking remote registration information...", 75);
            RegistrationComponent rc = TELLERA.SyncManager.Console.ApplicationState.getInstance().componentContext.registrationComponent;
            // A failed remote login returns false before any demotion or cloud configuration
            // update.
            if (!rc.Login())
            {
                return false;
            }

            this.DemoteCurrentInstanceIfNeeded(rc);
            UpdateCloudConfigurationData(rc);
            MarkProgress("Starting...", 100);
            return true;
        }
    }
    
    public class InitializeClientTaskResult
    {
        /// <summary>
        /// False until InitializeClient gets through every step.
        /// </summary>
        public bool Result;
        public string Message;
    }

    public class CheckForUpdatesTaskResult
    {
        public bool ThisIsTheLatestVersion;
        public VersionDetail Detail;
    }
}

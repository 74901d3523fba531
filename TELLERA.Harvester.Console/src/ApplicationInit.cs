/*
 * Runs the console's startup sequence behind a splash screen: version check, capability load,
 * optional connection to the harvester service with stubbing and manual retention task setup, then
 * archiving task setup. Run builds the single instance inside a using block, so the splash screen
 * is closed and disposed however startup ends. Each step reports progress on the shared splash
 * screen and reads shared settings from the ApplicationState singleton. A step that returns false
 * makes Run return false at once. Exceptions from any step, such as a failed capability load, are
 * caught by Run, logged, shown to the user and turned into false.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

using log4net;

using TELLERA.Components.Registration;
using TELLERA.Harvester.HarvesterCore;

namespace TELLERA.Harvester.Console
{
    /// <summary>
    /// Class to handle all the application initialization operations.
    /// </summary>
    /// <remarks>Instantiate this class inside a using block to automatically clean up the splash screen.</remarks>
    public class ApplicationInit : IDisposable
    {
        /// <summary>
        /// Matched case-insensitively against installed service names in GetHarvesterService.
        /// </summary>
        private const string HarvesterServiceName = "m1harvester";
        /// <summary>
        /// Polling delay for StartService: a service that stays StartPending for 1.2 s is checked
        /// at about 0.5, 1.0 and 1.5 s, and the loop ends at the third check.
        /// </summary>
        private const int ServiceRefreshInterval = 500;     // unit is milliseconds

        /// <summary>
        /// Created in the constructor and owned by this instance; only the disposing path of
        /// Dispose closes and releases it.
        /// </summary>
        private ConsoleSplashScreen m_splashScreen;
        private bool m_isDisposed;

        private static ILog s_logger = LogManager.GetLogger(typeof(ApplicationInit));

        /// <summary>
        /// Private, so instances come only from Run, which wraps each one in a using block.
        /// </summary>
        private ApplicationInit()
        {
            m_splashScreen = new ConsoleSplashScreen();
        }

        #region " IDisposable "

        void IDisposable.Dispose()
        {
            Dispose(true);

            // Take this object off the finalization queue and prevent finalization code
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closing and disposing the form happens only when isDisposing is true; the finalizer
        /// passes false so it never touches the managed form. m_isDisposed makes every call after
        /// the first do nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (m_isDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                // The form is closed before it is disposed so it leaves the screen before its
                // resources are released.
                CloseSplashScreen();

                if (m_splashScreen != null)
                {
                    m_splashScreen.Dispose();
                    m_splashScreen = null;
                }
            }

            m_isDisposed = true;
        }

        ~ApplicationInit()
        {
            Dispose(false);
        }

        #endregion

        #region " Static "

        /// <summary>
        /// Returns false as soon as a checked step fails or any step throws, and true otherwise.
        /// Capabilities are loaded only after the version check passes.
        /// </summary>
        public static bool Run()
        {
            s_logger.Debug("Starting up VaultBox Console.");

            try
            {
                // Early returns still leave this using block, so the splash screen is closed on
                // every exit path.
                using (ApplicationInit appInit = new ApplicationInit())
                {
                    appInit.ShowSplashScreen();

                    if (!appInit.CheckVersion())
                    {
                        return false;
                    }

                    // Signals failure by throwing rather than returning false; the catch below
                    // handles it.
                    appInit.LoadCapabilities();

                    ApplicationState appState = ApplicationState.GetInstance();
                    // With both features off the service is never contacted and no client is
                    // initialized; only the archiving task is configured.
                    if (appState.StubbingEnabled || appState.ManualRetentionEnabled)
                    {
                        if (!appInit.InitializeClient())
                        {
                            return false;
                        }

                        if (appState.StubbingEnabled && !appInit.ConfigureStubbingTask())
                        {
                            return false;
                        }

                        if (appState.ManualRetentionEnabled && !appInit.ConfigureManualRetentionTask())
                        {
                            return false;
                        }
                    }

                    // unconditionally configure the archiving task, we need it whether the client is enabled or not.
                    appInit.ConfigureArchivingTask();
                }

                s_logger.Debug("VaultBox Console initialized.");
            }
            catch (Exception ex)
            {
                s_logger.Error("VaultBox Console initialization failed.", ex);

                ConsoleUtils.ErrorMessage("Application startup failed: " + ex.Message);
                return false;
            }

            return true;
        }

        #endregion

        #region " Private methods "

        private void ShowSplashScreen()
        {
            // NOTE: IMPORTANT: Do not use ShowDialog here.  The progress updates
            // won't show if you use a modal form.
            m_splashScreen.Show();
            // Refresh repaints the form at once so it is visible before the following blocking
            // calls run.
            m_splashScreen.Refresh();
        }

        private void CloseSplashScreen()
        {
            m_splashScreen.Close();
        }

        /// <summary>
        /// Returns true when the installed version is current or an optional upgrade notice is
        /// dismissed without OK. For example, status OutOfDate with the notice closed by Cancel
        /// sets initialized to false; a non-Current, non-OutOfDate status closed the same way keeps
        /// it true.
        /// </summary>
        private bool CheckVersion()
        {
            bool initialized = true;

            var registrationComponent = ApplicationState.GetInstance().ComponentContext.registrationComponent;

            m_splashScreen.UpdateStatus(AppResources.MessageCheckingForNewerVersion);

            // When the status is Current the notice is skipped and initialized stays true.
            VersionDetail versionDetail = registrationComponent.checkThisVersionInfo();
            if (versionDetail.status != VersionStatus.Current)
            {
                m_splashScreen.IncrementProgress();
                m_splashScreen.UpdateStatus(AppResources.MessageCheckingForSupportedVersion);

                using (var form = new NewVersionForm())
                {
                    VersionData currentVersionInfo = registrationComponent.getCurrentVersionInfo();
                    // OutOfDate marks a required upgrade; every other non-Current status is treated
                    // as optional.
                    bool upgradeRequired = versionDetail.status == VersionStatus.OutOfDate;
                    form.SetVersionInfo(currentVersionInfo, upgradeRequired);

                    // this is just a notice to the user about the new version being available.
                    if (form.ShowDialog(m_splashScreen) == DialogResult.OK)
                    {
                        // Pressing OK on the notice always aborts startup. Any other close
                        // continues startup only when the upgrade is optional; a required-upgrade
                        // notice dismissed that way aborts.
                        MessageBox.Show("This version of software is out of date.  Please contact support for help.", "Out of Date",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        initialized = false;
                    }
                    else if (upgradeRequired)
                    {
                        initialized = false;
                    }
                }
            }

            // The extra progress steps are taken only on success; a failed check returns without
            // advancing the bar.
            if (initialized)
            {
                m_splashScreen.IncrementProgress(false);
                m_splashScreen.UpdateStatus(AppResources.MessageVersionCheckCompleted);
                m_splashScreen.IncrementProgress();
            }

            return initialized;
        }

        /// <summary>
        /// A missing service is only logged and the client is still initialized. A stopped service
        /// is started; if it is still not running afterwards, an error box is shown and false is
        /// returned without initializing the client.
        /// </summary>
        private bool InitializeClient()
        {
            bool initialized = true;

            m_splashScreen.UpdateStatus(AppResources.MessageConnectingToService);
            m_splashScreen.IncrementProgress(false);

            s_logger.Debug("Connecting to Harvester Service.");

            ServiceController harvesterService = GetHarvesterService();

            // NOTE: We don't need to check if the harvester service is running for the client to work,
            // so we're demoting this to just a warning message.
            if (harvesterService != null)
            {
                if (harvesterService.Status != ServiceControllerStatus.Running)
                {
                    m_splashScreen.UpdateStatus(AppResources.MessageStartingService);
                    s_logger.Debug("Harvester Service not started. Starting...");
                    StartService(harvesterService);
                    // Status still holds the value read before StartService unless StartService's
                    // Refresh ran. If Start threw first, the old non-running value remains and
                    // this branch reports the failure.
                    if (harvesterService.Status != ServiceControllerStatus.Running)
                    {
                        s_logger.Error("Harvester Service was not started.");
                        MessageBox.Show(m_splashScreen, AppResources.MessageServiceStartError,
                            AppResources.TitleError, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        initialized = false;
                    }
                    else
                    {
                        s_logger.Debug("Harvester Service started.");
                        m_splashScreen.UpdateStatus(AppResources.MessageServiceConnectionComplete);
                    }
                }
            }
            else
            {
                s_logger.Info("Harvester service not found among installed services.");
            }

            m_splashScreen.IncrementProgress(false);

            // Skipped after a failed service start, so the user sees one error box, not two.
            if (initialized && !ApplicationState.GetInstance().InitializeClient())
            {
                s_logger.Error("Could not connect to Harvester Service.");
                MessageBox.Show(m_splashScreen, AppResources.MessageServiceConnectionError, AppResources.TitleError,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                initialized = false;
            }

            return initialized;
        }

        /// <summary>
        /// Returns null when no installed service matches, when the list is empty, or when listing
        /// is not supported.
        /// </summary>
        private static ServiceController GetHarvesterService()
        {
            ServiceController harvesterService = null;
            ServiceController[] services;
            try
            {
                services = ServiceController.GetServices();
            }
            catch (NotImplementedException)
            {
                // Mono cannot list the installed services: the service is then taken as absent.
                services = null;
            }
            if (services != null && services.Length > 0)
            {
                harvesterService = Array.Find(services,
                    service => String.Compare(service.ServiceName, HarvesterServiceName, StringComparison.InvariantCultureIgnoreCase) == 0);
            }
            return harvesterService;
        }

        /// <summary>
        /// Waits until the status leaves StartPending. The loop body runs at least once, so a call
        /// that gets past Start takes at least one interval. Exceptions from Start or Refresh are
        /// swallowed, so the caller must read Status to learn the outcome.
        /// </summary>
        private static void StartService(ServiceController service)
        {
            try
            {
                service.Start();
                do
                {
                    Thread.Sleep(ServiceRefreshInterval);
                    service.Refresh();
                } while (service.Status == ServiceControllerStatus.StartPending);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An existing default job is left as it is and not reactivated. A new job counts as
        /// created only if both SaveTask and Activate succeed; a failed save skips Activate through
        /// short-circuit evaluation.
        /// </summary>
        private bool ConfigureStubbingTask()
        {
            ITaskManager taskManager = ApplicationState.GetInstance().GetTaskManager();

            TaskDesc defaultDesc = ConsoleUtils.GetDefaultStubbingJob(taskManager);
            // create default stubbing job if the task doesn't exist
            if (defaultDesc == null)
            {
                defaultDesc = ConsoleUtils.CreateDefaultStubbingJob("E2K.MailScan");
                if (taskManager.SaveTask(defaultDesc) &&
                    taskManager.Activate(defaultDesc.ID))
                {
                    return true;
                }
                else
                {
                    ConsoleUtils.ErrorMessage(AppResources.MessageUnableToCreateStubbingTask);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same pattern as ConfigureStubbingTask, applied to the manual retention job.
        /// </summary>
        private bool ConfigureManualRetentionTask()
        {
            ITaskManager taskManager = ApplicationState.GetInstance().GetTaskManager();

            TaskDesc defaultDesc = ConsoleUtils.GetDefaultManualRetentionJob(taskManager);
            // create default manual retention job if the task doesn't exist
            if (defaultDesc == null)
            {
                defaultDesc = ConsoleUtils.CreateDefaultManualRetentionJob("E2K.MailScan");
                if (taskManager.SaveTask(defaultDesc) &&
                    taskManager.Activate(defaultDesc.ID))
                {
                    return true;
                }
                else
                {
                    ConsoleUtils.ErrorMessage(AppResources.MessageUnableToCreateManualRetentionTask);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same pattern as ConfigureStubbingTask, applied to the archiving job; Run does not check
        /// this method's result.
        /// </summary>
        private bool ConfigureArchivingTask()
        {
            ITaskManager taskManager = ApplicationState.GetInstance().GetTaskManager();

            TaskDesc defaultDesc = ConsoleUtils.GetDefaultArchivingJob(taskManager);
            // create default archiving job if the task doesn't exist
            if (defaultDesc == null)
            {
                defaultDesc = ConsoleUtils.CreateDefaultArchivingJob("E2K.MailScan");
                if (taskManager.SaveTask(defaultDesc) &&
                    taskManager.Activate(defaultDesc.ID))
                {
                    return true;
                }
                else
                {
                    ConsoleUtils.ErrorMessage(AppResources.MessageUnableToCreateArchivingTask);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fetches capabilities for the stored registration key and throws on failure so that Run
        /// aborts startup.
        /// </summary>
        private void LoadCapabilities()
        {
            ApplicationState appState = ApplicationState.GetInstance();
            RegistrationComponent registrationComponent = appState.ComponentContext.registrationComponent;

            // Perform an immediate capability fetch
            if (!registrationComponent.LoadCustomerCapabilitiesByRegistrationKey(appState.VaultBoxParameters.VBRegistration))
            {
                throw new ApplicationException("Unable to retrieve capabilities");
            }
        }

        #endregion
    }
}

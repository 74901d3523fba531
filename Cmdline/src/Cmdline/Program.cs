/*
 * Runs one mailbox search that generates capture policies, then exits. Main first loads logging
 * settings from the registry. When the CheckCustomerCapability setting is on, it asks the backend
 * whether on-premises journaling is enabled and stops if not. That check also copies the backend's
 * answer into the stored search configuration. Main then stops unless this machine is the primary
 * SyncManager, and only after both gates does it run the search.
 */
namespace Cmdline
{
    using log4net;
    using System;
    using TELLERA.CapturePolicySearch;
    using TELLERA.Components;
    using TELLERA.Components.Logging;
    using TELLERA.Components.Utils;
    using TELLERA.Components.Registration;
    using TELLERA.SyncManager.Core;
    using TELLERA.Utils.Registry;

    internal class Program
    {
        static readonly string CAPTURE_POLICY_SEARCH_LOGGING_ENTRY = "CapturePolicySearch";
        static readonly ILog m_logger = LogManager.GetLogger(typeof(Program));
        /// <summary>
        /// One WorkCanceler shared by the class and handed to the search run, so every search in
        /// this process reports to the same canceler.
        /// </summary>
        static WorkCanceler m_canceler = new WorkCanceler();

        private static void Main(string[] args)
        {
            //load logging
            InitializeLog4Net.InitializeFromRegistry(CAPTURE_POLICY_SEARCH_LOGGING_ENTRY);

            // A fresh Settings object rather than Settings.Default; CheckCustomerCapability reads
            // as true when no value has been configured.
            var settings = new TELLERA.CapturePolicySearch.Properties.Settings();

            if (settings.CheckCustomerCapability)
            {
                m_logger.Debug("Customer capability check is enabled in the configuration file.");
                // The helper also returns false when no registration component exists or the
                // backend does not answer, so any of those cases ends the run before any search.
                if (!IsOnPremisesJournalingEnabledOnTELLERABackend())
                {
                    m_logger.Warn(string.Format("OnPremisesJournalingEnabled customer capability is disabled on the {0} backend. Unable to continue.", Brander.GetBrandProductName()));
                    return;
                }
                m_logger.Info(string.Format("OnPremisesJournalingEnabled customer capability is enabled on the {0} backend.", Brander.GetBrandProductName()));

            }
            else
            {
                m_logger.Info("Customer capability check is disabled in the cmdline configuration file.");
            }

            //Determine if this is a primary or secondary SyncManager
            DistributedMailboxSyncData distMBSyncData = MailboxSyncTask.LoadDistributedSyncLocation();
            // Only an exact value of 1 counts as primary; any other value ends the run quietly.
            if (distMBSyncData.isPrimary != 1)
            {
                m_logger.Info("This is secondary SyncManager. CapturePolicy search only runs on the primary SyncManager. Return and do nothing until the next interval");
                return;
            }

            // Only the search run is wrapped. Its exceptions are logged by message alone and Main
            // then returns normally.
            try
            {
                new Program().Run();
            }
            catch (Exception ex)
            {
                m_logger.Error("ERROR:Unable to search mailboxes to generate CapturePolicy. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks whether the OnPremisesJournalingEnabled customer capability is enabled on the TELLERA Backend.
        /// </summary>
        /// <returns>returns true if the customer capability is enabled on the TELLERA backend.</returns>
        private static bool IsOnPremisesJournalingEnabledOnTELLERABackend()
        {
            var componentContext = ComponentContext.newInstance();
            var registrationComponent = componentContext.registrationComponent;

            m_logger.Info(string.Format("Going to check with {0} backend for OnPremisesJournalingEnabled customer capability.", Brander.GetBrandProductName()));
            if (registrationComponent == null)
            {
                m_logger.Warn(string.Format("Unable to create RegistrationComponent, thus, unable to check with {0} Backend.Unable to continue.", Brander.GetBrandProductName()));
                return false;
            }

            // False here means the backend gave no response, which the caller treats the same as a
            // disabled capability.
            if (!registrationComponent.LoadCustomerCapabilitiesByRegistrationKey())
            {
                m_logger.Warn(string.Format("Unable to get response from {0} Backend. Unable to continue.", Brander.GetBrandProductName()));
                return false;
            }
            var isOnPremEnabled = registrationComponent.CustomerCapabilities.OnPremisesJournalingEnabled;

            // Save the CustomerCapability value in the config.
            var capturePolicySearchParams = CapturePolicySearchParameters.LoadCapturePolicySeacherConfigurationData();
            // The configuration is saved only when the stored flag differs from the backend's
            // value. Repeated runs with an unchanged answer therefore write nothing, yet the
            // stored flag still tracks the backend.
            if (capturePolicySearchParams.OnPremisesJournalingEnabled != isOnPremEnabled)
            {
                capturePolicySearchParams.OnPremisesJournalingEnabled = isOnPremEnabled;
                CapturePolicySearchParameters.SaveCapturePolicySeacherConfigurationData(capturePolicySearchParams);
            }

            return isOnPremEnabled;
        }

        private void Run()
        {
            // The using block disposes the search even if Run throws, and the exception then
            // reaches Main's catch.
            using (ICapturePolicySearch capturePolicySearch = CapturePolicySearchFactory.Create(CapturePolicySearchType.MailboxPolicySearch))
            {
                // A false result is logged as an error without throwing, so Main's catch is not
                // reached in that case.
                if (capturePolicySearch.Run(m_canceler))
                {
                    m_logger.Info("Completed searching for mailboxes to generate CapturePolicy");
                }
                else
                {
                    m_logger.Error("There is an issue when searching for mailboxes to generate CapturePolicy");
                }
            }
        }
    }
}

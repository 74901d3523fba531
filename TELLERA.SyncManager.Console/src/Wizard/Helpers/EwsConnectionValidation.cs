/*
 * Tests whether an Exchange connection can be made for the current user's email address. Validate
 * copies TestConfig's settings into EwsGlobalSettings, then passes the email and TestConfig to the
 * injected validator. It turns any exception from those steps into a logged false.
 */
using TELLERA.EWS;
using TELLERA.EWS.Synchronization;
using System;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public class EwsConnectionValidation
    {
        private readonly IUserEmailRetriever _userEmailRetriever;
        private readonly IEwsConnectionValidator _ewsConnectionValidator;
        public EWSProviderConfig TestConfig { get; internal set; }
        private log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(EwsConnectionValidation));

        public EwsConnectionValidation(IUserEmailRetriever userEmailRetriever, IEwsConnectionValidator ewsConnectionValidator)
        {
            _userEmailRetriever = userEmailRetriever;
            _ewsConnectionValidator = ewsConnectionValidator;
            // Default configuration with an EWS timeout of 30 * 1000 = 30000 milliseconds; code in
            // the same assembly can replace TestConfig before Validate.
            TestConfig = new EWSProviderConfig();
            TestConfig.EWSTimeOut = 30 * 1000;
        }

        public bool Validate()
        {
            // Retrieve is outside the try, so an exception from it reaches the caller rather than
            // being logged.
            var email = _userEmailRetriever.Retrieve();

            try
            {
                UpdateEwsGlobalSettings();
                Uri discoveredUrl;

                // The discovered URL is discarded; only the success flag is returned.
                return _ewsConnectionValidator.Validate(email, TestConfig, out discoveredUrl);
            }
            catch (Exception e)
            {
                _logger.Error("Error occurred during Exchange Autodiscover.", e);
                return false;
            }
        }

        private void UpdateEwsGlobalSettings()
        {
            EwsGlobalSettings.AllowAutodiscoverRedirect = TestConfig.AllowAutodiscoverRedirect;
            EwsGlobalSettings.EnableScpLookup = TestConfig.EnableScpLookup;
            EwsGlobalSettings.EnableSslDetailLogging = TestConfig.EnableSslDetailLogging;
            EwsGlobalSettings.OverrideCertValidation = TestConfig.OverrideCertValidation;
            EwsGlobalSettings.TimeOut = TestConfig.EWSTimeOut;
            EwsGlobalSettings.TraceEnabled = TestConfig.EnableEWSTrace;
            EwsGlobalSettings.UserAgent = TestConfig.UserAgent;
        }
    }
}

/*
 * Runs EWS autodiscovery for one mailbox. Validate first installs a process-wide certificate
 * validation callback and copies the provider config into the static EwsGlobalSettings. It then
 * asks a new mailbox connection for a service impersonating the address and reports that service's
 * URL. Both settings are global, so they remain in force for later calls in the process, and
 * concurrent calls with different configs overwrite each other.
 */
using log4net;
using TELLERA.EWS;
using TELLERA.EWS.Common;
using TELLERA.EWS.Synchronization;
using System;
using System.Net;
using System.Net.Security;

namespace TELLERA.SyncManager.Core
{
    public class EwsAutodiscoveryManager : IEwsAutodiscoveryManager
    {
        private readonly ILog _logger = LogManager.GetLogger(typeof(EwsAutodiscoveryManager));

        public bool Validate(string email, EWSProviderConfig ewsProviderConfig, out Uri discoveredUrl)
        {
            // Set before the service is created, so the HTTPS requests made during discovery go
            // through this callback.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidationCallbackHelper.CertificateValidationCallBack);
            UpdateEwsGlobalSettings(ewsProviderConfig);

            EwsMailboxConnection _ewsMailboxConnection = new EwsMailboxConnection();
            try
            {
                // A non-null service yields its Url and true; a null one falls through to false
                // with discoveredUrl set to null.
                var exchangeService = _ewsMailboxConnection.CreateExchangeServiceToImpersonateUser(email, null);
                if (exchangeService != null)
                {
                    discoveredUrl = exchangeService.Url;
                    _logger.Info("Autodiscovery process completed successfully.\r\nDiscovered URL is " + exchangeService.Url);
                    return true;
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
                // Only the message is carried into the new exception; the original type and stack
                // trace appear solely in the log entry above.
                throw new Exception(exception.Message);
            }
            discoveredUrl = null;
            return false;
        }

        /// <summary>
        /// Copies each field verbatim, so a config option takes effect only if it is copied here.
        /// </summary>
        private void UpdateEwsGlobalSettings(EWSProviderConfig config)
        {
            EwsGlobalSettings.AllowAutodiscoverRedirect = config.AllowAutodiscoverRedirect;
            EwsGlobalSettings.EnableScpLookup = config.EnableScpLookup;
            EwsGlobalSettings.EnableSslDetailLogging = config.EnableSslDetailLogging;
            EwsGlobalSettings.OverrideCertValidation = config.OverrideCertValidation;
            EwsGlobalSettings.TimeOut = config.EWSTimeOut;
            EwsGlobalSettings.TraceEnabled = config.EnableEWSTrace;
            EwsGlobalSettings.UserAgent = config.UserAgent;
        }
    }
}

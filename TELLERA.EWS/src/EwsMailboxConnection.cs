using System;
using log4net;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS
{
    /// <summary>
    /// Creates the EWS services that act for a mailbox through impersonation, with the global EWS
    /// settings (EwsGlobalSettings). The EWS address is the known one when given, else it is found
    /// by Autodiscover for the mailbox's address.
    /// </summary>
    public class EwsMailboxConnection
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(EwsMailboxConnection));

        public ExchangeService CreateExchangeServiceToImpersonateUser(string primarySmtpAddress, Uri autodiscoverUri = null)
        {
            var service = new ExchangeService(ExchangeVersion.Exchange2010_SP1)
            {
                UseDefaultCredentials = true,
                ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, primarySmtpAddress),
                Timeout = EwsGlobalSettings.TimeOut,
                UserAgent = EwsGlobalSettings.UserAgent,
                TraceEnabled = EwsGlobalSettings.TraceEnabled,
                TraceFlags = EwsGlobalSettings.TraceFlags
            };

            if (autodiscoverUri != null)
            {
                service.Url = autodiscoverUri;
            }
            else
            {
                _logger.Info("Autodiscover of the EWS address for " + primarySmtpAddress);
                service.AutodiscoverUrl(primarySmtpAddress, url => EwsGlobalSettings.AllowAutodiscoverRedirect);
            }
            return service;
        }
    }
}

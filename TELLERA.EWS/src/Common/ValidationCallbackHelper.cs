using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using log4net;

namespace TELLERA.EWS.Common
{
    /// <summary>
    /// Server certificate check for the EWS connections: a valid certificate passes; an invalid
    /// one is logged (in detail when EwsGlobalSettings.EnableSslDetailLogging is set) and passes
    /// only when EwsGlobalSettings.OverrideCertValidation is set.
    /// </summary>
    public static class ValidationCallbackHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ValidationCallbackHelper));

        public static bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            _logger.Warn("Certificate validation failed: " + sslPolicyErrors);
            if (EwsGlobalSettings.EnableSslDetailLogging && certificate != null)
                _logger.Warn("Certificate subject '" + certificate.Subject + "', issuer '" + certificate.Issuer + "'");

            return EwsGlobalSettings.OverrideCertValidation;
        }
    }
}

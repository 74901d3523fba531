/*
 * Fetches pending authentication requests from a remote auth service for the locally registered
 * organization and sends replies back. Both calls use a registration key that is read from
 * configuration when the component is built. The shorter constructor takes the service from the
 * ServicesManager singleton, while the longer one accepts any IAuthService. On a failed call the
 * service is disconnected before a wrapped exception is thrown, so the caller sees one exception
 * type that keeps the original as its inner exception.
 */
using System;
using TELLERA.Datacenter.Legacy.AuthService;
using TELLERA.Components.Registration;
using TELLERA.Datacenter;
using TELLERA.Datacenter.Services.Authentication;
using TELLERA.Datacenter.Services;
using log4net;

namespace TELLERA.Components.Authentication
{
    public class AuthenticationComponent
    {
        private readonly ILog m_logger = LogManager.GetLogger(typeof(AuthenticationComponent));        
        private AuthenticationSettings m_authSettings = new AuthenticationSettings();
        private LocalRegistration m_localRegistration;
        private IAuthService Service { get; set; }

        public AuthenticationComponent(RegistrationComponent registration)
            : this(registration, ServicesManager.GetInstance().Authentication)
        {
        }

        /// <summary>
        /// Settings are loaded here, so a broken configuration makes construction itself throw the
        /// wrapped exception from AuthenticationSettings.Load.
        /// </summary>
        public AuthenticationComponent(RegistrationComponent registration, IAuthService service)
        {
            this.m_localRegistration = registration.LocalRegistration;
            m_authSettings.Load();            
            this.Service = service;
        }

        public AuthenticationRequest[] getAuthenticationRequests(int updateStatus)
        {
            // The registration is reloaded on every call, so a changed organization name is picked
            // up. This runs outside the try, so its failures are neither wrapped nor followed by a
            // disconnect.
            m_localRegistration.Load();
            string orgName;
            AuthenticationRequest[] authRequests;
            try
            {
                orgName = m_localRegistration.OrgName;
                m_logger.Debug("Authentication request parameters are: orgName:" + orgName + " updateStatus:" + updateStatus);                

                // The key can be null if configuration held no value, because Load only warns in
                // that case. The updateStatus value is passed through unchanged.
                authRequests = this.Service.GetAuthenticationRequests(m_authSettings.RegistrationKey, orgName, updateStatus);

                // The guard means the per-request loop only runs when debug logging is on.
                if (m_logger.IsDebugEnabled)
                {   
                    if (authRequests == null)
                    {
                        m_logger.Debug("Received null auth response from backend.");
                    }
                    else if (authRequests.Length == 0)
                    {
                        m_logger.Debug("Received no auth response from backend.");
                    }
                    else
                    {
                        foreach (AuthenticationRequest request in authRequests)
                        {
                            m_logger.Debug("Received auth request for: userName:" + request.userName + " domain:" + request.domain + " id:" + request.id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Make sure the service object is disconnected so a message does not remain in the pipeline
                Service.Disconnect();

                // The message includes the service URL so a failure can be traced to the endpoint
                // it came from.
                throw new Exception("An error occurred while getting authentication requests from URL " + Service.WebServiceFullURL, ex);
            }
            // The result may be null or empty, as the debug branches above show, so callers must
            // handle both.
            return authRequests;
        }

        public void sendAuthenticationReplies(AuthenticationReply[] replies)
        {
            try
            {
                if (m_logger.IsDebugEnabled)
                {
                    // A null replies array fails here only when debug logging is on; that
                    // exception is caught below and handled like a service failure.
                    foreach (AuthenticationReply reply in replies)
                    {
                        m_logger.Debug("Authentication response for id:" + reply.id + " status:" + reply.status);
                    }
                }
                this.Service.SendAuthenticationReplies(m_authSettings.RegistrationKey, replies);
            }
            catch (Exception e)
            {
                //Make sure the service object is disconnected so a message does not remain in the pipeline
                Service.Disconnect();

                // Unlike the request path, this failure is logged before it is wrapped and
                // rethrown.
                m_logger.Error("An error occurred while sending authentication replies", e);
                throw new Exception("An error occurred while sending authentication replies", e);
            }
        }
        /// <summary>
        /// Lets callers drop the connection explicitly, using the same call the error paths use.
        /// </summary>
        public void disconnect()
        {            
            Service.Disconnect();
        }
    }
}

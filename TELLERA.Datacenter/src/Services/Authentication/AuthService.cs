using TELLERA.Datacenter.Legacy.AuthService;

namespace TELLERA.Datacenter.Services.Authentication
{
    /// <summary>
    /// Pass-through to the SOAP authentication request service proxy.
    /// </summary>
    public class AuthService : BaseWebService<TELLERA.Datacenter.Legacy.AuthService.AuthService>, IAuthService
    {
        internal AuthService(IServicesConfiguration config) : base(new TELLERA.Datacenter.Legacy.AuthService.AuthService("https://datacenter.example/tellera"), "/auth", config)
        {
        }

        public AuthenticationRequest[] GetAuthenticationRequests(string registrationKey, string orgName, int updateStatus)
        {
            return WebServiceObject.getAuthenticationRequests(registrationKey, orgName, updateStatus);
        }

        public void SendAuthenticationReplies(string registrationKey, AuthenticationReply[] replies)
        {
            WebServiceObject.sendAuthenticationReplies(registrationKey, replies);
        }
    }
}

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

        public AuthenticationRequest[] GetAuthenticationRequests(string String_1, string String_2, int int_3)
        {
            return WebServiceObject.getAuthenticationRequests(String_1, String_2, int_3);
        }

        public void SendAuthenticationReplies(string String_1, AuthenticationReply[] arrayOfAuthenticationReply_2)
        {
            WebServiceObject.sendAuthenticationReplies(String_1, arrayOfAuthenticationReply_2);
        }
    }
}

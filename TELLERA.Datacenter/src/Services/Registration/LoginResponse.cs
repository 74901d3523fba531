using TELLERA.Datacenter.Legacy.RegistrationService;

namespace TELLERA.Datacenter.Services.Registration
{
    /// <summary>
    /// Outcome of a login or login status check; Capabilities is set once the login succeeded.
    /// </summary>
    public class LoginResponse
    {
        public enum LoginStatus
        {
            Unknown = 0,
            Success = 1,
            InvalidLogin = 2,
            Pending = 3
        }

        public LoginResponse(LoginResp response)
        {
            Status = (LoginStatus)response.status;
            if (IsLoggedIn)
                Capabilities = new CustomerCapabilities(response);
        }

        public LoginStatus Status { get; private set; }

        public bool IsLoggedIn
        {
            get { return Status == LoginStatus.Success; }
        }

        public CustomerCapabilities Capabilities { get; private set; }
    }
}

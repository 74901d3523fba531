using System;
using TELLERA.Datacenter.Services.Authentication;
using TELLERA.Datacenter.Services.Registration;

namespace TELLERA.UI.UserControls.WPF
{
    /// <summary>
    /// Outcome of a sign-in through the login control: on success the user's auth type, the token
    /// to sign in with from then on and the customer's capabilities.
    /// </summary>
    public class TelleraAuthenticationEventArgs : EventArgs
    {
        public enum AuthenticationResult
        {
            Success,
            Failure
        }

        public string EmailAddress { get; set; }
        public UserAuthenticationType AuthenticationType { get; set; }
        public string AuthenticationResponseToken { get; set; }
        public CustomerCapabilities Capabilities { get; set; }
        public AuthenticationResult Result { get; set; }
    }
}

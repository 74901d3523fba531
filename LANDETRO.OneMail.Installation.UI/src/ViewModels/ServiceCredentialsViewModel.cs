namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// The local account the services will run under.
    /// </summary>
    public class ServiceCredentialsViewModel : WizardPaneViewModel
    {
        private string _domain;
        public string Domain { get { return _domain; } set { Set(ref _domain, value); } }
        private string _username;
        public string Username { get { return _username; } set { Set(ref _username, value); } }
        private string _password;
        public string Password { get { return _password; } set { Set(ref _password, value); } }
        private string _validationMessage;
        public string ValidationMessage { get { return _validationMessage; } set { Set(ref _validationMessage, value); } }
        private bool _isAuthenticationFailed;
        public bool IsAuthenticationFailed { get { return _isAuthenticationFailed; } set { Set(ref _isAuthenticationFailed, value); } }
    }
}

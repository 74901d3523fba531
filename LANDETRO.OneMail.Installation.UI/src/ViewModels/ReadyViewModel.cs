namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// Summary shown before the installation starts.
    /// </summary>
    public class ReadyViewModel : WizardPaneViewModel
    {
        private string _installationPath;
        public string InstallationPath { get { return _installationPath; } set { Set(ref _installationPath, value); } }
        private string _localUser;
        public string LocalUser { get { return _localUser; } set { Set(ref _localUser, value); } }
        private string _instanceName;
        public string InstanceName { get { return _instanceName; } set { Set(ref _instanceName, value); } }
    }
}

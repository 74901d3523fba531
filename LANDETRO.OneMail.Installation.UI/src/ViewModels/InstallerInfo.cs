using LANDETRO.OneMail.Installation.UI.Helpers;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// State of the setup session, the main window's DataContext: the operation, busy flags,
    /// progress and the pane shown.
    /// </summary>
    public class InstallerInfo : WizardPaneViewModel
    {
        private OperationInProcess _installType;
        private bool _isBusy, _isInstalling, _isUninstalling, _isInstalled;
        private WizardPane _wizard;
        private string _message;
        private int _estimatedTimeLeftInSeconds, _progress, _packageProgress;

        public OperationInProcess InstallType { get { return _installType; } set { Set(ref _installType, value); } }
        public bool IsBusy { get { return _isBusy; } set { Set(ref _isBusy, value); } }
        public bool IsInstalling { get { return _isInstalling; } set { Set(ref _isInstalling, value); } }
        public bool IsUninstalling { get { return _isUninstalling; } set { Set(ref _isUninstalling, value); } }
        public bool IsInstalled { get { return _isInstalled; } set { Set(ref _isInstalled, value); } }
        public WizardPane Wizard { get { return _wizard; } set { Set(ref _wizard, value); } }
        public string Message { get { return _message; } set { Set(ref _message, value); } }
        public int EstimatedTimeLeftInSeconds { get { return _estimatedTimeLeftInSeconds; } set { Set(ref _estimatedTimeLeftInSeconds, value); } }
        public int Progress { get { return _progress; } set { Set(ref _progress, value); } }
        public int PackageProgress { get { return _packageProgress; } set { Set(ref _packageProgress, value); } }
    }
}

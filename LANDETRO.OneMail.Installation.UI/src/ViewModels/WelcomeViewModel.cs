using System;
using System.IO;

namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// Welcome pane: the licence agreement and the installation folder.
    /// </summary>
    public class WelcomeViewModel : WizardPaneViewModel
    {
        private bool _agreedToLicense;
        public bool AgreedToLicense { get { return _agreedToLicense; } set { Set(ref _agreedToLicense, value); } }
        private string _installationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"LANDETRO\OneConnect");
        public string InstallationFolder { get { return _installationFolder; } set { Set(ref _installationFolder, value); } }
    }
}

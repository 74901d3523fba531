using Microsoft.Win32;
using LANDETRO.OneMail.Installation.UI.ViewModels;

namespace LANDETRO.OneMail.Installation.UI.Helpers
{
    /// <summary>
    /// Indicates what conclusion was reached after comparing the versions of the installed product and the bundle version
    /// </summary>
    public enum UpgradingAction
    {
        /// <summary>
        /// Explicit values; 0 is the default for an unset field.
        /// </summary>
        Unknow = 0,
        CleanInstall = 1,
        Upgrade = 2,
        SameVersionInstalled = 3,
        Downgrade = 4
    }
}

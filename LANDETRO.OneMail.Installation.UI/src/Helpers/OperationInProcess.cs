using Microsoft.Win32;
using LANDETRO.OneMail.Installation.UI.ViewModels;

namespace LANDETRO.OneMail.Installation.UI.Helpers
{
    /// <summary>
    /// Indicates the operation that is currently performed by the setup
    /// </summary>
    public enum OperationInProcess
    {
        /// <summary>
        /// The operation the setup is currently carrying out.
        /// </summary>
        Installing,
        Uninstalling,
        Changing
    }
}

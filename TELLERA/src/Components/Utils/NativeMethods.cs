using System.Security.Principal;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Checks of the account the process runs under.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// True when the current user holds the local Administrators role (with UAC, only in an
        /// elevated process).
        /// </summary>
        public static bool IsUserAdmin()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}

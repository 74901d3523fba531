/*
 * Declares kernel32 entry points for WOW64 process detection and file-system redirection, and
 * reports the bitness of the running process. The private constructor means only the static
 * members are usable.
 */
using System.Runtime.InteropServices;

namespace TELLERA.Components.Utils
{
    public class SystemConfiguration
    {
        #region P/Invoke definitions

        /// <summary>
        /// SetLastError lets callers read the Win32 error code through Marshal.GetLastWin32Error
        /// after a false return.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsWow64Process(
                [In] System.IntPtr handleProcess,
                [Out, MarshalAs(UnmanagedType.Bool)] out bool isWow64Process);

        /// <summary>
        /// The token written to oldValue must be passed back to Wow64RevertWow64FsRedirection on
        /// the same thread to restore redirection.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "Wow64DisableWow64FsRedirection", SetLastError = true, CharSet = CharSet.Unicode, PreserveSig = true)]
        internal static extern bool Wow64DisableWow64FsRedirection(
                [In, Out] ref System.IntPtr oldValue);

        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
        internal static extern bool Wow64RevertWow64FsRedirection(
                [In] System.IntPtr oldValue);

        #endregion

        /// <summary>
        /// prevent this class from being created
        /// </summary>
        private SystemConfiguration()
        {
        }

        protected static bool? _is64BitOs = null;

        /// <summary>
        /// True when this process runs as 64-bit, so a 32-bit install's keys are under Wow6432Node.
        /// </summary>
        public static bool Is64BitProcess
        {
            // This reports the process, not the OS: a 32-bit process on a 64-bit OS returns false.
            get { return System.Environment.Is64BitProcess; }
        }
    }
}

using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LANDETRO.OneMail.Installation.UI.Helpers
{
    public static class ProcessExtensions
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool IsWow64Process(System.IntPtr process, [MarshalAs(UnmanagedType.Bool)] out bool wow64Process);

        /// <summary>
        /// True for a 32-bit process on 64-bit Windows.
        /// </summary>
        public static bool IsWow64(this Process process)
        {
            bool isWow64;
            return IsWow64Process(process.Handle, out isWow64) && isWow64;
        }
    }
}

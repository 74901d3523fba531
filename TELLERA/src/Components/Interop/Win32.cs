using System;
using System.Runtime.InteropServices;

namespace TELLERA.Components.Interop
{
    /// <summary>
    /// Windows API calls and constants that the UI helpers use.
    /// </summary>
    public static class Win32
    {
        public const int WM_SETREDRAW = 0x000B;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);
    }
}

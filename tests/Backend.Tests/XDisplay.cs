using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Backend.Tests
{
    /// <summary>Gives WinForms tests a display: when DISPLAY is not set, an Xvfb of the test run's own, stopped when the run ends.</summary>
    public static class XDisplay
    {
        private static readonly object s_lock = new object();

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(string name);

        public static void Ensure()
        {
            lock (s_lock)
            {
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))) return;
                int n = 90;
                while (File.Exists("/tmp/.X" + n + "-lock")) n++;
                Process xvfb = Process.Start(new ProcessStartInfo("Xvfb", ":" + n + " -nolisten tcp -terminate") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                xvfb.OutputDataReceived += (s, e) => { };
                xvfb.ErrorDataReceived += (s, e) => { };
                xvfb.BeginOutputReadLine();
                xvfb.BeginErrorReadLine();
                for (int i = 0; i < 100; i++)
                {
                    // The connection stays open: with -terminate, Xvfb ends when its last client, this process, does.
                    if (XOpenDisplay(":" + n) != IntPtr.Zero) break;
                    Thread.Sleep(100);
                }
                Environment.SetEnvironmentVariable("DISPLAY", ":" + n);
            }
        }
    }
}

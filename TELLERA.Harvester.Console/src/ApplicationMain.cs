using System;
using System.Windows.Forms;

namespace TELLERA.Harvester.Console
{
    /// <summary>
    /// The VaultBox Console's start: the start-up checks, then the main form.
    /// </summary>
    internal static class ApplicationMain
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (ApplicationInit.Run())
            {
                Application.Run(new MainForm());
            }
        }
    }
}

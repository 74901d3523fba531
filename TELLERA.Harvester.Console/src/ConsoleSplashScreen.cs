/*
 * Gives the shared splash screen this application's name and version, then lets startup code
 * replace the status text and step the progress bar. Each progress step can block the calling
 * thread for a short pause.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using TELLERA.Utils;
using TELLERA.Utils.UI;

namespace TELLERA.Harvester.Console
{
    /// <summary>
    /// The application's startup splash screen.
    /// </summary>
    public class ConsoleSplashScreen: SplashScreen
    {
        /// <summary>
        /// Milliseconds the calling thread sleeps after a progress step when a pause is requested.
        /// </summary>
        private const int IncrementProgressInterval = 200;

        public ConsoleSplashScreen()
            : base()
        {
            AppName = AppResources.ApplicationName;
            SetVersionToProduct();
        }

        public void UpdateStatus(string message)
        {
            if (message == null)
            {
                // Can't assign nothing to the status.
                throw new ArgumentNullException("message");
            }
            StartupProgressText = message;
        }

        public void IncrementProgress()
        {
            // The parameterless overload always pauses, so each call costs about 200 ms.
            IncrementProgress(true);
        }

        public void IncrementProgress(bool addPause)
        {
            StartupProgressBar.PerformStep();
            if (addPause)
            {
                Thread.Sleep(IncrementProgressInterval);
            }
        }
    }
}

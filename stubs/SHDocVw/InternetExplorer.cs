// Stand-in for SHDocVw (Internet Explorer automation): a browser window that shows a URL, opened
// through the desktop's default browser (xdg-open).
using System.Diagnostics;

namespace SHDocVw
{
    public interface IWebBrowserApp
    {
        bool Visible { get; set; }

        void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
    }

    public class InternetExplorer : IWebBrowserApp
    {
        public bool Visible { get; set; }

        /// <summary>Opens the URL in the default browser; throws when none can be started. A local file's path, which
        /// Internet Explorer takes with an anchor too, is opened as a file URL.</summary>
        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            Process.Start("xdg-open", "\"" + (URL.StartsWith("/") ? "file://" + URL : URL) + "\"").Dispose();
        }
    }
}

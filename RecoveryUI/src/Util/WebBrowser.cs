/*
 * Opens web addresses in a separately launched, visible Internet Explorer window driven through
 * COM automation, and reuses that window across calls. Navigate reports failure with false instead
 * of throwing, after retrying once on a fresh browser instance.
 */
using System;

namespace TELLERA.Recovery.UI.Util
{
    public class WebBrowser
    {
        private SHDocVw.IWebBrowserApp  m_ie;

        public WebBrowser()
        {
        }

        private void navigateInternal(string url)
        {
            // The browser is created on first navigation and kept for later calls.
            if (m_ie == null)
            {
                m_ie = new SHDocVw.InternetExplorer();
                m_ie.Visible = true;
            }

            // Navigate takes its optional arguments by reference, so null locals are passed to
            // leave them unset.
            object flags = null;
            object targetFrameName = null;
            object postData = null;
            object headers = null;
            m_ie.Navigate(url, ref flags, ref targetFrameName, ref postData, ref headers);
        }

        public bool Navigate(Uri url)
        {
            return Navigate(url.ToString());
        }

        public bool Navigate(string url)
        {
            try
            {
                navigateInternal(url);
            }
            catch (Exception)
            {
                if (m_ie != null)
                {
                    // the browser instance may be stale, so retry with a new one
                    m_ie = null;   
                    try
                    {
                        navigateInternal(url);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}

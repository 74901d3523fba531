using System;
using log4net;
using MapiWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
    /// <summary>
    /// Represents the Mail server attributes (name and version) able to perform
    /// Outlook operations.
    /// </summary>
    public class MapiMailServerAttribute : Mail.IMailServerAttribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public MapiMailServerAttribute(IMapiConnection mapicon)
        {
            // The version is always a new Version(), i.e. 0.0; the connection passed in is never
            // read, so callers comparing against a real server version must treat 0.0 as unknown.
            this.CachedServerVersion = new Version();
            // The name is fixed rather than queried, so every instance reports "Exchange".
            this.CachedServerName = "Exchange";
        }

        #region IMailServerAttribute Members

        public string ServerName
        {
            get { return this.CachedServerName; }
        }

        public Version ServerVersion
        {
            get { return this.CachedServerVersion; }
        }


        #endregion

        // Cached values
        private string CachedServerName { get; set; }
        private Version CachedServerVersion { get; set; }
    }
}

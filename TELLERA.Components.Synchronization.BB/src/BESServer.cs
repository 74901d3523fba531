/*
 * Holds the settings of one MDS Push server as a serializable property bag, with the server id and
 * listen port starting at -1 until they are set. FixDominoStyleHostIfNeeded cuts the host down to
 * the text before its first slash. IsValid requires a non-empty host and a port in the TCP range.
 * ToString builds a multi-line summary for logging.
 */
using System;

namespace TELLERA.Components.Synchronization.BB
{
    /// <summary>
    ///  This class is up for renaming to reflect the fact that it now represents an MDS Push server.
    /// </summary>
    [Serializable()]
    public class BESServer : MobileDevice.IMobileDeviceServer
    {
        private static log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(BESServer));

        private int m_serverId = -1;
        private string m_besName;
        private string m_fullyQualifiedMachineName;
        private BESDatabase.CompatVersion m_compatVersion;
        /// <summary>
        /// Starts at -1, which IsValid rejects, so a server whose port was never assigned does not
        /// pass validation.
        /// </summary>
        private int m_webServerListenPort = -1;
        private bool m_isPushServer;
        private string m_mdsHost;
        private string m_mdsVersion;

        public BESServer() { }

        public int ServerId
        {
            get { return m_serverId; }
            set { m_serverId = value; }
        }

        public string BesName
        {
            get { return m_besName; }
            set { m_besName = value; }
        }

        public string FullyQualifiedMachineName
        {
            get { return m_fullyQualifiedMachineName; }
            set { m_fullyQualifiedMachineName = value; }
        }

        public BESDatabase.CompatVersion CompatVers
        {
            get { return m_compatVersion; }
            set { m_compatVersion = value; }
        }

        /// <summary>
        ///  Listen port for public device-requests.
        /// </summary>
        public int WebServerListenPort
        {
            get { return m_webServerListenPort; }
            set { m_webServerListenPort = value; }
        }

        public bool IsPushServer
        {
            get { return m_isPushServer; }
            set { m_isPushServer = value; }
        }

        public string MdsHost
        {
            get { return m_mdsHost; }
            set { m_mdsHost = value; }
        }

        public void FixDominoStyleHostIfNeeded()
        {
            // A null host is treated as empty, so IndexOf cannot throw and no change is made.
            string host = m_mdsHost == null ? "" : m_mdsHost;
            int pos = host.IndexOf('/');
            // Only a slash at index 1 or later counts: "mds1/Acme" becomes "mds1", while "/Acme"
            // is left as it is rather than being reduced to an empty host.
            if (pos >= 1)
            {
                host = host.Substring(0, pos);
                s_logger.Info("Fixed Domino-styled push server; result is:  " + host);
                // The field is overwritten only when a cut was made, so calling this again on an
                // already fixed host does nothing.
                m_mdsHost = host;
            }
        }

        public string MdsVersion
        {
            get { return m_mdsVersion; }
            set { m_mdsVersion = value; }
        }

        /// <summary>
        ///  Typically used to ensure intelligence is in the database
        /// </summary>
        public bool IsValid()
        {
            if (Components.Utils.StringUtils.isEmptyOrNull(m_mdsHost))
            {
                s_logger.Warn("The mdsHost is empty");
                return false;
            }
            // Accepts 1 through 65535 only; the default -1, 0 and 65536 all fail.
            if (m_webServerListenPort <= 0 || m_webServerListenPort >= 65536)
            {
                s_logger.Warn("Invalid MDS listening port:  " + m_webServerListenPort);
                return false;
            }
            return true;
        }

        public override String ToString()
        {
            string ret = "";

            // Any exception while building the text, such as from GetCompatVersionStr, is logged
            // at debug level and yields an empty string instead of propagating.
            try
            {
                ret += "Compat Version: " + BESDatabase.GetCompatVersionStr(m_compatVersion) + "\n";
                ret += "MDS Version: " + m_mdsVersion + "\n";
                ret += "Server Id" + m_serverId + "\n";
                ret += "Web Server Listen Port: " + m_webServerListenPort + "\n";
                ret += "Is Push Server: " + m_isPushServer + "\n";
                // A null or empty host is shown as a placeholder so the line is never blank.
                ret += "Mds Host: " + (Components.Utils.StringUtils.isEmptyOrNull(m_mdsHost) ? "Empty or Null" : m_mdsHost) + "\n";
            }
            catch (Exception)
            {
                s_logger.Debug("Error converting BES Server to String");
                ret = "";
            }

            return ret;
        }
    }
}

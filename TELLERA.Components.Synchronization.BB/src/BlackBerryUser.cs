/*
 * Holds one BlackBerry user's record with plain get/set properties, except that MailboxSmtpAddr
 * and ResolvedMdsHost return "" in place of null. From these fields it builds the host:port string
 * and the push URL, checks the user with IsValid, and formats short and long text for logs.
 * IsValid and GetPushUrl read the backing fields directly, so a null host or address is still
 * caught there.
 */
using TELLERA.Components.Utils;
using log4net;

using System;
using System.Text;

namespace TELLERA.Components.Synchronization.BB
{
    #region BlackBerryUser

    // A friendly structure view of a Black Berry User.
    public class BlackBerryUser : MobileDevice.IMobileDeviceUser
    {
        #region Members

        /// <summary>
        /// One logger shared by every user; the validation methods write their reasons to it.
        /// </summary>
        protected static ILog s_logger = LogManager.GetLogger(typeof(BlackBerryUser));

        private BESDatabase.CompatVersion m_compatVersion;
        /// <summary>
        /// -1 marks an id that has not been set.
        /// </summary>
        private Int32 m_besUserId = -1;
        private Int32 m_associatedBesServerId = -1;
        private String m_associatedBesName = null;
        private String m_displayName = null;
        private String m_userPin = null;
        private String m_mailboxSMTPAddr = null;
        private String m_modelName = null;
        private String m_homeNetwork = null;
        private String m_platformVer = null;
        private String m_appsVer = null;
        private String m_resolvedMdsHost = null;
        /// <summary>
        /// Stays -1 until set, and then appears as -1 in the host:port string and in the push URL.
        /// </summary>
        private Int32 m_resolvedMdsPort = -1;

        #endregion

        #region Constructors

        public BlackBerryUser() 
        { 
        }

        #endregion

        #region Public Properties

        public BESDatabase.CompatVersion CompatVers
        {
            get { return m_compatVersion; }
            set { m_compatVersion = value; }
        }

        public Int32 BesUserID
        {
            get { return m_besUserId; }
            set { m_besUserId = value; }
        }

        public Int32 AssociatedBesServerId
        {
            get { return m_associatedBesServerId; }
            set { m_associatedBesServerId = value; }
        }

        public String AssociatedBesName
        {
            get { return m_associatedBesName; }
            set { m_associatedBesName = value; }
        }

        public String DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        public String UserPin
        {
            get { return m_userPin; }
            set { m_userPin = value; }
        }

        /// <summary>
        /// Returns "" for a null address so callers can concatenate it; IsValid checks the field
        /// itself.
        /// </summary>
        public String MailboxSmtpAddr
        {
            get 
            {
                if( null != m_mailboxSMTPAddr )
                    return m_mailboxSMTPAddr; 
                else 
                    return "";
            }
            set { m_mailboxSMTPAddr = value; }
        }

        public String ModelName
        {
            get { return m_modelName; }
            set { m_modelName = value; }
        }

        public String HomeNetwork
        {
            get { return m_homeNetwork; }
            set { m_homeNetwork = value; }
        }

        public String PlatformVer
        {
            get { return m_platformVer; }
            set { m_platformVer = value; }
        }

        public String AppsVer
        {
            get { return m_appsVer; }
            set { m_appsVer = value; }
        }

        /// <summary>
        /// Returns "" for a null host; GetPushUrl checks the field itself so it can still detect a
        /// missing host.
        /// </summary>
        public String ResolvedMdsHost
        {
            get 
            {
                if( null != m_resolvedMdsHost )
                    return m_resolvedMdsHost;
                else 
                    return "";
            }
            set { m_resolvedMdsHost = value; }
        }

        public Int32 ResolvedMdsPort
        {
            get { return m_resolvedMdsPort; }
            set { m_resolvedMdsPort = value; }
        }

        /// <summary>
        /// For example, host "mds1" with port 8080 gives "mds1:8080", and an unset user gives
        /// ":-1".
        /// </summary>
        public String GetResolvedMdsHostAndPort()
        {
            return ResolvedMdsHost + ":" + Convert.ToString(ResolvedMdsPort) ; 
        }

        public String GetPushUrl()
        {
            if (String.IsNullOrEmpty(m_resolvedMdsHost))
                throw new InvalidOperationException("MDS hostname not set.");

            // 80 is only the starting capacity; the builder grows for longer hosts.
            StringBuilder bld = new StringBuilder(80);
            bld.Append("http://");
            bld.Append(m_resolvedMdsHost);
            bld.Append(':');
            bld.Append(m_resolvedMdsPort);
            bld.Append('/');
            bld.Append("push?DESTINATION=");
            bld.Append(m_userPin);
            bld.Append("&PORT=");
            bld.Append(BESSyncProvider.DEVICE_PUSH_LISTENING_PORT);
            bld.Append("&REQUESTURI=localhost");
            return bld.ToString();
        }

        #endregion

        #region Operations

        /// <summary>
        /// The PIN is checked first and the address second; the first failure is logged and returns
        /// false.
        /// </summary>
        public bool IsValid()
        {
            if (!IsValidPin(m_userPin))
            {
                s_logger.Warn("Invalid PIN: " + ((m_userPin != null && m_userPin.Length > 0) ? m_userPin : "NULL or EMPTY Pin"));
                return(false);
            }
            else if (StringUtils.isEmptyOrNull(m_mailboxSMTPAddr))
            {
                s_logger.Warn("The mailboxSMTPAddr name associated with " + m_userPin + "is empty");
                return(false);
            }
            return(true);
        }

        /// <summary>
        /// Accepts exactly eight characters, each 0-9 or uppercase A-F. For example, "2A3B4C5D"
        /// passes, "2a3b4c5d" fails at 'a', and "2A3B4C5" fails on length.
        /// </summary>
        private static bool IsValidPin(string pin)
        {
            if (StringUtils.isEmptyOrNull(pin))
            {
                s_logger.Warn("Invalid PIN. Pin is NULL or Empty");
                return(false);
            }
            
            if (pin.Length != 8)
            {
                s_logger.Warn("Invalid PIN Length: " + ((pin.Length > 0) ? pin : " Empty Pin"));
                return(false);
            }

            foreach (char c in pin)
            {
                if (!(c >= '0' && c <= '9') && !(c >= 'A' && c <= 'F'))
                {
                    s_logger.Warn("Invalid PIN. Non Alphanumeric character found: " + pin);
                    return(false);
                }
            }

            return (true);
        }

        /// <summary>
        /// Formats as "display name" &lt;address&gt; pin. A missing address or PIN becomes
        /// blank-email or blank-pin, and a missing display name leaves empty quotes, so an empty
        /// user gives "" &lt;blank-email&gt; blank-pin.
        /// </summary>
        public String BasicInfo()
        {
            StringBuilder info = new StringBuilder(40);
            
            info.Append('\"');
            if (!string.IsNullOrEmpty(m_displayName))
                info.Append(m_displayName);
            info.Append("\" <");
            if (!string.IsNullOrEmpty(m_mailboxSMTPAddr))
                info.Append(m_mailboxSMTPAddr);
            else
                info.Append("blank-email");
            info.Append("> ");
            if (!string.IsNullOrEmpty(m_userPin))
                info.Append(m_userPin);
            else
                info.Append("blank-pin");

            return info.ToString();
        }

        /// <summary>
        /// One field per line, with null or empty strings shown as "Empty or Null"; model, network,
        /// platform and MDS fields are left out. If building the text throws, a debug line is
        /// logged and "" is returned.
        /// </summary>
        public override String ToString()
        {
            String s = ""; 
            try
            {
                s += "Compat Version: " + BESDatabase.GetCompatVersionStr(m_compatVersion) + "\n";
                s += "UserId: " + m_besUserId + "\n";
                s += "Associated Bes Server: " + m_associatedBesServerId + "\n";
                s += "Associated Bes Name: " + (StringUtils.isEmptyOrNull(m_associatedBesName) ? "Empty or Null" : m_associatedBesName) + "\n";
                s += "DisplayName: " + (StringUtils.isEmptyOrNull(m_displayName) ? "Empty or Null" : m_displayName) + "\n";
                s += "User Pin: " + (StringUtils.isEmptyOrNull(m_userPin) ? "Empty or Null" : m_userPin) + "\n";
                s += "SMTP Addr: " + (StringUtils.isEmptyOrNull(m_mailboxSMTPAddr) ? "Empty or Null" : m_mailboxSMTPAddr) + "\n";
                s += "AppsVer: " + (StringUtils.isEmptyOrNull(m_appsVer) ? "Empty or Null" : m_appsVer) + "\n";
            }
            catch (Exception)
            {
                s_logger.Debug("Error converting BlackBerry User to String");
                s = "";
            }
            return s;
        }

        #endregion
    }

    #endregion
}

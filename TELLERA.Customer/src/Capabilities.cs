/*
 * Provides the static helpers behind a command-line setup tool. They read the machine identity
 * from the TCP/IP registry settings, check user credentials against the domain and the local
 * machine, and start or stop named Windows services. They also edit the IIS SMTP metabase,
 * download and unpack brand archives, and register or unregister components with a back-end
 * registration web service. ExecuteCommand dispatches on its first argument to one of these
 * helpers. The installer subkey under HKLM is shared state: several helpers write an "Error" value
 * there for the calling installer to read, a single space when nothing failed. Registration keys
 * pass from the registration calls to the matching unregister calls, either directly or through
 * the registry, configuration or local registration stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

using log4net;

using Microsoft.Win32;

using TELLERA.Components;
using TELLERA.Components.ActiveDirectory;
using TELLERA.Components.Config;
using TELLERA.Components.IO;
using TELLERA.Components.Registration;
using TELLERA.Components.Replication;
using TELLERA.Components.Utils;
using TELLERA.Datacenter;
using TELLERA.Datacenter.Legacy.RegistrationService;
using TELLERA.Datacenter.Services.Registration;
using TELLERA.Powershell;
using TELLERA.Utils;

namespace TELLERA.Customer
{
    public class Capabilities
    {
        /// <summary>
        /// TCP/IP parameters key read by FriendlyName and FQDN; the values Hostname, NV Hostname,
        /// Domain and NV Domain are read from it in that order of preference.
        /// </summary>
        public const string REG_TCP_PATH = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
        public const string OUTLOOK_MAPI_DETECTED = "outlook";
        public const string EXCHANGE_MAPI_DETECTED = "exchange";
        /// <summary>
        /// Built once from the brand company and product names, so every method that reports an
        /// "Error" value writes to the same per-brand key. It is opened with CreateSubKey, so it is
        /// created if absent.
        /// </summary>
        public static readonly string INSTALL_SUBKEY = String.Format(@"SOFTWARE\{0}\{1}\Install", TELLERA.Components.Utils.Brander.GetBrandCompanyName(), TELLERA.Components.Utils.Brander.GetBrandProductName());
        /// <summary>
        /// Import Manager configuration key; UnRegisterImportService reads the stored registration
        /// key from it and treats a missing key as nothing registered.
        /// </summary>
        public static readonly string IMPORTSERVICE_SUBKEY = String.Format(@"SOFTWARE\{0}\Import Manager\Config", TELLERA.Components.Utils.Brander.GetBrandCompanyName());
        public static readonly string MAPI_SUBKEY = @"SOFTWARE\Clients\Mail";
        /// <summary>
        /// Service names here and in the arrays below are lowercase because GetServiceList
        /// lowercases installed names and the start and stop loops compare with a case-sensitive
        /// Contains.
        /// </summary>
        public static String[] telleraServiceNames = { "emscontroller", "syncmgrsvc", "emscontroller", "emsauthmanager" };
        public static String[] transferServices = { "srtransfersvc", "m1vbmon" };
        public static String[] storeDriverServices = { "iisadmin", "smtpsvc", "nntpsvc", "w3svc" };
        public static String[] harvesterServices = { "m1harvester" };
        public static String[] manualImportServices = { "mail attender enterprise service", "dalronex import service" };
        /// <summary>
        /// Status value that the registration service returns on success; GetCustomerCapabilities
        /// and GetBrandingInfo throw on anything else, and GetCapabilityErrorString maps it to a
        /// single space.
        /// </summary>
        public const int STATUS_OK = 1;
        /// <summary>
        /// Status that RegisterVBBase treats as "the server cannot re-register by key", which
        /// triggers the retry without a key.
        /// </summary>
        public const int STATUS_NON_EXISTENT_KEY = 7;

        /// <summary>
        /// Bit flags sent to the service as an Int32. Some bits mark a component as present and
        /// others, the NOT ones, mark it as absent. So UNKNOWN (0) means an importer is absent,
        /// folder sync is absent, and a store driver, harvester and transfer service are present.
        /// </summary>
        [Flags]
        public enum AppAttributes
        {
            UNKNOWN = 0x0,
            IMPORTER = 0x001,
            NOTHasStoreDriver = 0x002,
            NOTHasHarvester = 0x004,
            FOLDERSYNC = 0x008,
            NOTHasTransferService = 0x0010
        }
        /// <summary>
        /// The logger is looked up by type name string, so the name must match this class's full
        /// name for log configuration keyed on it to apply.
        /// </summary>
        protected static readonly ILog m_logger = LogManager.GetLogger(Type.GetType("TELLERA.Customer.Capabilities"));

        /// <summary>
        /// Per-process caches for FriendlyName and FQDN. They are filled on first successful read
        /// and never refreshed, so registry changes made later in the process are not seen.
        /// </summary>
        private static string _MachineFriendlyName = null;
        private static string _MachineFQDN = null;

        /// <summary>
        /// Gets the machine's 'friendly name', this is the same as the machine's hostname for non-active directory joined machines.
        /// </summary>
        public static string FriendlyName
        {
            get
            {
                // An empty cached value counts as unset, so the registry is read again on each
                // call until a non-empty name is found.
                if (!String.IsNullOrEmpty(_MachineFriendlyName))
                {
                    return _MachineFriendlyName;
                }

                // Hostname is preferred, then NV Hostname, then the NetBIOS name from
                // Environment.MachineName. A key that cannot be opened leaves tcpParameters null,
                // and the GetValue call then throws.
                RegistryKey tcpParameters = Registry.LocalMachine.OpenSubKey(REG_TCP_PATH);
                if (!String.IsNullOrEmpty((String)tcpParameters.GetValue("Hostname")))
                {
                    _MachineFriendlyName = (String)tcpParameters.GetValue("Hostname");
                    m_logger.Debug(String.Format("Found machine name ({0}) at {1}\\Hostname", _MachineFriendlyName, REG_TCP_PATH));
                }
                else
                {
                    m_logger.Debug(String.Format("Couldn't find machine name at {0}\\Hostname", REG_TCP_PATH));
                    if (!String.IsNullOrEmpty((String)tcpParameters.GetValue("NV Hostname")))
                    {
                        _MachineFriendlyName = (String)tcpParameters.GetValue("NV Hostname");
                        m_logger.Debug(String.Format("Found machine name ({0}) at {1}\\NV Hostname", _MachineFriendlyName, REG_TCP_PATH));
                    }
                    else
                    {
                        _MachineFriendlyName = Environment.MachineName;
                        m_logger.Debug(String.Format("Fell back to using NETBIOS name for  machine hostname {0}", _MachineFriendlyName));
                    }
                }

                if (_MachineFriendlyName == null)
                {
                    throw new Exception("Unable to locate suitable machine name.");
                }

                // The name is lowercased before caching. For example, a Hostname value of "SRV01"
                // is returned and stored as "srv01".
                _MachineFriendlyName = _MachineFriendlyName.ToLower();
                return _MachineFriendlyName;
            }
        }


        /// <summary>
        /// Gets the fully qualified machine name.
        /// </summary>
        public static string FQDN
        {
            get
            {
                // The cache holds the complete host.domain string built below, so a cached value
                // is returned without combining again.
                if (!String.IsNullOrEmpty(_MachineFQDN))
                {
                    return _MachineFQDN;
                }
                RegistryKey tcpParameters = Registry.LocalMachine.OpenSubKey(REG_TCP_PATH);
                if (!String.IsNullOrEmpty((String)tcpParameters.GetValue("Domain")))
                {
                    _MachineFQDN = (String)tcpParameters.GetValue("Domain");
                    m_logger.Debug(String.Format("Found domain name ({0}) at {1}", _MachineFriendlyName, @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Domain"));
                }
                else
                {
                    m_logger.Debug(String.Format("Couldn't find machine name at {0}\\Hostname", REG_TCP_PATH));
                    if (!String.IsNullOrEmpty((String)tcpParameters.GetValue("NV Domain")))
                    {
                        _MachineFQDN = (String)tcpParameters.GetValue("NV Domain");
                        m_logger.Debug(String.Format("Found domain name ({0}) at {1}\\NV Domain", _MachineFriendlyName, REG_TCP_PATH));
                    }
                    else
                    {
                        // If neither domain value is set, the domain of the current user is used.
                        // For a local account this is typically the machine name rather than a DNS
                        // domain.
                        _MachineFQDN = Environment.UserDomainName;
                        m_logger.Debug(String.Format("Fell back to using NETBIOS domain name for machine domain ({0}) at {1}\\NV Hostname", _MachineFriendlyName, REG_TCP_PATH));
                    }
                }
                if (_MachineFQDN == null)
                    throw new Exception("Unable to locate suitable machine domain.");
                // Combines the lowercase friendly name with the domain, then lowercases the
                // result. For example, host "SRV01" with Domain "Corp.Example" yields
                // "srv01.corp.example". Calling FriendlyName here may fill that cache as well.
                _MachineFQDN = (FriendlyName + "." + _MachineFQDN).ToLower();
                return _MachineFQDN;
            }

        }

        /// <summary>
        /// Returns the version of the Email Message Stream binaries.
        /// </summary>
        /// <returns>String representation of version, example: 5.0.2080.0</returns>
        public static string Version
        {
            get
            {
                // Comes from the build-time version stamp; GetBrandingInfo and RegisterVBBase send
                // the same value to the registration service.
                return VersionStamp.thisVersion;
            }
        }

        /// <summary>
        /// Authenticates the username and password passed in against the Machine and Domain
        /// </summary>
        /// <param name="Username">The name of the user to authenticate</param>
        /// <param name="Domain">The domain of the user that  is being authenticate.  Pass Machine name if the username passed in is a local account</param>
        /// <param name="Password">Password of the account being authenticated</param>
        /// <returns>true if the user's login succeeded, false if it failed</returns>
        public static bool AuthenticateUser(String Username, String Domain, String Password)
        {
            // The domain check runs first and short-circuits; only when it fails is the same
            // triple tried against the local account database. Domain is used as the machine name
            // in the second attempt.
            bool returnValue = false;
            returnValue = AuthenticateUserAgainstDomain(Username, Domain, Password);
            if (returnValue == true)
            {
                return returnValue;
            }
            returnValue = AuthenticateUserAgainstMachine(Username, Domain, Password);

            return returnValue;
        }

        /// <summary>
        /// Authenticates the username and password passed in against the Domain user database
        /// </summary>
        /// <param name="Username">Name of the user to authenticate</param>
        /// <param name="Password">Password of the account being authenticated</param>
        /// <returns>true if the user's login succeeded, false if it failed</returns>
        public static bool AuthenticateUserAgainstDomain(String Username, String Domain, String Password)
        {
            try
            {
                // Success means a directory context opened with the supplied credentials could
                // find an account with that SAM name; ValidateCredentials is not called here. Any
                // exception while binding or searching is logged and gives false.
                PrincipalContext ctx = new PrincipalContext(ContextType.Domain, Domain, Username, Password);
                return (UserPrincipal.FindByIdentity(ctx, IdentityType.SamAccountName, Username) != null);
            }
            catch (Exception e)
            {
                m_logger.Error("Unable to validate domain account name", e);
            }
            return false;
        }

        /// <summary>
        /// Authenticates the username and password passed in against the Machines user database
        /// </summary>
        /// <param name="Username">Name of the user to authenticate</param>
        /// <param name="Password">Password of the account being authenticated</param>
        /// <returns>true if the user's login succeeded, false if it failed</returns>
        public static bool AuthenticateUserAgainstMachine(String Username, String Domain, String Password)
        {
            try
            {
                PrincipalContext ctx = new PrincipalContext(ContextType.Machine, Domain, Username, Password);
                // Both conditions must hold: the account must exist on the machine and
                // ValidateCredentials must accept the password. A failure in either, or any
                // exception, gives false.
                return (UserPrincipal.FindByIdentity(ctx, IdentityType.SamAccountName, Username) != null && ctx.ValidateCredentials(Username, Password));
            }
            catch (Exception e)
            {
                m_logger.Error("Unable to validate machine account name", e);
            }
            return false;
        }

        /// <summary>
        /// Checks if the IIS stystem is installed and required
        /// </summary>
        public static void CheckForIIS()
        {
            RegistryKey localRegistry = Registry.LocalMachine;
            RegistryKey newKey = null;
            string errorString = " ";
            try
            {
                // The installer key is created before the checks so that the finally block can
                // always record a result there.
                newKey = localRegistry.CreateSubKey(INSTALL_SUBKEY);
                ArrayList _serviceList = GetServiceList();
                if (!_serviceList.Contains("iisadmin"))
                {
                    errorString = "The iisadmin service is not installed.";
                    // Returning inside the try still runs the finally block, so the
                    // missing-service message is written as the Error value. When both services
                    // exist, the value stays a single space.
                    return;
                }
                if (!_serviceList.Contains("smtpsvc"))
                {
                    errorString = "The smtpsvc service is not installed.";
                    return;
                }

                // When all passes, error string remains Blank
            }
            catch (Exception ex)
            {
                errorString = "Error occurred : " + ex.Message;
            }
            finally
            {
                // The Error value is written only if the key was opened; if CreateSubKey itself
                // threw, nothing is recorded and the exception message is lost.
                if (newKey != null)
                {
                    newKey.SetValue("Error", errorString);
                    newKey.Close();
                    newKey = null;
                }
            }
        }


        /// <summary>
        /// Configures the IIS SMTP service in the metabase file.
        /// </summary>
        /// <param name="MetabaseFilename">The metabase file that will be modified.</param>
        /// <param name="MetabaseSchemaFilename">The xml schema file for the metabase file.</param>
        /// <param name="ZonePrefix">The zone prefix (used to generate the domain names for the smart host)</param>
        /// <returns>none</returns>
        public static void ConfigureIIS(string MetabaseFilename, string MetabaseSchemaFilename, string ZonePrefix)
        {

            string Error;

            XmlNamespaceManager ns = new XmlNamespaceManager(new NameTable());
            // Metabase elements live in this namespace, so every XPath below uses the iis prefix
            // bound here.
            ns.AddNamespace("iis", "urn:microsoft-catalog:XML_Metabase_V64_0");

            //open the file
            XmlDocument d = new XmlDocument();
            // With no resolver, the document loads without fetching any external DTDs or entities
            // it references.
            d.XmlResolver = null;
            d.Load(MetabaseFilename);

            XmlElement docroot = d.DocumentElement;

            // The change table maps attribute names to new values; originalValues collects each
            // attribute's previous value as it is replaced.
            Dictionary<string, string> originalValues = new Dictionary<string, string>();
            Dictionary<string, string> changes = new Dictionary<string, string>();

            //setup changes
            changes.Add("MaxMessageSize", "0");
            changes.Add("MaxSessionSize", "0");
            changes.Add("MaxBatchedMessages", "0");
            changes.Add("MaxRecipients", "0");
            changes.Add("HopCount", "100");
            changes.Add("SmartHost", "[127.0.0.99]");
            changes.Add("SmtpLocalDelayExpireMinutes", "14398560");
            changes.Add("SmtpLocalNDRExpireMinutes", "14398560");
            changes.Add("SmtpRemoteDelayExpireMinutes", "14398560");
            changes.Add("SmtpRemoteNDRExpireMinutes", "1");


            // All SMTP settings are applied to the first virtual SMTP server node. Without it the
            // method logs and throws before any change is made or saved.
            XmlElement e = (XmlElement)docroot.SelectSingleNode("iis:MBProperty/iis:IIsSmtpServer[@Location='/LM/SmtpSvc/1']", ns);
            if (e == null)
            {
                Error = "Unable to find the /LM/SmtpSvc/1 node in the IIS metabase";
                m_logger.Error(Error);
                throw new Exception(Error);
            }
            //Perform the changes
            foreach (KeyValuePair<String, String> pair in changes)
            {
                // Each attribute in the change table must already exist on the node; a missing one
                // yields null here and throws. The file is saved only at the end, so an exception
                // leaves it on disk unchanged.
                originalValues.Add(pair.Key, e.Attributes[pair.Key].Value);
                e.Attributes[pair.Key].Value = pair.Value;
            }

            //Drop directory is no longer valid (for IIS 7 at least)
            if (e.Attributes["DropDirectory"] != null)
            {
                // The DropDirectory attribute is removed entirely rather than blanked, and its old
                // value is noted like the others.
                originalValues.Add("DropDirectory", e.Attributes["DropDirectory"].Value);
                e.Attributes.Remove(e.Attributes["DropDirectory"]);
            }

            // Configure DNS routes (IIS 7 and above)
            List<string> smtpProvDomainNames = new List<string>();
            // Builds five relay domain names from the prefix. For example, ZonePrefix "zone" gives
            // zone1.relay.example through zone5.relay.example.
            for (int i = 1; i <= 5; i++)
            {
                smtpProvDomainNames.Add(String.Format("{0}{1}.relay.example", ZonePrefix, i));
            }

            // Each relay domain gets an IIsSmtpDomain node at /LM/SmtpSvc/1/Domain/<name>;
            // existing nodes are reused, so running the method twice does not duplicate them.
            foreach (string domainName in smtpProvDomainNames)
            {
                String smtpProvisioningLocation = String.Format("/LM/SmtpSvc/1/Domain/{0}", domainName);
                String xpath = String.Format("iis:MBProperty/iis:IIsSmtpDomain[@Location='{0}']", smtpProvisioningLocation);
                XmlElement domainNode = (XmlElement)docroot.SelectSingleNode(xpath, ns);
                if (domainNode == null)
                {
                    // New domain nodes are created in the document root's namespace and appended
                    // as siblings of the SMTP server node, next to where the XPath above looks for
                    // them.
                    domainNode = d.CreateElement("IIsSmtpDomain", docroot.NamespaceURI);
                    e.ParentNode.AppendChild(domainNode);
                    XmlAttribute newAttribute = d.CreateAttribute("Location");
                    domainNode.Attributes.Append(newAttribute);
                    newAttribute.Value = smtpProvisioningLocation;
                }
                // RouteAction is added if absent and always set to 16, so existing domain nodes
                // are overwritten as well.
                XmlAttribute routeAction = domainNode.Attributes["RouteAction"];
                if (routeAction == null)
                {
                    routeAction = d.CreateAttribute("RouteAction");
                    domainNode.Attributes.Append(routeAction);
                }
                routeAction.Value = "16";
            }

            // The whole document is written back over the input file; no copy of the previous file
            // is kept by this method.
            d.Save(MetabaseFilename);

            return;
        }

        /// <summary>
        /// Executes an external application and waits for the application to exit
        /// </summary>
        /// <param name="ExecutableName">Path to the EXE to run</param>
        /// <param name="Args">Arguments to the executable</param>
        /// <param name="WindowStyle">WindowSize to run under</param>
        /// <returns>true if the process exited with code 0, otherwise false</returns>
        public static bool ExecuteApplication(String ExecutableName, String Args, System.Diagnostics.ProcessWindowStyle WindowStyle)
        {
            // Forwards with 10000 as the Timeout argument.
            return ExecuteApplication(ExecutableName, Args, WindowStyle, 10000);
        }

        /// <summary>
        /// Executes an external application and waits for the application to exit
        /// </summary>
        /// <param name="ExecutableName">Path to the EXE to run</param>
        /// <param name="Args">Arguments to the executable</param>
        /// <param name="WindowStyle">WindowSize to run under</param>
        /// <returns>true if the process exited with code 0, otherwise false</returns>
        public static bool ExecuteApplication(String ExecutableName, String Args, System.Diagnostics.ProcessWindowStyle WindowStyle, Int32 Timeout)
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ExecutableName, Args);
            process.StartInfo = startInfo;
            startInfo.WindowStyle = WindowStyle;

            m_logger.Debug(string.Format("Attempting to start application '{0}' with arguments '{1}'", ExecutableName, Args));
            try
            {
                // A false result from Start, which can mean an existing process was reused, is
                // turned into an exception. It is then caught below and reported as false.
                if(!process.Start())
                {
                    throw new Exception("Unable to launch application");
                }
                // Polls every half second until the process exits; the loop has no upper bound on
                // waiting time.
                while(!process.HasExited)
                {
                    System.Threading.Thread.Sleep(500);
                }
                // Only exit code 0 counts as success; any other code is logged and the method
                // falls through to return false.
                if (process.ExitCode == 0)
                {
                    m_logger.Debug("Successfully launched application");
                    return true;
                }
                else
                {
                    m_logger.Error("Couldn't successfully launch application.");

                }
            }
            catch (Exception ex)
            {
                m_logger.Error("Exception while attempting to launch application.", ex);
            }
            return false;
        }

        public static Dictionary<string, string> GetBrandingInfo(string destinationDirectory, string telleraRootUserName, string telleraRootPassword, Uri webservicesUrl)
        {
            // The default archive name is branding.zip, the same one the five-argument overload
            // uses when passed null or empty.
            return GetBrandingInfo(destinationDirectory, telleraRootUserName, telleraRootPassword, webservicesUrl, "branding.zip");
        }
        public static TELLERA.Datacenter.Services.Registration.CustomerCapabilities GetCustomerCapabilities(String telleraRootUserName, String telleraRootPassword, Uri webservicesUrl)
        {
            m_logger.Debug("GetCustomerCapabilities: Entering");
            TELLERA.Datacenter.Services.Registration.CustomerCapabilities caps;
            using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
            {
                // Any status other than STATUS_OK is logged and turned into an exception carrying
                // the mapped message from GetCapabilityErrorString.
                caps = serviceManager.Registration.getCustomerCapabilitiesByLogin(telleraRootUserName, telleraRootPassword);
                if (caps.Status != STATUS_OK)
                {
                    m_logger.Error(string.Format("Unable to retrieve customer capabilities, status {0}.", caps.Status));
                    throw new Exception(GetCapabilityErrorString(caps.Status.Value));
                }
            }
            m_logger.Debug("GetCustomerCapabilities: Exiting");
            return caps;
        }


        public static Dictionary<string, string> GetBrandingInfo(string destinationDirectory, string telleraRootUserName, string telleraRootPassword, Uri webservicesUrl, string brandFilename)
        {
            string brand = null;
            BrandingInfo branding = null;
            try
            {
                Dictionary<string, string> branded = new Dictionary<string, string>();
                // The directory and file name are joined by plain concatenation, so
                // destinationDirectory must end with a separator. For example, "C:\\brand\\" plus
                // "branding.zip" gives "C:\\brand\\branding.zip".
                if (string.IsNullOrEmpty(brandFilename))
                {
                    brand = destinationDirectory + "branding.zip";
                }
                else
                {
                    brand = destinationDirectory + brandFilename;
                }

                // The service is asked for branding for the current binary version; the manager is
                // disposed before the status is checked.
                using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
                {
                    branding = serviceManager.Registration.getBrandingInfo3(telleraRootUserName, telleraRootPassword, VersionStamp.thisVersion);
                }

                if (branding.status != STATUS_OK)
                {
                    throw new Exception(GetCapabilityErrorString(branding.status));
                }

                // A download happens only when the service supplies a base URL. The file's name is
                // appended to it with a slash, so the server must hold the archive under that same
                // name.
                if (branding.downloadURL != null)
                {
                    string file = branding.downloadURL + "/" + Path.GetFileName(brand);
                    Console.WriteLine(file);
                    DownloadFileFromWeb(file, brand);
                }

                // Returns brand specific info

                branded["brandedAbbrvAppName"] = branding.abbrvAppName.Trim();
                // The four returned entries are trimmed; a null field in the response throws here
                // and is handled by the catch below.
                branded["brandedFullAppName"] = branding.fullAppName.Trim();
                branded["brandName"] = branding.brandName.Trim();
                branded["brandedInstallDir"] = branding.installDir.Trim();

                return branded;
            }
            catch (System.Exception ex)
            {
                // On any failure, the local archive path is deleted if it was computed. This also
                // covers failures after a successful download, so no partial or stale archive is
                // left behind.
                if (brand != null)
                {
                    File.Delete(brand);
                }
                // Every failure, including a bad status or a missing field, surfaces as this
                // generic exception, with the real cause kept as the inner exception.
                throw new Exception("Unable to connect to back end to back end.", ex);
            }
        }

        private static void DownloadFileFromWeb(string url, String destFileName)
        {
            HttpWebRequest req = null;
            HttpWebResponse res = null;
            Stream resStream = null;
            FileStream fs = null;
            try
            {
                // GetResponse throws WebException for most error statuses, which is rethrown
                // unchanged.
                req = (HttpWebRequest)WebRequest.Create(url);
                res = (HttpWebResponse)req.GetResponse();

                // For any other non-OK status that does not throw, nothing is written and no error
                // is raised.
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    resStream = res.GetResponseStream();
                    // FileMode.Create truncates an existing file at the destination.
                    // FileShare.Read lets other readers open it while it is being written.
                    fs = File.Open(destFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                    StreamCopier copier = new StreamCopier();
                    // A zero result from the copier is treated as failure, so an empty response
                    // body raises an error instead of leaving an empty archive.
                    if (copier.Copy(resStream, fs) == 0)
                    {
                        throw new Exception("Unable to copy branding.dll to" + Path.GetFullPath(destFileName));
                    }
                }
            }
            catch (WebException ex)
            {
                throw;
            }
            finally
            {
                if (fs != null)
                {
                    // The file and response are closed in finally so that handles are released on
                    // both success and failure.
                    fs.Close();
                }
                if (res != null)
                {
                    res.Close();
                }
            }
        }
        /*
		 * Get LegacyExchangeDN based on the server netbios name
		 */
        public static string GetLegacyExchangeDn(string serverNetbiosName)
        {
            return GeneralADHelper.GetLegacyExchangeDN(serverNetbiosName);
        }

        /// <summary>
        /// Gets an installed MAPI CDO version.
        /// </summary>
        public static Version GetInstalledExchangeMapiVersion()
        {
            // There are two possible versions that we could be looking in order to deal with new (1.2.1) vs. old (1.2.0.1) MAPI MSI
            // packages, the maintenance of these GUIDs can only be handled in source control, as new/different packages are created.
            Guid[] upgradeCodes = { new Guid("{9D7A2542-0671-48E6-A5A1-8BFFA00D0634}") /*CDO 1.2.0.1 */, new Guid("{C40FBB30-86D3-4D2D-A06B-3F9B2B37950F}") /* CDO 1.2.1 */};
            // Installed products are found through the Windows Installer data under
            // HKCR\Installer. Without that key, null means "not installed".
            RegistryKey installerRoot = Registry.ClassesRoot.OpenSubKey("Installer");
            if (installerRoot == null)
            {
                m_logger.Error("Could not open HKCR\\Installer registry key");
                return null;
            }

            // Upgrade codes are tried in array order, and the first product with a readable
            // numeric Version wins, so the earlier entry takes priority when both are installed.
            foreach (Guid upgradeCode in upgradeCodes)
            {
                // Installer subkeys are named by the packed GUID form produced by
                // GuidToStructRepresentation, uppercased, not by the usual hyphenated GUID text.
                string upgradeCodeValue = GuidToStructRepresentation(upgradeCode).ToUpper();
                m_logger.Debug(string.Format("Searching for MAPI CDO with upgrade code {0}", upgradeCode.ToString("D").ToUpper()));
                m_logger.Debug(string.Format("Upgrade code {0} is {1} when converted to c++ struct overlay.", upgradeCode.ToString("D").ToUpper(), upgradeCodeValue));
                RegistryKey product = installerRoot.OpenSubKey(@"UpgradeCodes\" + upgradeCodeValue);
                if (product == null)
                {
                    m_logger.Debug(string.Format("Could not open HKCR\\Installer\\UpgradeCodes\\{0}.", upgradeCodeValue));
                    continue;
                }

                // Each value name under an upgrade-code key is a packed product code, which is
                // then looked up under Products.
                foreach(string productName in product.GetValueNames())
                {
                    if (String.IsNullOrEmpty(productName) || productName == "(Default")
                    {
                        continue;
                    }

                    RegistryKey versionCarrier = installerRoot.OpenSubKey(@"Products\" + productName);
                    if (versionCarrier == null)
                    {
                        m_logger.Debug(string.Format("Could not open HKCR\\Installer\\Products\\{0}.", productName));
                        continue;
                    }
                    object version = versionCarrier.GetValue("Version");
                    if (version == null)
                    {
                        m_logger.Debug(string.Format("HKCR\\Installer\\Products\\{0} did not contain a value named \"Version\".", versionCarrier.Name));
                        continue;
                    }
                    m_logger.Debug(string.Format("Found a MAPI CDO Version, \"{0}\"", Convert.ToString(version)));
                    // Only a DWORD version is decoded; a string or binary value is logged and the
                    // next product is tried.
                    if (!(version is int))
                    {
                        m_logger.Debug(string.Format("HKCR\\Installer\\Products\\{0}\\Version was not a numeric value, as expected, found {1} instead.", versionCarrier.Name, version.GetType().Name));
                        continue;
                    }
                    int hexVersion = (int)version;
                    try
                    {
                        // The packed version uses the top byte for major, the next byte for minor
                        // and the low 16 bits for build. For example, 0x01020003 decodes to
                        // 1.2.3.0. An arithmetic shift makes major negative when the top bit is
                        // set, the Version constructor then throws, and the catch logs it and
                        // moves to the next product.
                        int majorVersion = (hexVersion >> 24);
                        int minorVersion = (hexVersion >> 16) & 0xFF;
                        int build = (hexVersion & 0xFFFF);
                        int revision = 0;

                        return new Version(majorVersion, minorVersion, build, revision);
                    }
                    catch (Exception ex)
                    {
                        m_logger.Error("Unable to parse MAPI version value.", ex);
                    }
                }
            }


            // Null is returned both when nothing is installed and when installed entries could not
            // be decoded.
            m_logger.Debug("Iterated through all known MAPI CDO upgrade codes, and didn't find an installed version.");
            return null;

        }

        /// <summary>
        /// Gets the replication scope key from a controller.
        /// </summary>
        public static string GetReplicationScopeKey(string address, int port)
        {
            
            ValderaWSProxy.BasicHttpBinding_IQueryVALDERA valderaProxy = new ValderaWSProxy.BasicHttpBinding_IQueryVALDERA();
            valderaProxy.Url = string.Format("http://{0}:{1}/valdera", address, port);
            // The timeout is set in milliseconds, so 30 seconds becomes 30000.
            valderaProxy.Timeout = (int)new TimeSpan(0, 0, 30).TotalMilliseconds;
            string scopeKey;
            try
            {
                scopeKey = valderaProxy.GetReplicationScopeKey();
            }
            catch (Exception e)
            {
                // Every failure of the call, whatever its type, becomes a WebException that names
                // the URL, with the original as the inner exception.
                throw new WebException(String.Format("Unable to contact controller service at {0}", valderaProxy.Url), e);
            }
            return scopeKey;
        }

        public static string GuidToStructRepresentation(Guid toConvert)
        {
            // The "n" format gives 32 hex digits with no hyphens or braces, which the fixed
            // offsets below rely on.
            string guidValue = toConvert.ToString("n");
            StringBuilder valueBuilder = new StringBuilder(32);

            m_logger.Debug(string.Format("guidValue={0}", guidValue));
            int index = 0;
            int count = 8;
            // The first three groups (8, 4 and 4 digits) are each reversed character by character.
            // For example, with "n" text 0123456789abcdef0123456789abcdef, the groups 01234567,
            // 89ab and cdef become 76543210, ba98 and fedc.
            valueBuilder.Append(new string(guidValue.Substring(index, count).Reverse().ToArray()));
            index += count;
            count = 4;
            valueBuilder.Append(new string(guidValue.Substring(index, count).Reverse().ToArray()));
            index += count;
            count = 4;
            valueBuilder.Append(new string(guidValue.Substring(index, count).Reverse().ToArray()));
            index += count;
            // last 16 are simply paired.
            count = 4;
            // The remaining 16 digits are handled as byte pairs with the two characters swapped;
            // continuing the example, 0123 becomes 1032.
            while (count > 0)
            {
                valueBuilder.Append(guidValue[index + 1]);
                valueBuilder.Append(guidValue[index]);
                index += 2;
                count -= 2;
            }
            // The last 12 digits use the same pair swap, so the full example result is
            // 76543210ba98fedc1032547698badcfe.
            count = 12;
            while(count > 0)
            {
                valueBuilder.Append( guidValue[index + 1] );
                valueBuilder.Append( guidValue[index] );
                index += 2;
                count -= 2;
            }
            return valueBuilder.ToString();
        }

        /// <summary>
        /// Extracts the contents of the file to the destination directory
        /// </summary>
        /// <param name="brandZipFileName">The filename to be extracted</param>
        /// <param name="destinationDirectory">Destination directory</param>
        /// <param name="brandType">The brand type, TELLERA when empty</param>
        public static void InstallBrand(String brandZipFileName, String destinationDirectory, String brandType)
        {
            // Each brand has its own list of files that must exist after extraction. Paths are
            // relative to the destination directory, and the forward slashes in the second list
            // are accepted as separators by Windows file APIs.
            string[] REQUIRED_FILES_SFEMS = new string[]{
                                                                         "branding.dll",
                                                                         "EULA.rtf",
                                                                         "RecoveryManagerHelp.htm",
                                                                         "RedirectorManagerHelp.htm",
                                                                         "SyncManagerHelp.htm",
                                                                         "RimSyncManagerHelp.htm"
                                                                     };
            string[] REQUIRED_FILES_SHERPA = new string[]{
                                       "MailAttender/Help.pdf",
                                       "MailAttender/Branding/ImportManagerConfig.xml",
                                       "MailAttender/Branding/Images/About.gif",
                                       "MailAttender/Branding/Images/Alert.gif",
                                       "MailAttender/Branding/Images/Help.gif",
                                       "MailAttender/Branding/Images/TopBanner.gif"
                                   };
            string[] requiredFiles;
            string exceptionString;
            try
            {
                // Null or empty defaults to TELLERA. The switch below is case-sensitive, so
                // "tellera" is rejected as an unknown brand.
                if (String.IsNullOrEmpty(brandType))
                {
                    brandType = "TELLERA";
                }

                switch (brandType)
                {
                    case "TELLERA":
                        requiredFiles = REQUIRED_FILES_SFEMS;
                        break;
                    case "SHERPA":
                        requiredFiles = REQUIRED_FILES_SHERPA;
                        break;
                    default:
                        throw new Exception("Attempting to install unknown brand type. " + brandType);
                }

                // The archive must exist before the destination directory is created, so a missing
                // archive creates nothing on disk.
                if (!File.Exists(brandZipFileName))
                {
                    throw new Exception("Branding file " + brandZipFileName + " does not exist");
                }

                if (!Directory.Exists(destinationDirectory))
                {
                    Directory.CreateDirectory(destinationDirectory);
                }

                // The helpers return null on success and an error message otherwise; each message
                // is turned into an exception here.
                exceptionString = Capabilities.extractZipFile(brandZipFileName, destinationDirectory);
                if (exceptionString != null)
                {
                    throw new Exception(exceptionString);
                }

                // Verification runs after extraction, so files left from an earlier install also
                // satisfy it.
                exceptionString = Capabilities.VerifyRequiredFilesInstalled(destinationDirectory, requiredFiles);
                if (exceptionString != null)
                {
                    throw new Exception(exceptionString);
                }

            }
            catch (Exception ex)
            {
                // Every failure, including an unknown brand type, is rewrapped with the archive
                // name, and the real message is kept as the inner exception.
                throw new Exception("Unexpected error installing " + brandZipFileName + ".", ex);
            }
        }

        public static string RegisterAuth(String telleraRootUserName, String telleraRootPassword, String friendlyName, String fullMachineName, String version, System.Uri webservicesUrl)
        {
            RegistrationResp registration;
            using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
            {
                registration = serviceManager.Registration.registerAuthController(telleraRootUserName, telleraRootPassword, friendlyName, fullMachineName, version);
            }

            // On success, the key is returned in the form produced by DataProtector.Encrypt.
            // UnRegisterAuth decrypts what it is given, so callers must store and pass back this
            // encrypted form.
            if (registration.status == (int)RegistrationStatus.SUCCESS)
            {
                return DataProtector.Encrypt(registration.registrationKey);
            }

            // The two "already registered" statuses share one message; any other unsuccessful
            // status gives the generic error.
            switch (registration.status)
            {
                case (int)RegistrationStatus.BAD_LOGIN:
                    throw new Exception("Registration failed: could not login.");
                case (int)RegistrationStatus.AUTH_ALREADY_REGISTERED_NAME:
                case (int)RegistrationStatus.AUTH_ALREADY_REGISTERED_ADDRESS:
                    throw new Exception("There is already a registered Authentication Manager with that name.");
                default:
                    throw new Exception("Unknown error registration did not succeed.");
            }
        }


        public static string RegisterVALDERA(String telleraRootUserName, String telleraRootPassword, string friendlyName, string fullMachineName, int port, Uri webservicesUrl)
        {
            RegisterValderaResp registration;
            using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
            {
                // Unlike RegisterAuth, this returns the registration key as received, without
                // encryption.
                registration = serviceManager.Registration.registerValdera(telleraRootUserName, telleraRootPassword, friendlyName, fullMachineName, port);
            }

            // Each known failure status maps to its own exception message; an unlisted one falls
            // to the generic error.
            if (registration.status != (int)RegistrationStatus.SUCCESS)
            {
                switch (registration.status)
                {
                    case (int)RegistrationStatus.BAD_LOGIN:
                        throw new Exception("Registration failed: could not login.");
                    case (int)RegistrationStatus.VALDERA_ALREADY_REGISTERED_NAME:
                        throw new Exception("There is already a registered TELLERA Controller with that name.");
                    case (int)RegistrationStatus.VALDERA_ALREADY_REGISTERED_ADDRESS:
                        throw new Exception("There is already a registered  TELLERA Controller with that address & port.");
                    default:
                        throw new Exception("Unknown error registration did not succeed.");
                }
            }

            return registration.registrationKey;
        }

        public static CustomerReplicationInformation RegisterVBBase(String telleraRootUserName, String telleraRootPassword, String vbDisplayName, String vbAddress, Uri webservicesUrl, bool isImportManagerInstalled, bool isStoreDriverInstalled, bool isHarvesterInstalled, bool isFolderSyncInstalled, bool isTransferServiceInstalled, String registrationKey)
        {
            m_logger.Debug("RegisterVBBase: Entering");
            // Flags are built up from UNKNOWN. For example, importer installed, store driver not
            // installed, harvester installed, no folder sync and transfer service installed gives
            // IMPORTER|NOTHasStoreDriver = 0x1|0x2 = 3.
            AppAttributes appAttributes = AppAttributes.UNKNOWN;
            if (isImportManagerInstalled)
            {
                appAttributes |= AppAttributes.IMPORTER;
            }
            if (!isStoreDriverInstalled)
            {
                appAttributes |= AppAttributes.NOTHasStoreDriver;
            }
            if (!isHarvesterInstalled)
            {
                appAttributes |= AppAttributes.NOTHasHarvester;
            }
            if (isFolderSyncInstalled)
            {
                appAttributes |= AppAttributes.FOLDERSYNC;
            }
            if (!isTransferServiceInstalled)
            {
                appAttributes |= AppAttributes.NOTHasTransferService;
            }

            bool reregistering;
            // A non-empty key marks a re-registration, which sends the existing key so the server
            // can match the earlier registration.
            reregistering = !String.IsNullOrEmpty(registrationKey);

            CustomerReplicationInfo registration;
            using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
            {
                if (reregistering)
                {
                    registration = serviceManager.Registration.registerVaultBox(telleraRootUserName, telleraRootPassword, SystemProperty.GetIPOrNameOfOriginator(), vbDisplayName, vbAddress, VersionStamp.thisVersion, (Int32)appAttributes, registrationKey);
                    
                    //Handle the case where we're re-registering against a controller that doesn't support vault box IDs.
                    if(registration.status == STATUS_NON_EXISTENT_KEY)
                    {
                        // When the server answers with STATUS_NON_EXISTENT_KEY, the same call is
                        // repeated without the key, within the same service manager, and that
                        // second result is the one used below.
                        m_logger.Debug("Server does not support registration with vault box ids, re-registration will proceed without IDs.");
                        registration = serviceManager.Registration.registerVaultBox(telleraRootUserName, telleraRootPassword, SystemProperty.GetIPOrNameOfOriginator(), vbDisplayName, vbAddress, VersionStamp.thisVersion, (Int32)appAttributes);
                    }
                }
                else
                {
                    registration = serviceManager.Registration.registerVaultBox(telleraRootUserName, telleraRootPassword, SystemProperty.GetIPOrNameOfOriginator(), vbDisplayName, vbAddress, VersionStamp.thisVersion, (Int32)appAttributes);
                }
            }

            // The response is parsed before the status check so that its ErrorString can be used
            // as the exception message on failure.
            CustomerReplicationInformation crep = RegistrationComponent.ParseCustomerReplication(registration);
            Console.WriteLine("sftpdir " + crep.SFTPDirectory);
            Console.WriteLine("receiv " + crep.ReceivingServer);
            Console.WriteLine("sftlogin " + crep.SFTPLogin);
            // The password is masked: an empty one prints nothing and any other prints asterisks.
            // The other fields print in clear text.
            Console.WriteLine("sftpPassword " + (String.IsNullOrEmpty(crep.SFTPPassword) ? "" : "********"));
            Console.WriteLine("publicKeyXML " + crep.PublicKeyXML);

            if (registration.status != (int)RegistrationStatus.SUCCESS)
            {
                throw new Exception(crep.ErrorString);
            }

            return crep;
        }

        /// <summary>
        /// Starts the provided list of services
        /// </summary>
        /// <param name="serviceNames">The list of services to be started</param>
        /// <returns>none</returns>
        public static void StartAllServices(String[] serviceNames)
        {
            // Forwards with a zero delay, so no pause is made after each start.
            StartAllServices(serviceNames, 0);
        }

        /// <summary>
        /// Starts the provided list of services
        /// </summary>
        /// <param name="serviceNames">The list of services to be started</param>
        /// <param name="delay">Seconds to wait after each service has started</param>
        /// <returns>none</returns>
        public static void StartAllServices(String[] serviceNames, Int32 delay)
        {
            RegistryKey localRegistry = Registry.LocalMachine;
            RegistryKey newKey = null;
            string errorString = " ";
            try
            {
                // The installer key is opened first so that the finally block can always record
                // the accumulated errors.
                newKey = localRegistry.CreateSubKey(INSTALL_SUBKEY);
                ArrayList _serviceList = GetServiceList();

                foreach (String serv in serviceNames)
                {
                    try
                    {
                        System.Console.WriteLine("Starting " + serv);
                        // Names not installed on this machine are silently skipped; the comparison
                        // is case-sensitive against the lowercase list.
                        if (_serviceList.Contains(serv))
                        {
                            ServiceController sc = new ServiceController(serv);

                            // Services already running or starting are left alone, so each start
                            // is attempted only from a stopped or paused state.
                            if (sc.Status != ServiceControllerStatus.Running &&
                                sc.Status != ServiceControllerStatus.StartPending)
                            {
                                sc.Start();
                                // Each start may block up to 45 seconds. Failures are appended to
                                // the single-space initial string, so several failed services all
                                // appear in the final Error value.
                                if (!waitForServiceState(sc, ServiceControllerStatus.Running, 45))
                                {
                                    errorString += serv + " Service failed to start";
                                }
                                else if (delay > 0)
                                {
                                    // The delay is in seconds and follows only a start that
                                    // reached Running; for example, STARTMANUALIMPORTSVC passes 3,
                                    // giving a 3000 ms pause after each one.
                                    System.Threading.Thread.Sleep(delay * 1000);
                                }
                            }
                        }
                    }

                    catch (Exception ex)      //Ignore and keep trying to start other services
                    {
                    }
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                // The Error value is written even when an exception ended the loop; exceptions are
                // swallowed, so only start timeouts appear in it.
                if (newKey != null)
                {
                    newKey.SetValue("Error", errorString);
                    newKey.Close();
                }
            }
        }


        /// <summary>
        /// Stops the provided list of services
        /// </summary>
        /// <param name="serviceNames">The list of services to be stopped</param>
        /// <returns>none</returns>
        public static void StopAllServices(String[] serviceNames)
        {
            RegistryKey localRegistry = Registry.LocalMachine;
            RegistryKey newKey = null;
            string errorString = " ";
            try
            {
                // The service list is read before the key is opened; if reading it throws, newKey
                // is still null and no Error value is written.
                ArrayList _serviceList = GetServiceList();
                newKey = localRegistry.CreateSubKey(INSTALL_SUBKEY);
                foreach (String serv in serviceNames)
                {
                    Console.WriteLine("Stopping " + serv);
                    if (_serviceList.Contains(serv))
                    {
                        ServiceController sc = new ServiceController(serv);

                        if (sc.Status != ServiceControllerStatus.Stopped)
                        {
                            sc.Stop();
                            if (!waitForServiceState(sc, ServiceControllerStatus.Stopped, 45))
                            {
                                // Each timeout replaces the message, so only the last service that
                                // failed to stop is reported; each stop waits up to 45 seconds.
                                errorString = serv + " Service failed to stop";
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception from any single service ends the loop, so later services in the
                // list are not stopped.
                errorString = "Service failed to stop with error " + ex.Message;
            }

            finally
            {
                if (newKey != null)
                {
                    newKey.SetValue("Error", errorString);
                    newKey.Close();
                }
            }
        }


        /// <summary>
        /// Unregisters the authenticatin manager using the authentication manager configuration information
        /// </summary>
        /// <returns>none</returns>
        public static void UnRegisterAuth(Uri webservicesUrl)
        {
            ConfigManager configManager = ConfigManager.Instance;

            // The stored key is passed unchanged to the overload, which decrypts it, so
            // configuration must hold the encrypted form returned by RegisterAuth.
            string registrationKey = configManager.GetValue<string>("AUTH_COMPONENT", "registrationKey");

            String name = configManager.GetValue<string>("AUTH_COMPONENT", "name");
            // A missing or empty key means nothing is registered, and the method returns without
            // contacting the service.
            if (registrationKey != null && registrationKey.Length > 0)
            {
                UnRegisterAuth(webservicesUrl, registrationKey);
            }
            return;
        }

        public static void UnRegisterAuth(Uri webservicesUrl, string registrationKey)
        {
            // The key is decrypted before use; a service-side refusal becomes an exception here,
            // unlike the VALDERA and vault box variants, which only log.
            registrationKey = DataProtector.Decrypt(registrationKey);
            using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
            {
                if (!serviceManager.Registration.unregisterAuthController(registrationKey))
                {
                    throw new Exception("An error occurred in unregistering Authentication Manager");
                }
            }
            return;
        }


        /// <summary>
        /// Unregisters the import service using the import service configuration information in the registry
        /// </summary>
        /// <returns>none</returns>
        public static void UnRegisterImportService(Uri webservicesUrl)
        {
            RegistryKey myKey = Registry.LocalMachine;
            RegistryKey newKey = null;

            // Opened read-only, since only the stored key is read; a missing key prints a message
            // and returns.
            newKey = myKey.OpenSubKey(IMPORTSERVICE_SUBKEY);
            if (newKey == null)
            {
                Console.WriteLine("No import service was registered");
                return;
            }

            // The value named tellera-customer-id is passed as the vault box registration key; a
            // failed unregistration is only printed, not thrown.
            string registrationKey = (string)newKey.GetValue("tellera-customer-id");
            bool status = false;

            using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
            {
                status = serviceManager.Registration.unregisterVaultBox(registrationKey);
            }
            if (!status)
            {
                Console.WriteLine("Error unregistering import service.");
            }
        }

        /// <summary>
        /// UnRegisters the sync client from the TELLERA-Customer data sync
        /// </summary>
        /// <returns>none</returns>
        public static void UnRegisterSync(Uri webservicesUrl)
        {
            LocalRegistration registration = new LocalRegistration();
            // The key comes from the local registration store; Load must run before Key is read.
            registration.Load();
            UnRegisterSync(webservicesUrl, registration.Key);
        }


        public static void UnRegisterSync(Uri webservicesUrl, string registrationKey)
        {
            using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
            {
                // A false result from the service becomes an exception, so callers learn that the
                // sync client is still registered.
                if (!serviceManager.Registration.unregisterClient(registrationKey))
                {
                    throw new Exception("An error occurred in unregistering SyncManager");
                }
            }
        }

        /// <summary>
        /// Unregisters the VALDERA
        /// </summary>
        /// <returns>none</returns>
        public static void UnRegisterVALDERA(Uri webservicesUrl)
        {
            UnRegisterVALDERA(webservicesUrl, true);
        }

        public static void UnRegisterVALDERA(Uri webservicesUrl, bool clearRegistrationValues)
        {
            RegistryKey myKey = Registry.LocalMachine;
            // The key is opened writable only when values will be cleared afterwards, since
            // SetValue needs write access.
            RegistryKey newKey = myKey.OpenSubKey("SOFTWARE\\" + TELLERA.Components.Utils.Brander.GetBrandCompanyName() + "\\" + TELLERA.Components.Utils.Brander.GetBrandProductName() + "\\VALDERA", clearRegistrationValues);

            if (newKey == null)
            {
                m_logger.Error("Unable to get the SOFTWARE\\" + TELLERA.Components.Utils.Brander.GetBrandCompanyName() + "\\" + TELLERA.Components.Utils.Brander.GetBrandProductName() + "\\VALDERA key, aborting deregistration");
                return;
            }

            string registrationKey = (string)newKey.GetValue("RegistrationKey");
            string name = (string)newKey.GetValue("Name");

            // An empty key aborts before any service call, so Name and RegistrationKey are left as
            // they are.
            if (string.IsNullOrEmpty(registrationKey))
            {
                m_logger.Error("Registration key was invalid, aborting deregistration");
                return;
            }

            // The overload only logs a service-side refusal, so the stored values below are still
            // cleared afterwards. An exception from the service call skips the clearing.
            UnRegisterVALDERA(webservicesUrl, registrationKey);
            if (clearRegistrationValues)
            {
                newKey.SetValue("RegistrationKey", "");
                newKey.SetValue("Name", "");
            }
        }

        public static void UnRegisterVALDERA(Uri webservicesUrl, string registrationKey)
        {
            using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
            {
                // A false result is logged and not thrown, so callers cannot tell from the return
                // whether the controller was removed.
                if (!serviceManager.Registration.unregisterValdera(registrationKey))
                {
                    m_logger.Error("An error occurred in unregistering valdera");
                }
            }
        }


        public static void UnRegisterVaultBox(Uri webservicesUrl)
        {
            UnRegisterVaultBox(webservicesUrl, true);
        }

        public static void UnRegisterVaultBox(Uri webservicesUrl, bool clearRegistrationInformation)
        {
            VaultBoxParameters vaultBoxConfigParms = VaultBoxParameters.LoadVaultBoxConfigurationData();
            // The service is contacted only when the stored key is longer than three characters;
            // shorter or missing keys are logged and skipped.
            if (vaultBoxConfigParms != null && vaultBoxConfigParms.VBRegistration != null && vaultBoxConfigParms.VBRegistration.Length > 3)
            {
                UnRegisterVaultBox(webservicesUrl, vaultBoxConfigParms.VBRegistration);
            }
            else
            {
                m_logger.Error("Vault Box Parameters were null.");
            }

            // Clearing saves a fresh, default parameter object. It runs even when the unregister
            // call was skipped or refused, so the local registration is dropped in every case
            // unless an exception occurs.
            if (clearRegistrationInformation)
            {
                VaultBoxParameters.SaveVaultBoxConfigurationData(new VaultBoxParameters());
            }
        }

        public static void UnRegisterVaultBox(Uri webservicesUrl, string registrationKey)
        {
            bool result;
            using (ServicesManager serviceManager = new ServicesManager(new ServicesConfiguration(webservicesUrl)))
            {
                // A false result is only logged, which is why the caller above clears local data
                // regardless.
                result = serviceManager.Registration.unregisterVaultBox(registrationKey);
            }
            if (!result)
            {
                m_logger.Error("Error unregistering vault box.");
            }

        }

        /// <summary>
        ///    Executes command line call elevated, on UAC Vista / Windows 7 machines, and just runs it normally on 2003 and XP.
        /// </summary>
        /// <param name="executable"></param>
        /// <param name="arguments"></param>
        /// <param name="output"></param>
        /// <returns>Exit Status of console command</returns>
        public static int RunProcessElevated(String executable, String arguments, out String output)
        {
            // Output goes to a fixed file in the temp directory, so concurrent calls overwrite
            // each other's output.
            String fileName = Path.Combine(Path.GetTempPath(), "ElevatedCommand.txt");

            //To hold the output, we need to wrap the call in a call to cmd.exe,
            //and we have to have a trailing double quote:
            arguments = arguments.TrimEnd('\"');
            // The trailing quote is stripped and added back after the redirection, so the redirect
            // falls inside the quoted command. For example, /c "ipconfig /all" becomes /c
            // "ipconfig /all > "%TEMP%\ElevatedCommand.txt"".
            arguments += " > \"" + fileName + "\"\"";

            ProcessStartInfo psi = new ProcessStartInfo(executable, arguments);
            // The runas verb works only through the shell, which is why UseShellExecute is set;
            // standard output then cannot be captured directly, hence the file.
            psi.UseShellExecute = true;
            psi.Verb = "runas";

            Process p = Process.Start(psi);
            p.WaitForExit();

            // The file must exist after the process exits; if the command never ran, for example
            // because elevation was declined, reading it throws.
            output = File.ReadAllText(fileName);
            // Blank lines produced by doubled newlines are collapsed into single line breaks in
            // the returned output.
            output = output.Replace(Environment.NewLine + Environment.NewLine, Environment.NewLine);

            return p.ExitCode;
        }

        public static bool IsLyncPowerShellModuleInstalled()
        {
            bool installed = false;
            using (PowerShell powerShell = PowerShell.Create())
            {
                try
                {
                    // Success means the Lync module imported in a runspace pool prepared for Lync;
                    // any failure while creating, opening or importing yields false.
                    CmdletExecutor executor = new CmdletExecutor();
                    using (RunspacePool runSpacePool = LocalRunspaceCreator.CreateRunspacePoolForLync())
                    {
                        runSpacePool.Open();
                        // The module name is passed as the only positional argument to
                        // Import-Module.
                        executor.ExecuteCmdlet(runSpacePool, "Import-Module", null, new Object[] { "Lync" }, true);
                        installed = true;
                    }

                }
                catch (Exception e)
                {
                    installed = false;
                }
            }
            return installed;
        }

        /// <summary>
        /// Checks to see if the current process is running as administrator.
        /// </summary>
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Checks the current process token; under UAC, a process that was not elevated reports
            // false even for a member of Administrators.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private static String extractZipFile(String fileName, String destDir)
        {
            // Null means success; any other value is the error text that InstallBrand turns into
            // an exception.
            String returnValue = null;
            try
            {
                //checks that fileName is a Zip file e.g. has a .zip extension
                if (!fileName.EndsWith(".zip", StringComparison.CurrentCulture))
                {
                    // The extension check uses culture-sensitive, case-sensitive matching, so a
                    // name ending in ".ZIP" is rejected.
                    returnValue = "Branding file is not a zip file";
                    return returnValue;
                }
                using (ZipArchive archive = ZipFile.OpenRead(fileName))
                {
                    if (archive != null)
                    {
                        // overwrites the files of an earlier install; each entry stays inside destDir
                        string root = Path.GetFullPath(destDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            // Each entry's full path is resolved before writing; an entry such as
                            // ..\x.dll resolves outside root and is refused with an IOException,
                            // which becomes the returned message.
                            string path = Path.GetFullPath(Path.Combine(root, entry.FullName));
                            if (!path.StartsWith(root, StringComparison.Ordinal))
                            {
                                throw new IOException("Extracting " + entry.FullName + " would write outside " + destDir);
                            }
                            // The entry's parent directory is created first so nested entries can
                            // be written even when the archive has no separate directory entries.
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            // Directory entries have an empty Name and only produce the folder;
                            // file entries overwrite any existing file at the target.
                            if (entry.Name.Length > 0)
                            {
                                entry.ExtractToFile(path, true);
                            }
                        }
                    }
                    else
                        returnValue = "Unable to recognize " + fileName + " as a zip file";
                }
            }
            catch (Exception e)
            {
                m_logger.Error("Unexpected error unzipping " + fileName, e);
                returnValue = "Unexpected error unzipping " + fileName + ", message: " + e.Message;
            }

            return returnValue;
        }

        private static String GetCapabilityErrorString(int status)
        {
            // Maps service status codes to user messages; STATUS_OK maps to a single space,
            // matching the no-error convention of the Error registry value.
            switch (status)
            {
                case 0:
                    return "An unknown error occured.";
                case STATUS_OK:
                    return " ";
                case 2:
                    return "The username or password was incorrect.  Please try again.";
                case 3:
                    return "Incorrect DalroNex registration information was passed.";
                default:
                    return "Unknown Error occurred.";
            }
        }

        private static ArrayList GetServiceList()
        {
            ServiceController[] services = ServiceController.GetServices();
            ArrayList _serviceList = new ArrayList();
            foreach (ServiceController service in services)
            {
                // Names are lowercased so callers can match them against the lowercase arrays
                // above.
                _serviceList.Add(service.ServiceName.ToLower());
            }
            return _serviceList;
        }

        private static String VerifyRequiredFilesInstalled(String destDir, String[] requiredFiles)
        {
            String returnValue = null;
            // Every required file is checked rather than stopping at the first missing one, so the
            // message lists all missing files.
            for (int i = 0; i < requiredFiles.Length; i++)
            {
                if (!File.Exists(destDir + "\\" + requiredFiles[i]))
                {
                    m_logger.Error(destDir + "\\" + requiredFiles[i] + " was not extracted;  ");
                    // Appending to null yields the message text, so the result stays null only
                    // when every file exists.
                    returnValue += destDir + "\\" + requiredFiles[i] + " was not extracted;  ";
                }
            }

            return returnValue;
        }

        private static bool waitForServiceState(ServiceController svc, ServiceControllerStatus state, Int32 timeoutInSeconds)
        {
            // The deadline is taken from the local clock when the wait begins; for example, a
            // 45-second timeout allows about 90 polls of 500 ms.
            DateTime endTime = DateTime.Now + new TimeSpan(0, 0, timeoutInSeconds);
            while (svc.Status != state && endTime > DateTime.Now)
            {
                Thread.Sleep(500);
                // Status is cached by ServiceController, so Refresh is required for the loop to
                // see the service change state.
                svc.Refresh();
            }

            // The final check lets a state reached right at the deadline still count as success.
            return (svc.Status == state);
        }

        public static string ExecuteCommand(String[] args)
        {
            // The first argument selects a command and the rest are its parameters. Most commands
            // reject any parameter shorter than three characters.
            Int32 argsLength = args.Length;
            String version = null;

            Console.WriteLine("CommandLineCustomerCapabilities");
            try
            {
                if (argsLength > 0)
                {
                    String functionRequest = args[0];
                    Console.WriteLine("Command: " + functionRequest);

                    // Command names are matched case-sensitively; anything else reaches the
                    // default branch and throws.
                    switch (functionRequest)
                    {
                        case ("GETLEGACYEXCHDN"):
                            if (args.Length != 2)
                            {
                                throw new Exception("Incorrect number of parameters sent.  USAGE : CustomerInfo.exe GETLEGACYEXCHDN EXCHANGE_SERVER_NETBIOS_NAME");
                            }
                            string legacyExchangeDn = GetLegacyExchangeDn(args[1]);
                            Console.WriteLine("LegacyExchangeDN={0}", legacyExchangeDn);
                            break;
                        case ("CAPS"):
                            // CAPS only checks that capabilities can be fetched; the result is
                            // discarded, and a bad status surfaces as an exception.
                            if (args.Length != 4 || args[1].Length < 3 || args[2].Length < 3 || args[3].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent.  USAGE : CustomerInfo.exe CAPS LOGIN PASSWORD URL");
                            }
                            GetCustomerCapabilities(args[1], args[2], new Uri(args[3]));
                            break;

                        case ("BRAND"):
                            if (argsLength < 5 || args[1].Length < 3 || args[2].Length < 3 || args[3].Length < 3 || args[4].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent. USAGE: CustomerInfo.exe BRAND DestinationDirectory LOGIN PASSWORD URL");
                            }
                            // The optional sixth argument names the archive; when absent, null
                            // makes GetBrandingInfo use branding.zip.
                            GetBrandingInfo(args[1], args[2], args[3], new Uri(args[4]), argsLength > 5 ? args[5] : null);
                            break;

                        case ("BRANDINSTALL"):
                            if (argsLength < 3 || args[1].Length < 3 || args[2].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent. USAGE: CustomerInfo.exe BRANDINSTALL FullBrandZipFileName DestinationDirectory [BrandType]");
                            }
                            // The optional fourth argument is the brand type; when absent,
                            // InstallBrand treats null as TELLERA.
                            InstallBrand(args[1], args[2], argsLength > 3 ? args[3] : null);
                            break;

                        case ("VALDERA"):
                            if (args.Length != 7 || args[1].Length < 3 || args[2].Length < 3 || args[3].Length < 3 || args[4].Length < 3 || args[5].Length < 3 || args[6].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent.  USAGE : CustomerInfo.exe VALDERA LOGIN PASSWORD FRIENDLYNAME FULLMACHINENAME PORT URL");
                            }
                            UInt16 port;
                            // Parsing as UInt16 restricts the port to 0 through 65535 before it is
                            // widened to Int32 for the service call.
                            if (!UInt16.TryParse(args[5], out port))
                            {
                                throw new Exception("PORT value must be numeric, and between the range of 0-65535.  USAGE : CustomerInfo.exe VALDERA LOGIN PASSWORD FRIENDLYNAME FULLMACHINENAME PORT URL");
                            }
                            RegisterVALDERA(args[1], args[2], args[3], args[4], Convert.ToInt32(port), new Uri(args[6]));
                            break;

                        case ("UNUSPS"):
                            if (args.Length != 2 || args[1].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent.  USAGE : CustomerInfo.exe UNUSPS URL");
                            }
                            UnRegisterVALDERA(new Uri(args[1]));
                            break;

                        case ("AUTH"):
                            // Seven arguments are required, but only the first five are
                            // length-checked; the URL is checked only by the Uri constructor.
                            if (args.Length != 7 || args[1].Length < 3 || args[2].Length < 3 || args[3].Length < 3 || args[4].Length < 3 || args[5].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent.  USAGE : CustomerInfo.exe AUTH EMSROOTLOGIN PASSWORD DISPLAYNAME ADDRESS VERSION URL");
                            }
                            // The encrypted key that RegisterAuth returns is not stored or printed
                            // by this command.
                            Capabilities.RegisterAuth(args[1], args[2], args[3], args[4], args[5], new Uri(args[6]));
                            break;

                        case ("UNAUTH"):
                            if (args.Length != 2 || args[1].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent.  USAGE : CustomerInfo.exe UNAUTH URL");
                            }
                            Capabilities.UnRegisterAuth(new Uri(args[1]));
                            break;

                        case ("UNSYNC"):
                            if (args.Length != 2 || args[1].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent.  USAGE : CustomerInfo.exe UNSYNC URL");
                            }
                            UnRegisterSync(new Uri(args[1]));
                            break;

                        case ("STARTALL"):
                            // The service start and stop commands take no parameters and report
                            // problems only through the Error registry value, not through
                            // exceptions.
                            StartAllServices(telleraServiceNames);
                            break;

                        case ("STOPALL"):
                            StopAllServices(telleraServiceNames);
                            break;

                        case ("UNREGVB"):
                            if (args.Length != 2 || args[1].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent.  USAGE : CustomerInfo.exe UNREGVB URL");
                            }
                            Capabilities.UnRegisterVaultBox(new Uri(args[1]));
                            break;

                        case ("UNREGMANUALIMPORTSERVICE"):
                            if (args.Length != 2 || args[1].Length < 3)
                            {
                                throw new Exception("Incorrect number of parameters sent.  USAGE : CustomerInfo.exe UNREGMANUALIMPORTSERVICE URL");
                            }
                            Capabilities.UnRegisterImportService(new Uri(args[1]));
                            break;

                        case ("VERSION"):
                            Console.WriteLine("Current version: " + VersionStamp.thisVersion);
                            version = VersionStamp.thisVersion;
                            break;

                        case ("STARTTRANSFERSVC"):
                            StartAllServices(transferServices);
                            break;
                        case ("STOPTRANSFERSVC"):
                            StopAllServices(transferServices);
                            break;
                        case ("STARTHARVESTERSVC"):
                            StartAllServices(Capabilities.harvesterServices);
                            break;

                        case ("STOPHARVESTERSVC"):
                            StopAllServices(Capabilities.harvesterServices);
                            break;

                        case ("STARTSTOREDRIVERSVC"):
                            StartAllServices(storeDriverServices);
                            break;

                        case ("STOPSTOREDRIVERSVC"):
                            StopAllServices(storeDriverServices);
                            break;
                        case ("STARTMANUALIMPORTSVC"):
                            // Manual import services start with a 3-second pause after each
                            // successful start.
                            StartAllServices(manualImportServices, 3);
                            break;

                        case ("STOPMANUALIMPORTSVC"):
                            StopAllServices(manualImportServices);
                            break;

                        case ("CHECKIIS"):
                            CheckForIIS();
                            break;

                        case ("CONFIGUREIIS"):
                            // Uses fixed metabase paths and a fixed zone prefix instead of command
                            // arguments.
                            ConfigureIIS("d:\\orig_metabase.xml", "d:\\orig_mbschema.xml", "whiteems");
                            break;

                        default:
                            throw new Exception("Unknown command " + functionRequest);
                    }
                }
                else
                    throw new Exception("Missing parameter: no command found.");
            }
            catch (Exception ex)
            {
                // Every failure, including usage errors, is printed, then recorded as the Error
                // value, replacing any value the command itself wrote.
                Console.WriteLine(ex.Message);
                RegistryKey key = Registry.LocalMachine;
                RegistryKey newKey = null;
                newKey = key.CreateSubKey(Capabilities.INSTALL_SUBKEY);
                if (newKey != null)
                {
                    newKey.SetValue("Error", ex.Message);
                    newKey.Close();
                }
                // The caller still receives an exception, with the original kept as the inner
                // exception.
                throw new Exception("Error executing capabilities command.", ex);
            }
            // Only the VERSION command sets a return value; every other successful command returns
            // null.
            return version;
        }
    }
}

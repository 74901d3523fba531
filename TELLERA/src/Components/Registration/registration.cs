/*
 * Keeps this machine's registration identity (organization name, registration key, machine name)
 * and exchanges it with a remote registration service. Registration is a plain value whose
 * equality ignores case for the organization and machine names. LocalRegistration adds a customer
 * ID and web services URL, reads its values from local configuration in Load and writes them back
 * in Save. RegistrationComponent loads a LocalRegistration when it is built and forwards each
 * operation to the injected IRegistrationService. It caches the capabilities from successful
 * logins and lookups, and persists key, name or URL changes through Save. On a service failure
 * each method disconnects the service and logs, then either rethrows a wrapped exception or
 * returns a fallback value such as null, false or an error-bearing object.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using System.Net;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using log4net;
using TELLERA.Datacenter.Services.Registration;
using TELLERA.Datacenter.Services;
using TELLERA.Datacenter.Legacy.RegistrationService;
using TELLERA.Components.Replication;
using TELLERA.Components.IO;
using TELLERA.Utils.Registry;
using TELLERA.Components.Config;

namespace TELLERA.Components.Registration
{
    /// <summary>
    /// Holds the three identity fields. Equals compares the organization and machine names without
    /// regard to case, but compares the key exactly.
    /// </summary>
    public class Registration
    {
        string m_orgName;
        string m_key;
        string m_machineName;

        /// <summary>
        /// Leaves all three fields null. LocalRegistration's parameterless constructor reaches this
        /// one, and its fields are then filled by Load.
        /// </summary>
        protected Registration() { }

        /// <summary>
        /// Copies the fields from a service transfer object. rd is dereferenced, so passing null
        /// throws.
        /// </summary>
        public Registration(RegistrationData rd)
        {
            m_orgName = rd.orgName;
            m_key = rd.registrationKey;
            m_machineName = rd.machineName;
        }

        /// <summary>
        /// Reads through the public properties, so any Registration, including a LocalRegistration,
        /// can be copied into a new instance.
        /// </summary>
        public Registration(Registration registration)
        {
            m_orgName = registration.OrgName;
            m_key = registration.Key;
            m_machineName = registration.MachineName;
        }

        public string OrgName
        {
            get { return m_orgName; }
            set { m_orgName = value; }
        }

        public string Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public string MachineName
        {
            get { return m_machineName; }
            set { m_machineName = value; }
        }

        /// <summary>
        /// Two nulls count as equal and exactly one null as unequal, so ToLower is never called on
        /// null. With ignoreCase, "Sales" and "SALES" compare equal; without it they do not.
        /// ToLower uses the current culture.
        /// </summary>
        protected bool StringEquals(string one, string two, bool ignoreCase)
        {
            if (one == null && two == null)
                return true;
            if (one != null && two == null)
                return false;
            if (one == null && two != null)
                return false;

            if (ignoreCase)
                return one.ToLower().Equals(two.ToLower());

            return one.Equals(two);
        }

        public override bool Equals(object obj)
        {
            var that = obj as Registration;
            if (that == null)
                return false;

            // Because the key is compared exactly, keys "k1" and "K1" make two different
            // registrations even when the names match.
            return StringEquals(this.m_orgName, that.m_orgName, true)
                   && StringEquals(this.m_machineName, that.m_machineName, true)
                   && StringEquals(this.m_key, that.m_key, false);
        }

        public override int GetHashCode()
        {
            // Starts at 29 and XORs in the lowercased hash of each non-null field. Lowercasing the
            // key as well keeps this consistent with Equals, because keys that differ only in case
            // merely share a hash. If the organization and machine names are the same text in any
            // case, their hashes cancel out.
            int ret = 29;

            if (m_orgName != null)
                ret ^= m_orgName.ToLower().GetHashCode();

            if (m_machineName != null)
                ret ^= m_machineName.ToLower().GetHashCode();

            if (m_key != null)
                ret ^= m_key.ToLower().GetHashCode();

            return ret;
        }

        /// <summary>
        /// Produces text such as "Registration[org=Sales, key=k1, machine=HOST1]". A null field
        /// adds nothing after its label.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Registration[org=").Append(this.m_orgName);
            sb.Append(", key=").Append(this.m_key);
            sb.Append(", machine=").Append(this.m_machineName);
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// Converts back to the service's transfer shape. RegistrationComponent.Login() sends this
        /// for key-based login.
        /// </summary>
        public RegistrationData toRegistrationData()
        {
            return new RegistrationData
            {
                registrationKey = Key,
                machineName = MachineName,
                orgName = OrgName
            };
        }
    }

    /// <summary>
    /// Represents this machine's own registration. The key and organization name live in the
    /// "SYNC_REGISTRATION_COMPONENT" configuration section; the customer ID and web services URL
    /// come from the root registry parameters.
    /// </summary>
    public class LocalRegistration : Registration
    {
        readonly ILog m_logger = LogManager.GetLogger(typeof(LocalRegistration));
        /// <summary>
        /// Read once when the object is constructed, so CustomerID works even before Load runs.
        /// Load replaces it with a fresh read.
        /// </summary>
        TELLERARootRegistryParameters _telleraConfigInfo = TELLERARootRegistryParameters.LoadConfiguration();
        /// <summary>
        /// Stays null until CustomerID reads it lazily, or until Load or the copy constructor set
        /// it.
        /// </summary>
        int? _customerID = null;
        /// <summary>
        /// Stands in for a missing organization name in memory. Save never writes this value to
        /// configuration.
        /// </summary>
        private const string DEFAULT_ORG_NAME = "Default";
        private const string REG_KEY = "Registration Key";
        private const string ORG_KEY = "Org Name";
        /// <summary>
        /// Starts true. Load clears it when no real name is stored, and Save sets it again after
        /// writing a name other than the default.
        /// </summary>
        private bool m_orgNameConfigured = true;
        private string _webServicesUrl;

        public LocalRegistration() { }
        /// <summary>
        /// Copies the organization name, key, customer ID and URL, but takes the machine name from
        /// the current host instead of from copyFrom. OrgNameConfigured is not copied and keeps its
        /// initial true. Reading copyFrom.CustomerID may trigger copyFrom's own lazy read.
        /// </summary>
        public LocalRegistration(LocalRegistration copyFrom) : base(copyFrom)
        {
            _customerID = copyFrom.CustomerID;
            WebServicesUrl = copyFrom.WebServicesUrl;
            MachineName = Environment.MachineName;
        }

        /// <summary>
        /// Reads the configured customer ID on first access and then keeps it. Only Load refreshes
        /// it afterwards.
        /// </summary>
        public int CustomerID
        {
            get
            {
                if (!_customerID.HasValue)
                {
                    _customerID = _telleraConfigInfo.CustomerID;
                }
                return _customerID.Value;
            }
        }

        public string WebServicesUrl
        {
            get { return _webServicesUrl; }
            set { _webServicesUrl = value; }
        }

        /// <summary>
        /// Treats both null and "" as having no key. Key-based Login and the client-version report
        /// in checkThisVersionInfo check this before contacting the service.
        /// </summary>
        public bool IsKeyEmpty { get { return Key == null || Key.Length == 0; } }

        public bool OrgNameConfigured
        {
            get { return m_orgNameConfigured; }
            set { m_orgNameConfigured = value; }
        }

        /// <summary>
        /// Reads the key and organization name in one call, normalizes the name, then refreshes the
        /// root parameters for the URL and customer ID. Any failure is logged and rethrown as a
        /// general exception that asks for a reinstall, with the cause as its inner exception.
        /// </summary>
        public void Load()
        {
            try
            {
                var values = ConfigManager.Instance.GetValues<string>("SYNC_REGISTRATION_COMPONENT",
                     new List<string>() { REG_KEY, ORG_KEY });
                // Load registration
                Key = values[REG_KEY];
                // Load org name
                var orgName = values[ORG_KEY];
                // A null, empty or literal "Default" name all count as unconfigured. For example,
                // a stored "" becomes OrgName "Default" and OrgNameConfigured false.
                if (orgName == null || orgName.Length == 0 || orgName == DEFAULT_ORG_NAME)
                {
                    m_orgNameConfigured = false;
                    orgName = DEFAULT_ORG_NAME;
                }
                OrgName = orgName;
                MachineName = Environment.MachineName;
                //reload the settings everytime.
                _telleraConfigInfo = TELLERARootRegistryParameters.LoadConfiguration();
                WebServicesUrl = _telleraConfigInfo.WebservicesUrl;
                _customerID = _telleraConfigInfo.CustomerID;
            }
            catch (Exception e)
            {
                m_logger.Error("TELLERA's Registry is not set up correctly", e);
                throw new Exception("TELLERA's Registry is not set up correctly.  Please uninstall and reinstall TELLERA.", e);
            }
        }

        /// <summary>
        /// Writes only the values that are present. A null key is left out, and so is the default
        /// organization name, so those entries are omitted from the write. The customer ID is never
        /// written.
        /// </summary>
        public void Save()
        {
            try
            {
                var values = new Dictionary<string, string>();
                if (Key != null)
                    values.Add(REG_KEY, Key);
                if (OrgName != DEFAULT_ORG_NAME)
                    values.Add(ORG_KEY, OrgName);

                ConfigManager.Instance.SetValues(
                    "SYNC_REGISTRATION_COMPONENT", values);

                // Set only after SetValues returns, so a failed write leaves the flag unchanged.
                if (OrgName != DEFAULT_ORG_NAME)
                    m_orgNameConfigured = true;

                // An empty or null URL is not persisted; only a non-empty one is saved.
                if (!string.IsNullOrEmpty(_webServicesUrl))
                {
                    TELLERARootRegistryParameters.SaveWebservicesUrl(_webServicesUrl);
                }
            }
            catch (Exception e)
            {
                m_logger.Error("TELLERA's Registry is not set up correctly", e);
                throw new Exception("TELLERA's Registry is not set up correctly.  Please uninstall and reinstall TELLERA.", e);
            }
        }

        /// <summary>
        /// Matches only another LocalRegistration. It requires equal base fields, an equal customer
        /// ID and a URL equal ignoring case. Reading CustomerID may trigger a configuration read on
        /// either object.
        /// </summary>
        public override bool Equals(object obj)
        {
            var that = obj as LocalRegistration;
            if (that == null)
                return false;

            return base.Equals(that)
                   && this.CustomerID == that.CustomerID
                   && StringEquals(this._webServicesUrl, that.WebServicesUrl, true);
        }

        public override int GetHashCode()
        {
            // The customer ID is XORed in directly. The URL's lowercased hash mirrors the
            // case-insensitive URL comparison in Equals.
            int ret = base.GetHashCode() ^ CustomerID;
            if (_webServicesUrl != null)
                ret ^= _webServicesUrl.ToLower().GetHashCode();

            return ret;
        }

        /// <summary>
        /// Nests the base text, for example "LocalRegistration[cust=42, url=...,
        /// Registration[org=Sales, ...]]".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("LocalRegistration[cust=").Append(this.CustomerID);
            sb.Append(", url=").Append(this._webServicesUrl);
            sb.Append(", ").Append(base.ToString());
            sb.Append("]");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Front end to the registration service for this machine. It keeps the local registration,
    /// caches customer capabilities, and wraps every remote call with the same disconnect-and-log
    /// handling.
    /// </summary>
    public class RegistrationComponent
    {
        readonly ILog m_logger = LogManager.GetLogger(typeof(RegistrationComponent));

        IRegistrationService Service { get; set; }
        /// <summary>
        /// Compared with status values in service replies. The Login methods also return 1, equal
        /// to STATUS_OK, on success.
        /// </summary>
        public const int STATUS_UNKNOWN = 0;
        public const int STATUS_OK = 1;
        public const int STATUS_BAD_LOGIN = 2;

        /// <summary>
        /// Null until a login or capability lookup succeeds. Each success replaces it, and failures
        /// leave the previous value in place.
        /// </summary>
        CustomerCapabilities m_capabilities = null;
        /// <summary>
        /// Loaded in the constructor, so building the component throws the reinstall exception if
        /// the configuration cannot be read.
        /// </summary>
        LocalRegistration m_localRegistration = new LocalRegistration();

        public RegistrationComponent(IRegistrationService registrationService)
        {
            this.Service = registrationService;
            m_localRegistration.Load();
        }

        /// <summary>
        /// Replaces only the service. The local registration and the cached capabilities are kept.
        /// </summary>
        public void SetRegistrationService(IRegistrationService registrationService)
        {
            this.Service = registrationService;
        }

        public LocalRegistration LocalRegistration
        {
            get { return m_localRegistration; }
        }

        /// <summary>
        /// On failure it disconnects the service before logging and throwing, so the next call
        /// starts with the service disconnected.
        /// </summary>
        public BrandingInfo GetBrandingInfo(string userName, string password)
        {
            BrandingInfo bi = null;
            try
            {
                bi = this.Service.getBrandingInfo(userName, password);
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while getting the branding information", e);
                throw new Exception("An error ocurred whil getting the branding information", e);
            }

            return bi;
        }

        /// <summary>
        /// Same as GetBrandingInfo but calls getBrandingInfo3, passing an empty string as its third
        /// argument.
        /// </summary>
        public BrandingInfo GetBrandingInfo3(string userName, string password)
        {
            BrandingInfo bi = null;
            try
            {
                bi = this.Service.getBrandingInfo3(userName, password, String.Empty);
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while getting the branding information", e);
                throw new Exception("An error ocurred whil getting the branding information", e);
            }

            return bi;
        }

        /// <summary>
        /// Lets both public LoadBranding variants share one download routine while choosing which
        /// service call fetches the branding info.
        /// </summary>
        delegate BrandingInfo GetBrandingInfoDelegate(string userName, string password);

        public bool LoadBranding(string username, string password, string brandingDir)
        {
            return LoadBranding(username, password, brandingDir, GetBrandingInfo);
        }

        public bool LoadBranding3(string username, string password, string brandingDir)
        {
            return LoadBranding(username, password, brandingDir, GetBrandingInfo3);
        }

        /// <summary>
        /// Fetches branding info through the given delegate. When the status is STATUS_OK, it
        /// downloads "branding.zip" from the reported download URL into the temp directory and
        /// returns the result of extracting it into brandingDir. Any other status logs and returns
        /// false.
        /// </summary>
        private bool LoadBranding(string username, string password, string brandingDir, GetBrandingInfoDelegate getBrandingInfo)
        {
            // Uses a fixed file name in the temp directory. FileMode.Create below truncates any
            // earlier copy.
            string zipFile = "branding.zip";
            string targetFileName = Path.Combine(Path.GetTempPath(), zipFile);

            BrandingInfo bi = getBrandingInfo(username, password);
            if (bi.status == STATUS_OK)
            {
                if (String.IsNullOrEmpty(bi.downloadURL))
                {
                    m_logger.Error("Branding url is empty");
                    return false;
                }
                // Appends the file name with a slash, so a download URL "X" becomes
                // "X/branding.zip".
                string bkurl = bi.downloadURL + "/" + zipFile;
                m_logger.DebugFormat("Branding url: {0}", bkurl);

                try
                {
                    HttpWebRequest req = WebRequest.Create(bkurl) as HttpWebRequest;
                    using (HttpWebResponse resp = req.GetResponse() as HttpWebResponse)
                    {
                        if (resp.StatusCode == HttpStatusCode.OK)
                        {
                            // FileShare.Read lets other readers open the file while it is written.
                            // The using blocks close the file before extraction reads it.
                            using (FileStream fOut = File.Open(targetFileName,
                                FileMode.Create, FileAccess.Write, FileShare.Read))
                            {
                                // A zero result from Copy is treated as a failed download and
                                // returns false before any extraction.
                                if (new StreamCopier().Copy(resp.GetResponseStream(), fOut) == 0)
                                {
                                    m_logger.ErrorFormat("Unable to copy branding.dll to {0}", targetFileName);
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                catch (WebException)
                {
                }

                return TELLERA.Components.Utils.ZipUtils.ExtractZipFile(targetFileName, brandingDir);
            }
            else
            {
                // Only STATUS_BAD_LOGIN gets a readable label. Status 0, for example, logs
                // "Branding error status 0 Unknown".
                string st = "Unknown";
                if (bi.status == STATUS_BAD_LOGIN)
                    st = "Could not login";

                m_logger.ErrorFormat("Branding error status {0} {1}", bi.status, st);
                return false;
            }

        }

        public CustomerCapabilities CustomerCapabilities
        {
            get { return m_capabilities; }
            set { m_capabilities = value; }
        }

        /// <summary>
        /// Succeeds only when the returned Status is exactly 1. A null or any other status returns
        /// false and keeps the previous cached capabilities.
        /// </summary>
        public bool LoadCustomerCapabilitiesByLogin(string userName, string password)
        {
            try
            {
                CustomerCapabilities cc = this.Service.getCustomerCapabilitiesByLogin(userName, password);
                if (cc.Status == null || cc.Status != 1) return false;

                m_capabilities = cc;
                return true;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while getting customer capabilites", e);
                throw new Exception("An error occurred while getting customer capabilites", e);
            }
        }

        /// <summary>
        /// Uses the locally stored key as it is, even when it is null or empty.
        /// </summary>
        public bool LoadCustomerCapabilitiesByRegistrationKey()
        {
            return LoadCustomerCapabilitiesByRegistrationKey(m_localRegistration.Key);
        }

        public bool LoadCustomerCapabilitiesByRegistrationKey(string key)
        {
            try
            {
                CustomerCapabilities cc = this.Service.getCustomerCapabilitiesByKey(key);
                if (cc.Status == null || cc.Status != 1) return false;

                m_capabilities = cc;
                return true;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while getting customer capabilites", e);
                throw new Exception("An error occurred while getting customer capabilites", e);
            }
        }

        /// <summary>
        /// Returns 1 and caches the capabilities when the service reports a login. Otherwise it
        /// returns the service's status cast to int, which callers can compare with the STATUS_
        /// constants.
        /// </summary>
        public int Login(string userName, string password)
        {
            try
            {
                LoginResponse resp = this.Service.login(userName, password);
                m_logger.Debug("the status is " + resp.Status);
                if (resp.IsLoggedIn)
                {
                    m_capabilities = resp.Capabilities;
                    return 1;
                }
                return (int)resp.Status;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while authenticating", e);
                throw new Exception("An error occurred while authenticating", e);
            }
        }

        /// <summary>
        /// Same as Login, but also passes an originator string to the service.
        /// </summary>
        public int Login3(string userName, string password, string originator)
        {
            try
            {
                LoginResponse resp = this.Service.login(userName, password, originator);
                m_logger.Debug("the status is " + resp.Status);
                if (resp.IsLoggedIn)
                {
                    m_capabilities = resp.Capabilities;
                    return 1;
                }
                return (int)resp.Status;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while authenticating", e);
                throw new Exception("An error occurred while authenticating", e);
            }
        }

        /// <summary>
        /// Supplies a fixed originator label for callers that have none.
        /// </summary>
        public int Login3(string username, string password)
        {
            return Login3(username, password, "RegistrationService Login");
        }

        /// <summary>
        /// Asks about an existing login by user name alone and follows the same return convention
        /// as Login.
        /// </summary>
        public int checkLoginStatus(string userName)
        {
            try
            {
                LoginResponse resp = this.Service.checkLoginStatus(userName);
                m_logger.Debug("the status is " + resp.Status);
                if (resp.IsLoggedIn)
                {
                    m_capabilities = resp.Capabilities;
                    return 1;
                }
                return (int)resp.Status;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while authenticating", e);
                throw new Exception("An error occurred while authenticating", e);
            }

        }

        /// <summary>
        /// Key-based login. With no stored key it returns false without contacting the service;
        /// otherwise success also caches the capabilities.
        /// </summary>
        public bool Login()
        {
            if (m_localRegistration.IsKeyEmpty) return false;

            try
            {
                LoginResponse resp = this.Service.login(m_localRegistration.toRegistrationData());
                if (resp.IsLoggedIn)
                {
                    m_capabilities = resp.Capabilities;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while authenticating", e);
                throw new Exception("An error occurred while authenticating", e);
            }
        }

        /// <summary>
        /// A null reply from the service becomes null here instead of an exception.
        /// </summary>
        public Registration GetRegistration(string key)
        {
            try
            {
                RegistrationData rd = this.Service.getRegistration(key);
                if (rd == null)
                    return null;
                return new Registration(rd);
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while querying registration data", e);
                throw new Exception("An error occurred while querying registration data", e);
            }
        }

        /// <summary>
        /// Returns the machine name of the first instance whose organization name matches exactly,
        /// with case counted, unlike Registration.Equals. For instances "Main" and "main",
        /// searching "main" finds the second one. Returns null when there is no match or no list.
        /// </summary>
        public String FindSyncManagerMachine(string orgName)
        {
            try
            {
                var allInstances = Service.getSyncManagerInstances(LocalRegistration.CustomerID);
                if (allInstances == null)
                    return null;
                for (int i = 0; i < allInstances.Length; i++)
                {
                    if (allInstances[i].orgName == orgName)
                        return allInstances[i].machineName;
                }
                return null;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while querying registration data", e);
                throw new Exception("An error occurred while querying registration data", e);
            }
        }

        /// <summary>
        /// Returns an empty array for a null reply, so callers can iterate without a null check.
        /// </summary>
        public Registration[] GetSyncManagerInstances()
        {
            try
            {
                RegistrationData[] rds = this.Service.getSyncManagerInstances(
                    this.LocalRegistration.CustomerID);

                if (rds == null)
                    return new Registration[0];

                Registration[] regs = new Registration[rds.Length];
                for (int i = 0; i < rds.Length; i++)
                    regs[i] = new Registration(rds[i]);

                return regs;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while getting SyncManager information", e);
                throw new Exception("An error occurred while getting SyncManager information", e);
            }
        }

        /// <summary>
        /// Registers an instance for this customer and machine. On STATUS_OK it stores the new key
        /// and uses the instance name as the organization name. It saves them before reporting the
        /// client version under the new key, so the key is already persisted if that report throws.
        /// </summary>
        public bool RegisterSyncManager(bool isPrimary, string instanceName)
        {
            try
            {
                RegistrationResp resp = this.Service.registerSyncManager(
                    m_localRegistration.CustomerID, instanceName, isPrimary, m_localRegistration.MachineName);

                if (resp.status == STATUS_OK)
                {
                    // Looks like it work.  Save off the key.
                    m_localRegistration.Key = resp.registrationKey;
                    m_localRegistration.OrgName = instanceName;
                    m_localRegistration.Save();
                    this.Service.saveClientVersion(m_localRegistration.Key, VersionStamp.thisVersion);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while querying registration data", e);
                throw new Exception("An error occurred while querying registration data", e);
            }
        }

        /// <summary>
        /// Makes two service calls. Any failure, including missing RSA keys, returns an object with
        /// status 0 and ErrorString set instead of throwing.
        /// </summary>
        public CustomerReplicationInformation GetCustomerReplicationInformation(string registrationKey)
        {
            try
            {
                // Get the data
                CustomerReplicationInfo custRepInfo = Service.getReplicationTransferInfo(registrationKey);
                ReplicationRSAKeys repRSAKeys = Service.getReplicationRSAKeys(registrationKey);

                // Store the data.
                CustomerReplicationInformation data = ParseCustomerReplication(custRepInfo);
                // The SSH keys are attached after parsing whatever status the transfer info
                // carried.
                data.SshHostPublicKey = repRSAKeys.hostPublicKey;
                data.SshUserPrivateKey = repRSAKeys.custPrivateKey;
                return data;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                string errorString = "An error occurred while getting the customers replication information.";
                m_logger.Error(errorString, e);
                CustomerReplicationInformation data = new CustomerReplicationInformation(0);
                data.ErrorString = errorString;
                return data;
            }
        }

        /// <summary>
        /// Registers a vault box with root credentials and returns the parsed replication info. A
        /// failure yields status 0 and an ErrorString, as in GetCustomerReplicationInformation.
        /// </summary>
        public CustomerReplicationInformation RegisterVaultBox(string rootLogin, string rootPassword,
                                                string vaultBoxDisplayName, string vaultBoxAddress, string version)
        {
            try
            {
                CustomerReplicationInfo custRepInfo =
                    Service.registerVaultBox(rootLogin, rootPassword, vaultBoxDisplayName, vaultBoxAddress, version);

                return ParseCustomerReplication(custRepInfo);
            }
            catch (Exception e)
            {
                Service.Disconnect();
                string errorString = "An error occurred while getting the customers replication information.";
                m_logger.Error(errorString, e);
                CustomerReplicationInformation data = new CustomerReplicationInformation(0);
                data.ErrorString = errorString;
                return data;
            }
        }

        /// <summary>
        /// Always copies the status. It copies the other fields only when the status equals
        /// STATUS_OK, mapping str1 to str5 by position to login, password, server, directory and
        /// public key XML. A null argument throws here, which the calling methods catch.
        /// </summary>
        public static CustomerReplicationInformation ParseCustomerReplication(CustomerReplicationInfo custRepInfo)
        {
            CustomerReplicationInformation data = new CustomerReplicationInformation(custRepInfo.status);
            if (custRepInfo.status == CustomerReplicationInformation.STATUS_OK)
            {
                data.RegistrationKey = custRepInfo.registrationKey;
                data.SFTPLogin = custRepInfo.str1;
                data.SFTPPassword = custRepInfo.str2;
                data.ReceivingServer = custRepInfo.str3;
                data.SFTPDirectory = custRepInfo.str4;
                data.PublicKeyXML = custRepInfo.str5;
            }
            return data;
        }

        /// <summary>
        /// Both overloads return null on failure instead of throwing.
        /// </summary>
        public string GetReplicationScopeKey(string userName, string password)
        {
            try
            {
                return Service.getReplicationScopeKey(userName, password);
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while getting replication scope key", e);
                return null;
            }
        }

        public string GetReplicationScopeKey()
        {
            try
            {
                return Service.getReplicationScopeKey(m_localRegistration.Key);
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while getting replication scope key", e);
                return null;
            }
        }

        /// <summary>
        /// Renames the instance on the server first, and changes and saves the local name only
        /// after the server accepts. If Save then throws, the method returns false even though the
        /// server rename went through.
        /// </summary>
        public bool RenameRegistration(string newName)
        {
            try
            {
                bool succeeded = Service.renameSyncManagerInstance(
                    m_localRegistration.Key,
                    m_localRegistration.OrgName,
                    newName);

                if (succeeded)
                {
                    m_localRegistration.OrgName = newName;
                    m_localRegistration.Save();
                }
                return succeeded;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while registering", e);
                return false;
            }
        }

        /// <summary>
        /// Returns either the service's log text or a fixed error message, both as plain strings,
        /// so the result type alone does not show which one it is.
        /// </summary>
        public string LogDistributedSyncData(string[] included, string[] excluded, string[] orphaned)
        {
            string log;

            try
            {
                log = Service.logDistributedSyncData(m_localRegistration.Key, included, excluded, orphaned);
                m_logger.Info(log);
                return log;
            }
            catch (Exception e)
            {
                Service.Disconnect();
                log = "An Error occurred while saving distributed sync data to the back end.";
                m_logger.Error(log, e);
                return log;
            }
        }

        /// <summary>
        /// Converts the service's version reply into the local VersionData type.
        /// </summary>
        public VersionData getCurrentVersionInfo()
        {
            try
            {
                VersionData rd = new VersionData();
                VersionInfo vi = Service.getCurrentVersion();
                rd.fromTransportVersionData(vi);
                return rd;
            }
            catch (Exception ex)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while getting most current version information", ex);
                throw new Exception("An error occured while getting most current version information", ex);
            }
        }

        /// <summary>
        /// Reports this build's version to the service. When the reply's status is non-zero, it
        /// adopts the URL the service returns and reports the version under the stored key if there
        /// is one. A null reply returns an empty VersionDetail.
        /// </summary>
        public VersionDetail checkThisVersionInfo()
        {
            try
            {
                VersionDetail rd = new VersionDetail();
                TELLERA.Datacenter.Legacy.RegistrationService.VersionDetail rvd = Service.checkClientVersion(VersionStamp.thisVersion);
                if (rvd != null)
                {
                    rd.fromTransportVersionDetail(rvd);
                    if (rvd.status != 0)
                    {
                        // Compares the URLs exactly and saves only when they differ, so a repeated
                        // check does not rewrite the configuration.
                        if (m_localRegistration.WebServicesUrl != rvd.url)
                        {
                            m_localRegistration.WebServicesUrl = rvd.url;
                            m_localRegistration.Save();
                        }
                        if (!m_localRegistration.IsKeyEmpty)
                        {
                            Service.saveClientVersion(m_localRegistration.Key, VersionStamp.thisVersion);
                        }
                    }
                }

                return rd;
            }
            catch (Exception ex)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while getting this version info", ex);
                throw new Exception("An error occurred while getting version info", ex);
            }
        }

        /// <summary>
        /// Returns null on failure instead of throwing.
        /// </summary>
        public String[] GetActiveMailboxZones()
        {
            try
            {
                return Service.getActiveMailBoxZones(m_localRegistration.Key);
            }
            catch (Exception ex)
            {
                Service.Disconnect();
                m_logger.Error("An Error occurred while getting the ActiveMailbox zones.", ex);
                return null;
            }
        }

        /// <summary>
        /// Reports this build's version under the given key; a failure is rethrown wrapped.
        /// </summary>
        public void SetVersionForRegistration(string key)
        {
            try
            {
                Service.saveClientVersion(key, VersionStamp.thisVersion);
            }
            catch (Exception ex)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while reporting the software version to the back end.", ex);
                throw new Exception("An error occurred while reporting the software version to the back end.", ex);
            }
        }

        /// <summary>
        /// Fetches the key with user credentials; a failure is rethrown wrapped instead of
        /// returning null.
        /// </summary>
        public string getPrivateXmlKey(string userName, string password)
        {
            try
            {
                return Service.getPrivateXmlKey(userName, password);
            }
            catch (Exception e)
            {
                Service.Disconnect();
                m_logger.Error("An error occurred while obtaining the customer private key fom the back end.", e);
                throw new Exception("An error occurred while obtaining the customer private key fom the back end", e);
            }
        }

        /// <summary>
        /// Registers the given ids under the stored key and returns the service's array unchanged;
        /// a failure is rethrown wrapped.
        /// </summary>
        public String[] GetOutlookAuthToken(String[] ids)
        {
            try
            {
                return Service.registerOutlookUsers(m_localRegistration.Key, ids);
            }
            catch (Exception ex)
            {
                Service.Disconnect();
                string errorMessage = "An error occurred while registering users for Outlook authentication.";
                m_logger.Error(errorMessage, ex);
                throw new Exception(errorMessage, ex);
            }
        }

    }
}

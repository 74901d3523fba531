#pragma warning disable 1591
namespace TELLERA.Datacenter.Legacy.RegistrationService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="RegistrationServiceBinding", Namespace="http://dalronex.com/wsdl/RegistrationService")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RegistrationData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(CustomerCapability))]
    public partial class RegistrationService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private bool useDefaultCredentialsSetExplicitly;

        internal RegistrationService(string Url) {
            this.Url = Url;
        }

        public virtual void Disconnect() {
            this.ConnectionGroupName = System.DateTime.Now.Ticks.ToString();
        }

        protected override System.Net.WebRequest GetWebRequest(System.Uri uri) {
            System.Net.HttpWebRequest request = ((System.Net.HttpWebRequest)(base.GetWebRequest(uri)));
            request.KeepAlive = false;
            if ((request.Proxy != null)) {
                request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }
            request.Timeout = 1800000;
            return request;
        }

        public RegistrationService() {
            this.Url = global::TELLERA.Datacenter.Properties.Settings.Default.tellera_datacenter_AuthService_AuthService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public VersionDetail checkClientVersion(string String_1) {
            object[] results = this.Invoke("checkClientVersion", new object[] {
                        String_1});
            return ((VersionDetail)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public LoginResp checkLoginStatus(string String_1) {
            object[] results = this.Invoke("checkLoginStatus", new object[] {
                        String_1});
            return ((LoginResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string[] getActiveMailBoxZones(string String_1) {
            object[] results = this.Invoke("getActiveMailBoxZones", new object[] {
                        String_1});
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public BrandingInfo getBrandingInfo(string String_1, string String_2) {
            object[] results = this.Invoke("getBrandingInfo", new object[] {
                        String_1,
                        String_2});
            return ((BrandingInfo)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public BrandingInfo getBrandingInfo3(string String_1, string String_2, string String_3) {
            object[] results = this.Invoke("getBrandingInfo3", new object[] {
                        String_1,
                        String_2,
                        String_3});
            return ((BrandingInfo)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public VersionInfo getCurrentVersion() {
            object[] results = this.Invoke("getCurrentVersion", new object[0]);
            return ((VersionInfo)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public LoginResp getCustomerCapabilitiesByKey(string String_1) {
            object[] results = this.Invoke("getCustomerCapabilitiesByKey", new object[] {
                        String_1});
            return ((LoginResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public LoginResp getCustomerCapabilitiesByLogin(string String_1, string String_2) {
            object[] results = this.Invoke("getCustomerCapabilitiesByLogin", new object[] {
                        String_1,
                        String_2});
            return ((LoginResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string getPrivateXmlKey(string String_1, string String_2) {
            object[] results = this.Invoke("getPrivateXmlKey", new object[] {
                        String_1,
                        String_2});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public RegistrationData getRegistration(string String_1) {
            object[] results = this.Invoke("getRegistration", new object[] {
                        String_1});
            return ((RegistrationData)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string getReplicationScopeKey(string String_1, string String_2) {
            object[] results = this.Invoke("getReplicationScopeKey", new object[] {
                        String_1,
                        String_2});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string getReplicationScopeKeyByKey(string String_1) {
            object[] results = this.Invoke("getReplicationScopeKeyByKey", new object[] {
                        String_1});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ReplicationRSAKeys getReplicationRSAKeys(string String_1) {
            object[] results = this.Invoke("getReplicationRSAKeys", new object[] {
                        String_1});
            return ((ReplicationRSAKeys)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public CustomerReplicationInfo getReplicationTransferInfo(string String_1) {
            object[] results = this.Invoke("getReplicationTransferInfo", new object[] {
                        String_1});
            return ((CustomerReplicationInfo)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public RegistrationData[] getSyncManagerInstances(int int_1) {
            object[] results = this.Invoke("getSyncManagerInstances", new object[] {
                        int_1});
            return ((RegistrationData[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string logDistributedSyncData(string String_1, string[] arrayOfstring_2, string[] arrayOfstring_3, string[] arrayOfstring_4) {
            object[] results = this.Invoke("logDistributedSyncData", new object[] {
                        String_1,
                        arrayOfstring_2,
                        arrayOfstring_3,
                        arrayOfstring_4});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public LoginResp login(string String_1, string String_2) {
            object[] results = this.Invoke("login", new object[] {
                        String_1,
                        String_2});
            return ((LoginResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public LoginResp login2(string String_1, string String_2, string String_3) {
            object[] results = this.Invoke("login2", new object[] {
                        String_1,
                        String_2,
                        String_3});
            return ((LoginResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public LoginResp login3(string String_1, string String_2, string String_3, bool boolean_4) {
            object[] results = this.Invoke("login3", new object[] {
                        String_1,
                        String_2,
                        String_3,
                        boolean_4});
            return ((LoginResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public LoginResp loginUsingRegistration(RegistrationData RegistrationData_1) {
            object[] results = this.Invoke("loginUsingRegistration", new object[] {
                        RegistrationData_1});
            return ((LoginResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public bool renameSyncManagerInstance(string String_1, string String_2, string String_3) {
            object[] results = this.Invoke("renameSyncManagerInstance", new object[] {
                        String_1,
                        String_2,
                        String_3});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public RegistrationResp registerAuthController(string String_1, string String_2, string String_3, string String_4, string String_5) {
            object[] results = this.Invoke("registerAuthController", new object[] {
                        String_1,
                        String_2,
                        String_3,
                        String_4,
                        String_5});
            return ((RegistrationResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string[] registerOutlookUsers(string String_1, string[] arrayOfstring_2) {
            object[] results = this.Invoke("registerOutlookUsers", new object[] {
                        String_1,
                        arrayOfstring_2});
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public RegistrationResp registerSyncManager(int int_1, string String_2, bool boolean_3, string String_4) {
            object[] results = this.Invoke("registerSyncManager", new object[] {
                        int_1,
                        String_2,
                        boolean_3,
                        String_4});
            return ((RegistrationResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public RegisterValderaResp registerValdera(string String_1, string String_2, string String_3, string String_4, int int_5) {
            object[] results = this.Invoke("registerValdera", new object[] {
                        String_1,
                        String_2,
                        String_3,
                        String_4,
                        int_5});
            return ((RegisterValderaResp)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public CustomerReplicationInfo registerVaultBox(string String_1, string String_2, string String_3, string String_4, string String_5) {
            object[] results = this.Invoke("registerVaultBox", new object[] {
                        String_1,
                        String_2,
                        String_3,
                        String_4,
                        String_5});
            return ((CustomerReplicationInfo)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public CustomerReplicationInfo registerVaultBox2(string String_1, string String_2, string String_3, string String_4, string String_5, string String_6, int int_7) {
            object[] results = this.Invoke("registerVaultBox2", new object[] {
                        String_1,
                        String_2,
                        String_3,
                        String_4,
                        String_5,
                        String_6,
                        int_7});
            return ((CustomerReplicationInfo)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public CustomerReplicationInfo registerVaultBox3(string String_1, string String_2, string String_3, string String_4, string String_5, string String_6, int int_7, string String_8) {
            object[] results = this.Invoke("registerVaultBox3", new object[] {
                        String_1,
                        String_2,
                        String_3,
                        String_4,
                        String_5,
                        String_6,
                        int_7,
                        String_8});
            return ((CustomerReplicationInfo)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        public void saveClientVersion(string String_1, string String_2) {
            this.Invoke("saveClientVersion", new object[] {
                        String_1,
                        String_2});
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public bool unregisterAuthController(string String_1) {
            object[] results = this.Invoke("unregisterAuthController", new object[] {
                        String_1});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public bool unregisterClient(string String_1) {
            object[] results = this.Invoke("unregisterClient", new object[] {
                        String_1});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public bool unregisterValdera(string String_1) {
            object[] results = this.Invoke("unregisterValdera", new object[] {
                        String_1});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/RegistrationService", ResponseNamespace="http://dalronex.com/wsdl/RegistrationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public bool unregisterVaultBox(string String_1) {
            object[] results = this.Invoke("unregisterVaultBox", new object[] {
                        String_1});
            return ((bool)(results[0]));
        }

        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}

#pragma warning disable 1591
namespace TELLERA.Datacenter.Legacy.AuthService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AuthServiceBinding", Namespace="http://dalronex.com/wsdl/AuthService")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AuthenticationRequest))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AuthenticationReply))]
    public partial class AuthService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private bool useDefaultCredentialsSetExplicitly;

        internal AuthService(string Url) {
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

        public AuthService() {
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

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/AuthService", ResponseNamespace="http://dalronex.com/wsdl/AuthService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public AuthenticationRequest[] getAuthenticationRequests(string String_1, string String_2, int int_3) {
            object[] results = this.Invoke("getAuthenticationRequests", new object[] {
                        String_1,
                        String_2,
                        int_3});
            return ((AuthenticationRequest[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/AuthService", ResponseNamespace="http://dalronex.com/wsdl/AuthService")]
        public void sendAuthenticationReplies(string String_1, AuthenticationReply[] arrayOfAuthenticationReply_2) {
            this.Invoke("sendAuthenticationReplies", new object[] {
                        String_1,
                        arrayOfAuthenticationReply_2});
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/AuthService")]
    public partial class AuthenticationRequest {

        private int idField;

        private string userNameField;

        private string passwordField;

        private string domainField;

        public int id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        public string userName {
            get {
                return this.userNameField;
            }
            set {
                this.userNameField = value;
            }
        }

        public string password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }

        public string domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/AuthService")]
    public partial class AuthenticationReply {

        private int idField;

        private int statusField;

        public int id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }
}

#pragma warning disable 1591
namespace TELLERA.Datacenter.Legacy.LogService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LogServiceBinding", Namespace="http://dalronex.com/wsdl/LogService")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(LogResult))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(MessageStatus))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(StatusEntry))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SystemMeasurement))]
    public partial class LogService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private bool useDefaultCredentialsSetExplicitly;

        internal LogService(string Url) {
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

        public LogService() {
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

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/LogService", ResponseNamespace="http://dalronex.com/wsdl/LogService")]
        public void log(string String_1, string String_2) {
            this.Invoke("log", new object[] {
                        String_1,
                        String_2});
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/LogService", ResponseNamespace="http://dalronex.com/wsdl/LogService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public LogResult logDebuggingInformation(string String_1, SystemMeasurement SystemMeasurement_2) {
            object[] results = this.Invoke("logDebuggingInformation", new object[] {
                        String_1,
                        SystemMeasurement_2});
            return ((LogResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/LogService", ResponseNamespace="http://dalronex.com/wsdl/LogService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public MessageStatus[] retrieveActiveMailboxMessageStatusForCustomer(string String_1) {
            object[] results = this.Invoke("retrieveActiveMailboxMessageStatusForCustomer", new object[] {
                        String_1});
            return ((MessageStatus[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/LogService", ResponseNamespace="http://dalronex.com/wsdl/LogService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public MessageStatus[] retrieveActiveMailboxMessageStatus(string String_1, string String_2) {
            object[] results = this.Invoke("retrieveActiveMailboxMessageStatus", new object[] {
                        String_1,
                        String_2});
            return ((MessageStatus[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/LogService", ResponseNamespace="http://dalronex.com/wsdl/LogService")]
        public void sendInformation(string String_1, string String_2, string String_3) {
            this.Invoke("sendInformation", new object[] {
                        String_1,
                        String_2,
                        String_3});
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/LogService", ResponseNamespace="http://dalronex.com/wsdl/LogService")]
        public void sendVaultBoxStatus(string String_1, StatusEntry[] arrayOfStatusEntry_2) {
            this.Invoke("sendVaultBoxStatus", new object[] {
                        String_1,
                        arrayOfStatusEntry_2});
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/LogService", ResponseNamespace="http://dalronex.com/wsdl/LogService")]
        public void storeActiveMailboxMessageStatus(string String_1, string String_2, string String_3, string String_4, string String_5) {
            this.Invoke("storeActiveMailboxMessageStatus", new object[] {
                        String_1,
                        String_2,
                        String_3,
                        String_4,
                        String_5});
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
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/LogService")]
    public partial class LogResult {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/LogService")]
    public partial class MessageStatus {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/LogService")]
    public partial class StatusEntry {
        public string name;
        public bool status;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/LogService")]
    public partial class SystemMeasurement {
    }
}

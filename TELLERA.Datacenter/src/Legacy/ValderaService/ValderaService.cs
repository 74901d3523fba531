namespace TELLERA.Datacenter.Legacy.ValderaService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ValderaServiceBinding", Namespace="http://dalronex.com/wsdl/ValderaService")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ReplicationServer))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SharedVaultBoxInformation))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ReplicationConfigVersion))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(LogEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ServerData))]
    public class ValderaService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getControllerConfigOperationCompleted;
        
        private System.Threading.SendOrPostCallback getValderaConfigOperationCompleted;
        
        private System.Threading.SendOrPostCallback getRimConfigOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendServerDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback getValderaConfigByUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback getValderaConfigByUser2OperationCompleted;
        
        private System.Threading.SendOrPostCallback getValderaConfigByKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllReplicationConfigsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllReplicationInformationOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        internal ValderaService(string Url) {
            this.Url = Url;
        }
        
        public virtual void Disconnect() {
            this.ConnectionGroupName = System.DateTime.Now.Ticks.ToString();
        }
        
        protected override System.Net.WebRequest GetWebRequest(System.Uri uri) {
            System.Net.HttpWebRequest webRequest = ((System.Net.HttpWebRequest)(base.GetWebRequest(uri)));
            webRequest.KeepAlive = false;
            if ((webRequest.Proxy != null)) {
                webRequest.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }
            webRequest.Timeout = 1800000;

            return webRequest;
        }

        /// <remarks/>
        public ValderaService() {
            this.Url = global::TELLERA.Datacenter.Properties.Settings.Default.tellera_datacenter_AuthService_AuthService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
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

        private getControllerConfigCompletedEventHandler getControllerConfigCompletedHandler;
        
        private getValderaConfigCompletedEventHandler getValderaConfigCompletedHandler;
        
        private getRimConfigCompletedEventHandler getRimConfigCompletedHandler;
        
        private sendServerDataCompletedEventHandler sendServerDataCompletedHandler;
        
        private getValderaConfigByUserCompletedEventHandler getValderaConfigByUserCompletedHandler;
        
        private getValderaConfigByUser2CompletedEventHandler getValderaConfigByUser2CompletedHandler;
        
        private getValderaConfigByKeyCompletedEventHandler getValderaConfigByKeyCompletedHandler;
        
        private getAllReplicationConfigsCompletedEventHandler getAllReplicationConfigsCompletedHandler;
        
        private getAllReplicationInformationCompletedEventHandler getAllReplicationInformationCompletedHandler;

        /// <remarks/>
        public event getControllerConfigCompletedEventHandler getControllerConfigCompleted {
            add {
                getControllerConfigCompletedEventHandler getControllerConfigCompletedEventHandler1 = this.getControllerConfigCompletedHandler;
                getControllerConfigCompletedEventHandler getControllerConfigCompletedEventHandler2;
                do {
                    getControllerConfigCompletedEventHandler2 = getControllerConfigCompletedEventHandler1;
                    getControllerConfigCompletedEventHandler getControllerConfigCompletedEventHandler3 = ((getControllerConfigCompletedEventHandler)(System.Delegate.Combine(getControllerConfigCompletedEventHandler2, value)));
                    getControllerConfigCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getControllerConfigCompletedHandler, getControllerConfigCompletedEventHandler3, getControllerConfigCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getControllerConfigCompletedEventHandler1, getControllerConfigCompletedEventHandler2) != true));
            }
            remove {
                getControllerConfigCompletedEventHandler getControllerConfigCompletedEventHandler1 = this.getControllerConfigCompletedHandler;
                getControllerConfigCompletedEventHandler getControllerConfigCompletedEventHandler2;
                do {
                    getControllerConfigCompletedEventHandler2 = getControllerConfigCompletedEventHandler1;
                    getControllerConfigCompletedEventHandler getControllerConfigCompletedEventHandler3 = ((getControllerConfigCompletedEventHandler)(System.Delegate.Remove(getControllerConfigCompletedEventHandler2, value)));
                    getControllerConfigCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getControllerConfigCompletedHandler, getControllerConfigCompletedEventHandler3, getControllerConfigCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getControllerConfigCompletedEventHandler1, getControllerConfigCompletedEventHandler2) != true));
            }
        }
        
        /// <remarks/>
        public event getValderaConfigCompletedEventHandler getValderaConfigCompleted {
            add {
                getValderaConfigCompletedEventHandler getValderaConfigCompletedEventHandler1 = this.getValderaConfigCompletedHandler;
                getValderaConfigCompletedEventHandler getValderaConfigCompletedEventHandler2;
                do {
                    getValderaConfigCompletedEventHandler2 = getValderaConfigCompletedEventHandler1;
                    getValderaConfigCompletedEventHandler getValderaConfigCompletedEventHandler3 = ((getValderaConfigCompletedEventHandler)(System.Delegate.Combine(getValderaConfigCompletedEventHandler2, value)));
                    getValderaConfigCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getValderaConfigCompletedHandler, getValderaConfigCompletedEventHandler3, getValderaConfigCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getValderaConfigCompletedEventHandler1, getValderaConfigCompletedEventHandler2) != true));
            }
            remove {
                getValderaConfigCompletedEventHandler getValderaConfigCompletedEventHandler1 = this.getValderaConfigCompletedHandler;
                getValderaConfigCompletedEventHandler getValderaConfigCompletedEventHandler2;
                do {
                    getValderaConfigCompletedEventHandler2 = getValderaConfigCompletedEventHandler1;
                    getValderaConfigCompletedEventHandler getValderaConfigCompletedEventHandler3 = ((getValderaConfigCompletedEventHandler)(System.Delegate.Remove(getValderaConfigCompletedEventHandler2, value)));
                    getValderaConfigCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getValderaConfigCompletedHandler, getValderaConfigCompletedEventHandler3, getValderaConfigCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getValderaConfigCompletedEventHandler1, getValderaConfigCompletedEventHandler2) != true));
            }
        }
        
        /// <remarks/>
        public event getRimConfigCompletedEventHandler getRimConfigCompleted {
            add {
                getRimConfigCompletedEventHandler getRimConfigCompletedEventHandler1 = this.getRimConfigCompletedHandler;
                getRimConfigCompletedEventHandler getRimConfigCompletedEventHandler2;
                do {
                    getRimConfigCompletedEventHandler2 = getRimConfigCompletedEventHandler1;
                    getRimConfigCompletedEventHandler getRimConfigCompletedEventHandler3 = ((getRimConfigCompletedEventHandler)(System.Delegate.Combine(getRimConfigCompletedEventHandler2, value)));
                    getRimConfigCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getRimConfigCompletedHandler, getRimConfigCompletedEventHandler3, getRimConfigCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getRimConfigCompletedEventHandler1, getRimConfigCompletedEventHandler2) != true));
            }
            remove {
                getRimConfigCompletedEventHandler getRimConfigCompletedEventHandler1 = this.getRimConfigCompletedHandler;
                getRimConfigCompletedEventHandler getRimConfigCompletedEventHandler2;
                do {
                    getRimConfigCompletedEventHandler2 = getRimConfigCompletedEventHandler1;
                    getRimConfigCompletedEventHandler getRimConfigCompletedEventHandler3 = ((getRimConfigCompletedEventHandler)(System.Delegate.Remove(getRimConfigCompletedEventHandler2, value)));
                    getRimConfigCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getRimConfigCompletedHandler, getRimConfigCompletedEventHandler3, getRimConfigCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getRimConfigCompletedEventHandler1, getRimConfigCompletedEventHandler2) != true));
            }
        }
        
        /// <remarks/>
        public event sendServerDataCompletedEventHandler sendServerDataCompleted {
            add {
                sendServerDataCompletedEventHandler sendServerDataCompletedEventHandler1 = this.sendServerDataCompletedHandler;
                sendServerDataCompletedEventHandler sendServerDataCompletedEventHandler2;
                do {
                    sendServerDataCompletedEventHandler2 = sendServerDataCompletedEventHandler1;
                    sendServerDataCompletedEventHandler sendServerDataCompletedEventHandler3 = ((sendServerDataCompletedEventHandler)(System.Delegate.Combine(sendServerDataCompletedEventHandler2, value)));
                    sendServerDataCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.sendServerDataCompletedHandler, sendServerDataCompletedEventHandler3, sendServerDataCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(sendServerDataCompletedEventHandler1, sendServerDataCompletedEventHandler2) != true));
            }
            remove {
                sendServerDataCompletedEventHandler sendServerDataCompletedEventHandler1 = this.sendServerDataCompletedHandler;
                sendServerDataCompletedEventHandler sendServerDataCompletedEventHandler2;
                do {
                    sendServerDataCompletedEventHandler2 = sendServerDataCompletedEventHandler1;
                    sendServerDataCompletedEventHandler sendServerDataCompletedEventHandler3 = ((sendServerDataCompletedEventHandler)(System.Delegate.Remove(sendServerDataCompletedEventHandler2, value)));
                    sendServerDataCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.sendServerDataCompletedHandler, sendServerDataCompletedEventHandler3, sendServerDataCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(sendServerDataCompletedEventHandler1, sendServerDataCompletedEventHandler2) != true));
            }
        }
        
        /// <remarks/>
        public event getValderaConfigByUserCompletedEventHandler getValderaConfigByUserCompleted {
            add {
                getValderaConfigByUserCompletedEventHandler getValderaConfigByUserCompletedEventHandler1 = this.getValderaConfigByUserCompletedHandler;
                getValderaConfigByUserCompletedEventHandler getValderaConfigByUserCompletedEventHandler2;
                do {
                    getValderaConfigByUserCompletedEventHandler2 = getValderaConfigByUserCompletedEventHandler1;
                    getValderaConfigByUserCompletedEventHandler getValderaConfigByUserCompletedEventHandler3 = ((getValderaConfigByUserCompletedEventHandler)(System.Delegate.Combine(getValderaConfigByUserCompletedEventHandler2, value)));
                    getValderaConfigByUserCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getValderaConfigByUserCompletedHandler, getValderaConfigByUserCompletedEventHandler3, getValderaConfigByUserCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getValderaConfigByUserCompletedEventHandler1, getValderaConfigByUserCompletedEventHandler2) != true));
            }
            remove {
                getValderaConfigByUserCompletedEventHandler getValderaConfigByUserCompletedEventHandler1 = this.getValderaConfigByUserCompletedHandler;
                getValderaConfigByUserCompletedEventHandler getValderaConfigByUserCompletedEventHandler2;
                do {
                    getValderaConfigByUserCompletedEventHandler2 = getValderaConfigByUserCompletedEventHandler1;
                    getValderaConfigByUserCompletedEventHandler getValderaConfigByUserCompletedEventHandler3 = ((getValderaConfigByUserCompletedEventHandler)(System.Delegate.Remove(getValderaConfigByUserCompletedEventHandler2, value)));
                    getValderaConfigByUserCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getValderaConfigByUserCompletedHandler, getValderaConfigByUserCompletedEventHandler3, getValderaConfigByUserCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getValderaConfigByUserCompletedEventHandler1, getValderaConfigByUserCompletedEventHandler2) != true));
            }
        }
        
        /// <remarks/>
        public event getValderaConfigByUser2CompletedEventHandler getValderaConfigByUser2Completed {
            add {
                getValderaConfigByUser2CompletedEventHandler getValderaConfigByUser2CompletedEventHandler1 = this.getValderaConfigByUser2CompletedHandler;
                getValderaConfigByUser2CompletedEventHandler getValderaConfigByUser2CompletedEventHandler2;
                do {
                    getValderaConfigByUser2CompletedEventHandler2 = getValderaConfigByUser2CompletedEventHandler1;
                    getValderaConfigByUser2CompletedEventHandler getValderaConfigByUser2CompletedEventHandler3 = ((getValderaConfigByUser2CompletedEventHandler)(System.Delegate.Combine(getValderaConfigByUser2CompletedEventHandler2, value)));
                    getValderaConfigByUser2CompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getValderaConfigByUser2CompletedHandler, getValderaConfigByUser2CompletedEventHandler3, getValderaConfigByUser2CompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getValderaConfigByUser2CompletedEventHandler1, getValderaConfigByUser2CompletedEventHandler2) != true));
            }
            remove {
                getValderaConfigByUser2CompletedEventHandler getValderaConfigByUser2CompletedEventHandler1 = this.getValderaConfigByUser2CompletedHandler;
                getValderaConfigByUser2CompletedEventHandler getValderaConfigByUser2CompletedEventHandler2;
                do {
                    getValderaConfigByUser2CompletedEventHandler2 = getValderaConfigByUser2CompletedEventHandler1;
                    getValderaConfigByUser2CompletedEventHandler getValderaConfigByUser2CompletedEventHandler3 = ((getValderaConfigByUser2CompletedEventHandler)(System.Delegate.Remove(getValderaConfigByUser2CompletedEventHandler2, value)));
                    getValderaConfigByUser2CompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getValderaConfigByUser2CompletedHandler, getValderaConfigByUser2CompletedEventHandler3, getValderaConfigByUser2CompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getValderaConfigByUser2CompletedEventHandler1, getValderaConfigByUser2CompletedEventHandler2) != true));
            }
        }
        
        /// <remarks/>
        public event getValderaConfigByKeyCompletedEventHandler getValderaConfigByKeyCompleted {
            add {
                getValderaConfigByKeyCompletedEventHandler getValderaConfigByKeyCompletedEventHandler1 = this.getValderaConfigByKeyCompletedHandler;
                getValderaConfigByKeyCompletedEventHandler getValderaConfigByKeyCompletedEventHandler2;
                do {
                    getValderaConfigByKeyCompletedEventHandler2 = getValderaConfigByKeyCompletedEventHandler1;
                    getValderaConfigByKeyCompletedEventHandler getValderaConfigByKeyCompletedEventHandler3 = ((getValderaConfigByKeyCompletedEventHandler)(System.Delegate.Combine(getValderaConfigByKeyCompletedEventHandler2, value)));
                    getValderaConfigByKeyCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getValderaConfigByKeyCompletedHandler, getValderaConfigByKeyCompletedEventHandler3, getValderaConfigByKeyCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getValderaConfigByKeyCompletedEventHandler1, getValderaConfigByKeyCompletedEventHandler2) != true));
            }
            remove {
                getValderaConfigByKeyCompletedEventHandler getValderaConfigByKeyCompletedEventHandler1 = this.getValderaConfigByKeyCompletedHandler;
                getValderaConfigByKeyCompletedEventHandler getValderaConfigByKeyCompletedEventHandler2;
                do {
                    getValderaConfigByKeyCompletedEventHandler2 = getValderaConfigByKeyCompletedEventHandler1;
                    getValderaConfigByKeyCompletedEventHandler getValderaConfigByKeyCompletedEventHandler3 = ((getValderaConfigByKeyCompletedEventHandler)(System.Delegate.Remove(getValderaConfigByKeyCompletedEventHandler2, value)));
                    getValderaConfigByKeyCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getValderaConfigByKeyCompletedHandler, getValderaConfigByKeyCompletedEventHandler3, getValderaConfigByKeyCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getValderaConfigByKeyCompletedEventHandler1, getValderaConfigByKeyCompletedEventHandler2) != true));
            }
        }
        
        /// <remarks/>
        public event getAllReplicationConfigsCompletedEventHandler getAllReplicationConfigsCompleted {
            add {
                getAllReplicationConfigsCompletedEventHandler getAllReplicationConfigsCompletedEventHandler1 = this.getAllReplicationConfigsCompletedHandler;
                getAllReplicationConfigsCompletedEventHandler getAllReplicationConfigsCompletedEventHandler2;
                do {
                    getAllReplicationConfigsCompletedEventHandler2 = getAllReplicationConfigsCompletedEventHandler1;
                    getAllReplicationConfigsCompletedEventHandler getAllReplicationConfigsCompletedEventHandler3 = ((getAllReplicationConfigsCompletedEventHandler)(System.Delegate.Combine(getAllReplicationConfigsCompletedEventHandler2, value)));
                    getAllReplicationConfigsCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getAllReplicationConfigsCompletedHandler, getAllReplicationConfigsCompletedEventHandler3, getAllReplicationConfigsCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getAllReplicationConfigsCompletedEventHandler1, getAllReplicationConfigsCompletedEventHandler2) != true));
            }
            remove {
                getAllReplicationConfigsCompletedEventHandler getAllReplicationConfigsCompletedEventHandler1 = this.getAllReplicationConfigsCompletedHandler;
                getAllReplicationConfigsCompletedEventHandler getAllReplicationConfigsCompletedEventHandler2;
                do {
                    getAllReplicationConfigsCompletedEventHandler2 = getAllReplicationConfigsCompletedEventHandler1;
                    getAllReplicationConfigsCompletedEventHandler getAllReplicationConfigsCompletedEventHandler3 = ((getAllReplicationConfigsCompletedEventHandler)(System.Delegate.Remove(getAllReplicationConfigsCompletedEventHandler2, value)));
                    getAllReplicationConfigsCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getAllReplicationConfigsCompletedHandler, getAllReplicationConfigsCompletedEventHandler3, getAllReplicationConfigsCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getAllReplicationConfigsCompletedEventHandler1, getAllReplicationConfigsCompletedEventHandler2) != true));
            }
        }
        
        /// <remarks/>
        public event getAllReplicationInformationCompletedEventHandler getAllReplicationInformationCompleted {
            add {
                getAllReplicationInformationCompletedEventHandler getAllReplicationInformationCompletedEventHandler1 = this.getAllReplicationInformationCompletedHandler;
                getAllReplicationInformationCompletedEventHandler getAllReplicationInformationCompletedEventHandler2;
                do {
                    getAllReplicationInformationCompletedEventHandler2 = getAllReplicationInformationCompletedEventHandler1;
                    getAllReplicationInformationCompletedEventHandler getAllReplicationInformationCompletedEventHandler3 = ((getAllReplicationInformationCompletedEventHandler)(System.Delegate.Combine(getAllReplicationInformationCompletedEventHandler2, value)));
                    getAllReplicationInformationCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getAllReplicationInformationCompletedHandler, getAllReplicationInformationCompletedEventHandler3, getAllReplicationInformationCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getAllReplicationInformationCompletedEventHandler1, getAllReplicationInformationCompletedEventHandler2) != true));
            }
            remove {
                getAllReplicationInformationCompletedEventHandler getAllReplicationInformationCompletedEventHandler1 = this.getAllReplicationInformationCompletedHandler;
                getAllReplicationInformationCompletedEventHandler getAllReplicationInformationCompletedEventHandler2;
                do {
                    getAllReplicationInformationCompletedEventHandler2 = getAllReplicationInformationCompletedEventHandler1;
                    getAllReplicationInformationCompletedEventHandler getAllReplicationInformationCompletedEventHandler3 = ((getAllReplicationInformationCompletedEventHandler)(System.Delegate.Remove(getAllReplicationInformationCompletedEventHandler2, value)));
                    getAllReplicationInformationCompletedEventHandler1 = System.Threading.Interlocked.CompareExchange(ref this.getAllReplicationInformationCompletedHandler, getAllReplicationInformationCompletedEventHandler3, getAllReplicationInformationCompletedEventHandler2);
                }
                while ((object.ReferenceEquals(getAllReplicationInformationCompletedEventHandler1, getAllReplicationInformationCompletedEventHandler2) != true));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/ValderaService", ResponseNamespace="http://dalronex.com/wsdl/ValderaService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ControllerDataResponse getControllerConfig(string String_1, ControllerDataRequest ControllerDataRequest_2) {
            object[] results = this.Invoke("getControllerConfig", new object[] {
                        String_1,
                        ControllerDataRequest_2});
            return ((ControllerDataResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getControllerConfigAsync(string String_1, ControllerDataRequest ControllerDataRequest_2) {
            this.getControllerConfigAsync(String_1, ControllerDataRequest_2, null);
        }
        
        /// <remarks/>
        public void getControllerConfigAsync(string String_1, ControllerDataRequest ControllerDataRequest_2, object userState) {
            if ((this.getControllerConfigOperationCompleted == null)) {
                this.getControllerConfigOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetControllerConfigOperationCompleted);
            }
            this.InvokeAsync("getControllerConfig", new object[] {
                        String_1,
                        ControllerDataRequest_2}, this.getControllerConfigOperationCompleted, userState);
        }
        
        private void OngetControllerConfigOperationCompleted(object arg) {
            if ((this.getControllerConfigCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getControllerConfigCompletedHandler(this, new getControllerConfigCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/ValderaService", ResponseNamespace="http://dalronex.com/wsdl/ValderaService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ValderaDataResponse getValderaConfig(string String_1, ValderaDataRequest ValderaDataRequest_2) {
            object[] results = this.Invoke("getValderaConfig", new object[] {
                        String_1,
                        ValderaDataRequest_2});
            return ((ValderaDataResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getValderaConfigAsync(string String_1, ValderaDataRequest ValderaDataRequest_2) {
            this.getValderaConfigAsync(String_1, ValderaDataRequest_2, null);
        }
        
        /// <remarks/>
        public void getValderaConfigAsync(string String_1, ValderaDataRequest ValderaDataRequest_2, object userState) {
            if ((this.getValderaConfigOperationCompleted == null)) {
                this.getValderaConfigOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetValderaConfigOperationCompleted);
            }
            this.InvokeAsync("getValderaConfig", new object[] {
                        String_1,
                        ValderaDataRequest_2}, this.getValderaConfigOperationCompleted, userState);
        }
        
        private void OngetValderaConfigOperationCompleted(object arg) {
            if ((this.getValderaConfigCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getValderaConfigCompletedHandler(this, new getValderaConfigCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/ValderaService", ResponseNamespace="http://dalronex.com/wsdl/ValderaService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public RimDataResponse getRimConfig(string String_1, RimDataRequest RimDataRequest_2) {
            object[] results = this.Invoke("getRimConfig", new object[] {
                        String_1,
                        RimDataRequest_2});
            return ((RimDataResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getRimConfigAsync(string String_1, RimDataRequest RimDataRequest_2) {
            this.getRimConfigAsync(String_1, RimDataRequest_2, null);
        }
        
        /// <remarks/>
        public void getRimConfigAsync(string String_1, RimDataRequest RimDataRequest_2, object userState) {
            if ((this.getRimConfigOperationCompleted == null)) {
                this.getRimConfigOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetRimConfigOperationCompleted);
            }
            this.InvokeAsync("getRimConfig", new object[] {
                        String_1,
                        RimDataRequest_2}, this.getRimConfigOperationCompleted, userState);
        }
        
        private void OngetRimConfigOperationCompleted(object arg) {
            if ((this.getRimConfigCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getRimConfigCompletedHandler(this, new getRimConfigCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/ValderaService", ResponseNamespace="http://dalronex.com/wsdl/ValderaService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string[] sendServerData(string String_1, int int_2, int int_3, ServerData[] arrayOfServerData_4) {
            object[] results = this.Invoke("sendServerData", new object[] {
                        String_1,
                        int_2,
                        int_3,
                        arrayOfServerData_4});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void sendServerDataAsync(string String_1, int int_2, int int_3, ServerData[] arrayOfServerData_4) {
            this.sendServerDataAsync(String_1, int_2, int_3, arrayOfServerData_4, null);
        }
        
        /// <remarks/>
        public void sendServerDataAsync(string String_1, int int_2, int int_3, ServerData[] arrayOfServerData_4, object userState) {
            if ((this.sendServerDataOperationCompleted == null)) {
                this.sendServerDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendServerDataOperationCompleted);
            }
            this.InvokeAsync("sendServerData", new object[] {
                        String_1,
                        int_2,
                        int_3,
                        arrayOfServerData_4}, this.sendServerDataOperationCompleted, userState);
        }
        
        private void OnsendServerDataOperationCompleted(object arg) {
            if ((this.sendServerDataCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendServerDataCompletedHandler(this, new sendServerDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/ValderaService", ResponseNamespace="http://dalronex.com/wsdl/ValderaService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ValderaDataResponse getValderaConfigByUser(string String_1, string String_2) {
            object[] results = this.Invoke("getValderaConfigByUser", new object[] {
                        String_1,
                        String_2});
            return ((ValderaDataResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getValderaConfigByUserAsync(string String_1, string String_2) {
            this.getValderaConfigByUserAsync(String_1, String_2, null);
        }
        
        /// <remarks/>
        public void getValderaConfigByUserAsync(string String_1, string String_2, object userState) {
            if ((this.getValderaConfigByUserOperationCompleted == null)) {
                this.getValderaConfigByUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetValderaConfigByUserOperationCompleted);
            }
            this.InvokeAsync("getValderaConfigByUser", new object[] {
                        String_1,
                        String_2}, this.getValderaConfigByUserOperationCompleted, userState);
        }
        
        private void OngetValderaConfigByUserOperationCompleted(object arg) {
            if ((this.getValderaConfigByUserCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getValderaConfigByUserCompletedHandler(this, new getValderaConfigByUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/ValderaService", ResponseNamespace="http://dalronex.com/wsdl/ValderaService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ValderaDataResponse getValderaConfigByUser2(string String_1, string String_2, string String_3) {
            object[] results = this.Invoke("getValderaConfigByUser2", new object[] {
                        String_1,
                        String_2,
                        String_3});
            return ((ValderaDataResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getValderaConfigByUser2Async(string String_1, string String_2, string String_3) {
            this.getValderaConfigByUser2Async(String_1, String_2, String_3, null);
        }
        
        /// <remarks/>
        public void getValderaConfigByUser2Async(string String_1, string String_2, string String_3, object userState) {
            if ((this.getValderaConfigByUser2OperationCompleted == null)) {
                this.getValderaConfigByUser2OperationCompleted = new System.Threading.SendOrPostCallback(this.OngetValderaConfigByUser2OperationCompleted);
            }
            this.InvokeAsync("getValderaConfigByUser2", new object[] {
                        String_1,
                        String_2,
                        String_3}, this.getValderaConfigByUser2OperationCompleted, userState);
        }
        
        private void OngetValderaConfigByUser2OperationCompleted(object arg) {
            if ((this.getValderaConfigByUser2CompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getValderaConfigByUser2CompletedHandler(this, new getValderaConfigByUser2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/ValderaService", ResponseNamespace="http://dalronex.com/wsdl/ValderaService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ValderaDataResponse getValderaConfigByKey(string String_1) {
            object[] results = this.Invoke("getValderaConfigByKey", new object[] {
                        String_1});
            return ((ValderaDataResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getValderaConfigByKeyAsync(string String_1) {
            this.getValderaConfigByKeyAsync(String_1, null);
        }
        
        /// <remarks/>
        public void getValderaConfigByKeyAsync(string String_1, object userState) {
            if ((this.getValderaConfigByKeyOperationCompleted == null)) {
                this.getValderaConfigByKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetValderaConfigByKeyOperationCompleted);
            }
            this.InvokeAsync("getValderaConfigByKey", new object[] {
                        String_1}, this.getValderaConfigByKeyOperationCompleted, userState);
        }
        
        private void OngetValderaConfigByKeyOperationCompleted(object arg) {
            if ((this.getValderaConfigByKeyCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getValderaConfigByKeyCompletedHandler(this, new getValderaConfigByKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/ValderaService", ResponseNamespace="http://dalronex.com/wsdl/ValderaService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ReplicationConfigSet getAllReplicationConfigs(ReplicationConfigVersion[] arrayOfReplicationConfigVersion_1, string String_2) {
            object[] results = this.Invoke("getAllReplicationConfigs", new object[] {
                        arrayOfReplicationConfigVersion_1,
                        String_2});
            return ((ReplicationConfigSet)(results[0]));
        }
        
        /// <remarks/>
        public void getAllReplicationConfigsAsync(ReplicationConfigVersion[] arrayOfReplicationConfigVersion_1, string String_2) {
            this.getAllReplicationConfigsAsync(arrayOfReplicationConfigVersion_1, String_2, null);
        }
        
        /// <remarks/>
        public void getAllReplicationConfigsAsync(ReplicationConfigVersion[] arrayOfReplicationConfigVersion_1, string String_2, object userState) {
            if ((this.getAllReplicationConfigsOperationCompleted == null)) {
                this.getAllReplicationConfigsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllReplicationConfigsOperationCompleted);
            }
            this.InvokeAsync("getAllReplicationConfigs", new object[] {
                        arrayOfReplicationConfigVersion_1,
                        String_2}, this.getAllReplicationConfigsOperationCompleted, userState);
        }
        
        private void OngetAllReplicationConfigsOperationCompleted(object arg) {
            if ((this.getAllReplicationConfigsCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllReplicationConfigsCompletedHandler(this, new getAllReplicationConfigsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/ValderaService", ResponseNamespace="http://dalronex.com/wsdl/ValderaService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public SharedVaultBoxInformation[] getAllReplicationInformation(string String_1) {
            object[] results = this.Invoke("getAllReplicationInformation", new object[] {
                        String_1});
            return ((SharedVaultBoxInformation[])(results[0]));
        }
        
        /// <remarks/>
        public void getAllReplicationInformationAsync(string String_1) {
            this.getAllReplicationInformationAsync(String_1, null);
        }
        
        /// <remarks/>
        public void getAllReplicationInformationAsync(string String_1, object userState) {
            if ((this.getAllReplicationInformationOperationCompleted == null)) {
                this.getAllReplicationInformationOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllReplicationInformationOperationCompleted);
            }
            this.InvokeAsync("getAllReplicationInformation", new object[] {
                        String_1}, this.getAllReplicationInformationOperationCompleted, userState);
        }
        
        private void OngetAllReplicationInformationOperationCompleted(object arg) {
            if ((this.getAllReplicationInformationCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllReplicationInformationCompletedHandler(this, new getAllReplicationInformationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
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

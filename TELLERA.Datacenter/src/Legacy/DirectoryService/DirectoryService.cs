#pragma warning disable 1591
namespace TELLERA.Datacenter.Legacy.DirectoryService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DirectoryServiceBinding", Namespace="http://dalronex.com/wsdl/DirectoryService")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ExchStore2))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(UserAccount2))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ExchServer3))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ExchSite3))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ExchServer2))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ExchSite2))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ExchSite))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ExchStore))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ExchServer))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(UserAccount))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PersonalDListWrapper))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(CalendarEntry))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(CalendarData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(WSDistributionListMember))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(WSDistributionListData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RimUserMapping))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ContactAccount2))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ContactData2))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DiffSavedResult))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ContactAccount))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AttributeData))]
    public class DirectoryService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getServerInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendTopologyDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendTopologyData2OperationCompleted;
        
        private System.Threading.SendOrPostCallback sendTopologyData3OperationCompleted;
        
        private System.Threading.SendOrPostCallback sendDirectoryDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendOneDirectoryChunkOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendOneDirectoryChunk2OperationCompleted;
        
        private System.Threading.SendOrPostCallback finishedDirectoryChunksOperationCompleted;
        
        private System.Threading.SendOrPostCallback finishedDirectoryChunks2OperationCompleted;
        
        private System.Threading.SendOrPostCallback sendContactDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendContactData2OperationCompleted;
        
        private System.Threading.SendOrPostCallback sendContactData3OperationCompleted;
        
        private System.Threading.SendOrPostCallback getServerInfoForOrgOperationCompleted;
        
        private System.Threading.SendOrPostCallback getServerInfoForOrg2OperationCompleted;
        
        private System.Threading.SendOrPostCallback getServerInfoByKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback getServerInfoForOrgByKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback canSyncDirectoryDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback canSyncRimDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendRimDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback finishedRimChunksOperationCompleted;
        
        private System.Threading.SendOrPostCallback canSyncContactDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback finishedDistributionListDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback finishedDistributionListData2OperationCompleted;
        
        private System.Threading.SendOrPostCallback sendDistributionListDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback logScheduleChangeOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendCalendarDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback canSyncCalendarDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback beginDataSend2OperationCompleted;
        
        private System.Threading.SendOrPostCallback beginDataSendOperationCompleted;
        
        private System.Threading.SendOrPostCallback logDataSendOperationCompleted;
        
        private System.Threading.SendOrPostCallback finishDataSend2OperationCompleted;
        
        private System.Threading.SendOrPostCallback finishDataSendOperationCompleted;
        
        private System.Threading.SendOrPostCallback savePDLSOperationCompleted;
        
        private System.Threading.SendOrPostCallback sendAvailableAttributesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSyncronizationAttributesOperationCompleted;
        
        private System.Threading.SendOrPostCallback beginSyncOperationCompleted;
        
        private System.Threading.SendOrPostCallback endSyncOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSyncStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback syncScheduleDataOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        internal DirectoryService(string Url) {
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
        public DirectoryService() {
            this.Url = TELLERA.Datacenter.Properties.Settings.Default.tellera_datacenter_AuthService_AuthService;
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

        public event getServerInfoCompletedEventHandler getServerInfoCompleted;

        public event sendTopologyDataCompletedEventHandler sendTopologyDataCompleted;

        public event sendTopologyData2CompletedEventHandler sendTopologyData2Completed;

        public event sendTopologyData3CompletedEventHandler sendTopologyData3Completed;

        public event sendDirectoryDataCompletedEventHandler sendDirectoryDataCompleted;

        public event sendOneDirectoryChunkCompletedEventHandler sendOneDirectoryChunkCompleted;

        public event sendOneDirectoryChunk2CompletedEventHandler sendOneDirectoryChunk2Completed;

        public event finishedDirectoryChunksCompletedEventHandler finishedDirectoryChunksCompleted;

        public event finishedDirectoryChunks2CompletedEventHandler finishedDirectoryChunks2Completed;

        public event sendContactDataCompletedEventHandler sendContactDataCompleted;

        public event sendContactData2CompletedEventHandler sendContactData2Completed;

        public event sendContactData3CompletedEventHandler sendContactData3Completed;

        public event getServerInfoForOrgCompletedEventHandler getServerInfoForOrgCompleted;

        public event getServerInfoForOrg2CompletedEventHandler getServerInfoForOrg2Completed;

        public event getServerInfoByKeyCompletedEventHandler getServerInfoByKeyCompleted;

        public event getServerInfoForOrgByKeyCompletedEventHandler getServerInfoForOrgByKeyCompleted;

        public event canSyncDirectoryDataCompletedEventHandler canSyncDirectoryDataCompleted;

        public event canSyncRimDataCompletedEventHandler canSyncRimDataCompleted;

        public event sendRimDataCompletedEventHandler sendRimDataCompleted;

        public event finishedRimChunksCompletedEventHandler finishedRimChunksCompleted;

        public event canSyncContactDataCompletedEventHandler canSyncContactDataCompleted;

        public event finishedDistributionListDataCompletedEventHandler finishedDistributionListDataCompleted;

        public event finishedDistributionListData2CompletedEventHandler finishedDistributionListData2Completed;

        public event sendDistributionListDataCompletedEventHandler sendDistributionListDataCompleted;

        public event logScheduleChangeCompletedEventHandler logScheduleChangeCompleted;

        public event sendCalendarDataCompletedEventHandler sendCalendarDataCompleted;

        public event canSyncCalendarDataCompletedEventHandler canSyncCalendarDataCompleted;

        public event beginDataSend2CompletedEventHandler beginDataSend2Completed;

        public event beginDataSendCompletedEventHandler beginDataSendCompleted;

        public event logDataSendCompletedEventHandler logDataSendCompleted;

        public event finishDataSend2CompletedEventHandler finishDataSend2Completed;

        public event finishDataSendCompletedEventHandler finishDataSendCompleted;

        public event savePDLSCompletedEventHandler savePDLSCompleted;

        public event sendAvailableAttributesCompletedEventHandler sendAvailableAttributesCompleted;

        public event getSyncronizationAttributesCompletedEventHandler getSyncronizationAttributesCompleted;

        public event beginSyncCompletedEventHandler beginSyncCompleted;

        public event endSyncCompletedEventHandler endSyncCompleted;
        
        public event getSyncStatusCompletedEventHandler getSyncStatusCompleted;
        
        public event syncScheduleDataCompletedEventHandler syncScheduleDataCompleted;
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ServerInfoResponse getServerInfo(string String_1, string String_2) {
            object[] results = this.Invoke("getServerInfo", new object[] {
                        String_1,
                        String_2});
            return ((ServerInfoResponse)(results[0]));
        }
        
        public void getServerInfoAsync(string String_1, string String_2) {
            this.getServerInfoAsync(String_1, String_2, null);
        }
        
        public void getServerInfoAsync(string String_1, string String_2, object userState) {
            if ((this.getServerInfoOperationCompleted == null)) {
                this.getServerInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetServerInfoOperationCompleted);
            }
            this.InvokeAsync("getServerInfo", new object[] {
                        String_1,
                        String_2}, this.getServerInfoOperationCompleted, userState);
        }
        
        private void OngetServerInfoOperationCompleted(object arg) {
            if ((this.getServerInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getServerInfoCompleted(this, new getServerInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string sendTopologyData(TopologyData TopologyData_1) {
            object[] results = this.Invoke("sendTopologyData", new object[] {
                        TopologyData_1});
            return ((string)(results[0]));
        }
        
        public void sendTopologyDataAsync(TopologyData TopologyData_1) {
            this.sendTopologyDataAsync(TopologyData_1, null);
        }
        
        public void sendTopologyDataAsync(TopologyData TopologyData_1, object userState) {
            if ((this.sendTopologyDataOperationCompleted == null)) {
                this.sendTopologyDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendTopologyDataOperationCompleted);
            }
            this.InvokeAsync("sendTopologyData", new object[] {
                        TopologyData_1}, this.sendTopologyDataOperationCompleted, userState);
        }
        
        private void OnsendTopologyDataOperationCompleted(object arg) {
            if ((this.sendTopologyDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendTopologyDataCompleted(this, new sendTopologyDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string sendTopologyData2(TopologyData2 TopologyData2_1) {
            object[] results = this.Invoke("sendTopologyData2", new object[] {
                        TopologyData2_1});
            return ((string)(results[0]));
        }
        
        public void sendTopologyData2Async(TopologyData2 TopologyData2_1) {
            this.sendTopologyData2Async(TopologyData2_1, null);
        }
        
        public void sendTopologyData2Async(TopologyData2 TopologyData2_1, object userState) {
            if ((this.sendTopologyData2OperationCompleted == null)) {
                this.sendTopologyData2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendTopologyData2OperationCompleted);
            }
            this.InvokeAsync("sendTopologyData2", new object[] {
                        TopologyData2_1}, this.sendTopologyData2OperationCompleted, userState);
        }
        
        private void OnsendTopologyData2OperationCompleted(object arg) {
            if ((this.sendTopologyData2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendTopologyData2Completed(this, new sendTopologyData2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string sendTopologyData3(TopologyData3 TopologyData3_1) {
            object[] results = this.Invoke("sendTopologyData3", new object[] {
                        TopologyData3_1});
            return ((string)(results[0]));
        }
        
        public void sendTopologyData3Async(TopologyData3 TopologyData3_1) {
            this.sendTopologyData3Async(TopologyData3_1, null);
        }
        
        public void sendTopologyData3Async(TopologyData3 TopologyData3_1, object userState) {
            if ((this.sendTopologyData3OperationCompleted == null)) {
                this.sendTopologyData3OperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendTopologyData3OperationCompleted);
            }
            this.InvokeAsync("sendTopologyData3", new object[] {
                        TopologyData3_1}, this.sendTopologyData3OperationCompleted, userState);
        }
        
        private void OnsendTopologyData3OperationCompleted(object arg) {
            if ((this.sendTopologyData3Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendTopologyData3Completed(this, new sendTopologyData3CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string sendDirectoryData(DirectoryData DirectoryData_1) {
            object[] results = this.Invoke("sendDirectoryData", new object[] {
                        DirectoryData_1});
            return ((string)(results[0]));
        }
        
        public void sendDirectoryDataAsync(DirectoryData DirectoryData_1) {
            this.sendDirectoryDataAsync(DirectoryData_1, null);
        }
        
        public void sendDirectoryDataAsync(DirectoryData DirectoryData_1, object userState) {
            if ((this.sendDirectoryDataOperationCompleted == null)) {
                this.sendDirectoryDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendDirectoryDataOperationCompleted);
            }
            this.InvokeAsync("sendDirectoryData", new object[] {
                        DirectoryData_1}, this.sendDirectoryDataOperationCompleted, userState);
        }
        
        private void OnsendDirectoryDataOperationCompleted(object arg) {
            if ((this.sendDirectoryDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendDirectoryDataCompleted(this, new sendDirectoryDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ChunkResults sendOneDirectoryChunk(DirectoryData DirectoryData_1, int int_2) {
            object[] results = this.Invoke("sendOneDirectoryChunk", new object[] {
                        DirectoryData_1,
                        int_2});
            return ((ChunkResults)(results[0]));
        }
        
        public void sendOneDirectoryChunkAsync(DirectoryData DirectoryData_1, int int_2) {
            this.sendOneDirectoryChunkAsync(DirectoryData_1, int_2, null);
        }

        public void sendOneDirectoryChunkAsync(DirectoryData DirectoryData_1, int int_2, object userState) {
            if ((this.sendOneDirectoryChunkOperationCompleted == null)) {
                this.sendOneDirectoryChunkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendOneDirectoryChunkOperationCompleted);
            }
            this.InvokeAsync("sendOneDirectoryChunk", new object[] {
                        DirectoryData_1,
                        int_2}, this.sendOneDirectoryChunkOperationCompleted, userState);
        }
        
        private void OnsendOneDirectoryChunkOperationCompleted(object arg) {
            if ((this.sendOneDirectoryChunkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendOneDirectoryChunkCompleted(this, new sendOneDirectoryChunkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ChunkResults sendOneDirectoryChunk2(DirectoryData2 DirectoryData2_1, int int_2) {
            object[] results = this.Invoke("sendOneDirectoryChunk2", new object[] {
                        DirectoryData2_1,
                        int_2});
            return ((ChunkResults)(results[0]));
        }
        
        public void sendOneDirectoryChunk2Async(DirectoryData2 DirectoryData2_1, int int_2) {
            this.sendOneDirectoryChunk2Async(DirectoryData2_1, int_2, null);
        }
        
        public void sendOneDirectoryChunk2Async(DirectoryData2 DirectoryData2_1, int int_2, object userState) {
            if ((this.sendOneDirectoryChunk2OperationCompleted == null)) {
                this.sendOneDirectoryChunk2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendOneDirectoryChunk2OperationCompleted);
            }
            this.InvokeAsync("sendOneDirectoryChunk2", new object[] {
                        DirectoryData2_1,
                        int_2}, this.sendOneDirectoryChunk2OperationCompleted, userState);
        }
        
        private void OnsendOneDirectoryChunk2OperationCompleted(object arg) {
            if ((this.sendOneDirectoryChunk2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendOneDirectoryChunk2Completed(this, new sendOneDirectoryChunk2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ChunkResults finishedDirectoryChunks(string String_1, string String_2, int int_3, ScheduleData ScheduleData_4) {
            object[] results = this.Invoke("finishedDirectoryChunks", new object[] {
                        String_1,
                        String_2,
                        int_3,
                        ScheduleData_4});
            return ((ChunkResults)(results[0]));
        }
        
        public void finishedDirectoryChunksAsync(string String_1, string String_2, int int_3, ScheduleData ScheduleData_4) {
            this.finishedDirectoryChunksAsync(String_1, String_2, int_3, ScheduleData_4, null);
        }
        
        public void finishedDirectoryChunksAsync(string String_1, string String_2, int int_3, ScheduleData ScheduleData_4, object userState) {
            if ((this.finishedDirectoryChunksOperationCompleted == null)) {
                this.finishedDirectoryChunksOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfinishedDirectoryChunksOperationCompleted);
            }
            this.InvokeAsync("finishedDirectoryChunks", new object[] {
                        String_1,
                        String_2,
                        int_3,
                        ScheduleData_4}, this.finishedDirectoryChunksOperationCompleted, userState);
        }
        
        private void OnfinishedDirectoryChunksOperationCompleted(object arg) {
            if ((this.finishedDirectoryChunksCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.finishedDirectoryChunksCompleted(this, new finishedDirectoryChunksCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ChunkResults finishedDirectoryChunks2(string String_1, string String_2, int int_3, int int_4, ScheduleData ScheduleData_5) {
            object[] results = this.Invoke("finishedDirectoryChunks2", new object[] {
                        String_1,
                        String_2,
                        int_3,
                        int_4,
                        ScheduleData_5});
            return ((ChunkResults)(results[0]));
        }
        
        public void finishedDirectoryChunks2Async(string String_1, string String_2, int int_3, int int_4, ScheduleData ScheduleData_5) {
            this.finishedDirectoryChunks2Async(String_1, String_2, int_3, int_4, ScheduleData_5, null);
        }
        
        public void finishedDirectoryChunks2Async(string String_1, string String_2, int int_3, int int_4, ScheduleData ScheduleData_5, object userState) {
            if ((this.finishedDirectoryChunks2OperationCompleted == null)) {
                this.finishedDirectoryChunks2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnfinishedDirectoryChunks2OperationCompleted);
            }
            this.InvokeAsync("finishedDirectoryChunks2", new object[] {
                        String_1,
                        String_2,
                        int_3,
                        int_4,
                        ScheduleData_5}, this.finishedDirectoryChunks2OperationCompleted, userState);
        }
        
        private void OnfinishedDirectoryChunks2OperationCompleted(object arg) {
            if ((this.finishedDirectoryChunks2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.finishedDirectoryChunks2Completed(this, new finishedDirectoryChunks2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string sendContactData(ContactData ContactData_1) {
            object[] results = this.Invoke("sendContactData", new object[] {
                        ContactData_1});
            return ((string)(results[0]));
        }
        
        public void sendContactDataAsync(ContactData ContactData_1) {
            this.sendContactDataAsync(ContactData_1, null);
        }
        
        public void sendContactDataAsync(ContactData ContactData_1, object userState) {
            if ((this.sendContactDataOperationCompleted == null)) {
                this.sendContactDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendContactDataOperationCompleted);
            }
            this.InvokeAsync("sendContactData", new object[] {
                        ContactData_1}, this.sendContactDataOperationCompleted, userState);
        }
        
        private void OnsendContactDataOperationCompleted(object arg) {
            if ((this.sendContactDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendContactDataCompleted(this, new sendContactDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public DiffSavedResultSet sendContactData2(ContactData[] arrayOfContactData_1) {
            object[] results = this.Invoke("sendContactData2", new object[] {
                        arrayOfContactData_1});
            return ((DiffSavedResultSet)(results[0]));
        }
        
        public void sendContactData2Async(ContactData[] arrayOfContactData_1) {
            this.sendContactData2Async(arrayOfContactData_1, null);
        }
        
        public void sendContactData2Async(ContactData[] arrayOfContactData_1, object userState) {
            if ((this.sendContactData2OperationCompleted == null)) {
                this.sendContactData2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendContactData2OperationCompleted);
            }
            this.InvokeAsync("sendContactData2", new object[] {
                        arrayOfContactData_1}, this.sendContactData2OperationCompleted, userState);
        }
        
        private void OnsendContactData2OperationCompleted(object arg) {
            if ((this.sendContactData2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendContactData2Completed(this, new sendContactData2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public DiffSavedResultSet sendContactData3(ContactData2[] arrayOfContactData2_1) {
            object[] results = this.Invoke("sendContactData3", new object[] {
                        arrayOfContactData2_1});
            return ((DiffSavedResultSet)(results[0]));
        }
        
        public void sendContactData3Async(ContactData2[] arrayOfContactData2_1) {
            this.sendContactData3Async(arrayOfContactData2_1, null);
        }
        
        public void sendContactData3Async(ContactData2[] arrayOfContactData2_1, object userState) {
            if ((this.sendContactData3OperationCompleted == null)) {
                this.sendContactData3OperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendContactData3OperationCompleted);
            }
            this.InvokeAsync("sendContactData3", new object[] {
                        arrayOfContactData2_1}, this.sendContactData3OperationCompleted, userState);
        }
        
        private void OnsendContactData3OperationCompleted(object arg) {
            if ((this.sendContactData3Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendContactData3Completed(this, new sendContactData3CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ServerInfoResponse getServerInfoForOrg(string String_1, string String_2, string String_3) {
            object[] results = this.Invoke("getServerInfoForOrg", new object[] {
                        String_1,
                        String_2,
                        String_3});
            return ((ServerInfoResponse)(results[0]));
        }
        
        public void getServerInfoForOrgAsync(string String_1, string String_2, string String_3) {
            this.getServerInfoForOrgAsync(String_1, String_2, String_3, null);
        }
        
        public void getServerInfoForOrgAsync(string String_1, string String_2, string String_3, object userState) {
            if ((this.getServerInfoForOrgOperationCompleted == null)) {
                this.getServerInfoForOrgOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetServerInfoForOrgOperationCompleted);
            }
            this.InvokeAsync("getServerInfoForOrg", new object[] {
                        String_1,
                        String_2,
                        String_3}, this.getServerInfoForOrgOperationCompleted, userState);
        }
        
        private void OngetServerInfoForOrgOperationCompleted(object arg) {
            if ((this.getServerInfoForOrgCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getServerInfoForOrgCompleted(this, new getServerInfoForOrgCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ServerInfoResponse getServerInfoForOrg2(string String_1, string String_2, string String_3, string String_4) {
            object[] results = this.Invoke("getServerInfoForOrg2", new object[] {
                        String_1,
                        String_2,
                        String_3,
                        String_4});
            return ((ServerInfoResponse)(results[0]));
        }
        
        public void getServerInfoForOrg2Async(string String_1, string String_2, string String_3, string String_4) {
            this.getServerInfoForOrg2Async(String_1, String_2, String_3, String_4, null);
        }
        
        public void getServerInfoForOrg2Async(string String_1, string String_2, string String_3, string String_4, object userState) {
            if ((this.getServerInfoForOrg2OperationCompleted == null)) {
                this.getServerInfoForOrg2OperationCompleted = new System.Threading.SendOrPostCallback(this.OngetServerInfoForOrg2OperationCompleted);
            }
            this.InvokeAsync("getServerInfoForOrg2", new object[] {
                        String_1,
                        String_2,
                        String_3,
                        String_4}, this.getServerInfoForOrg2OperationCompleted, userState);
        }
        
        private void OngetServerInfoForOrg2OperationCompleted(object arg) {
            if ((this.getServerInfoForOrg2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getServerInfoForOrg2Completed(this, new getServerInfoForOrg2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ServerInfoResponse getServerInfoByKey(string String_1) {
            object[] results = this.Invoke("getServerInfoByKey", new object[] {
                        String_1});
            return ((ServerInfoResponse)(results[0]));
        }
        
        public void getServerInfoByKeyAsync(string String_1) {
            this.getServerInfoByKeyAsync(String_1, null);
        }
        
        public void getServerInfoByKeyAsync(string String_1, object userState) {
            if ((this.getServerInfoByKeyOperationCompleted == null)) {
                this.getServerInfoByKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetServerInfoByKeyOperationCompleted);
            }
            this.InvokeAsync("getServerInfoByKey", new object[] {
                        String_1}, this.getServerInfoByKeyOperationCompleted, userState);
        }
        
        private void OngetServerInfoByKeyOperationCompleted(object arg) {
            if ((this.getServerInfoByKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getServerInfoByKeyCompleted(this, new getServerInfoByKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ServerInfoResponse getServerInfoForOrgByKey(string String_1, string String_2) {
            object[] results = this.Invoke("getServerInfoForOrgByKey", new object[] {
                        String_1,
                        String_2});
            return ((ServerInfoResponse)(results[0]));
        }
        
        public void getServerInfoForOrgByKeyAsync(string String_1, string String_2) {
            this.getServerInfoForOrgByKeyAsync(String_1, String_2, null);
        }
        
        public void getServerInfoForOrgByKeyAsync(string String_1, string String_2, object userState) {
            if ((this.getServerInfoForOrgByKeyOperationCompleted == null)) {
                this.getServerInfoForOrgByKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetServerInfoForOrgByKeyOperationCompleted);
            }
            this.InvokeAsync("getServerInfoForOrgByKey", new object[] {
                        String_1,
                        String_2}, this.getServerInfoForOrgByKeyOperationCompleted, userState);
        }
        
        private void OngetServerInfoForOrgByKeyOperationCompleted(object arg) {
            if ((this.getServerInfoForOrgByKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getServerInfoForOrgByKeyCompleted(this, new getServerInfoForOrgByKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public bool canSyncDirectoryData(string String_1, int int_2) {
            object[] results = this.Invoke("canSyncDirectoryData", new object[] {
                        String_1,
                        int_2});
            return ((bool)(results[0]));
        }
        
        public void canSyncDirectoryDataAsync(string String_1, int int_2) {
            this.canSyncDirectoryDataAsync(String_1, int_2, null);
        }
        
        public void canSyncDirectoryDataAsync(string String_1, int int_2, object userState) {
            if ((this.canSyncDirectoryDataOperationCompleted == null)) {
                this.canSyncDirectoryDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OncanSyncDirectoryDataOperationCompleted);
            }
            this.InvokeAsync("canSyncDirectoryData", new object[] {
                        String_1,
                        int_2}, this.canSyncDirectoryDataOperationCompleted, userState);
        }
        
        private void OncanSyncDirectoryDataOperationCompleted(object arg) {
            if ((this.canSyncDirectoryDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.canSyncDirectoryDataCompleted(this, new canSyncDirectoryDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public bool canSyncRimData(string String_1, int int_2) {
            object[] results = this.Invoke("canSyncRimData", new object[] {
                        String_1,
                        int_2});
            return ((bool)(results[0]));
        }
        
        public void canSyncRimDataAsync(string String_1, int int_2) {
            this.canSyncRimDataAsync(String_1, int_2, null);
        }
        
        public void canSyncRimDataAsync(string String_1, int int_2, object userState) {
            if ((this.canSyncRimDataOperationCompleted == null)) {
                this.canSyncRimDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OncanSyncRimDataOperationCompleted);
            }
            this.InvokeAsync("canSyncRimData", new object[] {
                        String_1,
                        int_2}, this.canSyncRimDataOperationCompleted, userState);
        }
        
        private void OncanSyncRimDataOperationCompleted(object arg) {
            if ((this.canSyncRimDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.canSyncRimDataCompleted(this, new canSyncRimDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ChunkResults sendRimData(int int_1, RimData RimData_2) {
            object[] results = this.Invoke("sendRimData", new object[] {
                        int_1,
                        RimData_2});
            return ((ChunkResults)(results[0]));
        }
        
        public void sendRimDataAsync(int int_1, RimData RimData_2) {
            this.sendRimDataAsync(int_1, RimData_2, null);
        }
        
        public void sendRimDataAsync(int int_1, RimData RimData_2, object userState) {
            if ((this.sendRimDataOperationCompleted == null)) {
                this.sendRimDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendRimDataOperationCompleted);
            }
            this.InvokeAsync("sendRimData", new object[] {
                        int_1,
                        RimData_2}, this.sendRimDataOperationCompleted, userState);
        }
        
        private void OnsendRimDataOperationCompleted(object arg) {
            if ((this.sendRimDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendRimDataCompleted(this, new sendRimDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public ChunkResults finishedRimChunks(string String_1, string String_2, int int_3, int int_4, ScheduleData ScheduleData_5) {
            object[] results = this.Invoke("finishedRimChunks", new object[] {
                        String_1,
                        String_2,
                        int_3,
                        int_4,
                        ScheduleData_5});
            return ((ChunkResults)(results[0]));
        }
        
        public void finishedRimChunksAsync(string String_1, string String_2, int int_3, int int_4, ScheduleData ScheduleData_5) {
            this.finishedRimChunksAsync(String_1, String_2, int_3, int_4, ScheduleData_5, null);
        }
        
        public void finishedRimChunksAsync(string String_1, string String_2, int int_3, int int_4, ScheduleData ScheduleData_5, object userState) {
            if ((this.finishedRimChunksOperationCompleted == null)) {
                this.finishedRimChunksOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfinishedRimChunksOperationCompleted);
            }
            this.InvokeAsync("finishedRimChunks", new object[] {
                        String_1,
                        String_2,
                        int_3,
                        int_4,
                        ScheduleData_5}, this.finishedRimChunksOperationCompleted, userState);
        }
        
        private void OnfinishedRimChunksOperationCompleted(object arg) {
            if ((this.finishedRimChunksCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.finishedRimChunksCompleted(this, new finishedRimChunksCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public bool canSyncContactData(string String_1, int int_2) {
            object[] results = this.Invoke("canSyncContactData", new object[] {
                        String_1,
                        int_2});
            return ((bool)(results[0]));
        }
        
        public void canSyncContactDataAsync(string String_1, int int_2) {
            this.canSyncContactDataAsync(String_1, int_2, null);
        }
        
        public void canSyncContactDataAsync(string String_1, int int_2, object userState) {
            if ((this.canSyncContactDataOperationCompleted == null)) {
                this.canSyncContactDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OncanSyncContactDataOperationCompleted);
            }
            this.InvokeAsync("canSyncContactData", new object[] {
                        String_1,
                        int_2}, this.canSyncContactDataOperationCompleted, userState);
        }
        
        private void OncanSyncContactDataOperationCompleted(object arg) {
            if ((this.canSyncContactDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.canSyncContactDataCompleted(this, new canSyncContactDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string finishedDistributionListData(string String_1, int int_2, int int_3) {
            object[] results = this.Invoke("finishedDistributionListData", new object[] {
                        String_1,
                        int_2,
                        int_3});
            return ((string)(results[0]));
        }
        
        public void finishedDistributionListDataAsync(string String_1, int int_2, int int_3) {
            this.finishedDistributionListDataAsync(String_1, int_2, int_3, null);
        }
        
        public void finishedDistributionListDataAsync(string String_1, int int_2, int int_3, object userState) {
            if ((this.finishedDistributionListDataOperationCompleted == null)) {
                this.finishedDistributionListDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfinishedDistributionListDataOperationCompleted);
            }
            this.InvokeAsync("finishedDistributionListData", new object[] {
                        String_1,
                        int_2,
                        int_3}, this.finishedDistributionListDataOperationCompleted, userState);
        }
        
        private void OnfinishedDistributionListDataOperationCompleted(object arg) {
            if ((this.finishedDistributionListDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.finishedDistributionListDataCompleted(this, new finishedDistributionListDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string finishedDistributionListData2(string String_1, int int_2, int int_3, string String_4) {
            object[] results = this.Invoke("finishedDistributionListData2", new object[] {
                        String_1,
                        int_2,
                        int_3,
                        String_4});
            return ((string)(results[0]));
        }
        
        public void finishedDistributionListData2Async(string String_1, int int_2, int int_3, string String_4) {
            this.finishedDistributionListData2Async(String_1, int_2, int_3, String_4, null);
        }
        
        public void finishedDistributionListData2Async(string String_1, int int_2, int int_3, string String_4, object userState) {
            if ((this.finishedDistributionListData2OperationCompleted == null)) {
                this.finishedDistributionListData2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnfinishedDistributionListData2OperationCompleted);
            }
            this.InvokeAsync("finishedDistributionListData2", new object[] {
                        String_1,
                        int_2,
                        int_3,
                        String_4}, this.finishedDistributionListData2OperationCompleted, userState);
        }
        
        private void OnfinishedDistributionListData2OperationCompleted(object arg) {
            if ((this.finishedDistributionListData2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.finishedDistributionListData2Completed(this, new finishedDistributionListData2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public DiffSavedResultSet sendDistributionListData(WSDistributionListData[] arrayOfWSDistributionListData_1) {
            object[] results = this.Invoke("sendDistributionListData", new object[] {
                        arrayOfWSDistributionListData_1});
            return ((DiffSavedResultSet)(results[0]));
        }
        
        public void sendDistributionListDataAsync(WSDistributionListData[] arrayOfWSDistributionListData_1) {
            this.sendDistributionListDataAsync(arrayOfWSDistributionListData_1, null);
        }
        
        public void sendDistributionListDataAsync(WSDistributionListData[] arrayOfWSDistributionListData_1, object userState) {
            if ((this.sendDistributionListDataOperationCompleted == null)) {
                this.sendDistributionListDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendDistributionListDataOperationCompleted);
            }
            this.InvokeAsync("sendDistributionListData", new object[] {
                        arrayOfWSDistributionListData_1}, this.sendDistributionListDataOperationCompleted, userState);
        }
        
        private void OnsendDistributionListDataOperationCompleted(object arg) {
            if ((this.sendDistributionListDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendDistributionListDataCompleted(this, new sendDistributionListDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public string logScheduleChange(string String_1, System.DateTime Date_2, int int_3, string String_4, ScheduleData ScheduleData_5, string String_6) {
            object[] results = this.Invoke("logScheduleChange", new object[] {
                        String_1,
                        Date_2,
                        int_3,
                        String_4,
                        ScheduleData_5,
                        String_6});
            return ((string)(results[0]));
        }
        
        public void logScheduleChangeAsync(string String_1, System.DateTime Date_2, int int_3, string String_4, ScheduleData ScheduleData_5, string String_6) {
            this.logScheduleChangeAsync(String_1, Date_2, int_3, String_4, ScheduleData_5, String_6, null);
        }
        
        public void logScheduleChangeAsync(string String_1, System.DateTime Date_2, int int_3, string String_4, ScheduleData ScheduleData_5, string String_6, object userState) {
            if ((this.logScheduleChangeOperationCompleted == null)) {
                this.logScheduleChangeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogScheduleChangeOperationCompleted);
            }
            this.InvokeAsync("logScheduleChange", new object[] {
                        String_1,
                        Date_2,
                        int_3,
                        String_4,
                        ScheduleData_5,
                        String_6}, this.logScheduleChangeOperationCompleted, userState);
        }
        
        private void OnlogScheduleChangeOperationCompleted(object arg) {
            if ((this.logScheduleChangeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logScheduleChangeCompleted(this, new logScheduleChangeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public DiffSavedResultSet sendCalendarData(CalendarData[] arrayOfCalendarData_1) {
            object[] results = this.Invoke("sendCalendarData", new object[] {
                        arrayOfCalendarData_1});
            return ((DiffSavedResultSet)(results[0]));
        }
        
        public void sendCalendarDataAsync(CalendarData[] arrayOfCalendarData_1) {
            this.sendCalendarDataAsync(arrayOfCalendarData_1, null);
        }
        
        public void sendCalendarDataAsync(CalendarData[] arrayOfCalendarData_1, object userState) {
            if ((this.sendCalendarDataOperationCompleted == null)) {
                this.sendCalendarDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendCalendarDataOperationCompleted);
            }
            this.InvokeAsync("sendCalendarData", new object[] {
                        arrayOfCalendarData_1}, this.sendCalendarDataOperationCompleted, userState);
        }
        
        private void OnsendCalendarDataOperationCompleted(object arg) {
            if ((this.sendCalendarDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendCalendarDataCompleted(this, new sendCalendarDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public bool canSyncCalendarData(string String_1, int int_2) {
            object[] results = this.Invoke("canSyncCalendarData", new object[] {
                        String_1,
                        int_2});
            return ((bool)(results[0]));
        }
        
        public void canSyncCalendarDataAsync(string String_1, int int_2) {
            this.canSyncCalendarDataAsync(String_1, int_2, null);
        }
        
        public void canSyncCalendarDataAsync(string String_1, int int_2, object userState) {
            if ((this.canSyncCalendarDataOperationCompleted == null)) {
                this.canSyncCalendarDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OncanSyncCalendarDataOperationCompleted);
            }
            this.InvokeAsync("canSyncCalendarData", new object[] {
                        String_1,
                        int_2}, this.canSyncCalendarDataOperationCompleted, userState);
        }
        
        private void OncanSyncCalendarDataOperationCompleted(object arg) {
            if ((this.canSyncCalendarDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.canSyncCalendarDataCompleted(this, new canSyncCalendarDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        public void beginDataSend2(int int_1, string String_2, int int_3, int int_4, string String_5, System.DateTime Date_6) {
            this.Invoke("beginDataSend2", new object[] {
                        int_1,
                        String_2,
                        int_3,
                        int_4,
                        String_5,
                        Date_6});
        }
        
        public void beginDataSend2Async(int int_1, string String_2, int int_3, int int_4, string String_5, System.DateTime Date_6) {
            this.beginDataSend2Async(int_1, String_2, int_3, int_4, String_5, Date_6, null);
        }
        
        public void beginDataSend2Async(int int_1, string String_2, int int_3, int int_4, string String_5, System.DateTime Date_6, object userState) {
            if ((this.beginDataSend2OperationCompleted == null)) {
                this.beginDataSend2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnbeginDataSend2OperationCompleted);
            }
            this.InvokeAsync("beginDataSend2", new object[] {
                        int_1,
                        String_2,
                        int_3,
                        int_4,
                        String_5,
                        Date_6}, this.beginDataSend2OperationCompleted, userState);
        }
        
        private void OnbeginDataSend2OperationCompleted(object arg) {
            if ((this.beginDataSend2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.beginDataSend2Completed(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        public void beginDataSend(int int_1, int int_2, int int_3, string String_4, System.DateTime Date_5) {
            this.Invoke("beginDataSend", new object[] {
                        int_1,
                        int_2,
                        int_3,
                        String_4,
                        Date_5});
        }
        
        public void beginDataSendAsync(int int_1, int int_2, int int_3, string String_4, System.DateTime Date_5) {
            this.beginDataSendAsync(int_1, int_2, int_3, String_4, Date_5, null);
        }
        
        public void beginDataSendAsync(int int_1, int int_2, int int_3, string String_4, System.DateTime Date_5, object userState) {
            if ((this.beginDataSendOperationCompleted == null)) {
                this.beginDataSendOperationCompleted = new System.Threading.SendOrPostCallback(this.OnbeginDataSendOperationCompleted);
            }
            this.InvokeAsync("beginDataSend", new object[] {
                        int_1,
                        int_2,
                        int_3,
                        String_4,
                        Date_5}, this.beginDataSendOperationCompleted, userState);
        }
        
        private void OnbeginDataSendOperationCompleted(object arg) {
            if ((this.beginDataSendCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.beginDataSendCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        public void logDataSend(int int_1, int int_2, int int_3, int int_4) {
            this.Invoke("logDataSend", new object[] {
                        int_1,
                        int_2,
                        int_3,
                        int_4});
        }
        
        public void logDataSendAsync(int int_1, int int_2, int int_3, int int_4) {
            this.logDataSendAsync(int_1, int_2, int_3, int_4, null);
        }
        
        public void logDataSendAsync(int int_1, int int_2, int int_3, int int_4, object userState) {
            if ((this.logDataSendOperationCompleted == null)) {
                this.logDataSendOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlogDataSendOperationCompleted);
            }
            this.InvokeAsync("logDataSend", new object[] {
                        int_1,
                        int_2,
                        int_3,
                        int_4}, this.logDataSendOperationCompleted, userState);
        }
        
        private void OnlogDataSendOperationCompleted(object arg) {
            if ((this.logDataSendCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.logDataSendCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        public void finishDataSend2(int int_1, string String_2, int int_3, string String_4, System.DateTime Date_5, string String_6) {
            this.Invoke("finishDataSend2", new object[] {
                        int_1,
                        String_2,
                        int_3,
                        String_4,
                        Date_5,
                        String_6});
        }
        
        public void finishDataSend2Async(int int_1, string String_2, int int_3, string String_4, System.DateTime Date_5, string String_6) {
            this.finishDataSend2Async(int_1, String_2, int_3, String_4, Date_5, String_6, null);
        }
        
        public void finishDataSend2Async(int int_1, string String_2, int int_3, string String_4, System.DateTime Date_5, string String_6, object userState) {
            if ((this.finishDataSend2OperationCompleted == null)) {
                this.finishDataSend2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnfinishDataSend2OperationCompleted);
            }
            this.InvokeAsync("finishDataSend2", new object[] {
                        int_1,
                        String_2,
                        int_3,
                        String_4,
                        Date_5,
                        String_6}, this.finishDataSend2OperationCompleted, userState);
        }
        
        private void OnfinishDataSend2OperationCompleted(object arg) {
            if ((this.finishDataSend2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.finishDataSend2Completed(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        public void finishDataSend(int int_1, int int_2, string String_3, System.DateTime Date_4, string String_5) {
            this.Invoke("finishDataSend", new object[] {
                        int_1,
                        int_2,
                        String_3,
                        Date_4,
                        String_5});
        }
        
        public void finishDataSendAsync(int int_1, int int_2, string String_3, System.DateTime Date_4, string String_5) {
            this.finishDataSendAsync(int_1, int_2, String_3, Date_4, String_5, null);
        }
        
        public void finishDataSendAsync(int int_1, int int_2, string String_3, System.DateTime Date_4, string String_5, object userState) {
            if ((this.finishDataSendOperationCompleted == null)) {
                this.finishDataSendOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfinishDataSendOperationCompleted);
            }
            this.InvokeAsync("finishDataSend", new object[] {
                        int_1,
                        int_2,
                        String_3,
                        Date_4,
                        String_5}, this.finishDataSendOperationCompleted, userState);
        }
        
        private void OnfinishDataSendOperationCompleted(object arg) {
            if ((this.finishDataSendCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.finishDataSendCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public PersonalDListResultWrapper savePDLS(PersonalDListWrapper[] arrayOfPersonalDListWrapper_1) {
            object[] results = this.Invoke("savePDLS", new object[] {
                        arrayOfPersonalDListWrapper_1});
            return ((PersonalDListResultWrapper)(results[0]));
        }
        
        public void savePDLSAsync(PersonalDListWrapper[] arrayOfPersonalDListWrapper_1) {
            this.savePDLSAsync(arrayOfPersonalDListWrapper_1, null);
        }
        
        public void savePDLSAsync(PersonalDListWrapper[] arrayOfPersonalDListWrapper_1, object userState) {
            if ((this.savePDLSOperationCompleted == null)) {
                this.savePDLSOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsavePDLSOperationCompleted);
            }
            this.InvokeAsync("savePDLS", new object[] {
                        arrayOfPersonalDListWrapper_1}, this.savePDLSOperationCompleted, userState);
        }
        
        private void OnsavePDLSOperationCompleted(object arg) {
            if ((this.savePDLSCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.savePDLSCompleted(this, new savePDLSCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        public void sendAvailableAttributes(string String_1, AttributeData[] arrayOfAttributeData_2) {
            this.Invoke("sendAvailableAttributes", new object[] {
                        String_1,
                        arrayOfAttributeData_2});
        }
        
        public void sendAvailableAttributesAsync(string String_1, AttributeData[] arrayOfAttributeData_2) {
            this.sendAvailableAttributesAsync(String_1, arrayOfAttributeData_2, null);
        }
        
        public void sendAvailableAttributesAsync(string String_1, AttributeData[] arrayOfAttributeData_2, object userState) {
            if ((this.sendAvailableAttributesOperationCompleted == null)) {
                this.sendAvailableAttributesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsendAvailableAttributesOperationCompleted);
            }
            this.InvokeAsync("sendAvailableAttributes", new object[] {
                        String_1,
                        arrayOfAttributeData_2}, this.sendAvailableAttributesOperationCompleted, userState);
        }
        
        private void OnsendAvailableAttributesOperationCompleted(object arg) {
            if ((this.sendAvailableAttributesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.sendAvailableAttributesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public AttributeData[] getSyncronizationAttributes(string String_1) {
            object[] results = this.Invoke("getSyncronizationAttributes", new object[] {
                        String_1});
            return ((AttributeData[])(results[0]));
        }
        
        public void getSyncronizationAttributesAsync(string String_1) {
            this.getSyncronizationAttributesAsync(String_1, null);
        }
        
        public void getSyncronizationAttributesAsync(string String_1, object userState) {
            if ((this.getSyncronizationAttributesOperationCompleted == null)) {
                this.getSyncronizationAttributesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSyncronizationAttributesOperationCompleted);
            }
            this.InvokeAsync("getSyncronizationAttributes", new object[] {
                        String_1}, this.getSyncronizationAttributesOperationCompleted, userState);
        }
        
        private void OngetSyncronizationAttributesOperationCompleted(object arg) {
            if ((this.getSyncronizationAttributesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSyncronizationAttributesCompleted(this, new getSyncronizationAttributesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public BeginSyncResult beginSync(string String_1, int int_2, int int_3, string String_4, int int_5, int int_6, bool boolean_7) {
            object[] results = this.Invoke("beginSync", new object[] {
                        String_1,
                        int_2,
                        int_3,
                        String_4,
                        int_5,
                        int_6,
                        boolean_7});
            return ((BeginSyncResult)(results[0]));
        }
        
        public void beginSyncAsync(string String_1, int int_2, int int_3, string String_4, int int_5, int int_6, bool boolean_7) {
            this.beginSyncAsync(String_1, int_2, int_3, String_4, int_5, int_6, boolean_7, null);
        }
        
        public void beginSyncAsync(string String_1, int int_2, int int_3, string String_4, int int_5, int int_6, bool boolean_7, object userState) {
            if ((this.beginSyncOperationCompleted == null)) {
                this.beginSyncOperationCompleted = new System.Threading.SendOrPostCallback(this.OnbeginSyncOperationCompleted);
            }
            this.InvokeAsync("beginSync", new object[] {
                        String_1,
                        int_2,
                        int_3,
                        String_4,
                        int_5,
                        int_6,
                        boolean_7}, this.beginSyncOperationCompleted, userState);
        }
        
        private void OnbeginSyncOperationCompleted(object arg) {
            if ((this.beginSyncCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.beginSyncCompleted(this, new beginSyncCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        public void endSync(string String_1, int int_2, string String_3, int int_4, string String_5) {
            this.Invoke("endSync", new object[] {
                        String_1,
                        int_2,
                        String_3,
                        int_4,
                        String_5});
        }
        
        public void endSyncAsync(string String_1, int int_2, string String_3, int int_4, string String_5) {
            this.endSyncAsync(String_1, int_2, String_3, int_4, String_5, null);
        }
        
        public void endSyncAsync(string String_1, int int_2, string String_3, int int_4, string String_5, object userState) {
            if ((this.endSyncOperationCompleted == null)) {
                this.endSyncOperationCompleted = new System.Threading.SendOrPostCallback(this.OnendSyncOperationCompleted);
            }
            this.InvokeAsync("endSync", new object[] {
                        String_1,
                        int_2,
                        String_3,
                        int_4,
                        String_5}, this.endSyncOperationCompleted, userState);
        }
        
        private void OnendSyncOperationCompleted(object arg) {
            if ((this.endSyncCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.endSyncCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public SyncResult getSyncStatus(string String_1, int int_2, int int_3) {
            object[] results = this.Invoke("getSyncStatus", new object[] {
                        String_1,
                        int_2,
                        int_3});
            return ((SyncResult)(results[0]));
        }
        
        public void getSyncStatusAsync(string String_1, int int_2, int int_3) {
            this.getSyncStatusAsync(String_1, int_2, int_3, null);
        }
        
        public void getSyncStatusAsync(string String_1, int int_2, int int_3, object userState) {
            if ((this.getSyncStatusOperationCompleted == null)) {
                this.getSyncStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSyncStatusOperationCompleted);
            }
            this.InvokeAsync("getSyncStatus", new object[] {
                        String_1,
                        int_2,
                        int_3}, this.getSyncStatusOperationCompleted, userState);
        }
        
        private void OngetSyncStatusOperationCompleted(object arg) {
            if ((this.getSyncStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSyncStatusCompleted(this, new getSyncStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://dalronex.com/wsdl/DirectoryService", ResponseNamespace="http://dalronex.com/wsdl/DirectoryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("result")]
        public int syncScheduleData(string String_1, int int_2, string String_3, ScheduleData ScheduleData_4) {
            object[] results = this.Invoke("syncScheduleData", new object[] {
                        String_1,
                        int_2,
                        String_3,
                        ScheduleData_4});
            return ((int)(results[0]));
        }
        
        public void syncScheduleDataAsync(string String_1, int int_2, string String_3, ScheduleData ScheduleData_4) {
            this.syncScheduleDataAsync(String_1, int_2, String_3, ScheduleData_4, null);
        }
        
        public void syncScheduleDataAsync(string String_1, int int_2, string String_3, ScheduleData ScheduleData_4, object userState) {
            if ((this.syncScheduleDataOperationCompleted == null)) {
                this.syncScheduleDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsyncScheduleDataOperationCompleted);
            }
            this.InvokeAsync("syncScheduleData", new object[] {
                        String_1,
                        int_2,
                        String_3,
                        ScheduleData_4}, this.syncScheduleDataOperationCompleted, userState);
        }
        
        private void OnsyncScheduleDataOperationCompleted(object arg) {
            if ((this.syncScheduleDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.syncScheduleDataCompleted(this, new syncScheduleDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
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

#pragma warning restore 1591

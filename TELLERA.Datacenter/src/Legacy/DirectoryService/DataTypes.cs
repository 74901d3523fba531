#pragma warning disable 1591
namespace TELLERA.Datacenter.Legacy.DirectoryService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ServerInfoResponse {

        private int statusField;

        private ExchServer[] serversField;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        public ExchServer[] servers {
            get {
                return this.serversField;
            }
            set {
                this.serversField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class TopologyData {

        private string sourceNameField;

        private ExchSite[] adminGroupsField;

        private ExchSite[] routingGroupsField;

        public string sourceName {
            get {
                return this.sourceNameField;
            }
            set {
                this.sourceNameField = value;
            }
        }

        public ExchSite[] adminGroups {
            get {
                return this.adminGroupsField;
            }
            set {
                this.adminGroupsField = value;
            }
        }

        public ExchSite[] routingGroups {
            get {
                return this.routingGroupsField;
            }
            set {
                this.routingGroupsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class TopologyData2 {

        private string sourceNameField;

        private ExchSite2[] adminGroupsField;

        private ExchSite2[] routingGroupsField;

        private string clientKeyField;

        public string sourceName {
            get {
                return this.sourceNameField;
            }
            set {
                this.sourceNameField = value;
            }
        }

        public ExchSite2[] adminGroups {
            get {
                return this.adminGroupsField;
            }
            set {
                this.adminGroupsField = value;
            }
        }

        public ExchSite2[] routingGroups {
            get {
                return this.routingGroupsField;
            }
            set {
                this.routingGroupsField = value;
            }
        }

        public string clientKey {
            get {
                return this.clientKeyField;
            }
            set {
                this.clientKeyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class TopologyData3 {

        private string sourceNameField;

        private ExchSite3[] adminGroupsField;

        private ExchSite3[] routingGroupsField;

        private string clientKeyField;

        private int runTypeField;

        public string sourceName {
            get {
                return this.sourceNameField;
            }
            set {
                this.sourceNameField = value;
            }
        }

        public ExchSite3[] adminGroups {
            get {
                return this.adminGroupsField;
            }
            set {
                this.adminGroupsField = value;
            }
        }

        public ExchSite3[] routingGroups {
            get {
                return this.routingGroupsField;
            }
            set {
                this.routingGroupsField = value;
            }
        }

        public string clientKey {
            get {
                return this.clientKeyField;
            }
            set {
                this.clientKeyField = value;
            }
        }

        public int runType {
            get {
                return this.runTypeField;
            }
            set {
                this.runTypeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ExchSite {

        private string displayNameField;

        private string internalNameField;

        private ExchServer[] serversField;

        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }

        public string internalName {
            get {
                return this.internalNameField;
            }
            set {
                this.internalNameField = value;
            }
        }

        public ExchServer[] servers {
            get {
                return this.serversField;
            }
            set {
                this.serversField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ExchSite2 {

        private string displayNameField;

        private string internalNameField;

        private ExchServer2[] serversField;

        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }

        public string internalName {
            get {
                return this.internalNameField;
            }
            set {
                this.internalNameField = value;
            }
        }

        public ExchServer2[] servers {
            get {
                return this.serversField;
            }
            set {
                this.serversField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ExchSite3 {

        private string displayNameField;

        private string internalNameField;

        private ExchServer3[] serversField;

        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }

        public string internalName {
            get {
                return this.internalNameField;
            }
            set {
                this.internalNameField = value;
            }
        }

        public ExchServer3[] servers {
            get {
                return this.serversField;
            }
            set {
                this.serversField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ExchServer {

        private string displayNameField;

        private string internalNameField;

        private bool e2kField;

        private bool sinkEnabledField;

        private ExchStore[] storesField;

        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }

        public string internalName {
            get {
                return this.internalNameField;
            }
            set {
                this.internalNameField = value;
            }
        }

        public bool e2k {
            get {
                return this.e2kField;
            }
            set {
                this.e2kField = value;
            }
        }

        public bool sinkEnabled {
            get {
                return this.sinkEnabledField;
            }
            set {
                this.sinkEnabledField = value;
            }
        }

        public ExchStore[] stores {
            get {
                return this.storesField;
            }
            set {
                this.storesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ExchServer2 {

        private string displayNameField;

        private string internalNameField;

        private bool sinkCapableField;

        private bool sinkEnabledField;

        private string serverVersionField;

        private ExchStore2[] storesField;

        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }

        public string internalName {
            get {
                return this.internalNameField;
            }
            set {
                this.internalNameField = value;
            }
        }

        public bool sinkCapable {
            get {
                return this.sinkCapableField;
            }
            set {
                this.sinkCapableField = value;
            }
        }

        public bool sinkEnabled {
            get {
                return this.sinkEnabledField;
            }
            set {
                this.sinkEnabledField = value;
            }
        }

        public string serverVersion {
            get {
                return this.serverVersionField;
            }
            set {
                this.serverVersionField = value;
            }
        }

        public ExchStore2[] stores {
            get {
                return this.storesField;
            }
            set {
                this.storesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ExchStore {

        private string displayNameField;

        private string internalNameField;

        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }

        public string internalName {
            get {
                return this.internalNameField;
            }
            set {
                this.internalNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ExchStore2 {

        private string displayNameField;

        private string internalNameField;

        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }

        public string internalName {
            get {
                return this.internalNameField;
            }
            set {
                this.internalNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class SyncResult {

        private int statusField;

        private string errMsgField;

        private int totalField;

        private int addsField;

        private int removesField;

        private int updatesField;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        public string errMsg {
            get {
                return this.errMsgField;
            }
            set {
                this.errMsgField = value;
            }
        }

        public int total {
            get {
                return this.totalField;
            }
            set {
                this.totalField = value;
            }
        }

        public int adds {
            get {
                return this.addsField;
            }
            set {
                this.addsField = value;
            }
        }

        public int removes {
            get {
                return this.removesField;
            }
            set {
                this.removesField = value;
            }
        }

        public int updates {
            get {
                return this.updatesField;
            }
            set {
                this.updatesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class BeginSyncResult {

        private int resultCodeField;

        private bool sendLogsField;

        public int resultCode {
            get {
                return this.resultCodeField;
            }
            set {
                this.resultCodeField = value;
            }
        }

        public bool sendLogs {
            get {
                return this.sendLogsField;
            }
            set {
                this.sendLogsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class DiffSavedResult {

        private string primaryEmailField;

        private string distinguishedNameField;

        private int errorCodeField;

        private string errorStringField;

        private int newCountField;

        private int updatedCountField;

        private int fullCountField;

        public string primaryEmail {
            get {
                return this.primaryEmailField;
            }
            set {
                this.primaryEmailField = value;
            }
        }

        public string distinguishedName {
            get {
                return this.distinguishedNameField;
            }
            set {
                this.distinguishedNameField = value;
            }
        }

        public int errorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }

        public string errorString {
            get {
                return this.errorStringField;
            }
            set {
                this.errorStringField = value;
            }
        }

        public int newCount {
            get {
                return this.newCountField;
            }
            set {
                this.newCountField = value;
            }
        }

        public int updatedCount {
            get {
                return this.updatedCountField;
            }
            set {
                this.updatedCountField = value;
            }
        }

        public int fullCount {
            get {
                return this.fullCountField;
            }
            set {
                this.fullCountField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class DiffSavedResultSet {

        private DiffSavedResult[] resultsField;

        public DiffSavedResult[] results {
            get {
                return this.resultsField;
            }
            set {
                this.resultsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class WSDistributionListData {

        private string keyField;

        private int serialNumberField;

        private int runTypeField;

        private string sourceField;

        private WSDistributionListMember[] deleteMembersField;

        private WSDistributionListMember[] addMembersField;

        private WSDistributionListMember[] fullMembersField;

        private System.DateTime createTimeField;

        private string descriptionField;

        private string ownerField;

        private bool diffField;

        private int displayField;

        private string displayNameField;

        private string distinguishedNameField;

        private int dlistTypeField;

        private string[] emailAddressesField;

        private System.DateTime lastModifiedTimeField;

        public string key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }

        public int serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }

        public int runType {
            get {
                return this.runTypeField;
            }
            set {
                this.runTypeField = value;
            }
        }

        public string source {
            get {
                return this.sourceField;
            }
            set {
                this.sourceField = value;
            }
        }

        public WSDistributionListMember[] deleteMembers {
            get {
                return this.deleteMembersField;
            }
            set {
                this.deleteMembersField = value;
            }
        }

        public WSDistributionListMember[] addMembers {
            get {
                return this.addMembersField;
            }
            set {
                this.addMembersField = value;
            }
        }

        public WSDistributionListMember[] fullMembers {
            get {
                return this.fullMembersField;
            }
            set {
                this.fullMembersField = value;
            }
        }

        public System.DateTime createTime {
            get {
                return this.createTimeField;
            }
            set {
                this.createTimeField = value;
            }
        }

        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }

        public string owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }

        public bool diff {
            get {
                return this.diffField;
            }
            set {
                this.diffField = value;
            }
        }

        public int display {
            get {
                return this.displayField;
            }
            set {
                this.displayField = value;
            }
        }

        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }

        public string distinguishedName {
            get {
                return this.distinguishedNameField;
            }
            set {
                this.distinguishedNameField = value;
            }
        }

        public int dlistType {
            get {
                return this.dlistTypeField;
            }
            set {
                this.dlistTypeField = value;
            }
        }

        public string[] emailAddresses {
            get {
                return this.emailAddressesField;
            }
            set {
                this.emailAddressesField = value;
            }
        }

        public System.DateTime lastModifiedTime {
            get {
                return this.lastModifiedTimeField;
            }
            set {
                this.lastModifiedTimeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class PersonalDListWrapper {

        private string ownerPrimaryEmailField;

        private string registrationKeyField;

        private int runTypeField;

        private int serialNumberField;

        private WSDistributionListData[] pdlsField;

        public string ownerPrimaryEmail {
            get {
                return this.ownerPrimaryEmailField;
            }
            set {
                this.ownerPrimaryEmailField = value;
            }
        }

        public string registrationKey {
            get {
                return this.registrationKeyField;
            }
            set {
                this.registrationKeyField = value;
            }
        }

        public int runType {
            get {
                return this.runTypeField;
            }
            set {
                this.runTypeField = value;
            }
        }

        public int serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }

        public WSDistributionListData[] pdls {
            get {
                return this.pdlsField;
            }
            set {
                this.pdlsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class PersonalDListResultWrapper {

        private DiffSavedResultSet[] resultSetsField;

        public DiffSavedResultSet[] resultSets {
            get {
                return this.resultSetsField;
            }
            set {
                this.resultSetsField = value;
            }
        }
    }
}

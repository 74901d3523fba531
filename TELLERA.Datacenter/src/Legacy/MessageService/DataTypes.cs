#pragma warning disable 1591
namespace TELLERA.Datacenter.Legacy.MessageService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class MessageMatchConstraints {

        private string[] hashesField;

        private string mailServerKeyField;

        private System.DateTime sentTimeField;

        private string smtpKeyField;

        private string subjectField;

        private int[] recipientIdsField;

        private int senderIdField;

        public string[] hashes {
            get {
                return this.hashesField;
            }
            set {
                this.hashesField = value;
            }
        }

        public string mailServerKey {
            get {
                return this.mailServerKeyField;
            }
            set {
                this.mailServerKeyField = value;
            }
        }

        public System.DateTime sentTime {
            get {
                return this.sentTimeField;
            }
            set {
                this.sentTimeField = value;
            }
        }

        public string smtpKey {
            get {
                return this.smtpKeyField;
            }
            set {
                this.smtpKeyField = value;
            }
        }

        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }

        public int[] recipientIds {
            get {
                return this.recipientIdsField;
            }
            set {
                this.recipientIdsField = value;
            }
        }

        public int senderId {
            get {
                return this.senderIdField;
            }
            set {
                this.senderIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class MessageMatchResponse {

        private int matchTypeField;

        private int partitionIDField;

        private long storageIDField;

        public int matchType {
            get {
                return this.matchTypeField;
            }
            set {
                this.matchTypeField = value;
            }
        }

        public int partitionID {
            get {
                return this.partitionIDField;
            }
            set {
                this.partitionIDField = value;
            }
        }

        public long storageID {
            get {
                return this.storageIDField;
            }
            set {
                this.storageIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class ManualClassificationUserResponse {

        private int userIDField;

        private string systemIDField;

        private ManualClassificationPolicyResponse[] policiesField;

        public int userID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }

        public string systemID {
            get {
                return this.systemIDField;
            }
            set {
                this.systemIDField = value;
            }
        }

        public ManualClassificationPolicyResponse[] policies {
            get {
                return this.policiesField;
            }
            set {
                this.policiesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class ManualClassificationPolicyResponse {

        private int tagField;

        private int versionField;

        private string folderField;

        private int retainDaysField;

        private bool createFolderField;

        public int tag {
            get {
                return this.tagField;
            }
            set {
                this.tagField = value;
            }
        }

        public int version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }

        public string folder {
            get {
                return this.folderField;
            }
            set {
                this.folderField = value;
            }
        }

        public int retainDays {
            get {
                return this.retainDaysField;
            }
            set {
                this.retainDaysField = value;
            }
        }

        public bool createFolder {
            get {
                return this.createFolderField;
            }
            set {
                this.createFolderField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class MessageClassificationRequest {

        private int userIDField;

        private int partitionIDField;

        private long storageIDField;

        private string smtpIDField;

        private string subjectField;

        private int tagField;

        private string infoField;

        public int userID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }

        public int partitionID {
            get {
                return this.partitionIDField;
            }
            set {
                this.partitionIDField = value;
            }
        }

        public long storageID {
            get {
                return this.storageIDField;
            }
            set {
                this.storageIDField = value;
            }
        }

        public string smtpID {
            get {
                return this.smtpIDField;
            }
            set {
                this.smtpIDField = value;
            }
        }

        public string subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }

        public int tag {
            get {
                return this.tagField;
            }
            set {
                this.tagField = value;
            }
        }

        public string info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class ImportUserResponse {

        private int userIDField;

        private int retentionPeriodField;

        public int userID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }

        public int retentionPeriod {
            get {
                return this.retentionPeriodField;
            }
            set {
                this.retentionPeriodField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class OrphanUserResponse {

        private int userIDField;

        private OrphanMessage[] orphanedMessagesField;

        public int userID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }

        public OrphanMessage[] orphanedMessages {
            get {
                return this.orphanedMessagesField;
            }
            set {
                this.orphanedMessagesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class OrphanMessage {

        private int partitionIDField;

        private long storageIDField;

        private bool expiringField;

        public int partitionID {
            get {
                return this.partitionIDField;
            }
            set {
                this.partitionIDField = value;
            }
        }

        public long storageID {
            get {
                return this.storageIDField;
            }
            set {
                this.storageIDField = value;
            }
        }

        public bool expiring {
            get {
                return this.expiringField;
            }
            set {
                this.expiringField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class ClientJobSummary {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class BackendJobSummary {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/MessageService")]
    public partial class TrackingStatus {
    }
}

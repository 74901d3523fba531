#pragma warning disable 1591
namespace TELLERA.Datacenter.Legacy.RecoveryService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RecoveryService")]
    public partial class RecoveryArchive {

        private long mailboxCountField;

        private long messageCountField;

        private string nameField;

        private long sizeInBytesField;

        private string urlField;

        private string contentUrlField;

        public long mailboxCount {
            get {
                return this.mailboxCountField;
            }
            set {
                this.mailboxCountField = value;
            }
        }

        public long messageCount {
            get {
                return this.messageCountField;
            }
            set {
                this.messageCountField = value;
            }
        }

        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        public long sizeInBytes {
            get {
                return this.sizeInBytesField;
            }
            set {
                this.sizeInBytesField = value;
            }
        }

        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }

        public string contentUrl {
            get {
                return this.contentUrlField;
            }
            set {
                this.contentUrlField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RecoveryService")]
    public partial class RecoveryArchive2 {

        private long mailboxCountField;

        private long messageCountField;

        private string nameField;

        private long sizeInBytesField;

        private string urlField;

        private string contentUrlField;

        private bool ownerField;

        private int archiveTypeField;

        private string reviewerGroupNameField;

        public long mailboxCount {
            get {
                return this.mailboxCountField;
            }
            set {
                this.mailboxCountField = value;
            }
        }

        public long messageCount {
            get {
                return this.messageCountField;
            }
            set {
                this.messageCountField = value;
            }
        }

        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        public long sizeInBytes {
            get {
                return this.sizeInBytesField;
            }
            set {
                this.sizeInBytesField = value;
            }
        }

        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }

        public string contentUrl {
            get {
                return this.contentUrlField;
            }
            set {
                this.contentUrlField = value;
            }
        }

        public bool owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }

        public int archiveType {
            get {
                return this.archiveTypeField;
            }
            set {
                this.archiveTypeField = value;
            }
        }

        public string reviewerGroupName {
            get {
                return this.reviewerGroupNameField;
            }
            set {
                this.reviewerGroupNameField = value;
            }
        }
    }
}

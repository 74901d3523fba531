#pragma warning disable 1591
namespace TELLERA.Datacenter.Legacy.RegistrationService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class RegistrationData {

        private string registrationKeyField;

        private string machineNameField;

        private string orgNameField;

        public string registrationKey {
            get {
                return this.registrationKeyField;
            }
            set {
                this.registrationKeyField = value;
            }
        }

        public string machineName {
            get {
                return this.machineNameField;
            }
            set {
                this.machineNameField = value;
            }
        }

        public string orgName {
            get {
                return this.orgNameField;
            }
            set {
                this.orgNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class RegistrationResp {

        private int statusField;

        private string registrationKeyField;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class RegisterValderaResp {

        private int statusField;

        private string registrationKeyField;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class BrandingInfo {

        private int statusField;

        private string downloadURLField;

        private string abbrvAppNameField;

        private string fullAppNameField;

        private string brandNameField;

        private string installDirField;

        private string dllField;

        private string zipField;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        public string downloadURL {
            get {
                return this.downloadURLField;
            }
            set {
                this.downloadURLField = value;
            }
        }

        public string abbrvAppName {
            get {
                return this.abbrvAppNameField;
            }
            set {
                this.abbrvAppNameField = value;
            }
        }

        public string fullAppName {
            get {
                return this.fullAppNameField;
            }
            set {
                this.fullAppNameField = value;
            }
        }

        public string brandName {
            get {
                return this.brandNameField;
            }
            set {
                this.brandNameField = value;
            }
        }

        public string installDir {
            get {
                return this.installDirField;
            }
            set {
                this.installDirField = value;
            }
        }

        public string dll {
            get {
                return this.dllField;
            }
            set {
                this.dllField = value;
            }
        }

        public string zip {
            get {
                return this.zipField;
            }
            set {
                this.zipField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class CustomerReplicationInfo {

        private int statusField;

        private string registrationKeyField;

        private string str1Field;

        private string str2Field;

        private string str3Field;

        private string str4Field;

        private string str5Field;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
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

        public string str1 {
            get {
                return this.str1Field;
            }
            set {
                this.str1Field = value;
            }
        }

        public string str2 {
            get {
                return this.str2Field;
            }
            set {
                this.str2Field = value;
            }
        }

        public string str3 {
            get {
                return this.str3Field;
            }
            set {
                this.str3Field = value;
            }
        }

        public string str4 {
            get {
                return this.str4Field;
            }
            set {
                this.str4Field = value;
            }
        }

        public string str5 {
            get {
                return this.str5Field;
            }
            set {
                this.str5Field = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class ReplicationRSAKeys {

        private string hostPublicKeyField;

        private string custPrivateKeyField;

        public string hostPublicKey {
            get {
                return this.hostPublicKeyField;
            }
            set {
                this.hostPublicKeyField = value;
            }
        }

        public string custPrivateKey {
            get {
                return this.custPrivateKeyField;
            }
            set {
                this.custPrivateKeyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class VersionInfo {

        private string nameField;

        private string descriptionField;

        private string downloadUrlField;

        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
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

        public string downloadUrl {
            get {
                return this.downloadUrlField;
            }
            set {
                this.downloadUrlField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class VersionDetail {

        private int statusField;

        private string nameField;

        private string urlField;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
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

        public string url {
            get {
                return this.urlField;
            }
            set {
                this.urlField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class CustomerCapability {

        private string capNameField;

        private string[] valuesField;

        public string capName {
            get {
                return this.capNameField;
            }
            set {
                this.capNameField = value;
            }
        }

        public string[] values {
            get {
                return this.valuesField;
            }
            set {
                this.valuesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public partial class LoginResp {

        private int statusField;

        private CustomerCapability[] capabilitiesField;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        public CustomerCapability[] capabilities {
            get {
                return this.capabilitiesField;
            }
            set {
                this.capabilitiesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/RegistrationService")]
    public enum RegistrationStatusCodes {

        Failure = 0,

        Success = 1,

        ServerRefusedLogin = 2,

        DuplicateName = 3,

        DuplicateAddress = 4,
    }
}

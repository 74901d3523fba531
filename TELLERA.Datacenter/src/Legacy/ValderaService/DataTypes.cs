#pragma warning disable 1591
namespace TELLERA.Datacenter.Legacy.ValderaService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ValderaConfig {

        private int versionNumberField;

        private string rewriteSuffixField;

        private string[] addrsField;

        private string[] namesField;

        private int[] portsField;

        public int versionNumber {
            get {
                return this.versionNumberField;
            }
            set {
                this.versionNumberField = value;
            }
        }

        public string rewriteSuffix {
            get {
                return this.rewriteSuffixField;
            }
            set {
                this.rewriteSuffixField = value;
            }
        }

        public string[] addrs {
            get {
                return this.addrsField;
            }
            set {
                this.addrsField = value;
            }
        }

        public string[] names {
            get {
                return this.namesField;
            }
            set {
                this.namesField = value;
            }
        }

        public int[] ports {
            get {
                return this.portsField;
            }
            set {
                this.portsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ValderaDataRequest {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ControllerDataRequest {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ControllerDataResponse {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class LogEvent {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ValderaDataResponse {

        private int statusField;

        private ValderaConfig valderaConfigField;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        public ValderaConfig valderaConfig {
            get {
                return this.valderaConfigField;
            }
            set {
                this.valderaConfigField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class RimConfig {

        private int[] pushMessagesField;

        private string[] pushPinsField;

        private string[] besServersField;

        private string[] pushDataField;

        public int[] pushMessages {
            get {
                return this.pushMessagesField;
            }
            set {
                this.pushMessagesField = value;
            }
        }

        public string[] pushPins {
            get {
                return this.pushPinsField;
            }
            set {
                this.pushPinsField = value;
            }
        }

        public string[] besServers {
            get {
                return this.besServersField;
            }
            set {
                this.besServersField = value;
            }
        }

        public string[] pushData {
            get {
                return this.pushDataField;
            }
            set {
                this.pushDataField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class RimDataRequest {

        private int sinkConfigVersionField;

        private int valderaConfigVersionField;

        private int replicationConfigVersionField;

        public int sinkConfigVersion {
            get {
                return this.sinkConfigVersionField;
            }
            set {
                this.sinkConfigVersionField = value;
            }
        }

        public int valderaConfigVersion {
            get {
                return this.valderaConfigVersionField;
            }
            set {
                this.valderaConfigVersionField = value;
            }
        }

        public int replicationConfigVersion {
            get {
                return this.replicationConfigVersionField;
            }
            set {
                this.replicationConfigVersionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class RimDataResponse {

        private int statusField;

        private EventSinkConfig eventSinkConfigField;

        private ValderaConfig valderaConfigField;

        private ReplicationConfig replicationConfigField;

        private RimConfig rimConfigField;

        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        public EventSinkConfig eventSinkConfig {
            get {
                return this.eventSinkConfigField;
            }
            set {
                this.eventSinkConfigField = value;
            }
        }

        public ValderaConfig valderaConfig {
            get {
                return this.valderaConfigField;
            }
            set {
                this.valderaConfigField = value;
            }
        }

        public ReplicationConfig replicationConfig {
            get {
                return this.replicationConfigField;
            }
            set {
                this.replicationConfigField = value;
            }
        }

        public RimConfig rimConfig {
            get {
                return this.rimConfigField;
            }
            set {
                this.rimConfigField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ServerData {

        private int eventSinkConfigVersionField;

        private int valderaConfigVersionField;

        private string internalNameField;

        private string softwareVersionField;

        private string installedSoftwareVersionField;

        private LogEvent[] logEventsField;

        public int eventSinkConfigVersion {
            get {
                return this.eventSinkConfigVersionField;
            }
            set {
                this.eventSinkConfigVersionField = value;
            }
        }

        public int valderaConfigVersion {
            get {
                return this.valderaConfigVersionField;
            }
            set {
                this.valderaConfigVersionField = value;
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

        public string softwareVersion {
            get {
                return this.softwareVersionField;
            }
            set {
                this.softwareVersionField = value;
            }
        }

        public string installedSoftwareVersion {
            get {
                return this.installedSoftwareVersionField;
            }
            set {
                this.installedSoftwareVersionField = value;
            }
        }

        public LogEvent[] logEvents {
            get {
                return this.logEventsField;
            }
            set {
                this.logEventsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class EventSinkConfig {

        private int versionNumberField;

        private string[] rewriteAddrsField;

        public int versionNumber {
            get {
                return this.versionNumberField;
            }
            set {
                this.versionNumberField = value;
            }
        }

        public string[] rewriteAddrs {
            get {
                return this.rewriteAddrsField;
            }
            set {
                this.rewriteAddrsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ReplicationConfig {

        private int customerIDField;

        private int versionNumberField;

        private string[] enabledUsersField;

        private ReplicationServer[] replicationServersField;

        public int customerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }

        public int versionNumber {
            get {
                return this.versionNumberField;
            }
            set {
                this.versionNumberField = value;
            }
        }

        public string[] enabledUsers {
            get {
                return this.enabledUsersField;
            }
            set {
                this.enabledUsersField = value;
            }
        }

        public ReplicationServer[] replicationServers {
            get {
                return this.replicationServersField;
            }
            set {
                this.replicationServersField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ReplicationConfigSet {

        private ReplicationConfig[] configurationsField;

        public ReplicationConfig[] configurations {
            get {
                return this.configurationsField;
            }
            set {
                this.configurationsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ReplicationConfigVersion {

        private int customerIDField;

        private int versionField;

        public int customerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class ReplicationServer {

        private string serverInternalNameField;

        private string vaultBoxAddressField;

        public string serverInternalName {
            get {
                return this.serverInternalNameField;
            }
            set {
                this.serverInternalNameField = value;
            }
        }

        public string vaultBoxAddress {
            get {
                return this.vaultBoxAddressField;
            }
            set {
                this.vaultBoxAddressField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public partial class SharedVaultBoxInformation {

        private int customerIDField;

        private string registrationKeyField;

        private string publicKeyXMLField;

        public int customerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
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

        public string publicKeyXML {
            get {
                return this.publicKeyXMLField;
            }
            set {
                this.publicKeyXMLField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://dalronex.com/types/ValderaService")]
    public enum ValderaStatus {

        StatusUnknown = 0,

        StatusOk = 1,

        StatusBadRegistration = 2,

        StatusBadService = 3,

        StatusGeneral = 4,
    }
}

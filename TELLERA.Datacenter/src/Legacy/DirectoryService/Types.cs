namespace TELLERA.Datacenter.Legacy.DirectoryService
{
    using System.Diagnostics;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://directory.example/types/DirectoryService")]
    public class UserAccount
    {
        private string workPhoneField;

        private string userNameField;

        private string titleField;

        private string workAddressField;

        private string notesField;

        private string homePhoneField;

        private string faxField;

        private string cellPhoneField;

        private string companyField;

        private string postalCodeField;

        private string domainNameField;

        private string[] emailAddressesField;

        private string stateField;

        private string storeInternalNameField;

        private string systemIDField;

        private string cityField;

        private string displayNameField;

        public string workPhone
        {
            get
            {
                return this.workPhoneField;
            }
            set
            {
                this.workPhoneField = value;
            }
        }

        public string userName
        {
            get
            {
                return this.userNameField;
            }
            set
            {
                this.userNameField = value;
            }
        }

        public string title
        {
            get
            {
                return this.titleField;
            }
            set
            {
                this.titleField = value;
            }
        }

        public string workAddress
        {
            get
            {
                return this.workAddressField;
            }
            set
            {
                this.workAddressField = value;
            }
        }

        public string notes
        {
            get
            {
                return this.notesField;
            }
            set
            {
                this.notesField = value;
            }
        }

        public string homePhone
        {
            get
            {
                return this.homePhoneField;
            }
            set
            {
                this.homePhoneField = value;
            }
        }

        public string fax
        {
            get
            {
                return this.faxField;
            }
            set
            {
                this.faxField = value;
            }
        }

        public string cellPhone
        {
            get
            {
                return this.cellPhoneField;
            }
            set
            {
                this.cellPhoneField = value;
            }
        }

        public string company
        {
            get
            {
                return this.companyField;
            }
            set
            {
                this.companyField = value;
            }
        }

        public string postalCode
        {
            get
            {
                return this.postalCodeField;
            }
            set
            {
                this.postalCodeField = value;
            }
        }

        public string domainName
        {
            get
            {
                return this.domainNameField;
            }
            set
            {
                this.domainNameField = value;
            }
        }

        public string[] emailAddresses
        {
            get
            {
                return this.emailAddressesField;
            }
            set
            {
                this.emailAddressesField = value;
            }
        }

        public string state
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
            }
        }

        public string storeInternalName
        {
            get
            {
                return this.storeInternalNameField;
            }
            set
            {
                this.storeInternalNameField = value;
            }
        }

        public string systemID
        {
            get
            {
                return this.systemIDField;
            }
            set
            {
                this.systemIDField = value;
            }
        }

        public string city
        {
            get
            {
                return this.cityField;
            }
            set
            {
                this.cityField = value;
            }
        }

        public string displayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://directory.example/types/DirectoryService")]
    public class DirectoryData
    {
        private string sourceNameField;

        private string keyField;

        private UserAccount[] accountsField;

        private DirectoryConfigData directoryConfigDataField;

        private ScheduleData scheduleDataField;

        private int runTypeField;

        public string sourceName
        {
            get
            {
                return this.sourceNameField;
            }
            set
            {
                this.sourceNameField = value;
            }
        }

        public string key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }

        public UserAccount[] accounts
        {
            get
            {
                return this.accountsField;
            }
            set
            {
                this.accountsField = value;
            }
        }

        public DirectoryConfigData directoryConfigData
        {
            get
            {
                return this.directoryConfigDataField;
            }
            set
            {
                this.directoryConfigDataField = value;
            }
        }

        public ScheduleData scheduleData
        {
            get
            {
                return this.scheduleDataField;
            }
            set
            {
                this.scheduleDataField = value;
            }
        }

        public int runType
        {
            get
            {
                return this.runTypeField;
            }
            set
            {
                this.runTypeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://directory.example/types/DirectoryService")]
    public class ExchServer3
    {
        private bool sinkCapableField;

        private int serverRoleField;

        private string internalNameField;

        private bool sinkEnabledField;

        private string serverVersionField;

        private ExchStore2[] storesField;

        private string displayNameField;

        public bool sinkCapable
        {
            get
            {
                return this.sinkCapableField;
            }
            set
            {
                this.sinkCapableField = value;
            }
        }

        public int serverRole
        {
            get
            {
                return this.serverRoleField;
            }
            set
            {
                this.serverRoleField = value;
            }
        }

        public string internalName
        {
            get
            {
                return this.internalNameField;
            }
            set
            {
                this.internalNameField = value;
            }
        }

        public bool sinkEnabled
        {
            get
            {
                return this.sinkEnabledField;
            }
            set
            {
                this.sinkEnabledField = value;
            }
        }

        public string serverVersion
        {
            get
            {
                return this.serverVersionField;
            }
            set
            {
                this.serverVersionField = value;
            }
        }

        public ExchStore2[] stores
        {
            get
            {
                return this.storesField;
            }
            set
            {
                this.storesField = value;
            }
        }

        public string displayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }
    }
}

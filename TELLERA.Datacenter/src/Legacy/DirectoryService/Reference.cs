namespace TELLERA.Datacenter.Legacy.DirectoryService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class WSDistributionListMember {
        
        private int memberTypeField;
        
        private string emailAddressField;
        
        private string distinguishedNameField;
        
        private string displayNameField;
        
        public int memberType {
            get {
                return this.memberTypeField;
            }
            set {
                this.memberTypeField = value;
            }
        }
        
        public string emailAddress {
            get {
                return this.emailAddressField;
            }
            set {
                this.emailAddressField = value;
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
        
        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class CalendarEntry {
        
        private string eventLocationField;
        
        private string eventDescriptionField;
        
        private System.DateTime eventModifiedField;
        
        private string eventRecurTypeField;
        
        private System.DateTime eventEndField;
        
        private int eventAlarmField;
        
        private string eventRecurDaysField;
        
        private System.DateTime eventStartField;
        
        private string eventExceptionsField;
        
        private string calendarEntryIDField;
        
        private string eventRecurIntervalField;
        
        private System.DateTime eventRecurEndDateField;
        
        private string eventTitleField;
        
        public string eventLocation {
            get {
                return this.eventLocationField;
            }
            set {
                this.eventLocationField = value;
            }
        }
        
        public string eventDescription {
            get {
                return this.eventDescriptionField;
            }
            set {
                this.eventDescriptionField = value;
            }
        }
        
        public System.DateTime eventModified {
            get {
                return this.eventModifiedField;
            }
            set {
                this.eventModifiedField = value;
            }
        }
        
        public string eventRecurType {
            get {
                return this.eventRecurTypeField;
            }
            set {
                this.eventRecurTypeField = value;
            }
        }
        
        public System.DateTime eventEnd {
            get {
                return this.eventEndField;
            }
            set {
                this.eventEndField = value;
            }
        }
        
        public int eventAlarm {
            get {
                return this.eventAlarmField;
            }
            set {
                this.eventAlarmField = value;
            }
        }
        
        public string eventRecurDays {
            get {
                return this.eventRecurDaysField;
            }
            set {
                this.eventRecurDaysField = value;
            }
        }
        
        public System.DateTime eventStart {
            get {
                return this.eventStartField;
            }
            set {
                this.eventStartField = value;
            }
        }
        
        public string eventExceptions {
            get {
                return this.eventExceptionsField;
            }
            set {
                this.eventExceptionsField = value;
            }
        }
        
        public string calendarEntryID {
            get {
                return this.calendarEntryIDField;
            }
            set {
                this.calendarEntryIDField = value;
            }
        }
        
        public string eventRecurInterval {
            get {
                return this.eventRecurIntervalField;
            }
            set {
                this.eventRecurIntervalField = value;
            }
        }
        
        public System.DateTime eventRecurEndDate {
            get {
                return this.eventRecurEndDateField;
            }
            set {
                this.eventRecurEndDateField = value;
            }
        }
        
        public string eventTitle {
            get {
                return this.eventTitleField;
            }
            set {
                this.eventTitleField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class CalendarData {
        
        private string sourceNameField;
        
        private CalendarEntry[] newCalendarEntriesField;
        
        private string userPrimaryEmailField;
        
        private string registrationKeyField;
        
        private int runTypeField;
        
        private CalendarEntry[] modifiedCalendarEntriesField;
        
        private bool diffField;
        
        private int serialNumberField;
        
        private CalendarEntry[] fullCalendarEntriesField;
        
        public string sourceName {
            get {
                return this.sourceNameField;
            }
            set {
                this.sourceNameField = value;
            }
        }
        
        public CalendarEntry[] newCalendarEntries {
            get {
                return this.newCalendarEntriesField;
            }
            set {
                this.newCalendarEntriesField = value;
            }
        }
        
        public string userPrimaryEmail {
            get {
                return this.userPrimaryEmailField;
            }
            set {
                this.userPrimaryEmailField = value;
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
        
        public CalendarEntry[] modifiedCalendarEntries {
            get {
                return this.modifiedCalendarEntriesField;
            }
            set {
                this.modifiedCalendarEntriesField = value;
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
        
        public int serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        public CalendarEntry[] fullCalendarEntries {
            get {
                return this.fullCalendarEntriesField;
            }
            set {
                this.fullCalendarEntriesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class RimUserMapping {
        
        private string modelNameField;
        
        private string platformVersionField;
        
        private string primaryEmailField;
        
        private string homeNetworkField;
        
        private string besUrlField;
        
        private string userPinField;
        
        private string appsVersionField;
        
        public string modelName {
            get {
                return this.modelNameField;
            }
            set {
                this.modelNameField = value;
            }
        }
        
        public string platformVersion {
            get {
                return this.platformVersionField;
            }
            set {
                this.platformVersionField = value;
            }
        }
        
        public string primaryEmail {
            get {
                return this.primaryEmailField;
            }
            set {
                this.primaryEmailField = value;
            }
        }
        
        public string homeNetwork {
            get {
                return this.homeNetworkField;
            }
            set {
                this.homeNetworkField = value;
            }
        }
        
        public string besUrl {
            get {
                return this.besUrlField;
            }
            set {
                this.besUrlField = value;
            }
        }
        
        public string userPin {
            get {
                return this.userPinField;
            }
            set {
                this.userPinField = value;
            }
        }
        
        public string appsVersion {
            get {
                return this.appsVersionField;
            }
            set {
                this.appsVersionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class RimData {
        
        private RimUserMapping[] userMappingsField;
        
        private string sourceNameField;
        
        private string keyField;
        
        private ScheduleData scheduleDataField;
        
        private int runTypeField;
        
        public RimUserMapping[] userMappings {
            get {
                return this.userMappingsField;
            }
            set {
                this.userMappingsField = value;
            }
        }
        
        public string sourceName {
            get {
                return this.sourceNameField;
            }
            set {
                this.sourceNameField = value;
            }
        }
        
        public string key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        public ScheduleData scheduleData {
            get {
                return this.scheduleDataField;
            }
            set {
                this.scheduleDataField = value;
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
    public partial class ScheduleData {
        
        private bool scheduledField;
        
        private int periodField;
        
        private int hourField;
        
        private int dayField;
        
        private System.DateTime lastScheduledRunField;
        
        private System.DateTime lastRunField;
        
        private System.DateTime nextScheduledRunField;
        
        public bool scheduled {
            get {
                return this.scheduledField;
            }
            set {
                this.scheduledField = value;
            }
        }
        
        public int period {
            get {
                return this.periodField;
            }
            set {
                this.periodField = value;
            }
        }
        
        public int hour {
            get {
                return this.hourField;
            }
            set {
                this.hourField = value;
            }
        }
        
        public int day {
            get {
                return this.dayField;
            }
            set {
                this.dayField = value;
            }
        }
        
        public System.DateTime lastScheduledRun {
            get {
                return this.lastScheduledRunField;
            }
            set {
                this.lastScheduledRunField = value;
            }
        }
        
        public System.DateTime lastRun {
            get {
                return this.lastRunField;
            }
            set {
                this.lastRunField = value;
            }
        }
        
        public System.DateTime nextScheduledRun {
            get {
                return this.nextScheduledRunField;
            }
            set {
                this.nextScheduledRunField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ContactAccount2 {
        
        private string workPhoneField;
        
        private string titleField;
        
        private string homeCityField;
        
        private string homePostalCodeField;
        
        private string homeStateField;
        
        private string workAddressField;
        
        private string notesField;
        
        private string homePhoneField;
        
        private string faxField;
        
        private string workStateField;
        
        private string workCityField;
        
        private string cellPhoneField;
        
        private string companyField;
        
        private string homeAddressField;
        
        private string contactIDField;
        
        private string[] emailAddressesField;
        
        private System.DateTime lastModifiedField;
        
        private string workPostalCodeField;
        
        private string nameField;
        
        public string workPhone {
            get {
                return this.workPhoneField;
            }
            set {
                this.workPhoneField = value;
            }
        }
        
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string homeCity {
            get {
                return this.homeCityField;
            }
            set {
                this.homeCityField = value;
            }
        }
        
        public string homePostalCode {
            get {
                return this.homePostalCodeField;
            }
            set {
                this.homePostalCodeField = value;
            }
        }
        
        public string homeState {
            get {
                return this.homeStateField;
            }
            set {
                this.homeStateField = value;
            }
        }
        
        public string workAddress {
            get {
                return this.workAddressField;
            }
            set {
                this.workAddressField = value;
            }
        }
        
        public string notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        public string homePhone {
            get {
                return this.homePhoneField;
            }
            set {
                this.homePhoneField = value;
            }
        }
        
        public string fax {
            get {
                return this.faxField;
            }
            set {
                this.faxField = value;
            }
        }
        
        public string workState {
            get {
                return this.workStateField;
            }
            set {
                this.workStateField = value;
            }
        }
        
        public string workCity {
            get {
                return this.workCityField;
            }
            set {
                this.workCityField = value;
            }
        }
        
        public string cellPhone {
            get {
                return this.cellPhoneField;
            }
            set {
                this.cellPhoneField = value;
            }
        }
        
        public string company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        public string homeAddress {
            get {
                return this.homeAddressField;
            }
            set {
                this.homeAddressField = value;
            }
        }
        
        public string contactID {
            get {
                return this.contactIDField;
            }
            set {
                this.contactIDField = value;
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
        
        public System.DateTime lastModified {
            get {
                return this.lastModifiedField;
            }
            set {
                this.lastModifiedField = value;
            }
        }
        
        public string workPostalCode {
            get {
                return this.workPostalCodeField;
            }
            set {
                this.workPostalCodeField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ContactData2 {
        
        private string sourceNameField;
        
        private string keyField;
        
        private ContactAccount2[] contactsField;
        
        private string userPrimaryEmailField;
        
        private ContactAccount2[] newContactsField;
        
        private ScheduleData scheduleDataField;
        
        private int runTypeField;
        
        private ContactAccount2[] updatedContactsField;
        
        private int serialNumberField;
        
        private bool isDiffField;
        
        public string sourceName {
            get {
                return this.sourceNameField;
            }
            set {
                this.sourceNameField = value;
            }
        }
        
        public string key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        public ContactAccount2[] contacts {
            get {
                return this.contactsField;
            }
            set {
                this.contactsField = value;
            }
        }
        
        public string userPrimaryEmail {
            get {
                return this.userPrimaryEmailField;
            }
            set {
                this.userPrimaryEmailField = value;
            }
        }
        
        public ContactAccount2[] newContacts {
            get {
                return this.newContactsField;
            }
            set {
                this.newContactsField = value;
            }
        }
        
        public ScheduleData scheduleData {
            get {
                return this.scheduleDataField;
            }
            set {
                this.scheduleDataField = value;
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
        
        public ContactAccount2[] updatedContacts {
            get {
                return this.updatedContactsField;
            }
            set {
                this.updatedContactsField = value;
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
        
        public bool isDiff {
            get {
                return this.isDiffField;
            }
            set {
                this.isDiffField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ContactAccount {
        
        private string workPhoneField;
        
        private string homeCityField;
        
        private string homePostalCodeField;
        
        private string homeStateField;
        
        private string titleField;
        
        private string workAddressField;
        
        private string notesField;
        
        private string homePhoneField;
        
        private string faxField;
        
        private string workStateField;
        
        private string workCityField;
        
        private string cellPhoneField;
        
        private string companyField;
        
        private string homeAddressField;
        
        private string contactIDField;
        
        private string[] emailAddressesField;
        
        private string workPostalCodeField;
        
        private string nameField;
        
        public string workPhone {
            get {
                return this.workPhoneField;
            }
            set {
                this.workPhoneField = value;
            }
        }
        
        public string homeCity {
            get {
                return this.homeCityField;
            }
            set {
                this.homeCityField = value;
            }
        }
        
        public string homePostalCode {
            get {
                return this.homePostalCodeField;
            }
            set {
                this.homePostalCodeField = value;
            }
        }
        
        public string homeState {
            get {
                return this.homeStateField;
            }
            set {
                this.homeStateField = value;
            }
        }
        
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string workAddress {
            get {
                return this.workAddressField;
            }
            set {
                this.workAddressField = value;
            }
        }
        
        public string notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        public string homePhone {
            get {
                return this.homePhoneField;
            }
            set {
                this.homePhoneField = value;
            }
        }
        
        public string fax {
            get {
                return this.faxField;
            }
            set {
                this.faxField = value;
            }
        }
        
        public string workState {
            get {
                return this.workStateField;
            }
            set {
                this.workStateField = value;
            }
        }
        
        public string workCity {
            get {
                return this.workCityField;
            }
            set {
                this.workCityField = value;
            }
        }
        
        public string cellPhone {
            get {
                return this.cellPhoneField;
            }
            set {
                this.cellPhoneField = value;
            }
        }
        
        public string company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        public string homeAddress {
            get {
                return this.homeAddressField;
            }
            set {
                this.homeAddressField = value;
            }
        }
        
        public string contactID {
            get {
                return this.contactIDField;
            }
            set {
                this.contactIDField = value;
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
        
        public string workPostalCode {
            get {
                return this.workPostalCodeField;
            }
            set {
                this.workPostalCodeField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ContactData {
        
        private string sourceNameField;
        
        private string keyField;
        
        private ContactAccount[] contactsField;
        
        private string userPrimaryEmailField;
        
        private ContactAccount[] newContactsField;
        
        private ScheduleData scheduleDataField;
        
        private int runTypeField;
        
        private ContactAccount[] updatedContactsField;
        
        private int serialNumberField;
        
        private bool isDiffField;
        
        public string sourceName {
            get {
                return this.sourceNameField;
            }
            set {
                this.sourceNameField = value;
            }
        }
        
        public string key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        public ContactAccount[] contacts {
            get {
                return this.contactsField;
            }
            set {
                this.contactsField = value;
            }
        }
        
        public string userPrimaryEmail {
            get {
                return this.userPrimaryEmailField;
            }
            set {
                this.userPrimaryEmailField = value;
            }
        }
        
        public ContactAccount[] newContacts {
            get {
                return this.newContactsField;
            }
            set {
                this.newContactsField = value;
            }
        }
        
        public ScheduleData scheduleData {
            get {
                return this.scheduleDataField;
            }
            set {
                this.scheduleDataField = value;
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
        
        public ContactAccount[] updatedContacts {
            get {
                return this.updatedContactsField;
            }
            set {
                this.updatedContactsField = value;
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
        
        public bool isDiff {
            get {
                return this.isDiffField;
            }
            set {
                this.isDiffField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class AttributeData {
        
        private string valueField;
        
        private string nameField;
        
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class UserAccount2 {
        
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
        
        private AttributeData[] attributesField;
        
        private string domainNameField;
        
        private string[] emailAddressesField;
        
        private string systemIDField;
        
        private string stateField;
        
        private string storeInternalNameField;
        
        private string cityField;
        
        private string displayNameField;
        
        public string workPhone {
            get {
                return this.workPhoneField;
            }
            set {
                this.workPhoneField = value;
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
        
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string workAddress {
            get {
                return this.workAddressField;
            }
            set {
                this.workAddressField = value;
            }
        }
        
        public string notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        public string homePhone {
            get {
                return this.homePhoneField;
            }
            set {
                this.homePhoneField = value;
            }
        }
        
        public string fax {
            get {
                return this.faxField;
            }
            set {
                this.faxField = value;
            }
        }
        
        public string cellPhone {
            get {
                return this.cellPhoneField;
            }
            set {
                this.cellPhoneField = value;
            }
        }
        
        public string company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        public string postalCode {
            get {
                return this.postalCodeField;
            }
            set {
                this.postalCodeField = value;
            }
        }
        
        public AttributeData[] attributes {
            get {
                return this.attributesField;
            }
            set {
                this.attributesField = value;
            }
        }
        
        public string domainName {
            get {
                return this.domainNameField;
            }
            set {
                this.domainNameField = value;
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
        
        public string systemID {
            get {
                return this.systemIDField;
            }
            set {
                this.systemIDField = value;
            }
        }
        
        public string state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        public string storeInternalName {
            get {
                return this.storeInternalNameField;
            }
            set {
                this.storeInternalNameField = value;
            }
        }
        
        public string city {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class DirectoryData2 {
        
        private string sourceNameField;
        
        private string keyField;
        
        private UserAccount2[] accountsField;
        
        private DirectoryConfigData directoryConfigDataField;
        
        private ScheduleData scheduleDataField;
        
        private int runTypeField;
        
        public string sourceName {
            get {
                return this.sourceNameField;
            }
            set {
                this.sourceNameField = value;
            }
        }
        
        public string key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        public UserAccount2[] accounts {
            get {
                return this.accountsField;
            }
            set {
                this.accountsField = value;
            }
        }
        
        public DirectoryConfigData directoryConfigData {
            get {
                return this.directoryConfigDataField;
            }
            set {
                this.directoryConfigDataField = value;
            }
        }
        
        public ScheduleData scheduleData {
            get {
                return this.scheduleDataField;
            }
            set {
                this.scheduleDataField = value;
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
    public partial class DirectoryConfigData {
        
        private string queryPlatformField;
        
        private string queryDomainField;
        
        private int maxResultsField;
        
        private string ldapServerField;
        
        private int portField;
        
        public string queryPlatform {
            get {
                return this.queryPlatformField;
            }
            set {
                this.queryPlatformField = value;
            }
        }
        
        public string queryDomain {
            get {
                return this.queryDomainField;
            }
            set {
                this.queryDomainField = value;
            }
        }
        
        public int maxResults {
            get {
                return this.maxResultsField;
            }
            set {
                this.maxResultsField = value;
            }
        }
        
        public string ldapServer {
            get {
                return this.ldapServerField;
            }
            set {
                this.ldapServerField = value;
            }
        }
        
        public int port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="http://vendor.example/types/DirectoryService")]
    public partial class ChunkResults {
        
        private int errorsField;
        
        private int changesField;
        
        private int deletionsField;
        
        private int additionsField;
        
        private int totalAccountsField;
        
        private string errorTextField;
        
        public int errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        public int changes {
            get {
                return this.changesField;
            }
            set {
                this.changesField = value;
            }
        }
        
        public int deletions {
            get {
                return this.deletionsField;
            }
            set {
                this.deletionsField = value;
            }
        }
        
        public int additions {
            get {
                return this.additionsField;
            }
            set {
                this.additionsField = value;
            }
        }
        
        public int totalAccounts {
            get {
                return this.totalAccountsField;
            }
            set {
                this.totalAccountsField = value;
            }
        }
        
        public string errorText {
            get {
                return this.errorTextField;
            }
            set {
                this.errorTextField = value;
            }
        }
    }
}

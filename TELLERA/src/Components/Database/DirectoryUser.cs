/*
 * Represents a directory user record that XmlSerializer writes and reads under the short element
 * and attribute names declared on it. A record can be filled from a UserAccount, from separate
 * values, or by the serializer through the parameterless constructor. Both filling constructors
 * store the optional pre-Exchange-2013 flag as the text "true", "false" or an empty string.
 */
namespace TELLERA.Components.Database
{
    using System.Xml.Serialization;

    using TELLERA.Components.Synchronization.Directory;
    
    using System;

    /// <summary>
    /// The serialized names are part of the stored format: renaming any XmlRoot or XmlAttribute
    /// value stops earlier data from mapping onto these properties.
    /// </summary>
    [XmlRoot("DU")]
    public class DirectoryUser
    {
        #region Properties

        [XmlAttribute("em")]
        public string EmailAddress { get; set; }

        [XmlAttribute("dn")]
        public string DistinguishedName { get; set; }

        [XmlAttribute("id")]
        public string SystemID { get; set; }

        /// <summary>
        /// XmlSerializer writes an enum attribute by member name, so renaming DListDataType members
        /// changes the XML.
        /// </summary>
        [XmlAttribute("ty")]
        public DListDataType Type { get; set; }

        /// <summary>
        /// the property will either store "true" or "false" or string.Empty.
        /// string.Empty is by default. The property will assume either "true" or false"
        /// only when the nested user property is not an ExchangeUser.
        /// 
        /// This value should be considered as Nullable Bool with the extention that 
        /// auto conversion from and to string will be done while dealing with the property
        /// </summary>
        [XmlAttribute("ex")]
        public string OnPreExchange2013Server { get; set; }

        /// <summary>
        /// Being a bool, this attribute reads as false when it is absent on deserialization.
        /// </summary>
        [XmlAttribute("lo")]
        public bool InLocalOrganization { get; set; }

        [XmlAttribute("dpn")]
        public string DisplayName { get; set; }

        [XmlAttribute("sn")]
        public string HomeServerDistinguishedName { get; set; }

        [XmlAttribute("homeServerDisplayName")]
        public string HomeServerDisplayName { get; set; }

        [XmlAttribute("HomeStoreDN")]
        public string HomeStoreDistinguishedName { get; set; }

        [XmlAttribute("mid")]
        public string MailboxId { get; set; }

        [XmlAttribute("mloc")]
        public string MailboxLocation { get; set; }

        [XmlAttribute("domainName")]
        public string DomainName { get; set; }

        [XmlAttribute("userName")]
        public string UserName { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. The defaults set here remain
        /// whenever an attribute is missing from the XML.
        /// </summary>
        public DirectoryUser()
        {
            this.OnPreExchange2013Server = string.Empty;
            this.Type = DListDataType.UNKNOWN;
        }

        public DirectoryUser(UserAccount ua)
        {
            this.DistinguishedName = ua.DistinguishedName;
            this.DisplayName = ua.DisplayName;
            this.HomeServerDistinguishedName = ua.HomeServerDistinguishedName;
            this.MailboxId = ua.MailboxID;
            this.MailboxLocation = ua.MailboxLocation;
            this.SystemID = ua.SystemID;
            // This requires at least one entry in EmailAddresses, since the first one is read by
            // index.
            this.EmailAddress = ua.EmailAddresses[0];
            // Unlike the parameterless constructor, this one marks the entry as USER.
            this.Type = DListDataType.USER;
            this.InLocalOrganization = ua.InLocalOrganization;
            this.HomeStoreDistinguishedName = ua.HomeStoreDistinguishedName;
            this.HomeServerDisplayName = ua.HomeServerDisplayName;
            this.DomainName = ua.DomainName;
            this.UserName = ua.UserName;
            
            // A non-null value goes through Convert.ToBoolean and is stored in lowercase, so true
            // becomes "true"; null becomes an empty string, the same as the default.
            if (null != ua.OnPreExchange2013Server)
            {
                this.OnPreExchange2013Server = Convert.ToBoolean(ua.OnPreExchange2013Server) ? "true" : "false";
            }
            else
            {
                this.OnPreExchange2013Server = string.Empty;
            }
        }

        /// <summary>
        /// Parameters are assigned directly with no null checks. The nullable flag maps the same
        /// way as above: null to an empty string, true to "true", false to "false".
        /// </summary>
        public DirectoryUser(string distinguishedName, string systemID, string emailAddress, string displayName, string homeServerDisplayName, string homeServerDistinguishedName, string homeStoreDistinguishedName, string mailboxId, string mailboxLocation, string domainName, string userName, bool inLocalOrg, DListDataType type, bool? onPreExchange2013Server)
        {
            this.DistinguishedName = distinguishedName;
            this.DisplayName = displayName;
            this.HomeServerDistinguishedName = homeServerDistinguishedName;
            this.MailboxId = mailboxId;
            this.MailboxLocation = mailboxLocation;
            this.SystemID = systemID;
            this.EmailAddress = emailAddress;
            this.Type = type;
            this.DomainName = domainName;
            this.UserName = userName;
            this.InLocalOrganization = inLocalOrg;
            this.HomeStoreDistinguishedName = homeStoreDistinguishedName;
            this.HomeServerDisplayName = homeServerDisplayName;
            
            if (null != onPreExchange2013Server)
            {
                this.OnPreExchange2013Server = Convert.ToBoolean(onPreExchange2013Server) ? "true" : "false";
            }
            else
            {
                this.OnPreExchange2013Server = string.Empty;
            }
        }
        #endregion
    }
}

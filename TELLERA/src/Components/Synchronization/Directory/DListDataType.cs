namespace TELLERA.Components.Synchronization.Directory
{
    using System.Xml.Serialization;

    /// <summary>
    /// Represents the type of distribution list defined within Microsoft Exchange
    /// </summary>
    public enum DListDataType
    {
        /// <summary>
        /// Value used when the type is not known. 
        /// NEVER USE an enum in web services as is "normally" done in .NET.  Looses downward compatibility.
        /// </summary>
        UNKNOWN = -1,

        /// <summary>
        /// user mailbox
        /// </summary>
        USER = 1,
        
        /// <summary>
        /// external/remote mailbox
        /// </summary>
        EXTERNAL = 2,

        /// <summary>
        /// public folder mailbox
        /// </summary>
        FOLDER = 3,

        /// <summary>
        /// distribution list
        /// </summary>
        GROUP = 4,

        /// <summary>
        /// mail contact
        /// </summary>
        CONTACT = 5,

        /// <summary>
        /// one-off / email entered manually
        /// </summary>
        EMAIL = 6,

        /// <summary>
        /// publicly visible distribution list
        /// </summary>
        PDL = 7,

        /// <summary>
        /// directory membership referral to another directory path (authoritative source)
        /// </summary>
        POINTER = 8,

        /// <summary>
        /// Special membership entry that denotes the Exchange external mailbox enabled for 
        /// Exchange journal mailboxes.
        /// </summary>
        EXTERNAL_WITH_ENVELOPEJOURNALINGENABLED = 18,
    }
}

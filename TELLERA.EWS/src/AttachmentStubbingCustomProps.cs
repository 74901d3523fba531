namespace TELLERA.EWS
{
    /// <summary>
    /// Names of the keys under which attachment values are kept by AttachmentCustomPropertiesStore.
    /// They are plain string keys, not MAPI property ids.
    /// </summary>
    public class AttachmentStubbingCustomProps
    {
        /// <summary>
        /// Attachment Stubbing status
        /// </summary>
        public const string ATTACHMENT_STUBBING_STATUS = "ATTACHMENT_STUBBING_STATUS";
        
        /// <summary>
        /// Cryptographic hash value of the attachment content.
        /// </summary>
        public const string ATTACHMENT_HASH = "ATTACHMENT_HASH";
    }
}

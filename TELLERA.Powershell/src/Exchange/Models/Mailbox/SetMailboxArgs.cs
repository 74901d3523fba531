/*
 * Holds the parameters for updating a mailbox. Identity is required and fixed at construction, and
 * every other property is optional and null by default. Password is the only value that is not a
 * string; it is a SecureString that callers must build themselves.
 */
using System.Security;
namespace TELLERA.Powershell.Exchange.Models.Mailbox
{
    public class SetMailboxArgs : ExchangeBaseArgs
    {
        public SetMailboxArgs(string identity)
        {
            if(string.IsNullOrEmpty(identity))
            {
                throw new System.ArgumentException("identity cannot be null or empty");
            }
            Identity = identity;
        }
        public string Identity { get; private set; }
        public string Alias { get; set; }
        public string ArbitrationMailbox { get; set; }
        public string ArchiveDomain { get; set; }
        public string ArchiveName { get; set; }
        public string DisplayName { get; set; }
        public string DomainController { get; set; }
        public string EmailAdresses { get; set; }
        /// <summary>
        /// Unlike NewMailboxArgs, nothing here converts a plain string, so a caller assigns a ready
        /// SecureString or leaves this null.
        /// </summary>
        public SecureString Password { get; set; }
        public string PrimarySmtpAddress { get; set; }
        public string RetentionPolicy { get; set; }
        public string RetentionUrl { get; set; }
        public string SamAccountName { get; set; }
        public string SecondaryAddress { get; set; }
        public string SimpleDisplayName { get; set; }
        public string WindowsEmailAddress { get; set; }
        public string WindowsLiveId { get; set; }

    }
}

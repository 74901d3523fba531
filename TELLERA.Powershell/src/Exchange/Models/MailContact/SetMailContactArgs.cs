/*
 * Holds the parameters for updating an existing mail contact. Only Identity is required, and it is
 * fixed at construction. Each other string property stays null unless a caller assigns it, so a
 * null value can be told apart from an assigned one.
 */
namespace TELLERA.Powershell.Exchange.Models.MailContact
{
    public class SetMailContactArgs : ExchangeBaseArgs
    {
        public SetMailContactArgs(string identity)
        {
            // A null or empty identity throws ArgumentException before any property is assigned.
            if(string.IsNullOrEmpty(identity))
            {
                throw new System.ArgumentException("identity cannot be null or empty");
            }
            Identity = identity;
        }
        public string Identity { get; private set; }
        public string AcceptMessagesOnlyFrom { get; set; }
        public string AcceptMessagesOnlyFromDLMembers { get; set; }
        public string AcceptMessagesOnlyFromSendersOrMembers { get; set; }
        public string Alias { get; set; }
        public string ArbitrationMailbox { get; set; }
        public string BypassModerationFromSendersOrMembers { get; set; }
        public string DisplayName { get; set; }
        public string DomainController { get; set; }
        /// <summary>
        /// EmailAddresses and EmailAddress are separate properties holding independent strings, so
        /// setting one leaves the other untouched.
        /// </summary>
        public string EmailAddresses { get; set; }
        public string EmailAddress { get; set; }
        public string MailTip { get; set; }
        public string Name { get; set; }
        public string RejectMessagesFrom { get; set; }
        public string RejectMessagesFromDLMembers { get; set; }
        public string RejectMessagesFromSendersOrMembers { get; set; }
        public string SecondaryAddress { get; set; }
        public string SimpleDisplayName { get; set; }
        public string WindowsEmailAddress { get; set; }
    }
}

namespace TELLERA.Powershell.Exchange.Models.DistributionList
{
    /// <summary>
    /// Argument set for changing an existing distribution group. Only Identity is required.
    /// </summary>
    public class SetDistributionGroupArgs : ExchangeBaseArgs
    {
        public SetDistributionGroupArgs(string identity)
        {
            if(string.IsNullOrEmpty(identity))
            {
                throw new System.ArgumentException("identity cannot be null or empty");
            }
            Identity = identity;
            // BypassNestedModerationEnabled always starts as false, so it is a defined value even
            // when the caller never sets it.
            BypassNestedModerationEnabled = false;
        }
        public string Identity { get; private set; }
        public string ManagedBy { get; set; }
        public string AcceptMessagesOnlyFrom { get; set; }
        public string AcceptMessagesOnlyFromDistroListMembers { get; set; }
        public string AcceptMessagesOnlyFromSendersOrMembers { get; set; }
        public string BypassModerationFromSendersOrMembers { get; set; }
        /// <summary>
        /// This is a plain bool, so false cannot be told apart from "not set".
        /// </summary>
        public bool BypassNestedModerationEnabled { get; set; }
        public string Alias { get; set; }
        public string ArbitrationMailbox { get; set; }
        public string PrimarySmtpAddress { get; set; }
        public string Name { get; set; }
        public string SamAccountName { get; set; }
    }
}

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
            // BypassNestedModerationEnabled starts as null, so it is sent only when the caller sets
            // it and an update of other attributes leaves the server's setting as it is.
            BypassNestedModerationEnabled = null;
        }
        public string Identity { get; private set; }
        public string ManagedBy { get; set; }
        public string AcceptMessagesOnlyFrom { get; set; }
        public string AcceptMessagesOnlyFromDLMembers { get; set; }
        public string AcceptMessagesOnlyFromSendersOrMembers { get; set; }
        public string BypassModerationFromSendersOrMembers { get; set; }
        /// <summary>
        /// Null means "not set" and is not sent.
        /// </summary>
        public bool? BypassNestedModerationEnabled { get; set; }
        public string Alias { get; set; }
        public string ArbitrationMailbox { get; set; }
        public string PrimarySmtpAddress { get; set; }
        public string Name { get; set; }
        public string SamAccountName { get; set; }
    }
}

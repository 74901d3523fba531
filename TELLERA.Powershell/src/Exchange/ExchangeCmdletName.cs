/*
 * Gathers Exchange cmdlet names as compile-time string constants, grouped into mailbox,
 * distribution group and mail contact sets. Callers can then refer to a named constant instead of
 * retyping each cmdlet string. The class is internal, so only this assembly can use these names.
 */
namespace TELLERA.Powershell.Exchange
{
    // http://msdn.microsoft.com/en-US/library/bb125224(EXCHG.80).aspx
    // Exchange 2013 'online' (subset of functionality from the 2013 'on-premise' version)
    // http://technet.microsoft.com/en-us/library/ff522392(v=exchg.150).aspx
    // on-premise
    // http://technet.microsoft.com/en-us/library/dd876932(v=exchg.150).aspx
    internal static class ExchangeCmdletName
    {
        // mailbox
        public const string GetMailbox = @"Get-Mailbox";
        /// <summary>
        /// Each value is passed on as plain text, so it has to match the remote cmdlet name
        /// exactly, including its hyphen and casing.
        /// </summary>
        public const string NewMailbox = @"New-Mailbox";
        public const string RemoveMailbox = @"Remove-Mailbox";
        public const string SetMailbox = @"Set-Mailbox";

        // distro
        // http://technet.microsoft.com/en-us/library/aa997103(v=exchg.80).aspx
        public const string NewDistributionGroup = @"New-DistributionGroup";
        public const string GetDistributionGroup = @"Get-DistributionGroup";
        public const string RemoveDistributionGroup = @"Remove-DistributionGroup";
        public const string SetDistributionGroup = @"Set-DistributionGroup";
        /// <summary>
        /// The member cmdlets act on an existing group, so a call built with these follows one that
        /// created or fetched the group.
        /// </summary>
        public const string AddDistributionGroupMember = @"Add-DistributionGroupMember";
        public const string RemoveDistributionGroupMember = @"Remove-DistributionGroupMember";

        // mail contact
        // http://technet.microsoft.com/en-us/library/aa998553.aspx
        public const string NewMailContact = @"New-MailContact";
        public const string SetMailContact = @"Set-MailContact";
        public const string GetMailContact = @"Get-MailContact";
        public const string RemoveMailContact = @"Remove-MailContact";
    }


}

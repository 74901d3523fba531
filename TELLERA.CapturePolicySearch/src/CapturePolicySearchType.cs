namespace TELLERA.CapturePolicySearch
{
    /// <summary>
    /// Only one search kind exists at present.
    /// </summary>
    public enum CapturePolicySearchType
    {
        Exchange,
        // The names 005 Cmdline and 006 CapturePolicySearchService create it by.
        MailboxPolicySearch = Exchange,
        Administrator = Exchange,
    }
}

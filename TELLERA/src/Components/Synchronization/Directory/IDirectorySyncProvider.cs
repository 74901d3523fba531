namespace TELLERA.Components.Synchronization.Directory
{
    /// <summary>
    /// This is a contract for providers that need directory lookup capabilities.
    /// Adds to <see cref="ISyncProvider"/> directory specific functionality.
    /// </summary>
    public interface IDirectorySyncProvider : ISyncProvider
    {
        /// <summary>
        /// attributes names the directory attributes to read for each account.
        /// </summary>
        IUserEnumerable GetUserAccountEnumerable(string[] attributes);
        TopologyData GetTopology();
        IUserEnumerable GetUserAccountsByServer(Server server, string[] attributes);
        IDListEnumerable GetDistributionLists(TopologyData topologyData);
        ICustomAccountEnumerable GetCustomAccounts(bool office365Enabled);
        string GetEmailAddress(string primaryKey);
        string GetOrgName();
        TELLERA.Datacenter.Legacy.DirectoryService.AttributeData[] GetUserAttributes();
        UserAccount GetUserAccountBySMTPEmailAddress(string smtpEmailAddress);
        Store GetStore(string mailboxDBName);
        /// <summary>
        /// TopologyData is passed by ref, so the implementation may replace the caller's instance
        /// as well as add to it.
        /// </summary>
        void AddCloudTopology(ref TopologyData td, bool IsOffice365Enabled);

        // We need to discover the users in office 365 from the cloud, hence providing
        // extra method here. Transition would be AD->last_scan & this method->O365

        IUserEnumerable GetOffice365CloudUserAccountEnumerable(string[] attributes, string customLDAPQuery);
    }
}

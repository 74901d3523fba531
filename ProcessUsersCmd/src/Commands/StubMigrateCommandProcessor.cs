/*
 * Registers the "stubmigrate" command, a mailbox-scan processor for StubMigrateTask whose two
 * overrides hand fixed directory and mail-scan provider IDs to its base class.
 */
using System.Diagnostics.CodeAnalysis;
using TELLERA.Harvester.HarvesterCore;


namespace ProcessUsersCommandLine.Commands
{
    [CommandInfo(
       Name = "stubmigrate",
       Description = "migrate old stubbing mails(<=6.15) to new format(>=7.0)")]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public class StubMigrateCommandProcessor : MailboxScanBaseCommandProcessor<StubMigrateTask>
    {
        /// <summary>
        /// Constant IDs returned by GetDirectoryProviderId and GetMailScanProviderId below.
        /// </summary>
        private const string DIRECTORY_PROVIDER_ID = "E2K.MAPIDirectory";
        private const string MAILSCAN_PROVIDER_ID = "E2K.MAPIMailScan";

        protected override string GetMailScanProviderId()
        {
            return MAILSCAN_PROVIDER_ID;
        }

        protected override string GetDirectoryProviderId()
        {
            return DIRECTORY_PROVIDER_ID;
        }
    }
}

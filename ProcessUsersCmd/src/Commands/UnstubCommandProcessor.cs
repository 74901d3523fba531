/*
 * Registers the "unstub" command, which runs UnstubTask through the mailbox-scan base processor
 * without overriding anything.
 */
using System.Diagnostics.CodeAnalysis;
using TELLERA.Harvester.HarvesterCore;


namespace ProcessUsersCommandLine.Commands
{
    [CommandInfo(
       Name = "unstub",
       Description = "unstub stubbed emails")]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public class UnstubCommandProcessor : MailboxScanBaseCommandProcessor<UnstubTask>
    {
    }
}

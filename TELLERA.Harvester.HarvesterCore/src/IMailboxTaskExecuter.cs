/*
 * Contract for a per-mailbox task: Init takes the context and scan provider id, and
 * ExecuteForMailbox runs for one mailbox id and returns a bool.
 */
namespace TELLERA.Harvester.HarvesterCore {
    using TELLERA.Components;

    public interface IMailboxTaskExecuter {
        void Init(ComponentContext context, string mailScanProviderId);
        bool ExecuteForMailbox(string mailboxSystemId);
    }
}

using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    /// <summary>
    /// The mailbox provider's capabilities the wizard tests: PC_ADDRESSBOOK lets the calendar
    /// task use the provider, PC_MAILBOX the contacts task.
    /// </summary>
    public static class ProviderCaps
    {
        public const SyncCapabilities PC_ADDRESSBOOK = SyncCapabilities.Calendar;
        public const SyncCapabilities PC_MAILBOX = SyncCapabilities.Contacts;
    }
}

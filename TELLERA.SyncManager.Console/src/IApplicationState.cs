/*
 * Exposes state shared across the console: task identifiers, a component context, provider
 * configuration helpers, the sync manager client, a user name loader and startup flags.
 */
using TELLERA.Components;
using TELLERA.SyncManager.Core;
using TELLERA.SyncManager.Core.Client;

namespace TELLERA.SyncManager.Console
{
    public interface IApplicationState
    {
        string CalendarTaskId { get; }
        ComponentContext componentContext { get; }
        string ContactsTaskId { get; }
        string DirectoryTaskId { get; }
        /// <summary>
        /// This flag and the two below are the only members a consumer can set; every other member
        /// is read-only.
        /// </summary>
        bool LaunchWebAdminConsoleInstead { get; set; }
        string LoadUserName();
        string OutlookAuthTaskId { get; }
        ProviderConfigUtils ProviderConfigUtils { get; }
        string RimTaskId { get; }
        bool SafeToOpenSyncManager { get; set; }
        bool ShouldRunPostInstallWizard { get; set; }
        SyncManagerClient SyncManagerClient { get; }
    }
}

/*
 * Gives the sync success pane each task's result text, read from ConfigData at construction, and
 * records whether the user continues with this console.
 */
namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    /// <summary>
    /// View model for the SynchronizationSucceededPane
    /// </summary>
    public class SynchronizationSucceededViewModel : BaseViewModel
    {
        public SynchronizationSucceededViewModel(ConfigurationData configData)
        {
            DirectorySyncText = configData.DirectorySync.ResultText;
            ContactsSyncText = configData.ContactsSync.ResultText;
            CalendarSyncText = configData.CalendarSync.ResultText;
        }

        public string DirectorySyncText { get; set; }
        public string ContactsSyncText { get; set; }
        public string CalendarSyncText { get; set; }
        /// <summary>
        /// Defaults to false; when it is still false on Next, MainWindow sets
        /// LaunchWebAdminConsoleInstead.
        /// </summary>
        public bool ContinueWithSyncManager { get; set; }
    }
}

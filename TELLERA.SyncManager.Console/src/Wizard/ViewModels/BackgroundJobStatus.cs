/*
 * Enumerates job progress from Pending, which is explicitly zero, through Running to Complete.
 */
namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    public enum BackgroundJobStatus
    {
        Pending = 0,
        Running,
        Complete
    }
}

namespace TELLERA.SyncManager.Core.ViewModels
{
    /// <summary>
    /// The directory sync task's part of SyncViewModel.
    /// </summary>
    public class DirectorySyncTaskViewModel
    {
    }
}

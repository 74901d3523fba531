/*
 * Enumerates three ways to continue: show an error, continue, or show an upgrade dialog.
 * ShowErrorMessage is the default value.
 */
namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    public enum InitializeClientContinuationDisposition
    {
        ShowErrorMessage,
        Continue,
        ShowUpgradeDialog
    }
}

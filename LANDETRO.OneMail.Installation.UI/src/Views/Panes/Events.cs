/*
 * Delegate types a pane uses to ask for licensing, install or uninstall, each taking plain
 * EventArgs.
 */
namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    public delegate void ShowLicensingHandler(object sender, System.EventArgs e);

    public delegate void StartInstallHandler(object sender, System.EventArgs e);

    public delegate void StartUninstallHandler(object sender, System.EventArgs e);
}

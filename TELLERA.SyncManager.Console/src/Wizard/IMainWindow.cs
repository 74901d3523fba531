/*
 * Defines the contract between wizard panes and the window that hosts them. Panes read the shared
 * configuration and application state through it, and they use its methods to show, hide, enable
 * and disable the Back and Next buttons, force an advance, set the help link and close the window.
 * The delegates all share the standard sender-and-EventArgs event signature.
 */
using System;

namespace TELLERA.SyncManager.Console.Wizard
{
    public delegate void EnableNextHandler(object sender, EventArgs e);
    public delegate void DisableNextHandler(object sender, EventArgs e);
    public delegate void EnableBackHandler(object sender, EventArgs e);
    public delegate void DisableBackHandler(object sender, EventArgs e);
    public delegate void ForceNextHandler(object sender, EventArgs e);
    public delegate void ShowCancelHandler(object sender, EventArgs e);
    public delegate void HideCancelHandler(object sender, EventArgs e);
    public delegate void ShowUninstallHandler(object sender, EventArgs e);
    public delegate void HideUninstallHandler(object sender, EventArgs e);
    public delegate void ShowFinishHandler(object sender, EventArgs e);
    public delegate void HideFinishHandler(object sender, EventArgs e);

    public interface IMainWindow
    {
        ConfigurationData ConfigData { get; set; }
        IApplicationState AppState { get; set; }

        void DisableBack();
        void DisableNext();
        void EnableBack();
        void EnableNext();
        void ForceNext();
        void HideNext();
        void HideBack();
        void ShowNext();
        void ShowBack();
        void SetHelpLink(Uri link);
        /// <summary>
        /// Panes pass absolute widths: 285 on the success pane and 160 on the account retrieval
        /// pane. ResetNextButtonWidth undoes such a change.
        /// </summary>
        void SetNextButtonWidth(int width);
        void ResetNextButtonWidth();
        void CloseWindow();
    }
}

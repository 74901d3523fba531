/*
 * One delegate type per wizard button request. Twelve take plain EventArgs, and SetOnlineHelp
 * carries OnlineHelpEventArgs. Because each type is distinct, a delegate built for one slot cannot
 * be stored in another slot's field without conversion, even though the signatures match.
 */
using System;
namespace LANDETRO.OneMail.Installation.UI.Wizard
{
    public delegate void DisableBackHandler(object sender, EventArgs e);
    public delegate void DisableNextHandler(object sender, EventArgs e);
    public delegate void EnableBackHandler(object sender, EventArgs e);
    public delegate void EnableNextHandler(object sender, EventArgs e);
    public delegate void ForceNextHandler(object sender, EventArgs e);
    public delegate void ShowBackHandler(object sender, EventArgs e);
    public delegate void HideBackHandler(object sender, EventArgs e);
    public delegate void ShowNextHandler(object sender, EventArgs e);
    public delegate void HideNextHandler(object sender, EventArgs e);
    public delegate void SetBackAsDefaultHandler(object sender, EventArgs e);
    public delegate void SetNextAsDefaultHandler(object sender, EventArgs e);
    public delegate void SetOnlineHelpHandler(object sender, OnlineHelpEventArgs e);
    public delegate void SetNextElevatedHandler(object sender, EventArgs e);
}

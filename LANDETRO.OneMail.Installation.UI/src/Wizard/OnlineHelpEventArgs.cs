using System;

namespace LANDETRO.OneMail.Installation.UI.Wizard
{
    /// <summary>
    /// The help topic a pane asks the window's Help link to open.
    /// </summary>
    public class OnlineHelpEventArgs : EventArgs
    {
        public OnlineHelpEventArgs(Uri helpTopicUrl)
        {
            HelpTopicUrl = helpTopicUrl;
        }

        public Uri HelpTopicUrl { get; private set; }
    }
}

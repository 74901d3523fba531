using System;

namespace TELLERA.UI.UserControls.WPF
{
    /// <summary>
    /// Carries the new state of an on/off setting, e.g. whether single sign-on is in use.
    /// </summary>
    public class ToggleEventArgs : EventArgs
    {
        public ToggleEventArgs(bool state)
        {
            State = state;
        }

        public bool State { get; private set; }
    }
}

// Stand-in for WixWPF: an engine event handed to the window, with a flag to skip what the window
// base does by default after it.
using System;

namespace WixWPF
{
    public class WPFBootstrapperEventArgs<T> : EventArgs where T : EventArgs
    {
        public WPFBootstrapperEventArgs(T arguments)
        {
            Arguments = arguments;
        }

        public T Arguments { get; private set; }

        /// <summary>Set by the window to skip the default handling of the event.</summary>
        public bool Cancel { get; set; }
    }
}

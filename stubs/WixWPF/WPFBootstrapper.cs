// Stand-in for WixWPF: the bootstrapper application that the WiX engine loads. It shows the
// installer's window (the one class that derives from BaseBAWindow), starts detection and runs the
// window's dispatcher until the window shuts it down.
using System;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WixWPF
{
    public class WPFBootstrapper : BootstrapperApplication
    {
        /// <summary>The running bootstrapper application; each BaseBAWindow attaches to it.</summary>
        public static WPFBootstrapper Current { get; private set; }

        protected override void Run()
        {
            Current = this;
            Type windowType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => typeof(BaseBAWindow).IsAssignableFrom(t) && t != typeof(BaseBAWindow) && !t.IsAbstract);
            BaseBAWindow window = (BaseBAWindow)Activator.CreateInstance(windowType);
            window.Show();
            Engine.Detect();
            Dispatcher.Run();
            Engine.Quit(0);
        }
    }
}

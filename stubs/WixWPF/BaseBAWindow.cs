// Stand-in for WixWPF: the base of the installer's window. It hands the engine's events to the
// window's overrides on the window's thread; after ApplyComplete, unless cancelled, it ends the
// session with the engine's status.
using System;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WixWPF
{
    public class BaseBAWindow : Window
    {
        public BaseBAWindow()
        {
            Bootstrapper = WPFBootstrapper.Current;
            if (Bootstrapper == null) return;
            Bootstrapper.DetectPackageComplete += (s, e) => Raise(OnDetectPackageComplete, e);
            Bootstrapper.DetectRelatedMsiPackage += (s, e) => Raise(OnDetectRelatedMsiPackage, e);
            Bootstrapper.DetectComplete += (s, e) => Raise(OnDetectComplete, e);
            Bootstrapper.PlanMsiFeature += (s, e) => Raise(OnPlanMsiFeature, e);
            Bootstrapper.PlanComplete += (s, e) => Raise(OnPlanComplete, e);
            Bootstrapper.Error += (s, e) => Raise(OnError, e);
            Bootstrapper.ExecuteMsiMessage += (s, e) => Raise(OnExecuteMsiMessage, e);
            Bootstrapper.ExecuteProgress += (s, e) => Raise(OnExecuteProgress, e);
            Bootstrapper.ExecuteFilesInUse += (s, e) => Raise(OnExecuteFilesInUse, e);
            Bootstrapper.ExecutePackageComplete += (s, e) => Raise(OnExecutePackageComplete, e);
            Bootstrapper.ExecuteComplete += (s, e) => Raise(OnExecuteComplete, e);
            Bootstrapper.ApplyComplete += (s, e) =>
            {
                if (!Raise(OnApplyComplete, e))
                {
                    Bootstrapper.Engine.Quit(e.Status);
                    Dispatcher.InvokeShutdown();
                }
            };
        }

        public BootstrapperApplication Bootstrapper { get; private set; }

        /// <summary>Calls the override on the window's thread; true when it cancelled the default handling.</summary>
        private bool Raise<T>(Action<WPFBootstrapperEventArgs<T>> handler, T arguments) where T : EventArgs
        {
            var args = new WPFBootstrapperEventArgs<T>(arguments);
            Dispatcher.Invoke(() => handler(args));
            return args.Cancel;
        }

        protected bool IsValid<T>(WPFBootstrapperEventArgs<T> args) where T : EventArgs
        {
            return args != null && args.Arguments != null;
        }

        public virtual void OnDetectPackageComplete(WPFBootstrapperEventArgs<DetectPackageCompleteEventArgs> args) { }
        public virtual void OnDetectRelatedMsiPackage(WPFBootstrapperEventArgs<DetectRelatedMsiPackageEventArgs> args) { }
        public virtual void OnDetectComplete(WPFBootstrapperEventArgs<DetectCompleteEventArgs> args) { }
        public virtual void OnPlanMsiFeature(WPFBootstrapperEventArgs<PlanMsiFeatureEventArgs> args) { }
        public virtual void OnPlanComplete(WPFBootstrapperEventArgs<PlanCompleteEventArgs> args) { }
        public virtual void OnError(WPFBootstrapperEventArgs<ErrorEventArgs> args) { }
        public virtual void OnExecuteMsiMessage(WPFBootstrapperEventArgs<ExecuteMsiMessageEventArgs> args) { }
        public virtual void OnExecuteProgress(WPFBootstrapperEventArgs<ExecuteProgressEventArgs> args) { }
        public virtual void OnExecuteFilesInUse(WPFBootstrapperEventArgs<ExecuteFilesInUseEventArgs> args) { }
        public virtual void OnExecutePackageComplete(WPFBootstrapperEventArgs<ExecutePackageCompleteEventArgs> args) { }
        public virtual void OnExecuteComplete(WPFBootstrapperEventArgs<ExecuteCompleteEventArgs> args) { }
        public virtual void OnApplyComplete(WPFBootstrapperEventArgs<ApplyCompleteEventArgs> args) { }
    }
}

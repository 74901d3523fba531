using System;
using System.Windows.Controls;
using LANDETRO.OneMail.Installation.UI.ViewModels;

namespace LANDETRO.OneMail.Installation.UI.Wizard
{
    /// <summary>
    /// Base of every wizard pane: its view model (also its DataContext) and the Fire* calls through
    /// which it drives the window's Back, Next and Help.
    /// </summary>
    public class WizardPane : UserControl
    {
        private readonly WizardUIHandlers _handlers;

        public WizardPane()
        { }

        public WizardPane(WizardUIHandlers wizardUIHandlers)
        {
            _handlers = wizardUIHandlers;
        }

        public WizardPaneViewModel Model
        {
            get { return DataContext as WizardPaneViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Keeps the model the pane was initialised with, so the window reads it when moving on.
        /// </summary>
        protected void PersistData(WizardPaneViewModel model)
        {
            Model = model;
        }

        protected void FireForceNext() { _handlers.ForceNextMethod(this, EventArgs.Empty); }
        protected void FireDisableBack() { _handlers.DisableBackMethod(this, EventArgs.Empty); }
        protected void FireDisableNext() { _handlers.DisableNextMethod(this, EventArgs.Empty); }
        protected void FireEnableNext() { _handlers.EnableNextMethod(this, EventArgs.Empty); }
        protected void FireEnableBack() { _handlers.EnableBackMethod(this, EventArgs.Empty); }
        protected void FireShowBack() { _handlers.ShowBackMethod(this, EventArgs.Empty); }
        protected void FireHideBack() { _handlers.HideBackMethod(this, EventArgs.Empty); }
        protected void FireShowNext() { _handlers.ShowNextMethod(this, EventArgs.Empty); }
        protected void FireHideNext() { _handlers.HideNextMethod(this, EventArgs.Empty); }
        protected void FireSetBackAsDefault() { _handlers.SetBackAsDefaultMethod(this, EventArgs.Empty); }
        protected void FireSetNextAsDefault() { _handlers.SetNextAsDefaultMethod(this, EventArgs.Empty); }
        protected void FireSetNextElevated() { _handlers.SetNextElevatedMethod(this, EventArgs.Empty); }
        protected void FireSetOnlineHelp(Uri helpTopicUrl) { _handlers.SetOnlineHelpMethod(this, new OnlineHelpEventArgs(helpTopicUrl)); }
    }
}

/*
 * Asks whether to register this server in place of the one found by the authentication step, and
 * performs that registration when the user confirms with Next. The constructor copies
 * OtherServerWhereSyncManagerIsRegistered into the view model for display. InitialiseWizardPane
 * clears the flags and relabels Next as Yes. NextActionAsync runs the registration on a background
 * task and returns its success as permission to move.
 */
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for ConfirmReregistrationPane.xaml
    /// </summary>
    public partial class ConfirmReregistrationPane : WizardPane, IWizardPane
    {
        public ConfirmReregistrationPane(IMainWindow mainUiHanlders) : base(mainUiHanlders)
        {
            InitializeComponent();
            var model = new ConfirmReregistrationViewModel {
                OtherServer = this.MainWindow.ConfigData.OtherServerWhereSyncManagerIsRegistered
            };
            this.Model = model;
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            var model = this.Model as ConfirmReregistrationViewModel;
            model.NextText = "Yes";
            model.ErrorEncountered = false;
            model.RegistrationInProgress = false;
            this.MainWindow.ShowNext();
            this.MainWindow.ShowBack();
            this.MainWindow.EnableNext();
            // Back is shown but disabled; only Next is enabled here.
            this.MainWindow.DisableBack();
        }

        public async Task<bool> NextActionAsync()
        {
            var model = this.Model as ConfirmReregistrationViewModel;
            model.ProgressText = "Registering this server...";

            model.ErrorEncountered = false;
            model.RegistrationInProgress = true;
            // Waits two seconds before registering and two more after a success, so each progress
            // text stays visible for at least that long. Any exception becomes a false result
            // instead of escaping the task.
            var success = Task.Factory.StartNew(() =>
            {
                try
                {
                    Thread.Sleep(2000);
                    var registration = this.MainWindow.AppState.componentContext.registrationComponent;
                    // Passes true and the org name of the existing local registration.
                    var result = registration.RegisterSyncManager(true, registration.LocalRegistration.OrgName);
                    if (result == true)
                    {
                        this.MainWindow.AppState.SafeToOpenSyncManager = true;
                        model.ProgressText = "Completed, updating local registration...";
                        Thread.Sleep(2000);
                    }
                    return result;
                }
                catch (Exception)
                {
                    return false;
                }
            });
            await success;
            model.RegistrationInProgress = false;
            // A false result, whether returned or caused by an exception, shows the error and
            // keeps the wizard on this pane.
            model.ErrorEncountered = !success.Result;
            return success.Result;
        }
    }
}

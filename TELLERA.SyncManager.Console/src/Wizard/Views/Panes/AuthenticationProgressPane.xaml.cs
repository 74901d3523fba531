/*
 * Shows a timed progress display while the supplied or default datacenter login probes the user
 * name and password held in ConfigData, then records the outcome in shared state and forces the
 * wizard forward. The constructor creates the cancellation source and view model, and
 * InitialiseWizardPane disables navigation and sets progress to zero. The Loaded handler starts a
 * background animation, awaits ProbeLogin, stops the animation and maps the validation result onto
 * flags in ConfigData and AppState. ForceNext moves the wizard on, and NextActionAsync always
 * allows the move.
 */
using TELLERA.SyncManager.Console.Wizard.Helpers;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for AuthenticationProgressPane.xaml
    /// </summary>
    public partial class AuthenticationProgressPane : WizardPane, IWizardPane
    {
        private IDatacenterLogin dataCenterLogin;
        /// <summary>
        /// Shared between the animation task and StopProgressAnimation; cancelling it ends the
        /// animation loop before its next step.
        /// </summary>
        private CancellationTokenSource cancelToken;

        public AuthenticationProgressPane(IMainWindow mainUiHanlders, IDatacenterLogin dataCenterLogin = null)
            : base(mainUiHanlders)
        {
            cancelToken = new CancellationTokenSource();
            this.dataCenterLogin = dataCenterLogin;
            // When no login is passed in, one is built from the main window's registration
            // component and config data.
            if (this.dataCenterLogin == null)
            {
                this.dataCenterLogin = new DatacenterLogin(
                    mainUiHanlders.AppState.componentContext.registrationComponent,
                    mainUiHanlders.ConfigData
                );
            }

            var model = new AuthenticationProgressViewModel();
            this.Model = model;
            InitializeComponent();
        }

        [ExcludeFromCodeCoverage]
        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            this.MainWindow.DisableNext();
            this.MainWindow.DisableBack();

            var model = this.Model as AuthenticationProgressViewModel;
            model.Progress = 0;
        }

        private async void WizardPane_Loaded(object sender, RoutedEventArgs e)
        {
            this.StartProgressAnimation();
            Task<ProbeLoginTaskResponse> task =  this.dataCenterLogin.ProbeLogin(MainWindow.ConfigData.UserName, MainWindow.ConfigData.Password);
            await task;
            this.StopProgressAnimation();

            // Reset first so a failure recorded by an earlier attempt does not remain after an OK
            // or another-machine result.
            this.MainWindow.ConfigData.AuthenticationFailed = false;
            // OK marks the sync manager safe to open. AnotherMachineIsRegistered stores the other
            // server's name, which ConfirmReregistrationPane displays. Every other result sets
            // AuthenticationFailed, which CredentialsPane shows when it is initialised.
            switch (task.Result.ValidationResult)
            {
                case RegistrationValidationResult.OK:
                    this.MainWindow.AppState.SafeToOpenSyncManager = true;
                    break;
                case RegistrationValidationResult.AnotherMachineIsRegistered:
                    this.MainWindow.ConfigData.SyncManagerIsRegisteredOnAnotherServer = true;
                    this.MainWindow.ConfigData.OtherServerWhereSyncManagerIsRegistered = task.Result.OtherServerWhereSyncManagerIsRegistered;
                    break;
                default:
                    this.MainWindow.ConfigData.AuthenticationFailed = true;
                    break;
            }
            // Advances whatever the result; only the flags set above record the outcome.
            this.MainWindow.ForceNext();
        }
        private void StartProgressAnimation()
        {

            var model = this.Model as AuthenticationProgressViewModel;
            // Adds 25 about once a second for at most three steps, reaching 75 after roughly three
            // seconds. The last 25 comes from StopProgressAnimation setting 100.
            Task.Factory.StartNew(() =>
            {
                for (int i = 1; i <= 3 && !cancelToken.IsCancellationRequested; i++)
                {
                    model.Progress += 25;
                    Thread.Sleep(1000);
                }
            }, cancelToken.Token);
        }

        private void StopProgressAnimation()
        {
            var model = this.Model as AuthenticationProgressViewModel;
            // Requests the loop to stop, then sets progress to 100 from whatever step it had
            // reached.
            cancelToken.Cancel();
            model.Progress = 100;
        }

        public async Task<bool> NextActionAsync()
        {
            var shouldMove = true;
            return shouldMove;
        }


    }
}

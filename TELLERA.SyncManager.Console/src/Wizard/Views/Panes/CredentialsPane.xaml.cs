/*
 * Collects a user name and password, keeps Next enabled only while both boxes are non-empty, and
 * copies the values into ConfigData for the authentication step. The password box value is pushed
 * into the view model on every change, while the user name is read from the model's Username.
 * InitialiseWizardPane copies the failure flag from ConfigData, so a failed probe can be reported
 * when the pane is shown again.
 */
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for CredentialsPane.xaml
    /// </summary>
    public partial class CredentialsPane : WizardPane, IWizardPane
    {
        public CredentialsPane(IMainWindow mainUiHanlders) : base(mainUiHanlders)
        {
            var model = new CredentialsViewModel();
            this.Model = model;
            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            var model = this.Model as CredentialsViewModel;
            model.AuthenticationFailed = MainWindow.ConfigData.AuthenticationFailed;
            // Unlocks the pane so that UpdateButtons below runs.
            this.Locked = false;
            this.MainWindow.ShowNext();
            this.MainWindow.ShowBack();
            this.MainWindow.DisableBack();
            UpdateButtons();
        }

        public async Task<bool> NextActionAsync()
        {
            var shouldMove = true;

            var model = this.Model as CredentialsViewModel;
            // Checks the model values even though Next is disabled while either box is empty. An
            // empty value keeps the wizard here and leaves ConfigData unchanged.
            if (String.IsNullOrEmpty(model.Username) || String.IsNullOrEmpty(model.Password))
            {
                return false;
            }
            this.MainWindow.ConfigData.UserName = model.Username;
            this.MainWindow.ConfigData.Password = model.Password;
            return true;
        }

        private void txtPwd_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateButtons();
        }

        private void txtUname_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Reads the controls directly. It copies the PasswordBox text into the model, and this is
        /// the only place in the pane that sets model.Password. It does nothing while Locked is
        /// true.
        /// </summary>
        private void UpdateButtons()
        {
            if (!this.Locked)
            {
                if (!String.IsNullOrEmpty(this.txtUname.Text) && 
                    !String.IsNullOrEmpty(this.txtPwd.Password))
                {
                    this.MainWindow.EnableNext();
                }
                else
                {
                    this.MainWindow.DisableNext();
                }
                var model = this.Model as CredentialsViewModel;
                model.Password = this.txtPwd.Password;
            }
        }

        private void WizardPane_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Puts the cursor in the user name box when the pane appears.
            Keyboard.Focus(this.txtUname);
        }
    }
}

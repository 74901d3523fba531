using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;

namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// The customer's LANDETRO OneConnect account (e-mail address and password).
    /// </summary>
    public partial class CredentialsPane : WizardPane, IWizardPane
    {
        public CredentialsPane(WizardUIHandlers wizardUIHandlers)
            : base(wizardUIHandlers)
        {
            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            FireShowBack();
            FireEnableBack();
            FireShowNext();
            FireEnableNext();
            FireSetNextAsDefault();
            PersistData(Model as CredentialsViewModel ?? new CredentialsViewModel());
        }

        public bool NextAction()
        {
            var model = (CredentialsViewModel)Model;
            return !string.IsNullOrWhiteSpace(model.EmailAddress) && !string.IsNullOrEmpty(model.Password);
        }

        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            ((CredentialsViewModel)Model).Password = PasswordBox.Password;
        }
    }
}

/*
 * Welcome wizard pane on which the user accepts the licence terms and picks an installation
 * folder. Ticking the acceptance box hides the validation message and enables Next, both on the
 * view model and through the base pane. Clearing it shows the message and disables Next. A
 * hyperlink raises ShowLicensing, whose handler the owner supplies in the constructor.
 */
using System;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Wizard;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;


namespace LANDETRO.OneMail.Installation.UI.Views.Panes
{
    /// <summary>
    /// Interaction logic for WelcomePane.xaml
    /// </summary>
    public partial class WelcomePane : WizardPane, IWizardPane
    {
        /// <summary>
        /// Leaves the XAML fields null and subscribes no licensing handler.
        /// </summary>
        public WelcomePane()
        { }


        [ExcludeFromCodeCoverage]
        public WelcomePane(ShowLicensingHandler ShowLicensingMethod, WizardUIHandlers wizardUIHandlers)
            : base(wizardUIHandlers)
        {
            // The handler is subscribed before InitializeComponent, so it is in place before any
            // XAML-wired click can arrive.
            ShowLicensing += ShowLicensingMethod;
            InitializeComponent();
        }

        [ExcludeFromCodeCoverage]
        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            // Falls back to a fresh model when none is set or it is of another type.
            var welcomeViewModel = this.Model as WelcomeViewModel ?? new WelcomeViewModel();
            FireEnableNext();
            FireHideBack();
            FireShowNext();
            FireSetNextAsDefault();
            FireSetOnlineHelp(new Uri("http://help.vendor.example/?pageid=oneconnect_help#cshid=install"));

            PersistData(welcomeViewModel);
        }

        public bool NextAction()
        {
            return true;
        }

        public event ShowLicensingHandler ShowLicensing;

        [ExcludeFromCodeCoverage]
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no handler is subscribed.
            if (this.ShowLicensing != null)
                this.ShowLicensing(this, EventArgs.Empty);
        }

        internal void ChangeValidationVisibility(Visibility visibility)
        {
            TermsValidationTextBlock.Visibility = visibility;
            TermsValidationIcon.Visibility = visibility;
        }

        [ExcludeFromCodeCoverage]
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; only an explicit true counts as accepted, so the
            // indeterminate state disables Next.
            if (this.AcceptTermsCheckBox.IsChecked == true)
            {
                ChangeValidationVisibility(Visibility.Hidden);
                Model.NextButtonEnabled = true;
                FireEnableNext();
            }
            else
            {
                ChangeValidationVisibility(Visibility.Visible);
                Model.NextButtonEnabled = false;
                FireDisableNext();
            }
        }

        [ExcludeFromCodeCoverage]
        private void Button_Click(object sender, RoutedEventArgs e)
        {
           // Cancelling the dialog leaves the folder unchanged.
           FolderBrowserDialog folderDialog = new FolderBrowserDialog();
           DialogResult dr = folderDialog.ShowDialog();
           if (dr == DialogResult.OK)
           {
               (Model as WelcomeViewModel).InstallationFolder = folderDialog.SelectedPath;
               // A dependency property reports only real changes, so setting false then true makes
               // AutoTooltip re-evaluate for the new path.
               InstallationFolderTextBlock.SetValue(TextBlockUtils.AutoTooltipProperty, false);
               InstallationFolderTextBlock.SetValue(TextBlockUtils.AutoTooltipProperty, true);
           }
        }

        [ExcludeFromCodeCoverage]
        private void WizardPane_Loaded(object sender, RoutedEventArgs e)
        {
            
            // The validation message starts hidden and the acceptance box takes keyboard focus.
            ChangeValidationVisibility(Visibility.Hidden);
            Keyboard.Focus(AcceptTermsCheckBox);
        }

    }
}

/*
 * Tells the user that the EWS connection check failed and offers Retry on Next. Skip appears on
 * Back only from the third attempt onward. The view model receives the main window and the
 * configuration data and supplies the attempt count. The in-pane hyperlink and the window's help
 * link open the same help page.
 */
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace TELLERA.SyncManager.Console.Wizard.Views.Panes
{
    /// <summary>
    /// Interaction logic for EwsValidationFailedPane.xaml
    /// </summary>
    public partial class EwsValidationFailedPane : WizardPane, IWizardPane
    {
        private const string EwsConnectionHelpLink = "http://go.vendor.example/?pageid=product_help#cshid=ewsconnection";

        public EwsValidationFailedPane(IMainWindow mainUiHanlders, ConfigurationData configData)
            : base(mainUiHanlders)
        {
            var model = new EwsValidationFailedViewModel(mainUiHanlders, configData);
            this.Model = model;
            InitializeComponent();
        }

        public bool Locked { get; set; }

        public void InitialiseWizardPane()
        {
            this.MainWindow.HideBack();
            this.MainWindow.DisableBack();
            this.MainWindow.ShowNext();
            this.MainWindow.EnableNext();
            this.MainWindow.SetHelpLink(new Uri(EwsConnectionHelpLink));

            var model = this.Model as EwsValidationFailedViewModel;
            model.NextText = "Retry";
            model.BackText = "Skip";

            // Attempt 3 or higher reveals Skip; on attempts 1 and 2, Back stays hidden and
            // disabled from the calls above.
            if (model.Attempt > 2)
            {
                this.MainWindow.ShowBack();
                this.MainWindow.EnableBack();
            }
        }

        /// <summary>
        /// Always allows the move; this pane does no work of its own on Retry.
        /// </summary>
        public async Task<bool> NextActionAsync()
        {
            var shouldMove = true;
            return shouldMove;

        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Starts the help address as a process, with the address wrapped in double quotes.
            Process.Start(string.Format("\"{0}\"", EwsConnectionHelpLink));
        }
    }
}

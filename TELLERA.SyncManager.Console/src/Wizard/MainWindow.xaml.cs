/*
 * Runs a step-by-step setup wizard in a WPF window that keeps its panes on a stack and shows the
 * top one. PerformNext lets the current pane validate itself. It then chooses what comes next from
 * the pane's type and from values in ConfigData and AppState. MoveToNewPane and MoveToPreviousPane
 * push or pop the stack and keep Pane.Content, WizardData.Wizard and the Next button's binding in
 * step. Panes call back into the window through the IMainWindow methods. When the window closes, a
 * post-install run whose three sync tasks all succeeded is saved as configured.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Linq;
using System.Collections.Generic;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using TELLERA.SyncManager.Console.Wizard.Views.Panes;

namespace TELLERA.SyncManager.Console.Wizard
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainWindow
    {
        /// <summary>
        /// Navigation stack of created panes; the last entry is the one on screen, and the first is
        /// the welcome pane added in Window_Loaded, which Back never removes.
        /// </summary>
        List<WizardPane> lstPanes = new List<WizardPane>();

        /// <summary>
        /// Help target opened by clicking the help panel; SetHelpLink lets a pane replace it.
        /// </summary>
        private Uri helpLink = new Uri( @"http://help.example/?pageid=oneconnect_help#cshid=syncmanager");
        /// <summary>
        /// Width that ResetNextButtonWidth restores after a pane widens the Next button through
        /// SetNextButtonWidth.
        /// </summary>
        private const int DEFAULT_BUTTON_WIDTH = 110;

        /// <summary>
        /// DataContext is set before InitializeComponent so the XAML bindings resolve against
        /// WizardData from the start; the one ConfigData instance is passed to the panes that take
        /// it and read back in PerformNext.
        /// </summary>
        public MainWindow()
        {
            AppState = ApplicationState.getInstance();
            WizardData = new WizardInfo();
            ConfigData = new ConfigurationData();
            // set context
            DataContext = WizardData;

            InitializeComponent();    
        }

        public IApplicationState AppState { get; set; }

        public WizardInfo WizardData { get; set; }
        public ConfigurationData ConfigData { get; set; }

        /// <summary>
        /// Advances by the same type-based routing as Next, but without calling the current pane's
        /// NextActionAsync.
        /// </summary>
        public void ForceNext()
        {
            PerformNext(false);
        }

        public void DisableBack()
        {
            BackBtn.IsEnabled = false;
        }
        
        public void DisableNext()
        {
            NextBtn.IsEnabled = false;
        }

        public void EnableNext()
        {
            NextBtn.IsEnabled = true;
        }

        public void EnableBack()
        {
            BackBtn.IsEnabled = true;
        }

        public void HideNext()
        {
            NextBtn.Visibility = Visibility.Hidden;
        }

        public void HideBack()
        {
            BackBtn.Visibility = Visibility.Hidden;
        }

        public void ShowNext()
        {
            NextBtn.Visibility = Visibility.Visible;
        }

        public void ShowBack()
        {
            BackBtn.Visibility = Visibility.Visible;
        }

        public void SetHelpLink(Uri link)
        {
            helpLink = link;
        }

        public void SetNextButtonWidth(int width)
        {
            NextBtn.Width = width;
        }

        public void CloseWindow()
        {
            Close();
        }

        /// <summary>
        /// Pushes a PortsAndProtocolsPane on top of the stack; it is passed as a callback to each
        /// UserAccountsRetrievalPane. An initialisation error is shown in a message box, and the
        /// pane is displayed either way.
        /// </summary>
        internal void ShowPortsAndProtocolsPane(object sender, EventArgs e)
        {
            // create a new pane
            lstPanes.Add(new PortsAndProtocolsPane(this, ConfigData));

            try
            {
                // set context
                var pane = lstPanes.Last() as IWizardPane;
                pane.InitialiseWizardPane();

                WizardData.Wizard = lstPanes.Last();
                // Forces the Next button's Content binding to re-read its source now that
                // WizardData.Wizard points at the new pane.
                var be = NextBtn.GetBindingExpression(ContentControl.ContentProperty);
                be.UpdateTarget();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // move next
            Pane.Content = lstPanes.Last();
        }

        private void NextClick(object sender, RoutedEventArgs e)
        {
            PerformNext();
        }

        /// <summary>
        /// Routes forward by the type of the top pane. With validation on, a pane whose
        /// NextActionAsync returns false stays where it is. Otherwise the pane is marked Locked,
        /// and the branch for its type pushes the following pane, pops back with PerformBack, or
        /// closes the window. Example: from CredentialsPane it always pushes
        /// AuthenticationProgressPane.
        /// </summary>
        private async void PerformNext(bool validateBeforeNext = true)
        {
            var currentPane = lstPanes.Last();
            var isValid = true;

            if (validateBeforeNext)
            {
                isValid = await ((IWizardPane)currentPane).NextActionAsync();
            }

            if (isValid)
            {
                ((IWizardPane) currentPane).Locked = true;
                // After the welcome pane, log in first if that is needed; otherwise a post-install
                // run goes straight to account retrieval, and in any other case the window closes.
                if (currentPane is WelcomePane)
                {
                    if (ConfigData.NeedToLogin)
                        MoveToNewPane(new CredentialsPane(this));
                    else if (AppState.ShouldRunPostInstallWizard)
                        MoveToNewPane(new UserAccountsRetrievalPane(ShowPortsAndProtocolsPane, this));
                    else
                        Close();
                }
                else if (currentPane is CredentialsPane)
                {
                    MoveToNewPane(new AuthenticationProgressPane(this));
                }
                else if (currentPane is AuthenticationProgressPane)
                {
                    // A failed login pops back to the CredentialsPane that pushed this pane.
                    if (ConfigData.AuthenticationFailed)
                    {
                        PerformBack();
                    }
                    else if (ConfigData.SyncManagerIsRegisteredOnAnotherServer)
                        MoveToNewPane(new ConfirmReregistrationPane(this));
                    else if (AppState.ShouldRunPostInstallWizard)
                        MoveToNewPane(new UserAccountsRetrievalPane(ShowPortsAndProtocolsPane, this));
                    else
                        Close();
                }
                else if (currentPane is ConfirmReregistrationPane)
                {
                    MoveToNewPane(new UserAccountsRetrievalPane(ShowPortsAndProtocolsPane, this));
                }
                else if (currentPane is UserAccountsRetrievalPane)
                {
                    // The chosen server becomes the domain controller; the submodel's domain text
                    // is used only when no domains are set yet, for example by the ports and
                    // protocols pane.
                    var model = currentPane.Model as UserAccountsRetrievalViewModel;
                    ConfigData.DirectoryProvider.DomainController = model.SelectedServer;
                    // if no domains were set yet, take them from the submodel
                    if (String.IsNullOrEmpty(ConfigData.DirectoryProvider.Domains))
                    {
                        var submodel = model.Submodel;
                        ConfigData.DirectoryProvider.Domains = PortsAndProtocolsViewModel.ParseDomains(submodel.TreeDomains);
                    }
                    MoveToNewPane(new SyncProgressPane(this));
                }
                else if (currentPane is PortsAndProtocolsPane)
                {
                    // Copies port, result limit and domains into the shared config, then pops this
                    // pane to return to the pane beneath it rather than pushing a new one.
                    var model = currentPane.Model as PortsAndProtocolsViewModel;
                    ConfigData.DirectoryProvider.Port = model.Port;
                    ConfigData.DirectoryProvider.MaxResults = model.MaxResults;
                    ConfigData.DirectoryProvider.Domains = PortsAndProtocolsViewModel.ParseDomains(model.TreeDomains);
                    PerformBack();
                }
                else if (currentPane is SyncProgressPane)
                {
                    // Chooses the result pane from the status the sync run left in ConfigData; any
                    // status other than the two failures counts as success.
                    if (ConfigData.SynchronizationStatus == SyncStatus.EWSValidationFailed)
                    {
                        MoveToNewPane(new EwsValidationFailedPane(this, ConfigData));
                    }
                    else if (ConfigData.SynchronizationStatus == SyncStatus.SyncFailed)
                    {
                        MoveToNewPane(new SynchronizationFailedPane(this, ConfigData));
                    }
                    else // success
                    {
                        MoveToNewPane(new SynchronizationSucceededPane(this, ConfigData));
                    }
                }
                else if (currentPane is EwsValidationFailedPane)
                {
                    // Next here counts another EWS validation attempt and pops back to the
                    // SyncProgressPane, which MoveToPreviousPane initialises again; the next
                    // EwsValidationFailedViewModel reads the higher count.
                    ConfigData.EWSValidationAttemptCount++;
                    PerformBack();
                }
                else if (currentPane is SynchronizationFailedPane)
                {
                    // Next on a sync failure likewise returns to the SyncProgressPane.
                    PerformBack();
                }
                else if (currentPane is SynchronizationSucceededPane)
                {
                    // If the user did not choose to continue with this console, AppState is told
                    // to launch the web admin console instead before the window closes.
                    var model = currentPane.Model as SynchronizationSucceededViewModel;
                    if (!model.ContinueWithSyncManager)
                        AppState.LaunchWebAdminConsoleInstead = true;

                    Close();
                }
            }
        }

        /// <summary>
        /// Pushes newPane, initialises it, points WizardData.Wizard at it and refreshes the Next
        /// binding before showing it; unlike ShowPortsAndProtocolsPane it has no try/catch.
        /// </summary>
        private void MoveToNewPane(WizardPane newPane)
        {
            // create a new pane and move next
            lstPanes.Add(newPane);
            var pane = newPane as IWizardPane;
            pane.InitialiseWizardPane();

            WizardData.Wizard = newPane;
            var be = NextBtn.GetBindingExpression(ContentControl.ContentProperty);
            be.UpdateTarget();
            // move next
            Pane.Content = newPane;
        }

        /// <summary>
        /// On the two failure panes Back ends the wizard instead of popping, while their Next is
        /// what returns to the sync progress pane.
        /// </summary>
        private void BackClick(object sender, RoutedEventArgs e)
        {
            var lastPane = lstPanes.Last();
            if (lastPane is EwsValidationFailedPane)
            {
                Close();
            }
            else if (lastPane is SynchronizationFailedPane)
            {
                Close();
            }
            else
            {
                PerformBack();
            }

        }

        /// <summary>
        /// Wraps MoveToPreviousPane so any exception from popping or re-initialising is shown in
        /// full in a message box instead of leaving the handler.
        /// </summary>
        private void PerformBack()
        {
            try
            {
                MoveToPreviousPane();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }

        private void MoveToPreviousPane()
        {
            // Next is re-enabled before anything else, so a pane that disabled it does not leave
            // it disabled on the revealed pane; this happens even when there is nothing to pop.
            NextBtn.IsEnabled = true;
            // With only the welcome pane left nothing is popped, so the stack never becomes empty.
            if (lstPanes.Count > 1)
            {
                // get rid of the last page
                lstPanes.RemoveAt(lstPanes.Count - 1);

                // if we had only two, then disable back
                if (lstPanes.Count == 1)
                {
                    BackBtn.IsEnabled = false;
                }

                // update context
                var currentPane = lstPanes.Last();
                var pane = currentPane as IWizardPane;

                WizardData.Wizard = currentPane;
                var be = NextBtn.GetBindingExpression(ContentControl.ContentProperty);
                be.UpdateTarget();

                // move previous
                Pane.Content = currentPane;

                // The revealed pane runs InitialiseWizardPane again after being shown, every time
                // it is returned to, for example SyncProgressPane after a failure.
                pane.InitialiseWizardPane();
            }
        }

        /// <summary>
        /// During a post-install run with any sync task not successful, the user must confirm with
        /// Yes; any other answer keeps the window open.
        /// </summary>
        private void Cancel(object sender)
        {
            if (AppState.ShouldRunPostInstallWizard && !AllSyncTasksWereSuccessful())
            {
                var confirmMessage = "Configuration is not complete. Are you sure you want to quit?";
                if (MessageBoxResult.Yes != MessageBox.Show(this, confirmMessage, "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning))
                    return;
            }

            Close();
        }

        /// <summary>
        /// True only when directory, contacts and calendar sync all report Success.
        /// </summary>
        bool AllSyncTasksWereSuccessful()
        {
            return (ConfigData.DirectorySync.Result == SyncTaskResult.Success
                && ConfigData.ContactsSync.Result == SyncTaskResult.Success
                && ConfigData.CalendarSync.Result == SyncTaskResult.Success);
        }

        /// <summary>
        /// Starts the stack with the welcome pane and refreshes both the Next and Back content
        /// bindings; later moves refresh only the Next binding.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lstPanes.Add(new WelcomePane(this));
            // in the first pane we need to initialize the components
            var pane = lstPanes.Last() as IWizardPane;
            pane.InitialiseWizardPane();

            Pane.Content = lstPanes.Last();
            WizardData.Wizard = lstPanes.Last();

            var be = NextBtn.GetBindingExpression(ContentControl.ContentProperty);
            be.UpdateTarget();
            be = BackBtn.GetBindingExpression(ContentControl.ContentProperty);
            be.UpdateTarget();
        }

        private void StackPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the help link by passing its text, wrapped in double quotes, to Process.Start.
            Process.Start(String.Format(@"""{0}""", helpLink));
        }

        /// <summary>
        /// Runs on every close, whichever path triggered it, and never cancels the close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            CheckThatPostInstallConfigurationIsComplete();
        }

        /// <summary>
        /// Only a post-install run whose three sync tasks all succeeded is marked as configured;
        /// otherwise the stored configuration is left untouched.
        /// </summary>
        void CheckThatPostInstallConfigurationIsComplete()
        {
            if (!AppState.ShouldRunPostInstallWizard)
                return;

            if (AllSyncTasksWereSuccessful())
            {
                // Loads the saved configuration, sets IsConfigured to 1 and saves it back; the
                // other loaded values are written back unchanged.
                var config = ApplicationState.LoadSyncManagerConfigurationData();
                config.IsConfigured = 1;
                ApplicationState.SaveSyncManagerConfigurationData(config);
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Cancel(sender);
        }

        private void ButtonMinimze_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Lets the window be dragged by its top border; WPF's DragMove needs the left button held,
        /// which this event provides.
        /// </summary>
        private void TopBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Restores the width set by SetNextButtonWidth to DEFAULT_BUTTON_WIDTH.
        /// </summary>
        public void ResetNextButtonWidth()
        {
            NextBtn.Width = DEFAULT_BUTTON_WIDTH;
        }
    }
}

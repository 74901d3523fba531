/*
 * Runs the bootstrapper window of a WiX installer. The constructor reads command-line switches and
 * name=value properties, and the engine callbacks then report detection, planning, apply and
 * execution back to the window. OnDetectComplete records whether the product is installed, writes
 * the command-line properties into the engine and chooses the first wizard pane. PerformNext and
 * PerformBack push panes onto and pop them off wizardPaneList, whose last entry is the pane being
 * shown, and copy each pane's answers into install properties through InstallationHelper.
 * OnPlanMsiFeature and OnExecutePackageComplete later read those properties. An install or
 * uninstall runs as Plan, then Apply from OnPlanComplete, and the callbacks update the data-bound
 * InstallerInfo held in DataContext.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;
using LANDETRO.OneMail.Installation.UI.ViewModels;
using LANDETRO.OneMail.Installation.UI.Views.Panes;
using LANDETRO.OneMail.Installation.UI.Wizard;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WixWPF;
using TELLERA.ReadinessLib;
using TELLERA.Components.Utils;
using TELLERA.Customer;
using System.Windows.Data;
using LANDETRO.OneMail.Installation.UI.Helpers;
using System.Windows.Shell;
using LANDETRO.OneMail.Installation.UI.Services;
namespace LANDETRO.OneMail.Installation.UI
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
    public partial class MainWindow : BaseBAWindow
    {
        /// <summary>
        /// Holds the state the engine reported for each package during detection, keyed by package
        /// id. OnDetectPackageComplete keeps only the first state seen for an id, so a later
        /// Detect, such as the one OnApplyComplete starts, does not change it.
        /// </summary>
        private Dictionary<string, PackageState> _packageStates = new Dictionary<string, PackageState>();
        /// <summary>
        /// Builds a new InstallationHelper on every access from the current Bootstrapper and the
        /// shared _packageStates dictionary, so each call site below works through a fresh helper
        /// rather than one kept in a field.
        /// </summary>
        private InstallationHelper _installationHelper => new InstallationHelper(Bootstrapper, _packageStates);
        /// <summary>
        /// Filled once by the constructor. OnDetectComplete writes every pair out again on each
        /// detection, so a re-detect after apply repeats them.
        /// </summary>
        private Dictionary<string, string> _commandLineVariables = new Dictionary<string, string>();
        /// <summary>
        /// Handed to the two credentials panes that take it and used by OnExecutePackageComplete to
        /// register SyncManager, so all of them share one service instance.
        /// </summary>
        private ICapabilityService _capabilityService = new DataCenterCapabilityService();

        /// <summary>
        /// Sets the title and a new InstallerInfo as DataContext before InitializeComponent, so
        /// InstallData is already in place when the XAML is loaded. Every argument from
        /// GetCommandLineArgs is scanned, including the program path it returns first. Switches are
        /// matched by substring, so /uninstall anywhere inside an argument counts, and when both
        /// switches appear the one in the later argument wins.
        /// </summary>
        public MainWindow()
        {
            Title = Brander.GetBrandFullProductName();
            InstallData = new InstallerInfo();

            if (Environment.GetCommandLineArgs().Length > 0)
            {
                Environment.GetCommandLineArgs().ToList().ForEach(arg =>
                {
                    if (arg.Contains("/uninstall"))
                    {
                        InstallData.InstallType = OperationInProcess.Uninstalling;
                    }
                    if (arg.Contains("/modify"))
                    {
                        InstallData.InstallType = OperationInProcess.Changing;
                    }
                    // For example, /SECONDARY_SYNC=True becomes the pair SECONDARY_SYNC and True,
                    // and /X=a=b becomes X and a=b. A name given twice makes Dictionary.Add throw
                    // in the constructor, so each name may appear only once.
                    if (arg.Contains("="))
                    {
                        // Need to understand following command-line ways of setting the properties:
                        // 1. start setup.exe /MAIN_INSTALLATION_PATH="C:\Program Files\LANDETRO\OneConnect"
                        string[] cl_variable = arg.Split(new[] { '=' }, 2);
                        // The name is trimmed of whitespace and a leading '/', and the value of
                        // whitespace; only the first '=' separates them. These values are applied in
                        // OnDetectComplete, after detection.
                        _commandLineVariables.Add(cl_variable[0].Trim().TrimStart('/'), cl_variable[1].Trim());
                    }
                });
            }

            InitializeComponent();
        }

        #region Internal Variables

        /// <summary>
        /// Like _installationHelper, this builds a new WizardUIHandlers on each access. It bundles
        /// this window's callbacks so a pane can force a Next, enable, show, hide or default the
        /// Back and Next buttons, set the help topic or ask for the shield on Next.
        /// </summary>
        private WizardUIHandlers wizardUIHandlers => new WizardUIHandlers(ForceNext, DisableBack, DisableNext, EnableNext, EnableBack, ShowBack, HideBack, ShowNext, HideNext, SetBackAsDefault, SetNextAsDefault, SetOnlineHelp, SetNextElevated);

        /// <summary>
        /// Holds the pane history. PerformNext appends the next pane and PerformBack removes one or
        /// several panes from the end, so index Count - 2 is the pane shown before the current one.
        /// </summary>
        private List<WizardPane> wizardPaneList = new List<WizardPane>();

        /// <summary>
        /// StackPanel_MouseUp opens this help page until a pane supplies another one through
        /// SetOnlineHelp.
        /// </summary>
        private Uri _currentOnlineHelpTopicUrl = new Uri("http://go.helpdesk.example/?pageid=oneconnect_help#cshid=install");

        /// <summary>
        /// These fixed durations, with _estimatedTimeToInstall below, are the starting values that
        /// OnExecuteProgress counts down from the first progress tick. They are not measured.
        /// </summary>
        private TimeSpan _estimatedTimeToUninstall = TimeSpan.FromSeconds(10);

        private TimeSpan _estimatedTimeToInstall = TimeSpan.FromSeconds(15);

        #endregion

        /// <summary>
        /// Passed to WelcomePane as its callback, this pushes a LicensePane on top of the welcome
        /// pane and shows it. If initialising the pane fails, the error is shown in a message box
        /// and the pane is still placed in the content host. IsBusy is cleared here only when there
        /// is no engine. PerformNext returns early for a LicensePane, so the way out of it is
        /// PerformBack, which removes it as an unmapped pane.
        /// </summary>
        internal void ShowLicensing(object sender, EventArgs e)
        {
            try
            {
                InstallData.IsBusy = true;

                if (Bootstrapper != null && Bootstrapper.Engine != null)
                {
                    wizardPaneList.Add(new LicensePane(wizardUIHandlers));

                    try
                    {
                        var lastWizardPane = (wizardPaneList.Last() as IWizardPane);
                        lastWizardPane.InitialiseWizardPane();

                        InstallData.Wizard = wizardPaneList.Last();
                        // Makes the Next button's Content binding read its source again now that
                        // InstallData.Wizard points at the new pane.
                        BindingExpression buttonBinding = ButtonNext.GetBindingExpression(ContentProperty);
                        buttonBinding.UpdateTarget();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                    pane.Content = wizardPaneList.Last();
                }
                else
                {
                    InstallData.IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Panes and OnExecuteComplete call this. It advances with validateBeforeNext false, so the
        /// current pane's NextAction is skipped. This is how the ProgressPane moves on to the
        /// FinishPane once execution ends.
        /// </summary>
        internal void ForceNext(object sender, EventArgs e)
        {
            try
            {
                this.PerformNext(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        internal void DisableBack(object sender, EventArgs e)
        {
            ButtonBack.IsEnabled = false;
        }

        internal void DisableNext(object sender, EventArgs e)
        {
            ButtonNext.IsEnabled = false;
        }

        internal void EnableNext(object sender, EventArgs e)
        {
            ButtonNext.IsEnabled = true;
        }

        internal void EnableBack(object sender, EventArgs e)
        {
            ButtonBack.IsEnabled = true;
        }

        internal void ShowNext(object sender, EventArgs e)
        {
            ButtonNext.Visibility = System.Windows.Visibility.Visible;
        }

        internal void HideNext(object sender, EventArgs e)
        {
            ButtonNext.Visibility = System.Windows.Visibility.Collapsed;
        }

        internal void ShowBack(object sender, EventArgs e)
        {
            ButtonBack.Visibility = System.Windows.Visibility.Visible;
        }

        internal void HideBack(object sender, EventArgs e)
        {
            ButtonBack.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// A null EventArgs clears Next as the default button. Any other value, EventArgs.Empty
        /// included, makes it the default.
        /// </summary>
        internal void SetNextAsDefault(object sender, EventArgs e)
        {
            if (e == null)
            {
                ButtonNext.IsDefault = false;
            }
            else
            {
                ButtonNext.IsDefault = true;
            }
        }

        internal void SetOnlineHelp(object sender, OnlineHelpEventArgs e)
        {
            _currentOnlineHelpTopicUrl = e.HelpTopicUrl;
        }

        /// <summary>
        /// Same rule as SetNextAsDefault: null clears Back as the default button and any other
        /// argument sets it.
        /// </summary>
        internal void SetBackAsDefault(object sender, EventArgs e)
        {
            if (e == null)
            {
                ButtonBack.IsDefault = false;
            }
            else
            {
                ButtonBack.IsDefault = true;
            }
        }

        /// <summary>
        /// Shows the shield on Next. PerformNext and PerformBack clear it at the start of every
        /// step, so it lasts only until the next move.
        /// </summary>
        internal void SetNextElevated(object sender, EventArgs e)
        {
            ButtonNext.DesiresShield = true;
        }

        /// <summary>
        /// ProgressPane gets this as its start callback. It marks the run as an install and asks
        /// the engine to plan it. OnPlanComplete then calls Apply, and the execute callbacks report
        /// progress until OnExecuteComplete. Without an engine, IsBusy is cleared at once and
        /// nothing is planned.
        /// </summary>
        internal void StartInstall(object sender, EventArgs e)
        {
            try
            {
                InstallData.IsBusy = true;

                if (Bootstrapper != null && Bootstrapper.Engine != null)
                {
                    InstallData.IsInstalling = true;
                    InstallData.IsUninstalling = false;

                    Bootstrapper.Engine.Plan(LaunchAction.Install);
                }
                else
                {
                    InstallData.IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// UninstallProgressPane gets this as its start callback. Because IsInstalling is false
        /// here, OnPlanMsiFeature leaves every feature state as the engine planned it.
        /// </summary>
        internal void StartUninstall(object sender, EventArgs e)
        {
            try
            {
                InstallData.IsBusy = true;

                if (Bootstrapper != null && Bootstrapper.Engine != null)
                {
                    InstallData.IsInstalling = false;
                    InstallData.IsUninstalling = true;

                    Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
                }
                else
                {
                    InstallData.IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// When apply ends with Result.None, the event is marked cancelled and a new Detect is
        /// started, so OnDetectComplete runs again and recomputes IsInstalled and the environment
        /// banner. Any other result changes nothing here.
        /// </summary>
        public override void OnApplyComplete(WPFBootstrapperEventArgs<ApplyCompleteEventArgs> args)
        {
            if (IsValid(args) && Result.None == args.Arguments.Result)
            {
                args.Cancel = true;
                Bootstrapper.Engine.Detect();
            }
        }

        /// <summary>
        /// Runs once the engine has reported every package. It clears IsBusy, derives IsInstalled,
        /// writes the command-line properties, sets the environment banner, and creates the first
        /// wizard pane when the content host still holds a TextBlock.
        /// </summary>
        public override void OnDetectComplete(WPFBootstrapperEventArgs<DetectCompleteEventArgs> args)
        {
            InstallData.IsBusy = false;
            // The product counts as installed only if every recorded package is Present. For
            // example, MainInstall Present plus another package Absent gives false, and an empty
            // dictionary gives true because All holds for no elements.
            InstallData.IsInstalled = _packageStates.All(x => PackageState.Present.Equals(x.Value));

            foreach (var commandLineVariable in _commandLineVariables)
            {
                // The command-line properties are written before the property reads below.
                _installationHelper.SetInstallProperty(commandLineVariable.Key, commandLineVariable.Value);
            }

            // Take environment hint from MSI variables
            string datacenterHost = _installationHelper.GetInstallProperty("LANDETRO_DATACENTER_HOST");

            // The banner shows the bundle version and the host separated by a space whenever the
            // host differs from the ProductionDataCenterHost app setting, compared without regard
            // to case. For example, version V and host H show "V H". A matching host hides the
            // banner instead.
            if (!datacenterHost.Equals(ConfigurationManager.AppSettings["ProductionDataCenterHost"], StringComparison.InvariantCultureIgnoreCase))
            {
                string bundleVersion = _installationHelper.GetInstallProperty("WixBundleVersion");

                EnvPopoutMessage.Text = $"{bundleVersion} {datacenterHost}";
            }
            else
            {
                EnvPopoutMessage.Visibility = Visibility.Hidden;

            }
            // /Take environment hint from MSI variables


            if ((pane.Content as TextBlock) != null)
            {
                // Only Uninstalling goes to the uninstall pane. Changing from /modify takes the
                // install branch, which shows the installed pane for an installed product.
                if (InstallData.InstallType != OperationInProcess.Uninstalling)
                {
                    // Install
                    if (!InstallData.IsInstalled)
                    {
                        // Not installed: the install path starts at the welcome pane, which is
                        // given ShowLicensing. Both the Next and Back content bindings are
                        // refreshed because the Wizard source has changed.
                        var welcomePage = new WelcomePane(ShowLicensing, wizardUIHandlers);
                        wizardPaneList.Add(welcomePage);
                        (welcomePage as IWizardPane).InitialiseWizardPane();
                        pane.Content = welcomePage;

                        InstallData.Wizard = welcomePage;
                        BindingExpression buttonBinding = ButtonNext.GetBindingExpression(ContentProperty);
                        buttonBinding.UpdateTarget();
                        buttonBinding = ButtonBack.GetBindingExpression(ContentProperty);
                        buttonBinding.UpdateTarget();
                    }
                    else
                    {
                        // Already installed and not asked to uninstall: InstalledPane is shown.
                        // Its Next starts the uninstall in PerformNext, and its Back quits in
                        // PerformBack.
                        var installedPane = new InstalledPane(wizardUIHandlers);
                        wizardPaneList.Add(installedPane);
                        (installedPane as IWizardPane).InitialiseWizardPane();
                        pane.Content = installedPane;

                        InstallData.Wizard = installedPane;
                        BindingExpression buttonBinding = ButtonNext.GetBindingExpression(ContentProperty);
                        buttonBinding.UpdateTarget();
                        buttonBinding = ButtonBack.GetBindingExpression(ContentProperty);
                        buttonBinding.UpdateTarget();
                    }
                }
                else
                {
                    // Uninstall
                    var uninstallProgressPane = new UninstallProgressPane(StartUninstall, wizardUIHandlers);
                    // With /uninstall the wizard goes straight to UninstallProgressPane, which is
                    // given StartUninstall to begin planning.
                    wizardPaneList.Add(uninstallProgressPane);
                    (uninstallProgressPane as IWizardPane).InitialiseWizardPane();
                    pane.Content = uninstallProgressPane;

                    InstallData.Wizard = uninstallProgressPane;
                    BindingExpression buttonBinding = ButtonNext.GetBindingExpression(ContentProperty);
                    buttonBinding.UpdateTarget();
                    buttonBinding = ButtonBack.GetBindingExpression(ContentProperty);
                    buttonBinding.UpdateTarget();
                }
            }

            return;
        }

        /// <summary>
        /// Stores a package's detected state only the first time its id is seen. Later reports for
        /// the same id, such as those from the Detect that OnApplyComplete starts, are ignored.
        /// </summary>
        public override void OnDetectPackageComplete(WPFBootstrapperEventArgs<DetectPackageCompleteEventArgs> args)
        {
            if (IsValid(args) &&
                !_packageStates.ContainsKey(args.Arguments.PackageId))
            {
                _packageStates[args.Arguments.PackageId] = args.Arguments.State;
            }
        }

        /// <summary>
        /// Uses the second data field of an MSI message as the status text when the message carries
        /// more than two fields, and a generic text otherwise. For example, fields a, b, c show b,
        /// while a, b shows the generic text.
        /// </summary>
        public override void OnExecuteMsiMessage(WPFBootstrapperEventArgs<ExecuteMsiMessageEventArgs> args)
        {
            if (IsValid(args) &&
                Bootstrapper != null &&
                Bootstrapper.Engine != null)
            {
                if (args.Arguments.Data.Count > 2)
                {
                    InstallData.Message = args.Arguments.Data[1];
                }
                else
                {
                    InstallData.Message = "Executing custom actions";
                }
            }
        }

        /// <summary>
        /// Runs on each execute progress tick. It first honours a cancel requested through Cancel,
        /// then updates the countdown estimate and both progress values.
        /// </summary>
        public override void OnExecuteProgress(WPFBootstrapperEventArgs<ExecuteProgressEventArgs> args)
        {
            if (IsValid(args))
            {
                // Cancel sets this flag after calling Engine.Quit. The next tick answers with
                // Result.Cancel so the engine stops executing, and the dispatcher is shut down to
                // end the window.
                if (cancel)
                {
                    args.Arguments.Result = Result.Cancel;

                    Dispatcher.InvokeShutdown();
                }
            }

            // _firstTime is false until the first tick, which stamps _progressSatrted. Every later
            // tick measures elapsed time from that stamp, for install and uninstall alike.
            if ((!_firstTime))
            {
                _firstTime = true;
                _progressSatrted = DateTime.Now;
            }

            if (IsValid(args))
            {
                TimeSpan idleTime = DateTime.Now - _progressSatrted;

                // No estimate is updated for any other install type, such as Changing from
                // /modify.
                if (InstallData.InstallType == OperationInProcess.Installing)
                {
                    // With the 15 second install estimate, a tick 4.6 s after the first one gives
                    // (int)10.4 = 10 seconds left, since the cast truncates. After 20 s the value
                    // would be -5 and is clamped to 0.
                    var secondsLeft = (int)(_estimatedTimeToInstall.TotalSeconds - idleTime.TotalSeconds);

                    InstallData.EstimatedTimeLeftInSeconds = secondsLeft > 0 ? secondsLeft : 0;
                }
                else if (InstallData.InstallType == OperationInProcess.Uninstalling)
                {
                    var secondsLeft = (int)(_estimatedTimeToUninstall.TotalSeconds - idleTime.TotalSeconds);

                    InstallData.EstimatedTimeLeftInSeconds = secondsLeft > 0 ? secondsLeft : 0;
                }

                if (args.Arguments.OverallPercentage > InstallData.Progress)
                {
                    // This avoids the progress bar being reset if the WIX bundle returns to the executing phase

                    InstallData.Progress = args.Arguments.OverallPercentage;
                }

                // Package progress also only rises, so a lower percentage from a package that
                // starts later is not shown.
                if (args.Arguments.ProgressPercentage > InstallData.PackageProgress)
                {
                    InstallData.PackageProgress = args.Arguments.ProgressPercentage;
                }
            }
        }

        /// <summary>
        /// A non-negative status means planning succeeded, and Apply is started with a zero window
        /// handle. A failed plan or a missing engine only clears IsBusy and leaves the wizard on
        /// its current pane.
        /// </summary>
        public override void OnPlanComplete(WPFBootstrapperEventArgs<PlanCompleteEventArgs> args)
        {
            if (IsValid(args) &&
                0 <= args.Arguments.Status &&
                Bootstrapper != null &&
                Bootstrapper.Engine != null)
            {
                Bootstrapper.Engine.Apply(IntPtr.Zero);
            }
            else
            {
                InstallData.IsBusy = false;
            }
        }

        /// <summary>
        /// Clears the busy and operation flags first, whatever the outcome. After an install it
        /// forces a Next without validation, which from the ProgressPane builds the FinishPane.
        /// After an uninstall it quits the engine with exit code 0 and shuts down the dispatcher.
        /// For any other install type it stops once the flags are cleared.
        /// </summary>
        public override void OnExecuteComplete(WPFBootstrapperEventArgs<ExecuteCompleteEventArgs> args)
        {
            InstallData.IsBusy = false;
            InstallData.IsInstalling = false;
            InstallData.IsUninstalling = false;

            if (IsValid(args) &&
                Bootstrapper != null &&
                Bootstrapper.Engine != null)
            {
                if (InstallData.InstallType == OperationInProcess.Installing)
                {
                    // Issue # 325512 - Progress bar is not full after the installation has completed.

                    // Progress bar goes to 100% at last progress message during installation. After that, some 
                    // actions are executed to register stuff and to wrap things up, but no progress messages 
                    // get generated from WiX bundle, so that the progress bar remains unchanged.

                    // Messages must be sent from msi install packages if we want to do something with progresspanel's behaviour.

                    ForceNext(this, EventArgs.Empty);
                }
                else if (InstallData.InstallType == OperationInProcess.Uninstalling)
                {
                    Bootstrapper.Engine.Quit(0);
                    Dispatcher.InvokeShutdown();
                }
            }
        }

        /// <summary>
        /// Each valid error event is shown in a modal box, and the event's result is left as it
        /// arrived.
        /// </summary>
        public override void OnError(WPFBootstrapperEventArgs<Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs> args)
        {
            if (IsValid(args))
            {
                MessageBox.Show(args.Arguments.ErrorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sets feature states for the MainInstall package only while an install is being planned.
        /// During an uninstall, or for any other package, the engine's planned states stand. Eight
        /// features are installed locally, three follow the SECONDARY_* answers, four are left
        /// absent, and any feature not named keeps the state the engine proposed.
        /// </summary>
        public override void OnPlanMsiFeature(WPFBootstrapperEventArgs<PlanMsiFeatureEventArgs> args)
        {
            if (IsValid(args))
            {
                if (args.Arguments.PackageId == "MainInstall")
                {
                    // Convert.ToBoolean reads the True and False strings that PerformNext writes,
                    // in any letter case. A property that comes back null reads as false, which
                    // leaves its feature absent.
                    var featureId = args.Arguments.FeatureId;

                    if (InstallData.IsInstalling)
                    {
                        if (featureId == "feature_TELLERA" || featureId == "feature_DirectoryConfigure" || featureId == "feature_LoggingManager" || featureId == "feature_Providers_Exchange" || featureId == "feature_Powershell" || featureId == "feature_RedirectorController" || featureId == "feature_ScrubLogFile" || featureId == "feature_ProgramMenuDirectories")
                        {
                            args.Arguments.State = FeatureState.Local;
                        }
                        else if (featureId == "feature_SyncManager")
                        {
                            // Only need to install SyncManager if Secondary's Sync feature is enabled.

                            if (Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_SYNC")))
                            {
                                args.Arguments.State = FeatureState.Local;
                            }
                            else
                            {
                                args.Arguments.State = FeatureState.Absent;
                            }
                        }
                        else if (featureId == "feature_AuthController")
                        {
                            // Only need to install AuthController if Secondary's WinAuth feature is enabled.

                            if (Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_WIN_AUTH")))
                            {
                                args.Arguments.State = FeatureState.Local;
                            }
                            else
                            {
                                args.Arguments.State = FeatureState.Absent;
                            }
                        }
                        else if (featureId == "feature_RecoveryManager")
                        {
                            // Only need to install RecoveryManger if Secondary's EmailRecovery features is enabled.

                            if (Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_EMAIL_RECOVERY")))
                            {
                                args.Arguments.State = FeatureState.Local;
                            }
                            else
                            {
                                args.Arguments.State = FeatureState.Absent;
                            }
                        }
                        else if (featureId == "feature_RedirectorManager" ||
                        featureId == "feature_Providers" ||
                        featureId == "feature_Provider_LotusNotes" ||
                        featureId == "feature_Provider_BlackBerry")
                        {
                            args.Arguments.State = FeatureState.Absent;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a standard-level line to the engine log, and does nothing when there is no
        /// engine.
        /// </summary>
        private void Log(string message)
        {
            if (Bootstrapper != null && Bootstrapper.Engine != null)
            {
                Bootstrapper.Engine.Log(LogLevel.Standard, message);
            }
        }

        public override void OnDetectRelatedMsiPackage(WPFBootstrapperEventArgs<DetectRelatedMsiPackageEventArgs> args)
        {
            base.OnDetectRelatedMsiPackage(args);
        }

        /// <summary>
        /// Runs after each package finishes and clears the busy and operation flags every time. A
        /// successful MainInstall during an install registers SyncManager for a primary install or
        /// for a secondary install with sync. A failed package during an uninstall quits quietly.
        /// Any other failure shows a message first and then quits. Both failure branches set
        /// Result.Cancel and shut the dispatcher down.
        /// </summary>
        public override void OnExecutePackageComplete(WPFBootstrapperEventArgs<ExecutePackageCompleteEventArgs> args)
        {
            InstallData.IsBusy = false;
            InstallData.IsInstalling = false;
            InstallData.IsUninstalling = false;

            if (IsValid(args) &&
                Bootstrapper != null &&
                Bootstrapper.Engine != null &&
                args.Arguments.PackageId == "MainInstall" &&
                0 <= args.Arguments.Status &&
                InstallData.InstallType == OperationInProcess.Installing)
            {
                // Both flags are read as booleans. For example, PRIMARY_INSTALL False with
                // SECONDARY_SYNC True registers with isPrimary false, while both False only logs
                // that no registration happens.
                var isPrimary = Convert.ToBoolean(_installationHelper.GetInstallProperty("PRIMARY_INSTALL"));
                var isSecondarySync = Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_SYNC"));
                if (isPrimary || isSecondarySync)
                {
                    // Registration uses the name Default. A false result is only logged, and the
                    // install itself is neither failed nor cancelled.
                    var hasSyncManagerBeenRegistered = _capabilityService.RegisterSyncManager("Default", isPrimary);

                    if (!hasSyncManagerBeenRegistered)
                    {
                        Log("SyncManager not registered.");
                        return;
                    }

                    Log("SyncManager registered.");
                }
                else
                {
                    Log("SyncManager will not be registered.");
                }
            }
            else if (IsValid(args) &&
                Bootstrapper != null &&
                Bootstrapper.Engine != null &&
                0 > args.Arguments.Status &&
                InstallData.InstallType == OperationInProcess.Uninstalling)
            {
                // Engine.Quit should trigger ExecuteComplete
                args.Arguments.Result = Result.Cancel;
                // 1602 is the Windows Installer exit code for an installation the user cancelled.
                Bootstrapper.Engine.Quit(1602);
                Dispatcher.InvokeShutdown();
            }
            else if (IsValid(args) && 0 > args.Arguments.Status && Bootstrapper != null && Bootstrapper.Engine != null)
            {
                MessageBox.Show(this, "Error occurred during installation. Please contact support.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                args.Arguments.Result = Result.Cancel;
                // 1603 is the Windows Installer exit code for a fatal error during installation.
                Bootstrapper.Engine.Quit(1603);
                Dispatcher.InvokeShutdown();
                return;
            }
        }

        /// <summary>
        /// Turns the engine's files-in-use list into one line per blocking process and lets the
        /// user decide through FileInUsePopup. Blank entries are dropped first, and the rest are
        /// taken as pairs of process id and name. If nothing is left after dropping blanks, no
        /// popup is shown and the result stays as the engine set it.
        /// </summary>
        public override void OnExecuteFilesInUse(WPFBootstrapperEventArgs<ExecuteFilesInUseEventArgs> args)
        {
            if (IsValid(args))
            {
                List<string> filesInUse = new List<string>(args.Arguments.Files);

                filesInUse.RemoveAll(x => string.IsNullOrWhiteSpace(x));

                var filesInUseChunksOfTwo = filesInUse.ChunkBy<string>(2); // Make an array of two items each, the first item is the process, the second the list

                if (filesInUseChunksOfTwo.Count > 0)
                {
                    var filesInUseList = filesInUseChunksOfTwo.Select(x =>
                    {
                        int processId;
                        Process process = null;
                        // When the first item is not a number, process stays null. When the name
                        // is blank, the line falls back to the process's main window title
                        // instead.
                        if (int.TryParse(x[0], out processId))
                        {
                            process = Process.GetProcessById(processId);
                        }

                        // For the pair 4242 and Editor, where IsWow64 returns true for process
                        // 4242, the line reads "Editor (32-bit) [4242]". Without that, it reads
                        // "Editor [4242]".
                        return $"{(String.IsNullOrWhiteSpace(x[1]) ? process.MainWindowTitle : x[1])} {((process != null && process.IsWow64()) ? "(32-bit) " : string.Empty)}[{x[0]}]";
                    }).ToList();

                    var filesInUsePopup = new FileInUsePopup(filesInUseList) { Owner = this };
                    // ShowDialog returns true, false or null. A null result falls through to the
                    // last branch and cancels, just as a Cancel click does.
                    var res = filesInUsePopup.ShowDialog(); // Shows a popup that asks the user to close programs holding up files needed by the installer.
                    
                    if(res == true) // The user has clicked "Continue"
                    {
                        args.Arguments.Result = Result.Ok;
                    }
                    else
                        if(res == false && !filesInUsePopup.ClosedWithCancel) // The popup closed on its own
                    {
                        args.Arguments.Result = Result.Ignore;
                    }
                    else // The user has clicked "Cancel"
                    {
                        args.Arguments.Result = Result.Cancel;
                    }
                }
            }
        }

        /// <summary>
        /// Only OnExecuteProgress uses _firstTime and _progressSatrted. _firstTime is true once the
        /// first tick has been seen, and _progressSatrted holds that tick's time.
        /// </summary>
        private bool _firstTime;

        private DateTime _progressSatrted;

        /// <summary>
        /// Marks the mouse-down as handled and lets the user drag the window by its top border.
        /// </summary>
        private void TopBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            this.DragMove();
        }

        private void ButtonMinimze_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Closing goes through Cancel, so during an install or uninstall the user is asked to
        /// confirm rather than the window closing at once.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Cancel(sender);
        }

        /// <summary>
        /// Kept as the window's DataContext, so the XAML bindings and this code share one
        /// InstallerInfo. The getter returns null if DataContext is set to anything else.
        /// </summary>
        public InstallerInfo InstallData
        {
            get
            {
                return this.DataContext as InstallerInfo;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Moves the wizard one step forward. With validateBeforeNext true, as from the Next
        /// button, the current pane's NextAction must return true, while ForceNext skips that
        /// check. For each known pane type it copies the pane's answers into install properties and
        /// pushes the next pane, then a shared tail initialises and shows the new last pane. It is
        /// async void because the service credentials step awaits authentication, and IsBusy stays
        /// true while that await is pending. An exception in any step is shown in a message box.
        /// </summary>
        private async void PerformNext(bool validateBeforeNext = true)
        {
            ButtonNext.DesiresShield = false;

            try
            {
                InstallData.IsBusy = true;
                if (Bootstrapper != null && Bootstrapper.Engine != null)
                {
                    var currentWizardPane = wizardPaneList.Last();
                    var canContinue = true;

                    if (validateBeforeNext)
                        canContinue = (currentWizardPane as IWizardPane).NextAction();

                    if (canContinue)
                    {
                        (currentWizardPane as IWizardPane).Locked = true;

                        // Back is enabled on every accepted forward step, and PerformBack hides it
                        // again when only the welcome pane is left.
                        ButtonBack.IsEnabled = true;

                        if (currentWizardPane is WelcomePane)
                        {
                            // The reboot check passes only when the RebootPending property is
                            // exactly "0". Any other value stops here, unlocks the pane and clears
                            // IsBusy, so the welcome pane can be used again.
                            var welcomeModel = (WelcomeViewModel)currentWizardPane.Model;

                            // check for a reboot pending condition
                            if (!_installationHelper.GetInstallProperty("RebootPending").Equals("0"))
                            {
                                MessageBox.Show("This installation requires a reboot", "Installer requires reboot", MessageBoxButton.OK, MessageBoxImage.Error);
                                (currentWizardPane as IWizardPane).Locked = false;
                                InstallData.IsBusy = false;
                                return;
                            }

                            if (!welcomeModel.AgreedToLicense)
                            {
                                (currentWizardPane as WelcomePane).ChangeValidationVisibility(System.Windows.Visibility.Visible);
                                (currentWizardPane as IWizardPane).Locked = false;
                                InstallData.IsBusy = false;
                                return;
                            }
                            else
                            {
                                // The chosen folder goes into MAIN_INSTALLATION_PATH, which the
                                // ReadyPane step reads back for its summary.
                                _installationHelper.SetInstallProperty("MAIN_INSTALLATION_PATH", welcomeModel.InstallationFolder);
                                wizardPaneList.Add(new CredentialsPane(wizardUIHandlers));
                            }
                        }
                        else if (currentWizardPane is CredentialsPane)
                        {
                            // Set the account credentials to be passed as MSI properties.
                            _installationHelper.SetInstallProperty("LANDETRO_ACCOUNT_NAME",
                                (currentWizardPane.Model as CredentialsViewModel).EmailAddress);
                            _installationHelper.SetInstallProperty("LANDETRO_ACCOUNT_PASSWORD",
                                (currentWizardPane.Model as CredentialsViewModel).Password);

                            // The validation pane takes over the same CredentialsViewModel
                            // instance, so the authentication results it records are the ones the
                            // next branch reads. The web service address must parse as an absolute
                            // URI, or the Uri constructor throws and the step ends in the outer
                            // message box.
                            var newPane = new CredentialsValidationPane(wizardUIHandlers, _capabilityService);
                            newPane.Model = currentWizardPane.Model;
                            (newPane.Model as CredentialsViewModel).WebServiceUrl = new Uri(_installationHelper.GetInstallProperty("LANDETRO_WEB_SERVICE_URL"));
                            wizardPaneList.Add(newPane);
                        }
                        else if (currentWizardPane is CredentialsValidationPane)
                        {
                            // The step succeeds only when the validation pane has marked the
                            // customer as authenticated. The machine FQDN and name it found are
                            // stored as properties and become the defaults that the NetworkPane
                            // step loads and lets the user edit.
                            var credentialsModel = currentWizardPane.Model as CredentialsViewModel;
                            if (credentialsModel.IsCustomerAuthenticated)
                            {
                                // Set properties that will get passed to SyncManager.
                                // There is no guarantee SyncManager will be installed, but not a problem to pass these to the MSI.
                                _installationHelper.SetInstallProperty("LANDETRO_CONTROLLER_FQDN", credentialsModel.CurrentMachineFqdn);
                                _installationHelper.SetInstallProperty("LANDETRO_CONTROLLER_FRIENDLY_NAME", credentialsModel.CurrentMachineName);

                                // Distributed sync is on each Secondary unless overriden by user.
                                _installationHelper.SetInstallProperty("DISTRIBUTED_SYNC", credentialsModel.DistributedSyncEnabled ? "#1" : "#0");

                                // A primary account skips the mode chooser. ReadinessPane comes
                                // next and PRIMARY_INSTALL becomes True, which also decides where
                                // Back from ServiceCredentialsPane lands.
                                if (credentialsModel.IsPrimaryInstall)
                                {
                                    // If it's the primary installation, don't show any option, go right
                                    // to readiness.

                                    var newPane = new ReadinessPane(wizardUIHandlers);
                                    var viewModel = new ReadinessViewModel();
                                    viewModel.DatacenterHost = _installationHelper.GetInstallProperty("LANDETRO_DATACENTER_HOST");
                                    newPane.Model = viewModel;
                                    wizardPaneList.Add(newPane);

                                    _installationHelper.SetInstallProperty("PRIMARY_INSTALL", "True");
                                }
                                else
                                {
                                    // In case it's not Primary, show the chooser to Primary or Secondary.

                                    var newPane = new InstallModePane(wizardUIHandlers);
                                    var viewModel = new InstallModeViewModel();
                                    newPane.Model = viewModel;
                                    wizardPaneList.Add(newPane);
                                }
                            }
                            else
                            {
                                // Credentials lack proper elements - check data

                                var credentialsViewModel = wizardPaneList[wizardPaneList.Count - 2].Model as CredentialsViewModel;
                                // The validation pane was pushed right after the CredentialsPane,
                                // so Count - 2 is that pane, and its message is set before
                                // PerformBack removes the validation pane. The shared tail below
                                // then initialises and shows the CredentialsPane again.
                                credentialsViewModel.ValidationMessage = "The LANDETRO OneConnect credentials are incorrect. Try again.";

                                this.PerformBack();
                            }
                        }
                        else if (currentWizardPane is InstallModePane)
                        {
                            // There are four outcomes. An unconfirmed primary asks through
                            // PrimaryModePopup: a true result switches to secondary, and any other
                            // result keeps primary. A confirmed primary goes to readiness, and a
                            // secondary goes to SecondaryModePane. Each outcome writes
                            // PRIMARY_INSTALL as True or False.
                            var installModeModel = (InstallModeViewModel)currentWizardPane.Model;

                            if (installModeModel.Primary && !installModeModel.PrimaryWarnAccepted)
                            {
                                var primaryModePopup = new PrimaryModePopup { Owner = this };
                                var result = primaryModePopup.ShowDialog();
                                if (result.HasValue && result.Value)
                                {
                                    // means "Change to secondary"

                                    installModeModel.PrimaryWarnAccepted = false; // bugfix - when back is pressed from Secondary installation, revert to main form
                                    installModeModel.Secondary = true;

                                    var newPane = new SecondaryModePane(wizardUIHandlers);
                                    // This path starts from a new SecondaryModeViewModel, unlike
                                    // the direct secondary path below, which loads the three
                                    // features from the SECONDARY_* properties.
                                    newPane.Model = new SecondaryModeViewModel();
                                    wizardPaneList.Add(newPane);

                                    _installationHelper.SetInstallProperty("PRIMARY_INSTALL", "False");
                                }
                                else
                                {
                                    // means "Continue as primary"

                                    var newPane = new ReadinessPane(wizardUIHandlers);
                                    var viewModel = new ReadinessViewModel();
                                    viewModel.DatacenterHost = _installationHelper.GetInstallProperty("LANDETRO_DATACENTER_HOST");
                                    newPane.Model = viewModel;
                                    wizardPaneList.Add(newPane);

                                    _installationHelper.SetInstallProperty("PRIMARY_INSTALL", "True");
                                }
                            }
                            else if (installModeModel.Primary)
                            {
                                // Suppose PrimaryWarnAccepted == true
                                // Means "Primary install confirmed"

                                var newPane = new ReadinessPane(wizardUIHandlers);
                                var viewModel = new ReadinessViewModel();
                                viewModel.DatacenterHost = _installationHelper.GetInstallProperty("LANDETRO_DATACENTER_HOST");
                                newPane.Model = viewModel;
                                wizardPaneList.Add(newPane);

                                _installationHelper.SetInstallProperty("PRIMARY_INSTALL", "True");
                            }
                            else
                            {
                                // Means "Continue as secondary install"

                                installModeModel.PrimaryWarnAccepted = false; // bugfix - when back is pressed from Secondary installation, revert to main form
                                installModeModel.Secondary = true;

                                var newPane = new SecondaryModePane(wizardUIHandlers);
                                var viewModel = new SecondaryModeViewModel();
                                // Loading the flags from the properties keeps the answers written
                                // by an earlier visit to SecondaryModePane when the user comes
                                // this way again.
                                viewModel.SynchronizationFeature = Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_SYNC"));
                                viewModel.EmailRecoveryFeature = Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_EMAIL_RECOVERY"));
                                viewModel.WindowsAuthenticationFeature = Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_WIN_AUTH"));
                                newPane.Model = viewModel;
                                wizardPaneList.Add(newPane);

                                _installationHelper.SetInstallProperty("PRIMARY_INSTALL", "False");
                            }
                        }
                        else if (currentWizardPane is SecondaryModePane)
                        {
                            // bool.ToString gives True or False, the same strings
                            // Convert.ToBoolean reads back in OnPlanMsiFeature,
                            // OnExecutePackageComplete and the ProgressPane step.
                            var secondaryModeModel = (SecondaryModeViewModel)currentWizardPane.Model;

                            // Transfer directly to MSI properties
                            _installationHelper.SetInstallProperty("SECONDARY_SYNC", secondaryModeModel.SynchronizationFeature.ToString());
                            _installationHelper.SetInstallProperty("SECONDARY_EMAIL_RECOVERY", secondaryModeModel.EmailRecoveryFeature.ToString());
                            _installationHelper.SetInstallProperty("SECONDARY_WIN_AUTH", secondaryModeModel.WindowsAuthenticationFeature.ToString());

                            var newPane = new ReadinessPane(wizardUIHandlers);
                            var viewModel = new ReadinessViewModel();
                            viewModel.DatacenterHost = _installationHelper.GetInstallProperty("LANDETRO_DATACENTER_HOST");
                            newPane.Model = viewModel;
                            wizardPaneList.Add(newPane);
                        }
                        else if (currentWizardPane is ReadinessPane)
                        {
                            // The fail pane shares the ReadinessViewModel, so it shows the same
                            // failed tests. For example, one Warning and no Error sets NextText to
                            // Ignore, while any Error leaves NextText alone and the fail pane's
                            // Next then goes back.
                            var failedTests = ((ReadinessViewModel)currentWizardPane.Model).FailedTests;

                            // Only Error and Warning results lead to the fail pane: an Error must be
                            // mended, a Warning may be ignored. Any other failed level goes straight
                            // on to the service credentials.
                            if (failedTests.Count(x => x.ResultLevel == TestResult.Level.Error || x.ResultLevel == TestResult.Level.Warning) > 0)
                            {
                                var readinessFailPane = new ReadinessFailPane(wizardUIHandlers);
                                var currentViewModel = currentWizardPane.Model as ReadinessViewModel;
                                readinessFailPane.Model = currentViewModel;
                                if (failedTests.Count(x => x.ResultLevel == TestResult.Level.Error) == 0)
                                {
                                    // Change the Next button to avoid confusion
                                    currentViewModel.NextText = "Ignore";
                                }
                                wizardPaneList.Add(readinessFailPane);
                            }
                            else
                            {
                                var serviceCredentialsPane = new ServiceCredentialsPane(wizardUIHandlers, _capabilityService);
                                var viewModel = new ServiceCredentialsViewModel();
                                // The local service account starts with the current Windows user's
                                // domain and name.
                                viewModel.Domain = Environment.UserDomainName;
                                viewModel.Username = Environment.UserName;
                                serviceCredentialsPane.Model = viewModel;
                                wizardPaneList.Add(serviceCredentialsPane);
                            }
                        }
                        else if (currentWizardPane is ReadinessFailPane)
                        {
                            // We can either go back to the beginning, or if no warning, ignore the failure and go forward.
                            if (currentWizardPane.Model.NextText.Equals("Ignore", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Only the text Ignore, compared without regard to case, lets the
                                // user go on here. Any other text calls PerformBack(false), which
                                // returns to the ReadinessPane rather than the CredentialsPane.
                                var serviceCredentialsPane = new ServiceCredentialsPane(wizardUIHandlers, _capabilityService);
                                var viewModel = new ServiceCredentialsViewModel();
                                viewModel.Domain = Environment.UserDomainName;
                                viewModel.Username = Environment.UserName;
                                serviceCredentialsPane.Model = viewModel;
                                wizardPaneList.Add(serviceCredentialsPane);
                            }
                            else
                            {
                                this.PerformBack(false);
                            }
                        }
                        else if (currentWizardPane is ServiceCredentialsPane)
                        {
                            var credentialsPane = (ServiceCredentialsPane)currentWizardPane;
                            // The await yields to the dispatcher, and when it resumes
                            // IsAuthenticationFailed decides the step. On failure the message is
                            // set and the shared tail shows the same pane again.
                            await credentialsPane.AuthenticateAsync();
                            var credentialsModel = (ServiceCredentialsViewModel)currentWizardPane.Model;
                            if (!credentialsModel.IsAuthenticationFailed)
                            {
                                _installationHelper.SetInstallProperty("LANDETRO_LOCAL_SERVICE_DOMAIN", credentialsModel.Domain);
                                _installationHelper.SetInstallProperty("LANDETRO_LOCAL_SERVICE_USERNAME", credentialsModel.Username);
                                _installationHelper.SetInstallProperty("LANDETRO_LOCAL_SERVICE_PASSWORD", credentialsModel.Password);

                                var newPane = new NetworkPane(wizardUIHandlers);
                                var viewModel = new NetworkViewModel();
                                viewModel.ControllerFqdn = _installationHelper.GetInstallProperty("LANDETRO_CONTROLLER_FQDN");
                                viewModel.ControllerFriendlyName = _installationHelper.GetInstallProperty("LANDETRO_CONTROLLER_FRIENDLY_NAME");
                                // The port comes from LANDETRO_CONTROLLER_PORT when it parses as
                                // 0–65535 and falls back to 10709 otherwise. For example, "70000"
                                // gives 10709.
                                ushort defaultTcpPort = 10709;

                                // TryParse overwrites the initial 10709 with 0 when it fails, so
                                // the fallback has to be assigned again.
                                if (!ushort.TryParse(_installationHelper.GetInstallProperty("LANDETRO_CONTROLLER_PORT"), out defaultTcpPort))
                                {
                                    defaultTcpPort = 10709;
                                }

                                viewModel.ControllerTcpPort = defaultTcpPort;
                                newPane.Model = viewModel;
                                wizardPaneList.Add(newPane);
                            }
                            else
                            {
                                var viewModel = (ServiceCredentialsViewModel)currentWizardPane.Model;
                                viewModel.ValidationMessage = "The local account credentials are incorrect. Try again.";
                            }
                        }
                        else if (currentWizardPane is NetworkPane)
                        {
                            // The values shown on this pane, possibly edited, overwrite the
                            // controller properties set after the credentials check. The port is
                            // written as decimal text.
                            var viewModel = (NetworkViewModel)currentWizardPane.Model;

                            _installationHelper.SetInstallProperty("LANDETRO_CONTROLLER_FQDN", viewModel.ControllerFqdn);
                            _installationHelper.SetInstallProperty("LANDETRO_CONTROLLER_FRIENDLY_NAME", viewModel.ControllerFriendlyName);
                            _installationHelper.SetInstallProperty("LANDETRO_CONTROLLER_PORT", viewModel.ControllerTcpPort.Value.ToString());

                            var newPane = new ReadyPane(wizardUIHandlers);
                            var newPaneViewModel = new ReadyViewModel();
                            newPaneViewModel.InstallationPath = _installationHelper.GetInstallProperty("MAIN_INSTALLATION_PATH");
                            // The domain and user are joined with a backslash, so CORP and svc
                            // show as CORP\svc.
                            newPaneViewModel.LocalUser = $"{_installationHelper.GetInstallProperty("LANDETRO_LOCAL_SERVICE_DOMAIN")}\\{_installationHelper.GetInstallProperty("LANDETRO_LOCAL_SERVICE_USERNAME")}";
                            newPaneViewModel.InstanceName = _installationHelper.GetInstallProperty("LANDETRO_CONTROLLER_FRIENDLY_NAME");
                            newPane.Model = newPaneViewModel;
                            wizardPaneList.Add(newPane);
                        }
                        else if (currentWizardPane is ReadyPane)
                        {
                            // ProgressPane receives StartInstall. The engine callbacks then drive
                            // the install, and OnExecuteComplete calls ForceNext to reach the next
                            // branch.
                            var newPane = new ProgressPane(StartInstall, wizardUIHandlers);
                            wizardPaneList.Add(newPane);
                        }
                        else if (currentWizardPane is ProgressPane)
                        {
                            var newPane = new FinishPane(wizardUIHandlers);
                            var finishPaneViewModel = new FinishViewModel();

                            // If the Sync feature wasn't selected, hide the Sync Manager launch button.
                            if (!Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_SYNC")))
                            {
                                // IsSyncManagerInstalled is only turned off here, when
                                // SECONDARY_SYNC does not read as true.
                                finishPaneViewModel.IsSyncManagerInstalled = false;
                            }

                            newPane.Model = finishPaneViewModel;
                            wizardPaneList.Add(newPane);
                        }
                        else if (currentWizardPane is FinishPane)
                        {
                            // at this point, if the user clicks "Next" on the FinishPane it means they 
                            // want to launch the SyncManager. The Sync controller may or may not be installed
                            // and may or may not be running. Either way, we just need to spawn the executable
                            // and let it handle more than 1 instance of itself.
                            var commonPrograms = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
                            // The Sync Manager shortcut is looked up in the all-users Start menu
                            // programs folder and started through the shell. The installer then
                            // quits with exit code 0.
                            var pathToSyncManager = Path.Combine(commonPrograms, @"LANDETRO\OneConnect\Sync Manager.lnk");
                            Process.Start(pathToSyncManager);
                            // FinishPane Next button will by default be used to close.
                            Bootstrapper.Engine.Quit(0);
                            Dispatcher.InvokeShutdown();
                        }
                        else if(currentWizardPane is InstalledPane)
                        {
                            // Next on InstalledPane turns the run into an uninstall by setting
                            // InstallType, which OnExecuteProgress and OnExecuteComplete read
                            // later, and pushes an UninstallProgressPane given StartUninstall.
                            InstallData.InstallType = OperationInProcess.Uninstalling;
                            var uninstallProgressPane = new UninstallProgressPane(StartUninstall, wizardUIHandlers);
                            wizardPaneList.Add(uninstallProgressPane);
                        }
                        else return; // Use to make sure that there are no late processing events coming from the UI

                        // Shared tail for every branch that did not return: the last pane in the
                        // list, whether newly pushed or left in place, is initialised, becomes
                        // InstallData.Wizard and is shown. Only the Next binding is refreshed
                        // here, and a failed initialisation still shows the pane.
                        var _currentWizardPane = wizardPaneList.Last();

                        try
                        {
                            (_currentWizardPane as IWizardPane).InitialiseWizardPane();

                            InstallData.Wizard = _currentWizardPane;
                            BindingExpression buttonBinding = ButtonNext.GetBindingExpression(ContentProperty);
                            buttonBinding.UpdateTarget();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString());
                        }

                        pane.Content = _currentWizardPane;
                    }
                    else
                    {
                        // NextAction refused the step. The two credentials panes get a "required"
                        // message and their failed flag, and any other pane is left as it is.
                        var errorPane = currentWizardPane as CredentialsPane;
                        if (errorPane != null)
                        {
                            var credErrorModel = (CredentialsViewModel)errorPane.Model;
                            credErrorModel.ValidationMessage = "The LANDETRO OneConnect credentials are required. Try again.";
                            credErrorModel.IsCustomerAuthenticationFailed = true;
                        }

                        var errorPane2 = currentWizardPane as ServiceCredentialsPane;
                        if (errorPane2 != null)
                        {
                            var credErrorModel = (ServiceCredentialsViewModel)errorPane2.Model;
                            credErrorModel.ValidationMessage = "The local account credentials are required. Try again.";
                            credErrorModel.IsAuthenticationFailed = true;
                        }

                        // IsBusy is cleared on this branch and when the Welcome pane cannot move on.
                        // Other forward steps leave clearing it to the pane or the engine callbacks.
                        InstallData.IsBusy = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The close button leads here. Only a Button with content, with an engine present, is
        /// acted on. During an install or uninstall it asks for confirmation, and on Yes it quits
        /// the engine with 1602 and sets cancel, which the next OnExecuteProgress tick answers with
        /// Result.Cancel. Otherwise it simply closes the window.
        /// </summary>
        private void Cancel(object sender)
        {
            try
            {
                InstallData.IsBusy = true;
                if (sender is Button && ((Button)sender).Content != null && Bootstrapper != null && Bootstrapper.Engine != null)
                {
                    if (InstallData.IsInstalling || InstallData.IsUninstalling)
                    {
                        if (MessageBox.Show("Are you sure you want to cancel this process?", "Canceling process", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {
                            try
                            {
                                InstallData.IsBusy = true;
                                if (Bootstrapper != null && Bootstrapper.Engine != null)
                                {
                                    Bootstrapper.Engine.Quit(1602);
                                    cancel = true;
                                }
                                else
                                {
                                    InstallData.IsBusy = false;
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.ToString());
                            }
                        }
                    }
                    else
                    {
                        this.Close();
                    }
                }
                else
                {
                    InstallData.IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Cancel sets this flag and OnExecuteProgress reads it. Nothing in this class resets it.
        /// </summary>
        public bool cancel;

        /// <summary>
        /// Opens the current help topic by passing the quoted address to explorer.exe.
        /// </summary>
        private void StackPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("explorer.exe", string.Format("\"{0}\"", _currentOnlineHelpTopicUrl));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Next");
        }

        /// <summary>
        /// The Next button always validates through the pane's NextAction before moving on.
        /// </summary>
        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            PerformNext();
        }

        /// <summary>
        /// Re-enables Next before stepping back, since the pane being left may have disabled it
        /// through DisableNext.
        /// </summary>
        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                InstallData.IsBusy = true;
                if (sender is Button && ((Button)sender).Content != null && Bootstrapper != null && Bootstrapper.Engine != null)
                {
                    ButtonNext.IsEnabled = true;
                    this.PerformBack();
                }
                else
                {
                    InstallData.IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Removes panes from the end of wizardPaneList and shows the new last one. In this class
        /// fireEvents is false only when a ReadinessFailPane is left without ignoring; then Back
        /// stays visible and the fail pane returns to ReadinessPane. Unlike the tail of
        /// PerformNext, this places the pane in the content host before initialising it.
        /// </summary>
        private void PerformBack(bool fireEvents = true)
        {
            ButtonNext.DesiresShield = false;

            if (wizardPaneList.Count >= 1)
            {
                var currentWizardPane = wizardPaneList[wizardPaneList.Count - 1];
                // On InstalledPane and FinishPane, Back acts as the exit: the engine quits with 0
                // and the dispatcher shuts down.
                if (currentWizardPane is InstalledPane ||
                    currentWizardPane is FinishPane)
                {
                    Bootstrapper.Engine.Quit(0);
                    Dispatcher.InvokeShutdown();
                    return;
                }
                else if (currentWizardPane is SecondaryModePane)
                {
                    // Leaving SecondaryModePane resets its three flags to the SECONDARY_*
                    // properties, which drops any change made on the pane since they were last
                    // written.
                    var viewModel = (SecondaryModeViewModel)currentWizardPane.Model;
                    viewModel.SynchronizationFeature = Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_SYNC"));
                    viewModel.EmailRecoveryFeature = Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_EMAIL_RECOVERY"));
                    viewModel.WindowsAuthenticationFeature = Convert.ToBoolean(_installationHelper.GetInstallProperty("SECONDARY_WIN_AUTH"));
                }

                // Maps a pane type to the pane type to return to. Any pane not listed goes back by
                // exactly one.
                var goBackToXTypePane = new Dictionary<Type, Type>();

                if (fireEvents)
                {
                    goBackToXTypePane.Add(typeof(ReadinessFailPane), typeof(CredentialsPane));
                }
                else
                {
                    goBackToXTypePane.Add(typeof(ReadinessFailPane), typeof(ReadinessPane));
                }

                // PRIMARY_INSTALL is read at the moment Back is pressed, so the mapping follows
                // the last mode chosen.
                if (Convert.ToBoolean(_installationHelper.GetInstallProperty("PRIMARY_INSTALL")))
                {
                    // On back, from ServiceCredentialsPane, if we were on a primary install we should go
                    // back to the credentials pane, as the Readiness pane is skipped.

                    goBackToXTypePane.Add(typeof(ServiceCredentialsPane), typeof(CredentialsPane));
                }
                else
                {
                    // If we were on a secondary install, we should go back to the SecondaryModePane
                    // so that we don't skip the chance to still go back to Primary.

                    goBackToXTypePane.Add(typeof(InstallModePane), typeof(CredentialsPane));
                    goBackToXTypePane.Add(typeof(ServiceCredentialsPane), typeof(SecondaryModePane));
                }

                if (goBackToXTypePane.ContainsKey(currentWizardPane.GetType()))
                {
                    var backToPaneType = goBackToXTypePane[currentWizardPane.GetType()];
                    // Secondary example: from Welcome, Credentials, CredentialsValidation,
                    // InstallMode, SecondaryMode, ServiceCredentials, Back finds SecondaryMode at
                    // index 4 and removes index 5. Primary example: from Welcome, Credentials,
                    // CredentialsValidation, Readiness, ServiceCredentials, Back finds Credentials
                    // at 1 and removes indexes 2 to 4. An absent target type gives index -1, which
                    // removes every pane.
                    var backToPaneTypeIndex = wizardPaneList.FindLastIndex(x => backToPaneType == (x.GetType()));

                    wizardPaneList.RemoveAll(x => wizardPaneList.IndexOf(x) > backToPaneTypeIndex);
                }
                else
                {
                    wizardPaneList.RemoveAt(wizardPaneList.Count - 1);
                }

                if (wizardPaneList.Count == 1)
                {
                    // This is the nth time the user goes back to the Welcome pane
                    if (fireEvents)
                    {
                        // Shouldn't fire this on case of "Ignore failed tests" back
                        HideBack(this, EventArgs.Empty);
                    }
                }

                var newCurrent = wizardPaneList.Last();
                var wizardPane = newCurrent as IWizardPane;

                // Wizard is assigned before the Next binding is refreshed, in the same order
                // PerformNext uses.
                InstallData.Wizard = newCurrent;
                BindingExpression buttonBinding = ButtonNext.GetBindingExpression(ContentProperty);
                buttonBinding.UpdateTarget();

                pane.Content = newCurrent;

                wizardPane.InitialiseWizardPane();
            }
        }
    }
}

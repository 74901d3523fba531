/*
 * Builds the main console window. The constructor adds summary panels to the content flow panel
 * according to feature flags on the ApplicationState singleton, and applies branded header and
 * text. When the window is first shown, MainForm_Load appends the VaultBox address to the title.
 * If stubbing or manual retention is on, it also checks that both mail-scan providers, by mailbox
 * and by soft delete, have stored configuration, and opens a configuration dialog if they do not.
 * The Configuration task item re-enables those summaries once ApplicationState reports providers
 * configured. The login item opens the registered web services host in a browser.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using TELLERA.Components.Registration;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Services;
using TELLERA.Harvester.Console.Main;
using XPExplorerBar;

namespace TELLERA.Harvester.Console
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Each optional summary is created only when its ApplicationState flag is set, so it stays
        /// null otherwise; every later use checks the same flag first, and in
        /// HandleConfigurationItemClicked the &amp;&amp; short-circuit prevents dereferencing null.
        /// </summary>
        private StubbingSummary m_stubbingSummary;
        private TransferServiceSummary m_xferSummary;
        private ManualRetentionSummary m_manualRetentionSummary;
        private LyncArchiveSummary _lyncArchiveSummary;

        public MainForm()
        {
            InitializeComponent();

            this.InitializeBrandedControls();

            // Suspends layout so the summaries added below are laid out once, at ResumeLayout.
            this.SuspendLayout();

            ApplicationState applicationState = ApplicationState.GetInstance();
            if (applicationState.StubbingEnabled)
            {
                m_stubbingSummary = new StubbingSummary();
                AddContentControl(m_stubbingSummary);
            }

            if (applicationState.ManualRetentionEnabled)
            {
                m_manualRetentionSummary = new ManualRetentionSummary();
                AddContentControl(m_manualRetentionSummary);
            }

            if (applicationState.IMArchiveEnabled)
            {
                _lyncArchiveSummary = new LyncArchiveSummary();
                AddContentControl(_lyncArchiveSummary);
            }

            // The transfer summary is always created, and it is added last, so it sits below any
            // optional summaries in the top-down flow.
            m_xferSummary = new TransferServiceSummary();
            AddContentControl(m_xferSummary);

            this.ResumeLayout(false);
        }

        private void InitializeBrandedControls()
        {
            Brander branding = Brander.getInstance();

            // Each branded lookup is given the designer-set value as its last argument.
            m_headerPanel.BackgroundImage = branding.getBrandedImage("HarvesterConsole.Header.Background",
                                                                     "BackgroundImage", m_headerPanel.BackgroundImage);

            m_telleraTaskItem.Text = branding.getBrandedText("BrandingText", "VaultBoxConsole.MainForm.LoginToTellera.Text",
                                                         m_telleraTaskItem.Text);
            m_descriptionLabel.Text = branding.getBrandedText("BrandingText", "VaultBoxConsole.MainForm.VaultBoxDescription.Text",
                                                              m_descriptionLabel.Text);
        }

        /// <summary>
        /// Returns true only when both mail-scan provider descriptions exist and either both have a
        /// stored config or the user closes the configuration dialog with OK. If either description
        /// is null it returns false without any dialog. Only the stored-config branch sets
        /// ApplicationState.ProvidersConfigured here; on the dialog path the caller sets it.
        /// </summary>
        private bool ConfigureProviders()
        {
            bool providersConfigured = false;

            ApplicationState applicationState = ApplicationState.GetInstance();
            IProviderManager providerManager = applicationState.GetRemoteProviderManager();
            ProviderDesc mailscanByMailboxDesc = providerManager.GetCompatibleProviderDesc(
                "E2K.MailScan", SyncType.ByMailbox);
            ProviderDesc mailscanBySoftDeleteDesc = providerManager.GetCompatibleProviderDesc(
                "E2K.MailScan", SyncType.BySoftDelete);

            if ((mailscanByMailboxDesc != null) && (mailscanBySoftDeleteDesc != null))
            {
                ProviderConfig mailscanByMailboxProviderConfig = providerManager.LoadProviderConfig(
                    mailscanByMailboxDesc.ID);
                ProviderConfig mailscanBySoftDeleteProviderConfig = providerManager.LoadProviderConfig(
                    mailscanBySoftDeleteDesc.ID);

                if ((mailscanByMailboxProviderConfig != null) && (mailscanBySoftDeleteProviderConfig != null))
                {
                    applicationState.ProvidersConfigured = true;
                    providersConfigured = true;
                }
                else
                {
                    using (Form providerConfigurationForm = new ProviderConfigurationForm(providerManager,
                        mailscanByMailboxDesc, mailscanBySoftDeleteDesc))
                    {
                        // The summaries are disabled before the modal dialog opens. If the dialog
                        // is cancelled they stay disabled until the Configuration item finds
                        // ProvidersConfigured set.
                        if (applicationState.StubbingEnabled)
                        {
                            m_stubbingSummary.Enabled = false;
                        }

                        if (applicationState.ManualRetentionEnabled)
                        {
                            m_manualRetentionSummary.Enabled = false;
                        }

                        providersConfigured = 
                            (providerConfigurationForm.ShowDialog() == DialogResult.OK);
                    }
                }
            }

            return providersConfigured;
        }

        private void AddContentControl(Control ctrl)
        {
            // Margin of 3 left and right, 0 top and 10 bottom spaces the stacked summaries apart.
            ctrl.Margin = new Padding(3, 0, 3, 10);
            m_contentFlowLayoutPanel.Controls.Add(ctrl);
        }

        private void HandleConfigurationItemClicked(object sender, EventArgs e)
        {
            ApplicationState applicationState = ApplicationState.GetInstance();

            using (Form configurationForm = new ConfigurationForm())
            {
                if (configurationForm.ShowDialog() == DialogResult.OK)
                {
                    // Summaries are re-enabled only if ProvidersConfigured is already true after
                    // the dialog closes; the dialog's OK alone is not enough.
                    if (ApplicationState.GetInstance().ProvidersConfigured)
                    {
                        if (applicationState.StubbingEnabled && !m_stubbingSummary.Enabled)
                        {
                            m_stubbingSummary.Enabled = true;
                        }

                        if (applicationState.ManualRetentionEnabled && !m_manualRetentionSummary.Enabled)
                        {
                            m_manualRetentionSummary.Enabled = true;
                        }
                    }
                }
            }
        }

        private void HandleGoToTELLERAClick(object sender, EventArgs e)
        {
            RegistrationComponent registrationComponent = ApplicationState.GetInstance().ComponentContext.registrationComponent;
            Uri ssoWebservicesURL = null;

            bool isParsable = Uri.TryCreate(registrationComponent.LocalRegistration.WebServicesUrl,
                UriKind.Absolute, out ssoWebservicesURL);
            
            if (isParsable)
            {
                Process.Start(ssoWebservicesURL.GetLeftPart(UriPartial.Authority));
            }
            else
            {
                // Reached when the stored URL is not an absolute URI, such as a relative path or
                // empty text.
                ConsoleUtils.ErrorMessage(AppResources.MessageUnableToLaunchTELLERA);
            }
        }

        /// <summary>
        /// Wired to the Shown event rather than Load, so any provider configuration dialog opens
        /// over a main window that is already visible.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            ApplicationState applicationState = ApplicationState.GetInstance();

            this.Text = this.Text + " - " + applicationState.VaultBoxParameters.Address;

            if (applicationState.StubbingEnabled || applicationState.ManualRetentionEnabled)
            {
                bool providersConfigured = ConfigureProviders();

                if (providersConfigured)
                {
                    if (applicationState.StubbingEnabled)
                    {
                        m_stubbingSummary.Enabled = true;
                        // Records ProvidersConfigured also for the dialog-OK path, which
                        // ConfigureProviders itself leaves unset.
                        applicationState.ProvidersConfigured = true;
                    }

                    if (applicationState.ManualRetentionEnabled)
                    {
                        m_manualRetentionSummary.Enabled = true;
                        applicationState.ProvidersConfigured = true;
                    }
                }
            }

            if (applicationState.IMArchiveEnabled)
            {
                // The IM archive summary is enabled whenever its flag is on, independent of
                // provider configuration.
                _lyncArchiveSummary.Enabled = true;
            }
        }
    }
}

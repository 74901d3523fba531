/*
 * A WinForms editor control that shows the Exchange Web Services provider options and lets the
 * user test autodiscovery for an email address. OnSetConfig copies an EWSProviderConfig into the
 * checkboxes and timeout box, and OnGetConfig writes those values back. The test button first
 * pushes the settings held in ProviderConfig into the static EwsGlobalSettings. It then either
 * asks an injected validator or builds a mailbox connection directly, and it logs and reports any
 * exception.
 */
using System;
using System.Net;
using System.Windows.Forms;
using TELLERA.Components.ActiveDirectory;
using TELLERA.Components.Synchronization;
using TELLERA.EWS.Common;
using Microsoft.Exchange.WebServices.Data;
using log4net;

namespace TELLERA.EWS.Synchronization
{
    public class EWSProviderConfigEditor : ProviderConfigEditor
    {
        /// <summary>
        /// Optional. While it is null, the test button connects through EwsMailboxConnection
        /// itself.
        /// </summary>
        private IEwsConnectionValidator _ewsConnectionValidator;

        private readonly ILog _logger = LogManager.GetLogger(typeof(EWSProviderConfigEditor));
        private GroupBox _gbAutodiscoverTest;
        private Button _btnTestAutodiscover;
        private TextBox _txtTestEmail;
        private Label _lblTestEmail;
        private GroupBox _gbSettings;
        private CheckBox _cbxAllowAutodiscoverRedirect;
        private CheckBox _cbxEnableScpLookup;
        private Label _lblTimeout;
        private NumericUpDown _numTimeout;
        private Panel _panelEditorDescription;
        private Panel _panelAutodiscoveryTest;
        private Panel _panelSettings;
        private Label _blbEditorDescription;
        private CheckBox _cbxSupressCertificateValidation;

        public EWSProviderConfigEditor()
        {
            InitializeComponent();
            // Pre-fills the test address with the current user's email so the test can run without
            // typing.
            _txtTestEmail.Text = GeneralADHelper.GetCurrentUserEmail();
        }

        private void InitializeComponent()
        {
            this._gbAutodiscoverTest = new System.Windows.Forms.GroupBox();
            this._btnTestAutodiscover = new System.Windows.Forms.Button();
            this._txtTestEmail = new System.Windows.Forms.TextBox();
            this._lblTestEmail = new System.Windows.Forms.Label();
            this._gbSettings = new System.Windows.Forms.GroupBox();
            this._lblTimeout = new System.Windows.Forms.Label();
            this._numTimeout = new System.Windows.Forms.NumericUpDown();
            this._cbxEnableScpLookup = new System.Windows.Forms.CheckBox();
            this._cbxAllowAutodiscoverRedirect = new System.Windows.Forms.CheckBox();
            this._cbxSupressCertificateValidation = new System.Windows.Forms.CheckBox();
            this._panelEditorDescription = new System.Windows.Forms.Panel();
            this._blbEditorDescription = new System.Windows.Forms.Label();
            this._panelAutodiscoveryTest = new System.Windows.Forms.Panel();
            this._panelSettings = new System.Windows.Forms.Panel();
            this._gbAutodiscoverTest.SuspendLayout();
            this._gbSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numTimeout)).BeginInit();
            this._panelEditorDescription.SuspendLayout();
            this._panelAutodiscoveryTest.SuspendLayout();
            this._panelSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // _gbAutodiscoverTest
            // 
            this._gbAutodiscoverTest.Controls.Add(this._btnTestAutodiscover);
            this._gbAutodiscoverTest.Controls.Add(this._txtTestEmail);
            this._gbAutodiscoverTest.Controls.Add(this._lblTestEmail);
            this._gbAutodiscoverTest.Dock = System.Windows.Forms.DockStyle.Top;
            this._gbAutodiscoverTest.Location = new System.Drawing.Point(0, 0);
            this._gbAutodiscoverTest.Margin = new System.Windows.Forms.Padding(3, 30, 3, 30);
            this._gbAutodiscoverTest.Name = "_gbAutodiscoverTest";
            this._gbAutodiscoverTest.Size = new System.Drawing.Size(400, 100);
            this._gbAutodiscoverTest.TabIndex = 1;
            this._gbAutodiscoverTest.TabStop = false;
            this._gbAutodiscoverTest.Text = "Test Autodiscovery";
            // 
            // _btnTestAutodiscover
            // 
            this._btnTestAutodiscover.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._btnTestAutodiscover.Location = new System.Drawing.Point(90, 60);
            this._btnTestAutodiscover.Name = "_btnTestAutodiscover";
            this._btnTestAutodiscover.Size = new System.Drawing.Size(166, 23);
            this._btnTestAutodiscover.TabIndex = 2;
            this._btnTestAutodiscover.Text = "Test";
            this._btnTestAutodiscover.UseVisualStyleBackColor = true;
            this._btnTestAutodiscover.Click += new System.EventHandler(this._btnTestAutodiscover_Click);
            // 
            // _txtTestEmail
            // 
            this._txtTestEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._txtTestEmail.Location = new System.Drawing.Point(90, 25);
            this._txtTestEmail.Name = "_txtTestEmail";
            this._txtTestEmail.Size = new System.Drawing.Size(304, 20);
            this._txtTestEmail.TabIndex = 1;
            // 
            // _lblTestEmail
            // 
            this._lblTestEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._lblTestEmail.AutoSize = true;
            this._lblTestEmail.Location = new System.Drawing.Point(21, 28);
            this._lblTestEmail.Margin = new System.Windows.Forms.Padding(3, 0, 7, 0);
            this._lblTestEmail.Name = "_lblTestEmail";
            this._lblTestEmail.Size = new System.Drawing.Size(60, 13);
            this._lblTestEmail.TabIndex = 0;
            this._lblTestEmail.Text = "User Email:";
            // 
            // _gbSettings
            // 
            this._gbSettings.Controls.Add(this._lblTimeout);
            this._gbSettings.Controls.Add(this._numTimeout);
            this._gbSettings.Controls.Add(this._cbxEnableScpLookup);
            this._gbSettings.Controls.Add(this._cbxAllowAutodiscoverRedirect);
            this._gbSettings.Controls.Add(this._cbxSupressCertificateValidation);
            this._gbSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gbSettings.Location = new System.Drawing.Point(0, 0);
            this._gbSettings.Name = "_gbSettings";
            this._gbSettings.Padding = new System.Windows.Forms.Padding(3, 3, 3, 30);
            this._gbSettings.Size = new System.Drawing.Size(400, 369);
            this._gbSettings.TabIndex = 2;
            this._gbSettings.TabStop = false;
            this._gbSettings.Text = "EWS Settings";
            // 
            // _lblTimeout
            // 
            this._lblTimeout.AutoSize = true;
            this._lblTimeout.Location = new System.Drawing.Point(79, 134);
            this._lblTimeout.Name = "_lblTimeout";
            this._lblTimeout.Size = new System.Drawing.Size(45, 13);
            this._lblTimeout.TabIndex = 4;
            this._lblTimeout.Text = "Timeout";
            // 
            // _numTimeout
            // 
            this._numTimeout.Location = new System.Drawing.Point(9, 131);
            this._numTimeout.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this._numTimeout.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this._numTimeout.Name = "_numTimeout";
            this._numTimeout.Size = new System.Drawing.Size(67, 20);
            this._numTimeout.TabIndex = 3;
            this._numTimeout.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // _cbxEnableScpLookup
            // 
            this._cbxEnableScpLookup.AutoSize = true;
            this._cbxEnableScpLookup.Location = new System.Drawing.Point(64, 96);
            this._cbxEnableScpLookup.Name = "_cbxEnableScpLookup";
            this._cbxEnableScpLookup.Size = new System.Drawing.Size(122, 17);
            this._cbxEnableScpLookup.TabIndex = 2;
            this._cbxEnableScpLookup.Text = "Enable SCP Lookup";
            this._cbxEnableScpLookup.UseVisualStyleBackColor = true;
            // 
            // _cbxAllowAutodiscoverRedirect
            // 
            this._cbxAllowAutodiscoverRedirect.AutoSize = true;
            this._cbxAllowAutodiscoverRedirect.Location = new System.Drawing.Point(64, 60);
            this._cbxAllowAutodiscoverRedirect.Name = "_cbxAllowAutodiscoverRedirect";
            this._cbxAllowAutodiscoverRedirect.Size = new System.Drawing.Size(159, 17);
            this._cbxAllowAutodiscoverRedirect.TabIndex = 1;
            this._cbxAllowAutodiscoverRedirect.Text = "Allow Autodiscover Redirect";
            this._cbxAllowAutodiscoverRedirect.UseVisualStyleBackColor = true;
            // 
            // _cbxSupressCertificateValidation
            // 
            this._cbxSupressCertificateValidation.AutoSize = true;
            this._cbxSupressCertificateValidation.Location = new System.Drawing.Point(64, 28);
            this._cbxSupressCertificateValidation.Name = "_cbxSupressCertificateValidation";
            this._cbxSupressCertificateValidation.Size = new System.Drawing.Size(169, 17);
            this._cbxSupressCertificateValidation.TabIndex = 0;
            this._cbxSupressCertificateValidation.Text = "Suppress Certificate Validation";
            this._cbxSupressCertificateValidation.UseVisualStyleBackColor = true;
            // 
            // _panelEditorDescription
            // 
            this._panelEditorDescription.Controls.Add(this._blbEditorDescription);
            this._panelEditorDescription.Dock = System.Windows.Forms.DockStyle.Top;
            this._panelEditorDescription.Location = new System.Drawing.Point(0, 0);
            this._panelEditorDescription.Name = "_panelEditorDescription";
            this._panelEditorDescription.Size = new System.Drawing.Size(400, 26);
            this._panelEditorDescription.TabIndex = 3;
            // 
            // _blbEditorDescription
            // 
            this._blbEditorDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this._blbEditorDescription.Location = new System.Drawing.Point(0, 0);
            this._blbEditorDescription.Margin = new System.Windows.Forms.Padding(3, 0, 3, 15);
            this._blbEditorDescription.Name = "_blbEditorDescription";
            this._blbEditorDescription.Size = new System.Drawing.Size(400, 26);
            this._blbEditorDescription.TabIndex = 1;
            this._blbEditorDescription.Text = "Exchange Web Services provider configuration editor";
            // 
            // _panelAutodiscoveryTest
            // 
            this._panelAutodiscoveryTest.Controls.Add(this._gbAutodiscoverTest);
            this._panelAutodiscoveryTest.Dock = System.Windows.Forms.DockStyle.Top;
            this._panelAutodiscoveryTest.Location = new System.Drawing.Point(0, 26);
            this._panelAutodiscoveryTest.Name = "_panelAutodiscoveryTest";
            this._panelAutodiscoveryTest.Size = new System.Drawing.Size(400, 105);
            this._panelAutodiscoveryTest.TabIndex = 3;
            // 
            // _panelSettings
            // 
            this._panelSettings.Controls.Add(this._gbSettings);
            this._panelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panelSettings.Location = new System.Drawing.Point(0, 131);
            this._panelSettings.Name = "_panelSettings";
            this._panelSettings.Size = new System.Drawing.Size(400, 369);
            this._panelSettings.TabIndex = 3;
            // 
            // EWSProviderConfigEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this._panelSettings);
            this.Controls.Add(this._panelAutodiscoveryTest);
            this.Controls.Add(this._panelEditorDescription);
            this.Name = "EWSProviderConfigEditor";
            this.Size = new System.Drawing.Size(400, 500);
            this._gbAutodiscoverTest.ResumeLayout(false);
            this._gbAutodiscoverTest.PerformLayout();
            this._gbSettings.ResumeLayout(false);
            this._gbSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numTimeout)).EndInit();
            this._panelEditorDescription.ResumeLayout(false);
            this._panelAutodiscoveryTest.ResumeLayout(false);
            this._panelSettings.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void _btnTestAutodiscover_Click(object sender, EventArgs e)
        {
            // Trimming makes whitespace-only input count as empty, so it is rejected by the check
            // below.
            string testEmail = _txtTestEmail.Text.Trim();

            if (String.IsNullOrEmpty(testEmail))
            {
                MessageBox.Show("Please fill 'User Email' field", "Autodiscovery Test",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                var config = (EWSProviderConfig)ProviderConfig;
                // The test reads ProviderConfig, not the controls' current states, and applies it
                // globally before any connection object is created.
                UpdateEwsGlobalSettings(config);

                if (_ewsConnectionValidator == null)
                {
                    // This replaces the process-wide HTTPS certificate callback, so it affects
                    // every later request in the application domain, not just this test.
                    ServicePointManager.ServerCertificateValidationCallback =
                        ValidationCallbackHelper.CertificateValidationCallBack;
                    var mailboxConnection = new EwsMailboxConnection();
                    ExchangeService service = mailboxConnection.CreateExchangeServiceToImpersonateUser(testEmail, null);

                    // A null service produces no message at all. Only exceptions reach the error
                    // dialog.
                    if (service != null)
                        MessageBox.Show(
                            "Autodiscovery process completed successfully." + Environment.NewLine + "Discovered URL is " + service.Url,
                            "Autodiscovery Test",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);

                }
                else
                {
                    Uri uri;
                    // When Validate returns false, no message is shown here.
                    if (_ewsConnectionValidator.Validate(testEmail, config, out uri))
                        MessageBox.Show(
                            "Autodiscovery process completed successfully." + Environment.NewLine + "Discovered URL is " + uri,
                            "Autodiscovery Test",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception exc)
            {
                _logger.Error(exc);

                // The dialog includes a Help button that opens the help page passed as the last
                // argument.
                MessageBox.Show(this, String.Format("Error occurred during autodiscovery: {0}{1}Please click 'Help' to review the requirements to resolve the issue.", exc.Message, Environment.NewLine), "Autodiscovery Test",
                   MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0, "http://help.vendor.example/?pageid=oneconnect_help#cshid=ewsconnection");
            }
        }

        /// <summary>
        /// Static, so any caller can apply a config without an editor instance. It copies eight
        /// settings, converting trace flags with ParseTraceFlags.
        /// </summary>
        public static void UpdateEwsGlobalSettings(EWSProviderConfig config)
        {
            EwsGlobalSettings.AllowAutodiscoverRedirect = config.AllowAutodiscoverRedirect;
            EwsGlobalSettings.EnableScpLookup = config.EnableScpLookup;
            EwsGlobalSettings.EnableSslDetailLogging = config.EnableSslDetailLogging;
            EwsGlobalSettings.OverrideCertValidation = config.OverrideCertValidation;
            EwsGlobalSettings.TimeOut = config.EWSTimeOut;
            EwsGlobalSettings.TraceEnabled = config.EnableEWSTrace;
            EwsGlobalSettings.TraceFlags = EWSProviderConfig.ParseTraceFlags(config.TraceFlags);
            EwsGlobalSettings.UserAgent = config.UserAgent;
        }

        /// <summary>
        /// The cast throws for any other ProviderConfig subtype. Only four fields are written, so
        /// the remaining fields of a passed-in config keep their values. A null config yields a new
        /// one.
        /// </summary>
        protected override ProviderConfig OnGetConfig(ProviderConfig providerConfig)
        {
            EWSProviderConfig config = (EWSProviderConfig)providerConfig;
            if (config == null)
                config = new EWSProviderConfig();

            config.AllowAutodiscoverRedirect = _cbxAllowAutodiscoverRedirect.Checked;
            config.EnableScpLookup = _cbxEnableScpLookup.Checked;
            config.OverrideCertValidation = _cbxSupressCertificateValidation.Checked;
            // The cast cannot overflow because the control's maximum is Int32.MaxValue.
            config.EWSTimeOut = (int)_numTimeout.Value;

            return config;
        }

        protected override void OnSetConfig(ProviderConfig config)
        {
            EWSProviderConfig ewsConfig = (EWSProviderConfig)config;
            if (ewsConfig == null)
                ewsConfig = new EWSProviderConfig();

            _cbxAllowAutodiscoverRedirect.Checked = ewsConfig.AllowAutodiscoverRedirect;
            _cbxEnableScpLookup.Checked = ewsConfig.EnableScpLookup;
            _cbxSupressCertificateValidation.Checked = ewsConfig.OverrideCertValidation;
            // NumericUpDown throws ArgumentOutOfRangeException for values outside
            // 100..Int32.MaxValue. For example, an EWSTimeOut of 0 fails here.
            _numTimeout.Value = ewsConfig.EWSTimeOut;
        }

        /// <summary>
        /// Once set, the test button uses this validator instead of creating a connection directly.
        /// </summary>
        public void SetEwsConnectionValidator(IEwsConnectionValidator validator)
        {
            _ewsConnectionValidator = validator;
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using log4net;
using System.Net;
using System.Drawing;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	/// <summary>
	/// Summary description for MapiProviderConfigEditor.
	/// </summary>
	public class MapiProviderConfigEditor : ProviderConfigEditor
	{
		private const string        MAPI_PROFILE_NAME_ROH_EXT = ".ROH";
		private const string        MAPI_PROFILE_NAME_ROT_EXT = ".ROT";

		// Change the version numbers below to the actual MAPI CDO version number in the correct 
		// format when releasing a new version of MAPI CDO.
		private const string        MAPICDO_VERSION_MSG = "MAPI CDO version is 8.3.0.8309.0 (release date 2013-02-12) or higher.";


        private static readonly ILog s_logger = LogManager.GetLogger(typeof(MapiProviderConfigEditor));

		private Label		m_labelHeaderText;
		private System.ComponentModel.Container components = null;
		private string              MAPI_PROFILE_NAME = "DalroNex";
		private string              MAPI_PROFILE_NAME_ROT = String.Empty;
		private string              MAPI_PROFILE_NAME_ROH = String.Empty;
		private MapiWrapper.IMapiConnection m_conn = null;
        private RpcHttpConfigurationHelper m_configRpcHttpHelper = new RpcHttpConfigurationHelper();

        private Button              m_saveAndValidateROTButton;
        private Button              m_saveAndValidateROHButton;

        private TextBox             m_textBoxROTExchangeServer;
        private TextBox             m_textBoxROTMailbox;
        private Label               m_labelROTExchangeServer;
        private Label               m_labelROTMailbox;

        private Label               m_labelROHMailbox;
        private Label               m_labelROHExchangeServer;
        private TextBox             m_textBoxROHMailbox;
        private TextBox             m_textBoxROHExchangeServer;
        private GroupBox            m_groupBoxPreExchange2013Profile;
        private GroupBox            m_groupBoxExchange2013Profile;
        private Label               m_labelROHSSLEnabled;
        private Label               m_labelROHHttpProxyServer;
        private TextBox             m_textBoxROHHttpProxyServer;
        private ComboBox            m_comboBoxROHEnableSSL;
        private CheckBox            m_checkBoxDisableROT;
        private CheckBox            m_checkBoxDisableROH;

        // EX 2010 vs EX 2013
        private bool PreExchange2013Found { get; set; }
        private bool Exchange2013Found { get; set; }

        private bool ConfigureMAPI_ROT { get; set; }
        private bool ConfigureMAPI_ROH { get; set; }

        private MAPIProfileROTConfigurationData ROTConfigDataInRegistry { get; set; }
        private MAPIProfileROHConfigurationData ROHConfigDataInRegistry { get; set; }

        private MAPIProfileROHConfigurationData ROHConfigDataFromInitialAutoDiscover { get; set; }

        private string ROH_PROFILE_POSSIBLE_ERROR_REASONS = "\nPlease make sure that:\n 1. You logon as TELLERA service account.\n 2. The TELLERA service account's mailbox resides in Exchange 2013 mailstore.\n 3. Exchange 2013 autodiscover is enabled and configured properly.\n 4. MAPI CDO version is 8.3.0.8309.0 (release date 2013-02-12) or higher.";

		public MapiProviderConfigEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            TELLERA.Components.Utils.Brander b = TELLERA.Components.Utils.Brander.getInstance();
            m_labelHeaderText.Text = b.getBrandedText("BrandingText", "TELLERAComponents.Synchronization.Mailbox.Exchange.MapiProviderConfigEditor.label1", m_labelHeaderText.Text );

            // The profile names are the base name plus a suffix, for example "DalroNex" + ".ROT"
            // gives "DalroNex.ROT". These defaults apply whenever the registry holds no profile
            // name.
            MAPI_PROFILE_NAME_ROT = MAPI_PROFILE_NAME + MAPI_PROFILE_NAME_ROT_EXT;
            MAPI_PROFILE_NAME_ROH = MAPI_PROFILE_NAME + MAPI_PROFILE_NAME_ROH_EXT;

            try
            {
                // Creating the COM MAPI connection fails if MAPI/CDO is not registered. The
                // failure is rethrown as MapiConnectionException so the editor is never built
                // without a connection.
                m_conn = new MapiWrapper.CMapiConnectionClass();
            }
            catch (Exception ex)
            {
                throw new MapiConnectionException("Unable to open MAPI connection", ex);
            }

            // Determine what versions of Exchange are installed base on information in AD  
            CheckExchangeEnvironment();

            // Determine what MAPI profiles should be configured base on information in AD and Registry
            CheckMAPIProfilesToConfigure();

            // Enable and Disable Controls
            EnableDisableUIControls();

            // setup transparent background
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_labelHeaderText = new System.Windows.Forms.Label();
            this.m_groupBoxPreExchange2013Profile = new System.Windows.Forms.GroupBox();
            this.m_checkBoxDisableROT = new System.Windows.Forms.CheckBox();
            this.m_textBoxROTExchangeServer = new System.Windows.Forms.TextBox();
            this.m_saveAndValidateROTButton = new System.Windows.Forms.Button();
            this.m_labelROTMailbox = new System.Windows.Forms.Label();
            this.m_textBoxROTMailbox = new System.Windows.Forms.TextBox();
            this.m_labelROTExchangeServer = new System.Windows.Forms.Label();
            this.m_groupBoxExchange2013Profile = new System.Windows.Forms.GroupBox();
            this.m_checkBoxDisableROH = new System.Windows.Forms.CheckBox();
            this.m_comboBoxROHEnableSSL = new System.Windows.Forms.ComboBox();
            this.m_labelROHSSLEnabled = new System.Windows.Forms.Label();
            this.m_labelROHHttpProxyServer = new System.Windows.Forms.Label();
            this.m_textBoxROHHttpProxyServer = new System.Windows.Forms.TextBox();
            this.m_labelROHMailbox = new System.Windows.Forms.Label();
            this.m_textBoxROHExchangeServer = new System.Windows.Forms.TextBox();
            this.m_labelROHExchangeServer = new System.Windows.Forms.Label();
            this.m_textBoxROHMailbox = new System.Windows.Forms.TextBox();
            this.m_saveAndValidateROHButton = new System.Windows.Forms.Button();
            this.m_groupBoxPreExchange2013Profile.SuspendLayout();
            this.m_groupBoxExchange2013Profile.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_labelHeaderText
            // 
            this.m_labelHeaderText.BackColor = System.Drawing.Color.Transparent;
            this.m_labelHeaderText.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_labelHeaderText.Location = new System.Drawing.Point(0, 0);
            this.m_labelHeaderText.Name = "m_labelHeaderText";
            this.m_labelHeaderText.Size = new System.Drawing.Size(365, 42);
            this.m_labelHeaderText.TabIndex = 7;
            this.m_labelHeaderText.Text = "[ProductName] needs a MAPI profile to logon to Exchange. This profile is only use" +
    "d to open the Exchange store.  If the profile doesn\'t exist it will be created." +
    "";
            // 
            // m_groupBoxPreExchange2013Profile
            // 
            this.m_groupBoxPreExchange2013Profile.Controls.Add(this.m_checkBoxDisableROT);
            this.m_groupBoxPreExchange2013Profile.Controls.Add(this.m_textBoxROTExchangeServer);
            this.m_groupBoxPreExchange2013Profile.Controls.Add(this.m_saveAndValidateROTButton);
            this.m_groupBoxPreExchange2013Profile.Controls.Add(this.m_labelROTMailbox);
            this.m_groupBoxPreExchange2013Profile.Controls.Add(this.m_textBoxROTMailbox);
            this.m_groupBoxPreExchange2013Profile.Controls.Add(this.m_labelROTExchangeServer);
            this.m_groupBoxPreExchange2013Profile.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_groupBoxPreExchange2013Profile.Location = new System.Drawing.Point(0, 45);
            this.m_groupBoxPreExchange2013Profile.Name = "m_groupBoxPreExchange2013Profile";
            this.m_groupBoxPreExchange2013Profile.Size = new System.Drawing.Size(365, 168);
            this.m_groupBoxPreExchange2013Profile.TabIndex = 23;
            this.m_groupBoxPreExchange2013Profile.TabStop = false;
            this.m_groupBoxPreExchange2013Profile.Text = "Profile for Pre-Exchange 2013:";
            // 
            // m_checkBoxDisableROT
            // 
            this.m_checkBoxDisableROT.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_checkBoxDisableROT.AutoSize = true;
            this.m_checkBoxDisableROT.Location = new System.Drawing.Point(241, 130);
            this.m_checkBoxDisableROT.Name = "m_checkBoxDisableROT";
            this.m_checkBoxDisableROT.Size = new System.Drawing.Size(93, 17);
            this.m_checkBoxDisableROT.TabIndex = 17;
            this.m_checkBoxDisableROT.Text = "Disable Profile";
            this.m_checkBoxDisableROT.UseVisualStyleBackColor = true;
            this.m_checkBoxDisableROT.Click += new System.EventHandler(this.CheckBoxDisableROT_Click);
            // 
            // m_textBoxROTExchangeServer
            // 
            this.m_textBoxROTExchangeServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_textBoxROTExchangeServer.Location = new System.Drawing.Point(143, 26);
            this.m_textBoxROTExchangeServer.Name = "m_textBoxROTExchangeServer";
            this.m_textBoxROTExchangeServer.Size = new System.Drawing.Size(205, 20);
            this.m_textBoxROTExchangeServer.TabIndex = 13;
            // 
            // m_saveAndValidateROTButton
            // 
            this.m_saveAndValidateROTButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_saveAndValidateROTButton.Location = new System.Drawing.Point(7, 125);
            this.m_saveAndValidateROTButton.Name = "m_saveAndValidateROTButton";
            this.m_saveAndValidateROTButton.Size = new System.Drawing.Size(139, 28);
            this.m_saveAndValidateROTButton.TabIndex = 9;
            this.m_saveAndValidateROTButton.Text = "Save and validate";
            this.m_saveAndValidateROTButton.Click += new System.EventHandler(this.SaveAndValidateROTButton_Click);
            // 
            // m_labelROTMailbox
            // 
            this.m_labelROTMailbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_labelROTMailbox.AutoSize = true;
            this.m_labelROTMailbox.Location = new System.Drawing.Point(3, 77);
            this.m_labelROTMailbox.Name = "m_labelROTMailbox";
            this.m_labelROTMailbox.Size = new System.Drawing.Size(49, 13);
            this.m_labelROTMailbox.TabIndex = 16;
            this.m_labelROTMailbox.Text = "Mailbox :";
            // 
            // m_textBoxROTMailbox
            // 
            this.m_textBoxROTMailbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_textBoxROTMailbox.Location = new System.Drawing.Point(143, 74);
            this.m_textBoxROTMailbox.Name = "m_textBoxROTMailbox";
            this.m_textBoxROTMailbox.Size = new System.Drawing.Size(205, 20);
            this.m_textBoxROTMailbox.TabIndex = 14;
            // 
            // m_labelROTExchangeServer
            // 
            this.m_labelROTExchangeServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_labelROTExchangeServer.AutoSize = true;
            this.m_labelROTExchangeServer.Location = new System.Drawing.Point(3, 29);
            this.m_labelROTExchangeServer.Name = "m_labelROTExchangeServer";
            this.m_labelROTExchangeServer.Size = new System.Drawing.Size(95, 13);
            this.m_labelROTExchangeServer.TabIndex = 15;
            this.m_labelROTExchangeServer.Text = "Exchange Server :";
            // 
            // m_groupBoxExchange2013Profile
            // 
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_checkBoxDisableROH);
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_comboBoxROHEnableSSL);
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_labelROHSSLEnabled);
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_labelROHHttpProxyServer);
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_textBoxROHHttpProxyServer);
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_labelROHMailbox);
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_textBoxROHExchangeServer);
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_labelROHExchangeServer);
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_textBoxROHMailbox);
            this.m_groupBoxExchange2013Profile.Controls.Add(this.m_saveAndValidateROHButton);
            this.m_groupBoxExchange2013Profile.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_groupBoxExchange2013Profile.Location = new System.Drawing.Point(0, 213);
            this.m_groupBoxExchange2013Profile.Name = "m_groupBoxExchange2013Profile";
            this.m_groupBoxExchange2013Profile.Size = new System.Drawing.Size(365, 260);
            this.m_groupBoxExchange2013Profile.TabIndex = 24;
            this.m_groupBoxExchange2013Profile.TabStop = false;
            this.m_groupBoxExchange2013Profile.Text = "Profile for Exchange 2013:";
            // 
            // m_checkBoxDisableROH
            // 
            this.m_checkBoxDisableROH.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_checkBoxDisableROH.AutoSize = true;
            this.m_checkBoxDisableROH.Location = new System.Drawing.Point(241, 221);
            this.m_checkBoxDisableROH.Name = "m_checkBoxDisableROH";
            this.m_checkBoxDisableROH.Size = new System.Drawing.Size(93, 17);
            this.m_checkBoxDisableROH.TabIndex = 29;
            this.m_checkBoxDisableROH.Text = "Disable Profile";
            this.m_checkBoxDisableROH.UseVisualStyleBackColor = true;
            this.m_checkBoxDisableROH.Click += new System.EventHandler(this.CheckBoxDisableROH_Click);
            // 
            // m_comboBoxROHEnableSSL
            // 
            this.m_comboBoxROHEnableSSL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_comboBoxROHEnableSSL.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxROHEnableSSL.Enabled = false;
            this.m_comboBoxROHEnableSSL.FormattingEnabled = true;
            this.m_comboBoxROHEnableSSL.Items.AddRange(new object[] {
            "Disable",
            "Enable"});
            this.m_comboBoxROHEnableSSL.Location = new System.Drawing.Point(143, 175);
            this.m_comboBoxROHEnableSSL.Name = "m_comboBoxROHEnableSSL";
            this.m_comboBoxROHEnableSSL.Size = new System.Drawing.Size(208, 21);
            this.m_comboBoxROHEnableSSL.TabIndex = 28;
            // 
            // m_labelROHSSLEnabled
            // 
            this.m_labelROHSSLEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_labelROHSSLEnabled.AutoSize = true;
            this.m_labelROHSSLEnabled.Location = new System.Drawing.Point(3, 178);
            this.m_labelROHSSLEnabled.Name = "m_labelROHSSLEnabled";
            this.m_labelROHSSLEnabled.Size = new System.Drawing.Size(75, 13);
            this.m_labelROHSSLEnabled.TabIndex = 27;
            this.m_labelROHSSLEnabled.Text = "SSL Enabled :";
            // 
            // m_labelROHHttpProxyServer
            // 
            this.m_labelROHHttpProxyServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_labelROHHttpProxyServer.AutoSize = true;
            this.m_labelROHHttpProxyServer.Location = new System.Drawing.Point(3, 136);
            this.m_labelROHHttpProxyServer.Name = "m_labelROHHttpProxyServer";
            this.m_labelROHHttpProxyServer.Size = new System.Drawing.Size(73, 13);
            this.m_labelROHHttpProxyServer.TabIndex = 25;
            this.m_labelROHHttpProxyServer.Text = "Proxy Server :";
            // 
            // m_textBoxROHHttpProxyServer
            // 
            this.m_textBoxROHHttpProxyServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_textBoxROHHttpProxyServer.Location = new System.Drawing.Point(143, 133);
            this.m_textBoxROHHttpProxyServer.Name = "m_textBoxROHHttpProxyServer";
            this.m_textBoxROHHttpProxyServer.ReadOnly = true;
            this.m_textBoxROHHttpProxyServer.Size = new System.Drawing.Size(208, 20);
            this.m_textBoxROHHttpProxyServer.TabIndex = 23;
            // 
            // m_labelROHMailbox
            // 
            this.m_labelROHMailbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_labelROHMailbox.AutoSize = true;
            this.m_labelROHMailbox.Location = new System.Drawing.Point(3, 89);
            this.m_labelROHMailbox.Name = "m_labelROHMailbox";
            this.m_labelROHMailbox.Size = new System.Drawing.Size(49, 13);
            this.m_labelROHMailbox.TabIndex = 22;
            this.m_labelROHMailbox.Text = "Mailbox :";
            // 
            // m_textBoxROHExchangeServer
            // 
            this.m_textBoxROHExchangeServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_textBoxROHExchangeServer.Location = new System.Drawing.Point(143, 38);
            this.m_textBoxROHExchangeServer.Name = "m_textBoxROHExchangeServer";
            this.m_textBoxROHExchangeServer.ReadOnly = true;
            this.m_textBoxROHExchangeServer.Size = new System.Drawing.Size(208, 20);
            this.m_textBoxROHExchangeServer.TabIndex = 19;
            // 
            // m_labelROHExchangeServer
            // 
            this.m_labelROHExchangeServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_labelROHExchangeServer.AutoSize = true;
            this.m_labelROHExchangeServer.Location = new System.Drawing.Point(3, 41);
            this.m_labelROHExchangeServer.Name = "m_labelROHExchangeServer";
            this.m_labelROHExchangeServer.Size = new System.Drawing.Size(95, 13);
            this.m_labelROHExchangeServer.TabIndex = 21;
            this.m_labelROHExchangeServer.Text = "Exchange Server :";
            // 
            // m_textBoxROHMailbox
            // 
            this.m_textBoxROHMailbox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_textBoxROHMailbox.Location = new System.Drawing.Point(143, 86);
            this.m_textBoxROHMailbox.Name = "m_textBoxROHMailbox";
            this.m_textBoxROHMailbox.Size = new System.Drawing.Size(208, 20);
            this.m_textBoxROHMailbox.TabIndex = 20;
            // 
            // m_saveAndValidateROHButton
            // 
            this.m_saveAndValidateROHButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_saveAndValidateROHButton.Location = new System.Drawing.Point(7, 216);
            this.m_saveAndValidateROHButton.Name = "m_saveAndValidateROHButton";
            this.m_saveAndValidateROHButton.Size = new System.Drawing.Size(142, 28);
            this.m_saveAndValidateROHButton.TabIndex = 12;
            this.m_saveAndValidateROHButton.Text = "Save and validate";
            this.m_saveAndValidateROHButton.Click += new System.EventHandler(this.SaveAndValidateROHButton_Click);
            // 
            // MapiProviderConfigEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.m_labelHeaderText);
            this.Controls.Add(this.m_groupBoxPreExchange2013Profile);
            this.Controls.Add(this.m_groupBoxExchange2013Profile);
            this.Name = "MapiProviderConfigEditor";
            this.Size = new System.Drawing.Size(365, 473);
            this.m_groupBoxPreExchange2013Profile.ResumeLayout(false);
            this.m_groupBoxPreExchange2013Profile.PerformLayout();
            this.m_groupBoxExchange2013Profile.ResumeLayout(false);
            this.m_groupBoxExchange2013Profile.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        #region Configuration Change Events Handlers

        /// <summary>
        /// OnClick of Save and Validate button for Rpc Over Tcp profile (Pre-Exchange 2013)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void SaveAndValidateROTButton_Click(object sender, EventArgs e)
		{
            try
            {
                // The cursor is also reset in finally, because the early returns skip the reset at
                // the end of the try block.
                Cursor.Current = Cursors.WaitCursor;

                // Check all required config data parameters provided by user are valid
                if (!CheckROTParameters())
                    return;

                // Get configuration data from the controls
                MAPIProfileROTConfigurationData configData = GetROTProfileData();
                if (!m_conn.ProfileExists(configData.ProfileName))
                {
                    // profile does not exist, create it
                    if (!CreateROTProfile(configData))
                        return;
                }
                else
                {
                    if (!EditROTProfile(configData))
                        return;
                }

                string ret = String.Empty;
                // An empty result from ValidateProfileLogon means the logon succeeded. Any text is
                // the error, and the profile stays saved.
                ret += MapiMailboxProvider.ValidateProfileLogon(configData.ProfileName);

                string logonInfo = String.Format(" logon to Exchange with the following information:\n Exchange Server Name: {0}\n Mailbox: {1}", configData.ExchangeServerName, configData.MailboxName);

                if (String.IsNullOrEmpty(ret))
                    MessageBox.Show(base.ParentForm, "Successfully saved the MAPI Profile - Rpc over Tcp and" + logonInfo, "MAPI Profile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(base.ParentForm, "Successfully saved the MAPI Profile - Rpc over Tcp.\nHowever, it is unable to" + logonInfo, "MAPI Profile", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                s_logger.Error("Unable to create profile - Rpc Over Tcp", ex);
                MessageBox.Show(base.ParentForm, string.Format("Unable to create MAPI profile - Rpc Over Tcp, please see the log file for further detail"), "MAPI Profile", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
		}

        /// <summary>
        /// Retrieve the control information from Rpc Over Tcp UI
        /// </summary>
        /// <returns></returns>
        private MAPIProfileROTConfigurationData GetROTProfileData()
        {
            string profileName = string.Empty;
            // get data current from registry
            ROTConfigDataInRegistry = MapiProfileRegistryData.LoadROTConfigurationFromRegistry();

            // An empty stored name falls back to the default, so an existing registry entry
            // without a name still maps to "DalroNex.ROT".
            if (ROTConfigDataInRegistry == null || string.IsNullOrEmpty(ROTConfigDataInRegistry.ProfileName))
            {
                // set default
                profileName = MAPI_PROFILE_NAME_ROT;
            }
            else
            {
                profileName = ROTConfigDataInRegistry.ProfileName;
            }

            string exchangeServerName = m_textBoxROTExchangeServer.Text.Trim();
            string mailbox = m_textBoxROTMailbox.Text.Trim();
            bool disableProfile = m_checkBoxDisableROT.Checked;

            return new MAPIProfileROTConfigurationData 
            { 
                ProfileName = profileName,
                ExchangeServerName = exchangeServerName,
                MailboxName =  mailbox,
                DisableProfile = disableProfile
            };
        }

        /// <summary>
        /// Check if config data has changed
        /// </summary>
        /// <returns></returns>
        private bool HasROTConfigDataChanged()
        {
            ROTConfigDataInRegistry = MapiProfileRegistryData.LoadROTConfigurationFromRegistry();
            if (ROTConfigDataInRegistry != null)
            {
                string exchangeServerName = m_textBoxROTExchangeServer.Text.Trim();
                // compare
                if (!string.IsNullOrEmpty(ROTConfigDataInRegistry.ExchangeServerName) && !string.IsNullOrEmpty(exchangeServerName))
                {
                    if (!ROTConfigDataInRegistry.ExchangeServerName.Equals(exchangeServerName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                
                string mailbox = m_textBoxROTMailbox.Text.Trim();
                // compare
                if (!string.IsNullOrEmpty(ROTConfigDataInRegistry.MailboxName) && !string.IsNullOrEmpty(mailbox))
                {
                    if (!ROTConfigDataInRegistry.MailboxName.Equals(mailbox, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // ROTConfigDataInRegistry is null
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check all required parameters for creating the Rpc Over Tcp profile, such as Exchange Server Name and Mailbox
        /// </summary>
        /// <returns></returns>
        private bool CheckROTParameters()
        {
            if (string.IsNullOrEmpty(m_textBoxROTExchangeServer.Text.Trim()))
            {
                MessageBox.Show(base.ParentForm, string.Format("Please specify Exchange Server name to create MAPI profile - Rpc Over Tcp"), "MAPI Profile", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (string.IsNullOrEmpty(m_textBoxROTMailbox.Text.Trim()))
            {
                MessageBox.Show(base.ParentForm, string.Format("Please specify Mailbox to create MAPI profile - Rpc Over Tcp"), "MAPI Profile", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create a new Rpc Over Tcp profile
        /// </summary>
        /// <param name="configData"></param>
        /// <returns></returns>
        private bool CreateROTProfile(MAPIProfileROTConfigurationData configData)
        {
            return RotProfile.CreateRotProfile(configData, s_logger, m_conn, new NotifyUserDelegate(this.ShowMessageBox));
        }

        /// <summary>
        /// Update/overwrite the existing Rpc Over Tcp profile
        /// </summary>
        /// <param name="configData"></param>
        private bool EditROTProfile(MAPIProfileROTConfigurationData configData)
        {
            return RotProfile.EditROTProfile(configData, s_logger, m_conn, new NotifyUserDelegate(this.ShowMessageBox));
        }

        /// <summary>
        /// Enable or Disable controls on Rpc Over Tcp tab
        /// </summary>
        /// <param name="enable"></param>
        private void EnableROTUIControls(bool enable)
        {
            m_saveAndValidateROTButton.Enabled = enable;
            m_labelROTExchangeServer.Enabled = enable;
            m_labelROTMailbox.Enabled = enable;
            m_textBoxROTExchangeServer.Enabled = enable;
            m_textBoxROTMailbox.Enabled = enable;

            // populate the existing settings
            if (enable && ROTConfigDataInRegistry != null)
            {
                m_textBoxROTExchangeServer.Text = ROTConfigDataInRegistry.ExchangeServerName;
                m_textBoxROTMailbox.Text = ROTConfigDataInRegistry.MailboxName;
            }
        }

        /// <summary>
        /// OnClick for disable Rpc Over Tcp profile CheckBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxDisableROT_Click(object sender, EventArgs e)
        {
            CheckBox m_checkBoxDisableROT = sender as CheckBox;
            // check if user wants to disable the current Rpc over Tcp profile
            bool checkedValue = m_checkBoxDisableROT.Checked;
            if (checkedValue)
            {
                // send a warning message box to the user and ask the user to confirm that user in fact wants to
                // disable the Rpc Over Tcp profile (Pre-Exchange 2013). And if user clicks yes then disables Rpc Over Tcp profile.
                if (MessageBox.Show(base.ParentForm, "Disabling Rpc over Tcp profile is going to prevent the application to connect to Pre-Exchange 2013 mailboxes.\nAre you sure want to disable the profile?", "MAPI Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    // If the admin answers anything but Yes, the checkbox is restored and nothing
                    // is written.
                    m_checkBoxDisableROT.Checked = false;
                    return;
                }
            }

            // Disabling takes effect in the registry right away, not when the configuration is
            // saved. Turning ConfigureMAPI_ROT off also makes OnGetConfig skip this profile.
            ConfigureMAPI_ROT = !checkedValue;

            MapiProfileRegistryData.DisableROTProfile(checkedValue);
            if (ROTConfigDataInRegistry != null)
                ROTConfigDataInRegistry.DisableProfile = checkedValue;
            EnableROTUIControls(!checkedValue);
            if (checkedValue)
                m_checkBoxDisableROH.Enabled = false;
            else
                m_checkBoxDisableROH.Enabled = true;
        }

        /// <summary>
        /// OnClick of Save and Validate button for Rpc Over Http/s profile (Exchange 2013)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void SaveAndValidateROHButton_Click(object sender, EventArgs e)
		{
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Check all required config data parameters provided by user are valid
                if (!CheckROHParameters())
                    return;

                // Get configuration data from the controls
                MAPIProfileROHConfigurationData configData = GetROHProfileData();
                // A null here means GetROHProfileData has already shown the error, so the save
                // simply stops.
                if (configData == null)
                    return;

                if (!m_conn.ProfileExists(configData.ProfileName))
                {
                    // profile does not exist, create it
                    if (!CreateROHProfile(configData))
                        return;
                }
                else
                {
                    if (!EditROHProfile(configData))
                        return;
                }

                // This text is built before validation, so it reports what was written even when
                // the logon fails.
                string logonInfo = string.Format(" logon to Exchange with the following information:\n ExchangeServerName: {0}\n Mailbox: {1}\n Rpc Http Proxy Server Name: {2}\n SSLEnabled: {3}", configData.ExchangeServerName, configData.MailboxName, configData.ExchangeRpcHttpProxyServerName, configData.ProfileSSLEnabled.ToString());
                string ret = String.Empty;
                ret += MapiMailboxProvider.ValidateProfileLogon(configData.ProfileName);

                if (String.IsNullOrEmpty(ret))
                    MessageBox.Show(base.ParentForm, "Successfully saved the MAPI Profile - Rpc over Http/s and" + logonInfo, "MAPI Profile", MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(base.ParentForm, "Successfully saved the MAPI Profile - Rpc over Http/s.\nHowever, it is unable to" + logonInfo + "\n" + ROH_PROFILE_POSSIBLE_ERROR_REASONS + "\n\nError message: " + ret, "MAPI Profile", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                s_logger.Error("Can't create Mapi Profile - Rpc over Http/s", ex);
                MessageBox.Show(base.ParentForm, "Can't create MAPI Profile - Rpc over Http/s." + ROH_PROFILE_POSSIBLE_ERROR_REASONS + "\nError message: " + ex.Message, "MAPI Profile", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
		}

        /// <summary>
        /// Retrieve the control information from Rpc Over Http/s UI
        /// </summary>
        /// <returns></returns>
        private MAPIProfileROHConfigurationData GetROHProfileData()
        {
            try
            {
                MAPIProfileROHConfigurationData configData = null;

                // retrieve from registry
                ROHConfigDataInRegistry = MapiProfileRegistryData.LoadROHConfigurationFromRegistry();

                string profileName = string.Empty;
                if (ROHConfigDataInRegistry == null || string.IsNullOrEmpty(ROHConfigDataInRegistry.ProfileName))
                {
                    // set default
                    profileName = MAPI_PROFILE_NAME_ROH;
                }
                else
                {
                    profileName = ROHConfigDataInRegistry.ProfileName;
                }

                // This repaints before the autodiscover call below, which blocks the UI thread.
                this.Refresh();

                string primarySMTPAddressParamFromUI = m_textBoxROHMailbox.Text.Trim();
                // Autodiscover runs again only when the mailbox or proxy in the UI differs from
                // the registry or from the initial autodiscover result. Otherwise the values typed
                // in the UI are used as they are.
                if (CheckIfWeNeedToPerformAutoDiscover())
                {
                    string errorMessage = string.Empty;

                    s_logger.Info("There is a change found in UI, again, we need to perform Autodiscover against Exchange and get the MAPI CDO Rpc over HTTP configuration");

                    // check to see if we can get the User Rpc HTTP
                    if (!m_configRpcHttpHelper.ResolveCurrentApplicationUser())
                    {
                        if (m_configRpcHttpHelper.Credential == null)
                        {
                            errorMessage = @"The current application user's NetworkCredential object is null, this credential object is needed to authenticate against Exchange when performing AutoDiscover.";
                            s_logger.Error(errorMessage);
                            throw new ApplicationException(errorMessage);
                        }

                        if (string.IsNullOrEmpty(m_configRpcHttpHelper.PrimarySMTPAddress))
                        {
                            errorMessage = @"Unable to resolve the user's primary email address/mailbox. Please make sure that it is valid.";
                            s_logger.Error(errorMessage);
                            throw new ApplicationException(errorMessage);
                        }
                    }

                    // A mailbox typed in the UI wins over the address resolved for the service
                    // account, but only when it is non-empty and differs ignoring case.
                    if (!m_configRpcHttpHelper.PrimarySMTPAddress.Equals(primarySMTPAddressParamFromUI, StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(primarySMTPAddressParamFromUI))
                    {
                        s_logger.Warn(@"Mailbox provided by the user will be used, instead of the primary email address (Mailbox) queried based on the application user. Mailbox in UI: " + primarySMTPAddressParamFromUI + ", Primary email address (Mailbox) of current application user: " + m_configRpcHttpHelper.PrimarySMTPAddress);

                        // Mailbox provided by the user will be used, instead of the primary SMTP address queried based on the current
                        // application user.
                        m_configRpcHttpHelper.PrimarySMTPAddress = primarySMTPAddressParamFromUI;
                    }

                    errorMessage = string.Empty;
                    MAPIProfileROHConfigurationData configDataFromResults = m_configRpcHttpHelper.GetMAPICDORpcHTTPConfiguration(ref errorMessage);
                    if (configDataFromResults == null)
                    {
                        throw new ApplicationException(errorMessage);
                    }

                    // update the UI again with the configuration retrieved from Autodiscover service from Exchange
                    m_textBoxROHExchangeServer.Text = configDataFromResults.ExchangeServerName;
                    m_textBoxROHHttpProxyServer.Text = configDataFromResults.ExchangeRpcHttpProxyServerName;
                    m_textBoxROHMailbox.Text = configDataFromResults.MailboxName;
                    // The profile may use SSL only when Exchange reports SSL as enabled. A null or
                    // false report forces "Disable" and locks the choice.
                    if (configDataFromResults.ExchangeSSLEnabled == null)
                    {
                        m_comboBoxROHEnableSSL.SelectedIndex = 0;
                        m_comboBoxROHEnableSSL.Enabled = false;
                        configDataFromResults.ProfileSSLEnabled = false;
                    }
                    else
                    {
                        if (Convert.ToBoolean(configDataFromResults.ExchangeSSLEnabled))
                        {
                            // Exchange system has SSL enabled, we need to check with the user to see if they want to enable it in the profile
                            configDataFromResults.ProfileSSLEnabled = m_comboBoxROHEnableSSL.SelectedIndex == 0 ? false : true;
                            m_comboBoxROHEnableSSL.Enabled = true;
                        }
                        else
                        {
                            m_comboBoxROHEnableSSL.SelectedIndex = 0;
                            m_comboBoxROHEnableSSL.Enabled = false;
                            configDataFromResults.ProfileSSLEnabled = false;
                        }
                    }

                    configData = configDataFromResults;
                    // The autodiscover result carries no profile name, so the registry or default
                    // name is applied here.
                    configData.ProfileName = profileName;
                }
                else
                {
                    configData = new MAPIProfileROHConfigurationData();
                    configData.ProfileName = profileName;
                    configData.ExchangeServerName = m_textBoxROHExchangeServer.Text.Trim();
                    configData.MailboxName = primarySMTPAddressParamFromUI;
                    configData.ExchangeRpcHttpProxyServerName = m_textBoxROHHttpProxyServer.Text.Trim();
                    configData.ProfileSSLEnabled = m_comboBoxROHEnableSSL.SelectedIndex == 0 ? false : true;

                    // get authentication scheme value from registry and autodiscover config data
                    // we want to use the values in registry only instead of the value from Autodiscover which is likely to be wrong
                    if (ROHConfigDataInRegistry != null && !string.IsNullOrEmpty(ROHConfigDataInRegistry.RpcHttpAuthenticationScheme))
                    {
                        // this is most certainly the most accurate one, because during last session user must have failed to logon with other schemes and
                        // set the Rpc authentication scheme on their own in the registry
                        configData.RpcHttpAuthenticationScheme = ROHConfigDataInRegistry.RpcHttpAuthenticationScheme;
                    }
                    else if (ROHConfigDataFromInitialAutoDiscover != null && !string.IsNullOrEmpty(ROHConfigDataFromInitialAutoDiscover.RpcHttpAuthenticationScheme))
                    {
                        // default to the one queried initialised
                        configData.RpcHttpAuthenticationScheme = ROHConfigDataFromInitialAutoDiscover.RpcHttpAuthenticationScheme;
                    }
                    else
                    {
                        // this is impossible
                        throw new ApplicationException("Unable to find RpcHttpAuthenticationScheme from everywhere");
                    }

                    // MAPI needs the scheme as a numeric value, so the textual scheme is converted
                    // to that form here.
                    configData.RpcHttpAuthenticationSchemeMAPIVersion = MAPIProfileROHConfigurationData.ConvertRpcOverHttpAuthenticationSchemeToUInt(configData.RpcHttpAuthenticationScheme);

                    if (ROHConfigDataInRegistry != null && ROHConfigDataInRegistry.ExchangeSSLEnabled != null)
                    {
                        // override value of ExchangeSSLEnabled with value from registry
                        configData.ExchangeSSLEnabled = ROHConfigDataInRegistry.ExchangeSSLEnabled;
                    }
                    else if (ROHConfigDataFromInitialAutoDiscover != null && ROHConfigDataFromInitialAutoDiscover.ExchangeSSLEnabled != null)
                    {
                        configData.ExchangeSSLEnabled = ROHConfigDataFromInitialAutoDiscover.ExchangeSSLEnabled;
                    }
                }

                configData.DisableProfile = m_checkBoxDisableROH.Checked;
                return configData;
            }
            catch (Exception ex)
            {
                // Errors are shown here and reported to callers as null. Every caller must treat
                // null as "abort the save".
                MessageBox.Show(base.ParentForm, "Unable to retrieve Rpc over Http/s configuration information. Error: " + ex.Message, "MAPI Profile", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Check if config data has changed
        /// </summary>
        /// <returns></returns>
        private bool HasROHConfigDataChanged()
        {
            ROHConfigDataInRegistry = MapiProfileRegistryData.LoadROHConfigurationFromRegistry();
            if (ROHConfigDataInRegistry != null)
            {
                string exchangeServerName = m_textBoxROHExchangeServer.Text.Trim();
                // compare
                if (!string.IsNullOrEmpty(ROHConfigDataInRegistry.ExchangeServerName) && !string.IsNullOrEmpty(exchangeServerName))
                {
                    if (!ROHConfigDataInRegistry.ExchangeServerName.Equals(exchangeServerName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                string mailbox = m_textBoxROHMailbox.Text.Trim();
                // compare
                if (!string.IsNullOrEmpty(ROHConfigDataInRegistry.MailboxName) && !string.IsNullOrEmpty(mailbox))
                {
                    if (!ROHConfigDataInRegistry.MailboxName.Equals(mailbox, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                string exchangeRpcHttpProxyServerName = m_textBoxROHHttpProxyServer.Text.Trim();
                // compare
                if (!string.IsNullOrEmpty(ROHConfigDataInRegistry.ExchangeRpcHttpProxyServerName) && !string.IsNullOrEmpty(exchangeRpcHttpProxyServerName))
                {
                    if (!ROHConfigDataInRegistry.ExchangeRpcHttpProxyServerName.Equals(exchangeRpcHttpProxyServerName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                // Unlike the text fields, the SSL choice is always compared, even when the other
                // side is empty.
                bool profileSSLEnabled = m_comboBoxROHEnableSSL.SelectedIndex == 0 ? false : true;
                // compare
                if (ROHConfigDataInRegistry.ProfileSSLEnabled != profileSSLEnabled)
                {
                    return true;
                }
            }
            else
            {
                // ROHConfigDataInRegistry is null
                return true;
            }

            return false;
        }

        /// <summary>
        /// Create a new Rpc Over Http/s profile
        /// </summary>
        /// <param name="configData"></param>
        /// <returns></returns>
        private bool CreateROHProfile(MAPIProfileROHConfigurationData configData)
        {
            bool bret = RohProfile.CreateRohProfile(configData, s_logger, m_conn, new NotifyUserDelegate(this.ShowMessageBox));
            // The parent form is repainted after a successful create, because the modal dialogs
            // and the blocking calls leave it stale.
            if (bret)
                this.ParentForm.Update();
            return bret;
        }

        /// <summary>
        /// Update/overwrite the existing Rpc Over Http/s profile
        /// </summary>
        /// <param name="configData"></param>
        private bool EditROHProfile(MAPIProfileROHConfigurationData configData)
        {
            return RohProfile.EditRohProfile(configData, s_logger, m_conn, new NotifyUserDelegate(this.ShowMessageBox));
        }

        /// <summary>
        /// Check all required parameters for creating the Rpc Over Http/s profile
        /// </summary>
        /// <returns></returns>
        private bool CheckROHParameters()
        {
            if (string.IsNullOrEmpty(m_textBoxROHMailbox.Text.Trim()))
            {
                MessageBox.Show(base.ParentForm, string.Format("Please specify Mailbox to create MAPI profile - Rpc Over Http/s"), "MAPI Profile - ROH", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if we need to perform Autodiscover against Exchange and retrieve configuration again for the Rpc Connection to mailbox server based on the Mailbox and Rpc Http Proxy Server Name in the UI
        /// </summary>
        /// <returns></returns>
        private bool CheckIfWeNeedToPerformAutoDiscover()
        {
            // Note: we are making an assumption here
            //       if someone wants to configure the profile from exchange 2010 to 2013, then they would have changed the setting in UI, otherwise
            //       we don't need to do anything
            if (ROHConfigDataInRegistry == null && ROHConfigDataFromInitialAutoDiscover == null)
            {
                s_logger.Info("ROH config data is not available. We need to perform AutoDiscover");
                return true;
            }
            else
            {
                // check registry first
                if (ROHConfigDataInRegistry != null && !string.IsNullOrEmpty(ROHConfigDataInRegistry.MailboxName) && !string.IsNullOrEmpty(ROHConfigDataInRegistry.ExchangeRpcHttpProxyServerName))
                {
                    // Only the mailbox and proxy fields trigger a new autodiscover. A changed SSL
                    // choice alone reuses the current values.
                    if (!ROHConfigDataInRegistry.MailboxName.Equals(m_textBoxROHMailbox.Text.Trim(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        s_logger.Info("Check against the registry, Mailboxname has changed. We need to perform AutoDiscover");
                        return true;
                    }

                    if (!ROHConfigDataInRegistry.ExchangeRpcHttpProxyServerName.Equals(m_textBoxROHHttpProxyServer.Text.Trim(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        s_logger.Info("Check against the registry, Http Proxy Server Name has changed. We need to perform AutoDiscover");
                        return true;
                    }
                }
                else if (ROHConfigDataFromInitialAutoDiscover != null && !string.IsNullOrEmpty(ROHConfigDataFromInitialAutoDiscover.MailboxName) && !string.IsNullOrEmpty(ROHConfigDataFromInitialAutoDiscover.ExchangeRpcHttpProxyServerName))
                {
                    if (!ROHConfigDataFromInitialAutoDiscover.MailboxName.Equals(m_textBoxROHMailbox.Text.Trim(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        s_logger.Info("Check against the value in the configuration in Autodiscover result, Mailboxname has changed. We need to perform AutoDiscover");
                        return true;
                    }

                    if (!ROHConfigDataFromInitialAutoDiscover.ExchangeRpcHttpProxyServerName.Equals(m_textBoxROHHttpProxyServer.Text.Trim(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        s_logger.Info("Check against the value in the configuration in Autodiscover result, Http Proxy Server Name has changed. We need to perform AutoDiscover");
                        return true;
                    }
                }
                else
                {
                    // we would like to perform Autodiscover again if we can't find enough information
                    s_logger.Warn("We should not be here, force to perform Autodiscover");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Enable or Disable controls on Rpc Over HTTP/s tab
        /// </summary>
        /// <param name="enable"></param>
        private void EnableROHUIControls(bool enable)
        {
            m_saveAndValidateROHButton.Enabled = enable;
            m_labelROHExchangeServer.Enabled = enable;
            m_labelROHMailbox.Enabled = enable;
            m_labelROHHttpProxyServer.Enabled = enable;
            m_labelROHSSLEnabled.Enabled = enable;
            m_textBoxROHExchangeServer.Enabled = enable;
            m_textBoxROHMailbox.Enabled = enable;
            m_textBoxROHHttpProxyServer.Enabled = enable;
            m_comboBoxROHEnableSSL.Enabled = enable;
            // The SSL choice resets to "Disable" (index 0) before any stored or discovered value
            // is applied. A disabled profile therefore never shows SSL on.
            m_comboBoxROHEnableSSL.SelectedIndex = 0;

            // populate the existing settings
            if (enable)
            {
                if (ROHConfigDataInRegistry != null && !string.IsNullOrEmpty(ROHConfigDataInRegistry.ExchangeServerName) && !string.IsNullOrEmpty(ROHConfigDataInRegistry.MailboxName) && !string.IsNullOrEmpty(ROHConfigDataInRegistry.ExchangeRpcHttpProxyServerName))
                {
                    // if there are existing cache to show to the user, they don't need to perform autodiscover against Exchange again
                    m_textBoxROHExchangeServer.Text = ROHConfigDataInRegistry.ExchangeServerName;
                    m_textBoxROHMailbox.Text = ROHConfigDataInRegistry.MailboxName;
                    m_textBoxROHHttpProxyServer.Text = ROHConfigDataInRegistry.ExchangeRpcHttpProxyServerName;
                    // The stored profile SSL choice applies only while Exchange itself reports
                    // SSL. Otherwise the code below forces it back to "Disable" and locks the
                    // combo.
                    m_comboBoxROHEnableSSL.SelectedIndex = ROHConfigDataInRegistry.ProfileSSLEnabled ? 1 : 0;

                    if (ROHConfigDataInRegistry.ExchangeSSLEnabled == null)
                    {
                        m_comboBoxROHEnableSSL.SelectedIndex = 0;
                        m_comboBoxROHEnableSSL.Enabled = false;
                    }
                    else
                    {
                        // update only if Exchange system uses SSL
                        if (Convert.ToBoolean(ROHConfigDataInRegistry.ExchangeSSLEnabled))
                            m_comboBoxROHEnableSSL.Enabled = true;
                        else
                        {
                            m_comboBoxROHEnableSSL.SelectedIndex = 0;
                            m_comboBoxROHEnableSSL.Enabled = false;
                        }
                    }
                }
                else
                {
                    // we don't find the cache any where, so perform autodiscover
                    if (ROHConfigDataFromInitialAutoDiscover == null)
                    {
                        string errorMessage = string.Empty;

                        // Check to see if User Rpc HTTP is provided by developers
                        if (!m_configRpcHttpHelper.ResolveCurrentApplicationUser())
                        {
                            if (m_configRpcHttpHelper.Credential == null)
                            {
                                errorMessage = @"The user NetworkCredential object is null, this object is required in order to perform AutoDiscover against Exchange. NetworkCredential object is a .NET object of the current application user.";
                                s_logger.Error(errorMessage);
                                throw new ApplicationException(errorMessage);
                            }

                            // Update user to see if we can get the primary email address for the current application user
                            if (!string.IsNullOrEmpty(m_configRpcHttpHelper.PrimarySMTPAddress))
                                m_textBoxROHMailbox.Text = m_configRpcHttpHelper.PrimarySMTPAddress;
                            else
                            {
                                s_logger.Warn("Unable to resolve the current application user's primary email address. User must provide the primary email address themselves");
                                // Do nothing
                                return;
                            }
                        }

                        errorMessage = string.Empty;
                        MAPIProfileROHConfigurationData configDataFromResults = m_configRpcHttpHelper.GetMAPICDORpcHTTPConfiguration(ref errorMessage);
                        if (configDataFromResults != null)
                        {
                            // update the UI again with the configuration retrieved from Autodiscover service from Exchange
                            m_textBoxROHExchangeServer.Text = configDataFromResults.ExchangeServerName;
                            m_textBoxROHMailbox.Text = configDataFromResults.MailboxName;
                            m_textBoxROHHttpProxyServer.Text = configDataFromResults.ExchangeRpcHttpProxyServerName;
                            if (configDataFromResults.ExchangeSSLEnabled == null)
                            {
                                m_comboBoxROHEnableSSL.SelectedIndex = 0;
                                m_comboBoxROHEnableSSL.Enabled = false;
                                configDataFromResults.ProfileSSLEnabled = false;
                            }
                            else
                            {
                                if (Convert.ToBoolean(configDataFromResults.ExchangeSSLEnabled))
                                {
                                    // Exchange system has SSL enabled, we need to check with the user to see if they want to enable it in the profile
                                    configDataFromResults.ProfileSSLEnabled = m_comboBoxROHEnableSSL.SelectedIndex == 0 ? false : true;
                                    m_comboBoxROHEnableSSL.Enabled = true;
                                }
                                else
                                {
                                    m_comboBoxROHEnableSSL.SelectedIndex = 0;
                                    m_comboBoxROHEnableSSL.Enabled = false;
                                    configDataFromResults.ProfileSSLEnabled = false;
                                }
                            }

                            // save this to the local cache object
                            ROHConfigDataFromInitialAutoDiscover = configDataFromResults;
                        }
                        else
                        {
                            // A failed initial autodiscover is only logged. The fields stay empty
                            // and the next save attempt will run autodiscover, because no
                            // reference data exists.
                            s_logger.Error(errorMessage);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnClick for disable Rpc Over Http/s profile CheckBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxDisableROH_Click(object sender, EventArgs e)
        {
            CheckBox m_checkBoxDisableROH = sender as CheckBox;
            // check if user wants to dis able the current Rpc over Http profile
            bool checkedValue = m_checkBoxDisableROH.Checked;
            if (checkedValue)
            {
                // send a warning message box to the user and ask the user to confirm that user in fact wants to
                // disable the Rpc Over HTTP profile (Exchange2013). And if user clicks yes then disables Rpc Over Http profile.
                if (MessageBox.Show(base.ParentForm, "Disabling Rpc over Http/s profile is going to prevent the application to connect to Exchange 2013 mailboxes.\nAre you sure want to disable the profile?", "MAPI Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    m_checkBoxDisableROH.Checked = false;
                    return;
                }
            }

            ConfigureMAPI_ROH = !checkedValue;
            MapiProfileRegistryData.DisableROHProfile(checkedValue);
            if (ROHConfigDataInRegistry != null)
                ROHConfigDataInRegistry.DisableProfile = checkedValue;
            EnableROHUIControls(!checkedValue);
            if (checkedValue)
                m_checkBoxDisableROT.Enabled = false;
            else
                m_checkBoxDisableROT.Enabled = true;
        }

        #endregion

        #region Enable/Disable Controls

        /// <summary>
        /// Enable or Disable all UI controls on the Configuration Editor
        /// </summary>
        private void EnableDisableUIControls()
        {
            // Both checkboxes are shown only when both Exchange generations are present. With just
            // one generation there is only one profile to use, so it must not be disabled from
            // here.
            if (this.PreExchange2013Found && this.Exchange2013Found)
            {
                // we have both checkboxes to disable rpc over tcp and rpc over http/s profiles
                m_checkBoxDisableROH.Show();
                m_checkBoxDisableROT.Show();

                if (ROHConfigDataInRegistry != null)
                {
                    m_checkBoxDisableROH.Checked = ROHConfigDataInRegistry.DisableProfile;
                    // The two profiles lock each other. While one is disabled, the other's
                    // checkbox is greyed out, so at most one profile can be disabled at a time.
                    m_checkBoxDisableROT.Enabled = !ROHConfigDataInRegistry.DisableProfile;
                }

                if (ROTConfigDataInRegistry != null)
                {
                    m_checkBoxDisableROT.Checked = ROTConfigDataInRegistry.DisableProfile;
                    m_checkBoxDisableROH.Enabled = !ROTConfigDataInRegistry.DisableProfile;
                }
            }
            else
            {
                // only allowed to edit profile for either Rpc Over Tcp profile or Rpc Over Http/s profile
                // hide all checkboxes
                m_checkBoxDisableROH.Hide();
                m_checkBoxDisableROT.Hide();
            }

            // This must run after CheckMAPIProfilesToConfigure. The ConfigureMAPI_* flags and the
            // registry data it loads decide which group is enabled and what gets pre-filled.
            EnableROTUIControls(ConfigureMAPI_ROT);
            EnableROHUIControls(ConfigureMAPI_ROH);
        }
        #endregion

        #region Relevant Functions for Profile Configuration UI

        /// <summary>
        /// Get the Default Configuration for Editing Profile
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public override ProviderConfig GetDefaultConfiguration(ProviderConfig config)
        {
            // A config handed in is returned unchanged. A default one is created only when none is
            // given.
            if (config != null)
                return config;
            return new MapiProviderConfig();
        }

        /// <summary>
        /// Set Configuration in the UI for Editing Profile
        /// </summary>
        /// <param name="providerConfig"></param>
        protected override void OnSetConfig(ProviderConfig providerConfig) 
        { 
        }

        /// <summary>
        /// Get configuration from the UI (Return null if the Editor UI isn't in the correct state to save the config).
        /// </summary>
        /// <returns></returns>
        protected override ProviderConfig OnGetConfig(ProviderConfig providerConfig)
        {
            // The cast throws if the host passes a config of another ProviderConfig type.
            MapiProviderConfig         config = (MapiProviderConfig)providerConfig;

            if (config == null)
                config = new MapiProviderConfig();

            // Check mailbox has been specified
            if (this.ConfigureMAPI_ROT)
            {
                if (!CheckROTParameters())
                    return null;

                // The saved config always names the default profile, whatever name the registry
                // holds.
                config.Profile = MAPI_PROFILE_NAME_ROT;
                if (!m_conn.ProfileExists(config.Profile))
                {
                    // profile does not exist, create it
                    MAPIProfileROTConfigurationData newConfigData = GetROTProfileData();
                    // The name from GetROTProfileData may come from the registry, so it is
                    // overridden here. The created profile must match config.Profile.
                    newConfigData.ProfileName = MAPI_PROFILE_NAME_ROT;

                    if (!CreateROTProfile(newConfigData))
                        return null;
                }
                else if (HasROTConfigDataChanged())
                {
                    DialogResult dialogResult = MessageBox.Show(base.ParentForm, "MAPI Profile - Rpc over Tcp already existed. A configuration change is found in the UI that differs to the configuration of the existing profile.\nPlease click Yes if you would like to overwrite existing profile and use the new configuration, otherwise, click No.", "MAPI Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                    if (dialogResult == DialogResult.Yes)
                    {
                        MAPIProfileROTConfigurationData configData = GetROTProfileData();
                        configData.ProfileName = MAPI_PROFILE_NAME_ROT;
                        if (!EditROTProfile(configData))
                            return null;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            if (this.ConfigureMAPI_ROH)
            {
                if (!CheckROHParameters())
                    return null;

                config.ROHProfile = MAPI_PROFILE_NAME_ROH;
                if (!m_conn.ProfileExists(config.ROHProfile))
                {
                    // profile does not exist, create it
                    MAPIProfileROHConfigurationData newConfigData = GetROHProfileData();
                    if (newConfigData == null)
                        return null;
                    // The same override as for Rpc over Tcp: the created profile must match
                    // config.ROHProfile.
                    newConfigData.ProfileName = MAPI_PROFILE_NAME_ROH;

                    if (!CreateROHProfile(newConfigData))
                        return null;
                }
                else if (HasROHConfigDataChanged())
                {
                        DialogResult dialogResult = MessageBox.Show(base.ParentForm, "MAPI Profile - Rpc over Http/s already existed. A configuration change is found in the UI that differs to the configuration of the existing profile.\nPlease click Yes if you would like to overwrite existing profile and use the new configuration, otherwise, click No.", "MAPI Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                        if (dialogResult == DialogResult.Yes)
                        {
                            MAPIProfileROHConfigurationData configData = GetROHProfileData();
                            if (configData == null)
                                return null;
                            configData.ProfileName = MAPI_PROFILE_NAME_ROH;

                            if (!EditROHProfile(configData))
                                return null;
                        }
                        else
                        {
                            return null;
                        }
                }
            }
     
            return config;
        }        

        #endregion

        #region Private Functions

        /// <summary>
        /// Determine what version of Exchange environment. Three possible values could be obtained from both, one of them or none of them.
        /// 1. Pre-Exchange 2013 (Pre-Exchange 2013)
        /// 2. Exchange 2013 (Exchange 2013)
        /// 3. Also it can be None
        /// </summary>
        private void CheckExchangeEnvironment()
        {
            ExchangeEnvironmentData exchangeEnvData = ExchangeEnvironmentData.LoadExchangeEnvironmentData();

            if (exchangeEnvData == null)
            {
                // This branch runs when no environment data can be loaded, and the admin is asked
                // to answer for both Exchange generations.
                s_logger.Warn("ExchangeEnvironmentData is null, going to prompt a user");

                if (MessageBox.Show(this.ParentForm, "Unable query AD to detect whether Pre-Exchange 2013 (Exchange 2003, 2007 or 2010) exist.\nPlease click Yes if Pre-Exchange 2013 is installed and you would like to configure MAPI Profile - Rpc over Tcp, otherwise, click No.", "MAPI Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    this.PreExchange2013Found = true;
                else
                    this.PreExchange2013Found = false;

                if (MessageBox.Show(this.ParentForm, "Unable query AD to detect whether Exchange 2013 exist.\nPlease click Yes if Exchange 2013 is installed and you would like to configure MAPI Profile - Rpc over Http/s, otherwise, click No.", "MAPI Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    this.Exchange2013Found = true;
                else
                    this.Exchange2013Found = false;

                // saved the user's answer the first time we prompt them
                ExchangeEnvironmentData tmpExchangeEnvData = new ExchangeEnvironmentData
                {
                    PreExchange2013Found = this.PreExchange2013Found,
                    Exchange2013Found = this.Exchange2013Found,
                };

                // The admin's answers are persisted so these two prompts appear only while the
                // environment data cannot be loaded. Later sessions read the saved flags instead.
                ExchangeEnvironmentData.SaveExchangeEnvironmentData(tmpExchangeEnvData);
            }
            else
            {
                this.PreExchange2013Found = exchangeEnvData.PreExchange2013Found;
                this.Exchange2013Found = exchangeEnvData.Exchange2013Found;
            }
        }

        /// <summary>
        /// Check what Exchange version is installed. Two main questions need to be answered
        /// 1. if Pre-Exchange 2013, then configure Rpc Over Tcp profile
        /// 2. if Exchange 2013, then configure Rpc Over Http/s profile
        /// 3. If both (Pre-Exchange 2013 and Exchange 2013) are not installed, then that is a problem.
        /// 
        /// Problem:
        /// we don't automatically configure MAPI Profile for ROH and ROT at the same time.
        /// The reason for this is that end users are better to let the program know whether they want to logon to Pre-Exchange 2013 Exchange Server or Exchange 2013 Exchange Server.
        /// Implementation:
        /// The application will prompt a user to confirm Pre-Exchange 2013 is installed, and Exchange 2013 is installed.
        /// The application will save the answer into the registry to remember the answer the user provided from the last session, then by default the next session will
        /// configure both since it can detect either is installed. 
        /// Solution:
        /// So if we would like to configure a correct MAPI Profile, we will need the user to confirm once for Pre-Exchange 2013 installed and Exchange 2013 installed.
        /// </summary>
        private void CheckMAPIProfilesToConfigure()
        {
            if (this.PreExchange2013Found)
                this.ConfigureMAPI_ROT = true;
            else
                this.ConfigureMAPI_ROT = false;

            if (this.Exchange2013Found)
                this.ConfigureMAPI_ROH = true;
            else
                this.ConfigureMAPI_ROH = false;

            // With neither flag set, both groups start disabled. This is logged but not blocked.
            if (!this.ConfigureMAPI_ROH && !this.ConfigureMAPI_ROT)
            {
                s_logger.Error("Both MAPI profiles flags are NOT set to true");
            }

            // The registry is read only for profiles still marked to configure. For other profiles
            // the *InRegistry properties stay null until a later load.
            RetrieveProfileDataInRegistry();
        }

        /// <summary>
        /// Retrieve Profile information from registry
        /// 
        /// Note: Install DOES NOT provide us any information in the past whether or not those profile should be disabled.
        /// Therefore, we need to remember those information from the last sessions in the registry
        /// </summary>
        private void RetrieveProfileDataInRegistry()
        {
            if (this.ConfigureMAPI_ROT)
            {
                ROTConfigDataInRegistry = MapiProfileRegistryData.LoadROTConfigurationFromRegistry();
                // A profile the admin disabled in an earlier session stays unconfigured. Its
                // controls start disabled and OnGetConfig skips it.
                if (ROTConfigDataInRegistry != null && ROTConfigDataInRegistry.DisableProfile)
                {
                    // user intends to disable MAPI Profile for Rpc Over Tcp, do not assume the 
                    // user want us to update the profile again.
                    // it doesn't seem we need to do anything, this disable flag is saved in the registry
                    // and will be checked against once we decide to configure the profile or not
                    this.ConfigureMAPI_ROT = false;
                }
            }

            if (this.ConfigureMAPI_ROH)
            {
                ROHConfigDataInRegistry = MapiProfileRegistryData.LoadROHConfigurationFromRegistry();
                if (ROHConfigDataInRegistry != null && ROHConfigDataInRegistry.DisableProfile)
                {
                    // user intends to disable MAPI Profile for Rpc Over Http/s, do not assume the 
                    // user want us to update the profile again.
                    // it doesn't seem we need to do anything, this disable flag is saved in the registry
                    // and will be checked against once we decide to configure the profile or not
                    this.ConfigureMAPI_ROH = false;
                }
            }
        }

        #endregion

        #region Clean Up Functions

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}

                // The COM connection is released here, on explicit disposal only. The constructor
                // creates exactly one connection per editor.
                Marshal.ReleaseComObject(m_conn);
                m_conn = null;
			}
			base.Dispose( disposing );
		}

        #endregion


        #region Others

        /// <summary>
        /// Helper function to show message box
        /// </summary>
        /// <param name="message"></param>
        private void ShowMessageBox(string message, string title, MessageBoxIcon icon)
        {
            // Profile helpers report problems through this delegate, so their messages are modal
            // over the parent form.
            MessageBox.Show(this.ParentForm, message, title, MessageBoxButtons.OK, icon);
        }
        #endregion
    }
}

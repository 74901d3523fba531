/*
 * A wizard page where the user picks an email platform, edits that platform's directory and
 * mailbox provider settings, and then saves both and records their provider IDs in Context. The
 * constructor fills the platform combo box from the provider manager's system types and sizes two
 * editor arrays to match, so combo index i maps to slot i in each array. PageActivated preselects
 * the platform of the first configured directory provider, or index 0. The selection handler
 * creates each platform's editors on first use and swaps which one is current. Directory editors
 * sit in this page's group box, while mailbox editors sit inside a shared ProfileConfigForm
 * dialog.
 */
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.Components.Synchronization.Mailbox.Exchange;
using TELLERA.Recovery.UI.Util;
using TELLERA.Components.Utils;

namespace TELLERA.Recovery.UI
{
    /// <summary>
    /// Summary description for DirectoryConfigForm.
    /// </summary>
    public class DirectoryConfigForm : WizardPanelForm
    {
        #region Members

        private IContainer components;
        private LinkLabel backButton;
        private LinkLabel ContinueButton;
        private GroupBox groupBox_Directory;

        public ExchangeEnvironmentData EnvironmentData { get; set; }

        private Label platformLabel;
        private ComboBox platformComboBox;
        private GroupBox groupBox_Mailbox;

        /// <summary>
        /// Indexed like platformComboBox; a null slot means not yet created or no provider/editor
        /// found, and such a slot is retried each time that platform is selected.
        /// </summary>
        private ProviderConfigEditor[] m_directoryProviderEditors;
        private ProviderConfigEditor[] m_mailboxProviderEditors;

        /// <summary>
        /// Null until a platform is selected, or when the selected platform has no directory
        /// editor.
        /// </summary>
        private ProviderConfigEditor m_currentDirectoryEditor = null;
        private CheckBox cbBriefAnalysis;
        private Label lBriefAnalysisDescription;

        /// <summary>
        /// A single dialog instance, reused for every platform; it hosts all mailbox editors in its
        /// MailboxGroupBox and is disposed in Dispose.
        /// </summary>
        private ProfileConfigForm m_profileConfigForm = new ProfileConfigForm();

        private System.Windows.Forms.Button m_buttonConfigure;

        private ProviderConfigEditor m_currentMailboxEditor = null;
        private Label m_labelMessage;

        #endregion Members

        public DirectoryConfigForm()
        {
            InitializeComponent();
            Brander brander = Brander.getInstance();
            this.label_Description.Text = brander.getBrandedText("BrandingText", "RecoveryWizard.UI.DirectoryConfigForm.label_Description", this.label_Description.Text);
            IProviderManager providerManager = Context.Components.synchronizationComponent.ProviderManager;
            StringCollection systemTypes = providerManager.EnumSystemTypes("email");

            foreach (string system in systemTypes)
            {
                platformComboBox.Items.Add(system);
            }
            // Both arrays have one slot per system type, matching the order in which the types
            // were added to the combo box.
            m_directoryProviderEditors = new ProviderConfigEditor[systemTypes.Count];
            m_mailboxProviderEditors = new ProviderConfigEditor[systemTypes.Count];

            // Loaded once per page instance; ShowWarningMessage hides the label when this is null.
            EnvironmentData = ExchangeEnvironmentData.LoadExchangeEnvironmentData();

        }

        public override void PageActivated()
        {
            IProviderManager providerManager = Context.Components.synchronizationComponent.ProviderManager;

            // Brief analysis is offered only when the archive directory cache is not stale or this
            // is a secondary sync manager.
            if (!Context.ArchiveDirectory.IsCacheStale() || Context.ArchiveDirectory.IsSecondarySyncManager())
            {
                this.cbBriefAnalysis.Enabled = true;
                this.lBriefAnalysisDescription.Enabled = true;
            }
            else
            {
                this.cbBriefAnalysis.Enabled = false;
                this.lBriefAnalysisDescription.Enabled = false;
            }

            // If there's an existing directory provider then choose that type in the combo box.
            foreach (ProviderDesc provider in providerManager.EnumConfiguredProviders())
            {
                if (provider.SyncType == SyncType.Directory)
                {
                    this.platformComboBox.SelectedItem = provider.SystemType;
                    return;
                }
            }
            // Expects at least one system type; with an empty combo box, index 0 is out of range.
            this.platformComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
            // The profile dialog is disposed whatever the disposing flag is, after the base class
            // cleanup.
            if (m_profileConfigForm != null)
            {
                m_profileConfigForm.Dispose();
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DirectoryConfigForm));
            this.backButton = new System.Windows.Forms.LinkLabel();
            this.ContinueButton = new System.Windows.Forms.LinkLabel();
            this.groupBox_Directory = new System.Windows.Forms.GroupBox();
            this.platformLabel = new System.Windows.Forms.Label();
            this.platformComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox_Mailbox = new System.Windows.Forms.GroupBox();
            this.m_labelMessage = new System.Windows.Forms.Label();
            this.m_buttonConfigure = new System.Windows.Forms.Button();
            this.cbBriefAnalysis = new System.Windows.Forms.CheckBox();
            this.lBriefAnalysisDescription = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.groupBox_Mailbox.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lBriefAnalysisDescription);
            this.panel1.Controls.Add(this.cbBriefAnalysis);
            this.panel1.Controls.Add(this.backButton);
            this.panel1.Controls.Add(this.ContinueButton);
            this.panel1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Controls.SetChildIndex(this.ContinueButton, 0);
            this.panel1.Controls.SetChildIndex(this.backButton, 0);
            this.panel1.Controls.SetChildIndex(this.cbBriefAnalysis, 0);
            this.panel1.Controls.SetChildIndex(this.lBriefAnalysisDescription, 0);
            this.panel1.Controls.SetChildIndex(this.label_Description, 0);
            // 
            // label_Description
            // 
            this.label_Description.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Description.Size = new System.Drawing.Size(672, 56);
            this.label_Description.Text = resources.GetString("label_Description.Text");
            // 
            // backButton
            // 
            this.backButton.BackColor = System.Drawing.Color.Transparent;
            this.backButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.backButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.backButton.Location = new System.Drawing.Point(552, 392);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(40, 23);
            this.backButton.TabIndex = 23;
            this.backButton.TabStop = true;
            this.backButton.Text = "Back";
            this.backButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.backButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.backButton_LinkClicked);
            // 
            // ContinueButton
            // 
            this.ContinueButton.BackColor = System.Drawing.Color.Transparent;
            this.ContinueButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ContinueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ContinueButton.Location = new System.Drawing.Point(600, 392);
            this.ContinueButton.Name = "ContinueButton";
            this.ContinueButton.Size = new System.Drawing.Size(72, 23);
            this.ContinueButton.TabIndex = 18;
            this.ContinueButton.TabStop = true;
            this.ContinueButton.Text = "Continue";
            this.ContinueButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ContinueButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ContinueButton_LinkClicked);
            // 
            // groupBox_Directory
            // 
            this.groupBox_Directory.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox_Directory.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox_Directory.BackgroundImage")));
            this.groupBox_Directory.Location = new System.Drawing.Point(40, 152);
            this.groupBox_Directory.Name = "groupBox_Directory";
            this.groupBox_Directory.Size = new System.Drawing.Size(336, 176);
            this.groupBox_Directory.TabIndex = 213;
            this.groupBox_Directory.TabStop = false;
            this.groupBox_Directory.Text = "Directory Settings";
            // 
            // platformLabel
            // 
            this.platformLabel.BackColor = System.Drawing.Color.Transparent;
            this.platformLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.platformLabel.Location = new System.Drawing.Point(40, 108);
            this.platformLabel.Name = "platformLabel";
            this.platformLabel.Size = new System.Drawing.Size(56, 21);
            this.platformLabel.TabIndex = 210;
            this.platformLabel.Text = "Platform:";
            this.platformLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // platformComboBox
            // 
            this.platformComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.platformComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.platformComboBox.Location = new System.Drawing.Point(96, 108);
            this.platformComboBox.Name = "platformComboBox";
            this.platformComboBox.Size = new System.Drawing.Size(176, 25);
            this.platformComboBox.TabIndex = 211;
            this.platformComboBox.SelectedIndexChanged += new System.EventHandler(this.platformComboBox_SelectedIndexChanged);
            // 
            // groupBox_Mailbox
            // 
            this.groupBox_Mailbox.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox_Mailbox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox_Mailbox.BackgroundImage")));
            this.groupBox_Mailbox.Controls.Add(this.m_labelMessage);
            this.groupBox_Mailbox.Controls.Add(this.m_buttonConfigure);
            this.groupBox_Mailbox.Location = new System.Drawing.Point(392, 152);
            this.groupBox_Mailbox.Name = "groupBox_Mailbox";
            this.groupBox_Mailbox.Size = new System.Drawing.Size(320, 176);
            this.groupBox_Mailbox.TabIndex = 212;
            this.groupBox_Mailbox.TabStop = false;
            this.groupBox_Mailbox.Text = "Mailbox Access Settings";
            // 
            // m_labelMessage
            // 
            this.m_labelMessage.BackColor = System.Drawing.Color.Transparent;
            this.m_labelMessage.ForeColor = System.Drawing.Color.Red;
            this.m_labelMessage.Location = new System.Drawing.Point(30, 110);
            this.m_labelMessage.Name = "m_labelMessage";
            this.m_labelMessage.Size = new System.Drawing.Size(290, 54);
            this.m_labelMessage.TabIndex = 1;
            this.m_labelMessage.Text = "";
            // 
            // m_buttonConfigure
            // 
            this.m_buttonConfigure.Location = new System.Drawing.Point(76, 58);
            this.m_buttonConfigure.Name = "m_buttonConfigure";
            this.m_buttonConfigure.Size = new System.Drawing.Size(164, 23);
            this.m_buttonConfigure.TabIndex = 0;
            this.m_buttonConfigure.Text = "Configure";
            this.m_buttonConfigure.UseVisualStyleBackColor = true;
            this.m_buttonConfigure.Click += new System.EventHandler(this.m_buttonConfigure_Click);
            // 
            // cbBriefAnalysis
            // 
            this.cbBriefAnalysis.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cbBriefAnalysis.Location = new System.Drawing.Point(0, 328);
            this.cbBriefAnalysis.Name = "cbBriefAnalysis";
            this.cbBriefAnalysis.Size = new System.Drawing.Size(664, 24);
            this.cbBriefAnalysis.TabIndex = 209;
            this.cbBriefAnalysis.Text = "Skip detailed analysis";
            this.cbBriefAnalysis.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // lBriefAnalysisDescription
            // 
            this.lBriefAnalysisDescription.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lBriefAnalysisDescription.Location = new System.Drawing.Point(16, 344);
            this.lBriefAnalysisDescription.Name = "lBriefAnalysisDescription";
            this.lBriefAnalysisDescription.Size = new System.Drawing.Size(592, 32);
            this.lBriefAnalysisDescription.TabIndex = 210;
            this.lBriefAnalysisDescription.Text = "The RecoveryManager relies on data from the last directory sync or recovery rather" +
    " than a detailed comparison of your mail system directory to the recovery archiv" +
    "e.";
            // 
            // DirectoryConfigForm
            // 
            this.Controls.Add(this.groupBox_Directory);
            this.Controls.Add(this.platformLabel);
            this.Controls.Add(this.platformComboBox);
            this.Controls.Add(this.groupBox_Mailbox);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "DirectoryConfigForm";
            this.Size = new System.Drawing.Size(744, 432);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.groupBox_Mailbox, 0);
            this.Controls.SetChildIndex(this.platformComboBox, 0);
            this.Controls.SetChildIndex(this.platformLabel, 0);
            this.Controls.SetChildIndex(this.groupBox_Directory, 0);
            this.panel1.ResumeLayout(false);
            this.groupBox_Mailbox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Sets the red label from the current mailbox editor's state. No editor or no config gives
        /// the not-configured warning. A MAPI config gets one line for each detected Exchange
        /// generation whose registry profile is missing or disabled. Any other config type leaves
        /// the label as it was.
        /// </summary>
        private void ShowWarningMessage()
        {
            if (m_currentMailboxEditor != null && m_currentMailboxEditor.ProviderConfig != null)
            {
                if (m_currentMailboxEditor.ProviderConfig is MapiProviderConfig)
                {
                    string warningMessage = string.Empty;

                    if (EnvironmentData == null)
                    {
                        m_labelMessage.Text = string.Empty;
                        m_labelMessage.Visible = false;
                        return;
                    }

                    // Example: if both generations are found, the Tcp data is missing and the
                    // Http/s profile is disabled, the label shows "Warning: " followed by both
                    // lines.
                    if (EnvironmentData.PreExchange2013Found)
                    {
                        MAPIProfileROTConfigurationData rotConfigurationData = MapiProfileRegistryData.LoadROTConfigurationFromRegistry();
                        if (rotConfigurationData == null)
                            warningMessage += "MAPI profile - Rpc over Tcp has not been configured yet.\n";
                        else if (rotConfigurationData.DisableProfile)
                            warningMessage += "MAPI profile - Rpc over Tcp is disabled.\n";
                    }
                    if (EnvironmentData.Exchange2013Found)
                    {
                        MAPIProfileROHConfigurationData rohConfigurationData = MapiProfileRegistryData.LoadROHConfigurationFromRegistry();
                        if (rohConfigurationData == null)
                            warningMessage += "MAPI profile - Rpc over Http/s has not been configured yet.\n";
                        else if (rohConfigurationData.DisableProfile)
                            warningMessage += "MAPI profile - Rpc over Http/s is disabled.\n";
                    }

                    if (!string.IsNullOrEmpty(warningMessage))
                    {
                        m_labelMessage.Text = "Warning: " + warningMessage;
                        m_labelMessage.Visible = true;
                    }
                    else
                    {
                        m_labelMessage.Text = string.Empty;
                        m_labelMessage.Visible = false;
                    }
                    return;
                }
            }
            else
            {
                m_labelMessage.Text = "Warning: Mailbox access settings have not been configured yet.";
                m_labelMessage.Visible = true;
            }
        }

        /// <summary>
        /// The directory config is saved first, and a false result stays on the page. A missing
        /// mailbox config opens the profile dialog so one can be made before it is saved. Any
        /// exception shows an error box and stays on the page, and NextPanel runs only when the try
        /// block completes.
        /// </summary>
        private void ContinueButton_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (!ProviderConfigUtils.SaveProviderConfig(m_currentDirectoryEditor.ProviderConfig))
                    return;

                if (m_currentMailboxEditor.ProviderConfig == null)
                {
                    this.ConfigureProfiles();
                }
                if (!ProviderConfigUtils.SaveProviderConfig(m_currentMailboxEditor.ProviderConfig))
                    return;

                // The warning is refreshed with the config that has just been saved.
                ShowWarningMessage();
                // The check box value and both provider IDs are stored only after both saves have
                // succeeded.
                Context.BriefAnalyze = cbBriefAnalysis.Checked;
                Context.DirectoryProviderId = m_currentDirectoryEditor.ProviderConfig.ProviderID;
                Context.MailboxProviderId = m_currentMailboxEditor.ProviderConfig.ProviderID;
            }
            catch (Exception)
            {
                MessageBox.Show(this, "Unable to save configuration changes", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            this.NextPanel();
        }

        private void backButton_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.PrevPanel();
        }

        private void platformComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = platformComboBox.SelectedIndex;
            string system = (string)platformComboBox.Items[index];

            // Layout is suspended while editors are created and swapped, then resumed and
            // repainted at the end.
            this.SuspendLayout();

            // Create the selected provider's editors if required
            if (m_directoryProviderEditors[index] == null)
            {
                // Passing true gives directory editors this page's background image.
                m_directoryProviderEditors[index] = CreateEditor(groupBox_Directory, system, SyncType.Directory, true);
            }

            // Hide the current editor, and show the selected one
            if (m_currentDirectoryEditor != null)
            {
                m_currentDirectoryEditor.Hide();
            }
            m_currentDirectoryEditor = m_directoryProviderEditors[index];
            if (m_currentDirectoryEditor != null)
            {
                m_currentDirectoryEditor.Show();
                groupBox_Directory.Enabled = true;
                // Invalidating the child controls too makes the newly shown editor repaint inside
                // the group box.
                groupBox_Directory.Invalidate(true);
            }
            else
            {
                // The group stays disabled while the selected platform has no directory editor.
                groupBox_Directory.Enabled = false;
            }

            // Create the selected provider's editors if required
            if (m_mailboxProviderEditors[index] == null)
            {
                // Mailbox editors are added to the dialog's group box, not this page. The new one
                // is not shown here; ConfigureProfiles hands it to the dialog as
                // CurrentMailboxEditor.
                m_mailboxProviderEditors[index] = CreateEditor(m_profileConfigForm.MailboxGroupBox, system, SyncType.Mailbox, false);
            }

            // Hide the current editor, and show the selected one
            if (m_currentMailboxEditor != null)
            {
                m_currentMailboxEditor.Hide();
            }
            m_currentMailboxEditor = m_mailboxProviderEditors[index];
            if (m_currentMailboxEditor == null)
            {
                // With the group disabled, the Configure button cannot be used for this platform.
                groupBox_Mailbox.Enabled = false;
            }
            else
            {
                groupBox_Mailbox.Enabled = true;
                ShowWarningMessage();
            }
            this.ResumeLayout(true);
            this.Update();
        }

        /// <summary>
        /// Returns null and disables the owner group when no provider matches the platform and sync
        /// type, or when no editor can be built for it. Otherwise the editor is placed at (10, 25)
        /// inside the group and added to it. For mailbox editors, the group that gets disabled is
        /// the dialog's group box.
        /// </summary>
        private ProviderConfigEditor CreateEditor(GroupBox ownerGroup, string system, SyncType syncType, bool withBackground)
        {
            ProviderDesc provider = ProviderConfigUtils.FindProvider(system, syncType, "email");
            if (provider == null)
            {
                ownerGroup.Enabled = false;
                return null;
            }
            ProviderConfigEditor editor = ProviderConfigUtils.InitProviderConfigEditor(provider);
            if (editor == null)
            {
                ownerGroup.Enabled = false;
                return null;
            }
            editor.Left = 10;
            editor.Top = 25;
            if (withBackground)
            {
                editor.BackgroundImage = this.BackgroundImage;
            }
            ownerGroup.Controls.Add(editor);
            return editor;
        }

        private void m_buttonConfigure_Click(object sender, EventArgs e)
        {
            ConfigureProfiles();
        }

        /// <summary>
        /// The dialog is modal. The warning is recomputed after it closes because the mailbox
        /// config may have been created or changed there.
        /// </summary>
        private void ConfigureProfiles()
        {
            m_profileConfigForm.CurrentMailboxEditor = m_currentMailboxEditor;
            m_profileConfigForm.ShowDialog(this);

            ShowWarningMessage();
        }
    }
}

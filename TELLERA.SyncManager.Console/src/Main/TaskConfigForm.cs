/*
 * Builds a modal dialog that edits the directory, contacts, calendar and, when allowed, Outlook
 * authentication sync tasks for the email platform picked in a combo box. The constructor reads
 * capability flags and fills the controls from the tasks passed in. Selecting a platform then
 * creates one provider config editor per task kind on first use and shows it in its group box,
 * hiding the one shown before. Fields hold the caller's tasks, the per-platform editor caches and
 * the editors now shown. doSave reads those editors and checkboxes back into the tasks and stores
 * everything in a fixed order.
 */
namespace TELLERA.SyncManager.Console.Main
{
    using System;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using TELLERA.EWS.Synchronization;
    using TELLERA.Components.Logging;
    using TELLERA.Components.Synchronization;
    using TELLERA.Components.Synchronization.Directory.Exchange;
    using TELLERA.Components.Synchronization.Mailbox.Exchange;
    using TELLERA.SyncManager.Console.Wizard.Helpers;
    using TELLERA.SyncManager.Core;

    using log4net;

    /// <summary>
    /// This dialog edits the directory, contacts, calendar and optional Outlook authentication
    /// tasks for one email platform. It also holds the distributed sync settings when that mode is
    /// on.
    /// </summary>
    public class TaskConfigForm : Form
    {
        /// <summary>
        /// Bit mask tested against the contacts provider's Capabilities. A nonzero AND result means
        /// that provider supports the Outlook authentication task.
        /// </summary>
        private const int OutlookAuthCapability = 0x40000;

        /// <summary>
        /// Order matters here. The controls must exist before tabs are removed, and the editor
        /// arrays and task fields must be set before populateValues, because selecting a platform
        /// there builds editors and reads m_directoryTask. directoryTask is dereferenced without a
        /// check, while outlookAuthTask may be null.
        /// </summary>
        public TaskConfigForm(TaskDesc directoryTask, TaskDesc contactsTask, TaskDesc calendarTask, TaskDesc outlookAuthTask, Components.ComponentContext componentContext)
        {
            this.InitializeComponent();

            // The distributed tab exists only when DistributedSync is exactly 1. Otherwise
            // m_distributedSyncConfig stays null and doSave skips it.
            if (ApplicationState.LoadDistributedSync().DistributedSync == 1)
            {
                m_distributedSyncConfig = new DistributedSyncConfig();
                m_distributedTabPage.Controls.Add(m_distributedSyncConfig);
            }
            else
            {
                m_tabControl.TabPages.Remove(m_distributedTabPage);
            }

            // The order of this collection fixes each platform's index, both in the combo box and
            // in the three editor arrays built below.
            StringCollection platforms = this.ProviderManager.EnumSystemTypes("email");
            foreach (string platform in platforms)
            {
                platformComboBox.Items.Add(platform);
            }

            // The three editor arrays are indexed by the position of a platform in
            // platformComboBox. They have one slot per platform and are filled lazily as each
            // platform is selected.
            m_directoryProviderEditors = new ProviderConfigEditor[platforms.Count];
            m_contactsProviderEditors = new ProviderConfigEditor[platforms.Count];
            m_calendarProviderEditors = new ProviderConfigEditor[platforms.Count];
            m_directoryTask = directoryTask;
            m_contactsTask = contactsTask;
            m_calendarTask = calendarTask;

            Components.Registration.RegistrationComponent registrationComponent = componentContext.registrationComponent;

            Datacenter.Services.Registration.CustomerCapabilities customerCapabilites = registrationComponent.CustomerCapabilities;

            // string.Equals with no comparer is ordinal, so this match is exact and
            // case-sensitive.
            bool isDirectoryNotes = m_directoryTask.ProviderID.Equals("Notes.Directory");
            // Personal mailing list sync is offered only when the customer has it enabled and the
            // directory provider is not "Notes.Directory".
            m_hasPDLS = customerCapabilites.PDLSyncEnabled && !isDirectoryNotes;

            // The organization panel is shown only for customers with multi-org enabled.
            m_orgInfoPanel.Visible = customerCapabilites.MultiOrgEnabled;
            Components.Registration.Registration localRegistration = registrationComponent.LocalRegistration;
            // The org name text box is read-only, so its text changes only through the Rename
            // button.
            m_orgNameTextBox.Text = localRegistration.OrgName;

            // This runs before the Outlook tab decision, so the sync tab is filled even when the
            // constructor returns early.
            this.populateValues();

            // Each early return leaves m_outlookAuthSyncConfig null, which makes doSave skip the
            // Outlook authentication task.
            if (outlookAuthTask == null)
            {
                m_tabControl.TabPages.Remove(m_outlookAuthTabPage);
                return;
            }

            m_outlookAuthTask = outlookAuthTask;

            bool supportsOutlookAuth = false;
            // Support is judged from the contacts task's provider, not the directory provider.
            ProviderDesc contactsProviderDesc = this.ProviderManager.GetProviderDesc(m_contactsTask.ProviderID);
            // Provider capabilities are treated as bit flags, and only this one bit is tested.
            if (((int)contactsProviderDesc.Capabilities & OutlookAuthCapability) != 0)
            {
                supportsOutlookAuth = true;
            }

            // Both conditions are required. For example, a provider with the bit set still loses
            // the tab when HasOutlookClientSupport is false.
            if (!customerCapabilites.HasOutlookClientSupport || !supportsOutlookAuth)
            {
                m_tabControl.TabPages.Remove(m_outlookAuthTabPage);
                return;
            }

            // Creating this control is what later lets doSave store the Outlook authentication
            // task, since doSave tests only this field.
            m_outlookAuthSyncConfig = new OutlookAuthSyncConfig();
            m_outlookAuthTabPage.Controls.Add(m_outlookAuthSyncConfig);
        }

        /// <summary>
        /// This reads the provider manager from the application singleton on every access and does
        /// not cache it.
        /// </summary>
        private IProviderManager ProviderManager
        {
            get { return ApplicationState.getInstance().SyncManagerClient.ProviderManager; }
        }

        /// <summary>
        /// Like ProviderManager, this is looked up on the application singleton at each use.
        /// </summary>
        private ITaskManager TaskManager
        {
            get { return ApplicationState.getInstance().SyncManagerClient.TaskManager; }
        }

        /// <summary>
        /// Fills the sync tab from stored state. It picks the directory provider's platform, copies
        /// the mailing list and PDLS flags from the task parameters, and reads the two mailbox
        /// flags from the saved directory provider config. Layout is suspended while checkbox
        /// positions change, so the group box lays out once at the end.
        /// </summary>
        private void populateValues()
        {
            IProviderManager providerManager = ApplicationState.getInstance().SyncManagerClient.ProviderManager;

            // The directory task's provider decides which platform is shown first, and the
            // contacts and calendar editors follow that same index.
            ProviderDesc providerDesc = providerManager.GetProviderDesc(m_directoryTask.ProviderID);
            // Setting SelectedItem raises SelectedIndexChanged, which builds and shows the
            // provider editors for that platform. This is why the editor arrays must be allocated
            // before populateValues runs in the constructor.
            platformComboBox.SelectedItem = providerDesc.SystemType;
            if (m_directoryTask != null)
            {
                this.SuspendLayout();
                // DListEnabled is an int, and only exactly 1 checks the box. 0 or any other value
                // leaves it unchecked, and doSave then writes 0 back.
                synchronizeDistributionListsCheckbox.Checked = ((DirectoryTaskParameters)m_directoryTask.Parameters).DListEnabled == 1;

                if (m_hasPDLS)
				{
                    // This assumes the contacts task carries ContactTaskParameters. SyncPDLS uses
                    // the same 1-means-on rule as DListEnabled.
                    var item = (ContactTaskParameters) m_contactsTask.Parameters;
                    m_checkBoxSyncPDLS.Checked = (item.SyncPDLS == 1);
					m_checkBoxSyncPDLS.Visible = true;
					m_checkBoxSyncPDLS.Enabled = true;
                    // Both branches move the checkboxes off their designer positions (PDLS at
                    // y=170, lists at 195). Lists ends at 180 and PDLS at 210, below the disabled
                    // (120) and hidden (150) mailbox boxes.
                    m_checkBoxSyncPDLS.Location = new System.Drawing.Point(6, 210);
                    synchronizeDistributionListsCheckbox.Location = new System.Drawing.Point(6, 180);
				}
				else
				{
					// With PDLS off the box is forced unchecked, so doSave writes SyncPDLS = 0 for
					// the contacts task.
					m_checkBoxSyncPDLS.Checked = false;
					m_checkBoxSyncPDLS.Visible = false;
					m_checkBoxSyncPDLS.Enabled = false;
                    m_checkBoxSyncPDLS.Location = new System.Drawing.Point(6, 210);
                    synchronizeDistributionListsCheckbox.Location = new System.Drawing.Point(6, 180);
				}

                // If the directory config is not an E2KDirectoryProviderConfig, the cast throws
                // and both mailbox checkboxes stay hidden, so doSave writes their unchecked
                // values.
                try
                {
                    // The stored directory config is loaded here, apart from the editor's own
                    // config, only to read the two mailbox flags.
                    ProviderConfig directoryConfig = providerManager.LoadProviderConfig(m_directoryTask.ProviderID);
                    E2KDirectoryProviderConfig e2kDirectoryConfig = (E2KDirectoryProviderConfig)directoryConfig;
                    m_checkBoxSyncDisabledMailbox.Checked = e2kDirectoryConfig.SyncDisabledMailbox;
                    m_checkBoxSyncDisabledMailbox.Visible = true;
                    m_checkBoxSyncDisabledMailbox.Enabled = true;
                    m_checkBoxSyncDisabledMailbox.Location = new System.Drawing.Point(6, 120);
                    m_checkBoxSyncHiddenMailbox.Checked = e2kDirectoryConfig.SyncHiddenMailbox;
                    m_checkBoxSyncHiddenMailbox.Visible = true;
                    m_checkBoxSyncHiddenMailbox.Enabled = true;
                    m_checkBoxSyncHiddenMailbox.Location = new System.Drawing.Point(6, 150);
                }
                catch (Exception ex)
                {
                    // Any exception ends up here, including a failed load and not only a failed
                    // cast, and it hides both boxes.
                    m_checkBoxSyncHiddenMailbox.Visible = false;
                    m_checkBoxSyncHiddenMailbox.Enabled = false;
                    m_checkBoxSyncHiddenMailbox.Location = new System.Drawing.Point(6, 150);

                    m_checkBoxSyncDisabledMailbox.Visible = false;
                    m_checkBoxSyncDisabledMailbox.Enabled = false;
                    m_checkBoxSyncDisabledMailbox.Location = new System.Drawing.Point(6, 150);
                    s_logger.Warn("Unable to cast the config to E2KDirectoryProviderConfig, SyncManager will hide the SyncDisabledMailbox and SyncHiddenMailbox checkboxes", ex);
                }

                // Passing true performs the pending layout now, so the moved checkboxes take their
                // new places at once.
                this.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Stores the dialog in a fixed order: directory mailbox flags, directory config and task,
        /// contacts config and task, calendar config and task, distributed settings, then the
        /// Outlook authentication task. A false from SaveNewProviderConfig stops without a message,
        /// and a null from SaveTask throws into the outer catch. In both cases the steps already
        /// completed stay stored.
        /// </summary>
        private void doSave()
        {
            try
            {
                ProviderConfigUtils cfgUtils = ApplicationState.getInstance().ProviderConfigUtils;
                Cursor.Current = Cursors.WaitCursor;
				// Only the editor now shown is saved, and hidden editors for other platforms are
				// ignored. A null config returns before anything is written, with no message.
				ProviderConfig newDirectoryConfig = m_currentDirectoryEditor.ProviderConfig;
                if (newDirectoryConfig == null)
                {
					return;
                }

                // This inner try keeps a failed mailbox flag save, including a config that is not
                // an E2KDirectoryProviderConfig, from stopping the rest of the save.
                try
                {
                    // This cast yields the same object as newDirectoryConfig. The two mailbox
                    // flags set here are therefore also included when SaveNewProviderConfig stores
                    // that config below.
                    E2KDirectoryProviderConfig config = (E2KDirectoryProviderConfig)newDirectoryConfig;
                    config.SyncDisabledMailbox = m_checkBoxSyncDisabledMailbox.Checked;
                    config.SyncHiddenMailbox = m_checkBoxSyncHiddenMailbox.Checked;
                    IProviderManager providerManager = ApplicationState.getInstance().SyncManagerClient.ProviderManager;
                    // This writes the config under the directory provider ID right away, before
                    // the directory task itself is saved.
                    if (!providerManager.SaveProviderConfig(m_directoryTask.ProviderID, config))
                    {
                        s_logger.Error("Unable to save the Directory provider configuration (SyncDisabledMailbox and/or SyncHiddenMailbox), SyncManager will continue instead");
                    }
                }
                catch (Exception ex)
                {
                    s_logger.Error("Unable to save the Directory provider configuration (SyncDisabledMailbox and/or SyncHiddenMailbox), SyncManager will continue instead", ex);
                    //continue even if SyncDisabledMailbox and SyncHiddenMailbox are not saved
                }

				((DirectoryTaskParameters)m_directoryTask.Parameters).DListEnabled = synchronizeDistributionListsCheckbox.Checked ? 1 : 0;
				
				// A false result ends the save without a message. The finally block still restores
				// the cursor.
				if (!cfgUtils.SaveNewProviderConfig(newDirectoryConfig, m_directoryTask))
                {
					return;
				}

				// Save updated configuration
				if (TaskManager.SaveTask(m_directoryTask) == null)
				{
					// Throwing sends control to the outer catch, which logs the error and shows
					// the generic failure box instead of the success message.
					throw new ApplicationException("Can't update directory sync task");
				}

				// Contacts are saved only when an editor exists for the chosen platform and a
				// contacts task was given. Otherwise this step is skipped without a message.
				if ((m_currentContactsEditor != null) && (m_contactsTask != null))
                {
                    ((ContactTaskParameters)m_contactsTask.Parameters).SyncPDLS = m_checkBoxSyncPDLS.Checked ? 1 : 0;
					// The config is stored first, and only then is the task linked to the
					// directory task's provider ID and saved.
					ProviderConfig newContactsConfig = m_currentContactsEditor.ProviderConfig;

					if (!cfgUtils.SaveNewProviderConfig(newContactsConfig, m_contactsTask))
                    {
						return;
					}

					((ContactTaskParameters)m_contactsTask.Parameters).DirectoryProviderID = m_directoryTask.ProviderID;
					// Save updated configuration
					if (TaskManager.SaveTask(m_contactsTask) == null)
					{
						throw new ApplicationException("Can't update contacts sync task");
					}
				}

				// This follows the same steps as contacts: config first, then DirectoryProviderID,
				// then SaveTask.
				if ((m_currentCalendarEditor != null) && (m_calendarTask != null))
                {
					// The config stored for the calendar task is read from
					// m_currentContactsEditor, the contacts editor shown in groupBox_Contacts.
					ProviderConfig newContactsConfig = m_currentContactsEditor.ProviderConfig;

					if (!cfgUtils.SaveNewProviderConfig(newContactsConfig, m_calendarTask)) {
						return;
					}

					((CalendarTaskParameters)m_calendarTask.Parameters).DirectoryProviderID = m_directoryTask.ProviderID;
					// Save updated configuration
					if (TaskManager.SaveTask(m_calendarTask) == null)
					{
						throw new ApplicationException("Can't update calendar sync task");
					}
				}

				// This is non-null only when DistributedSync was 1 at construction. Its Save runs
				// after all three tasks are stored.
				if (m_distributedSyncConfig != null)
				{
					m_distributedSyncConfig.Save();
				}

				// This is non-null only when the Outlook tab was kept, which also means
				// m_outlookAuthTask was set.
				if (m_outlookAuthSyncConfig != null)
				{
					((OutlookAuthTaskParameters)m_outlookAuthTask.Parameters).OverwriteTokenAuthentication = m_outlookAuthSyncConfig.OverwriteTokenAuthentication;
					if (TaskManager.SaveTask(m_outlookAuthTask) == null)
					{
						throw new ApplicationException("Can't update outlook Auth sync task");
					}
				}
			
                // The cursor is reset before the message box so the box does not show a wait
                // cursor. The finally block covers returns and exceptions.
                Cursor.Current = Cursors.Default;
                // This is shown only when every step above has finished, because each early return
                // skips it.
                MessageBox.Show(this, "Configuration updated", Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception generalException)
            {
                // Every exception from the steps above ends here, including the
                // ApplicationExceptions thrown on a null SaveTask. It is logged, and one error box
                // is shown.
                s_logger.Error("Error saving configuration", generalException);
                MessageBox.Show(this, "Unable to save configuration changes", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Disposes the components container when disposing. Child controls, including the provider
        /// editors added to the group boxes, are disposed by the base Form.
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
        }

        /// <summary>
        /// Creates the controls, lays them out and wires the Save, Cancel, Rename and platform
        /// selection handlers. It must run first in the constructor, because every later step there
        /// uses these controls. populateValues later moves the checkbox positions set here, and the
        /// constructor fills or removes the empty distributed and Outlook tab pages.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskConfigForm));
            this.btn_save = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.m_syncTabPage = new System.Windows.Forms.TabPage();
            this.directoryConfigPictureBox = new System.Windows.Forms.PictureBox();
            this.m_orgInfoPanel = new System.Windows.Forms.Panel();
            this.m_orgNameTextBox = new System.Windows.Forms.TextBox();
            this.m_orgRenameButton = new System.Windows.Forms.Button();
            this.m_orgNameLabel = new System.Windows.Forms.Label();
            this.groupBox_Contacts = new System.Windows.Forms.GroupBox();
            this.directoryConfigInfoLabel = new System.Windows.Forms.Label();
            this.platformComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox_Directory = new System.Windows.Forms.GroupBox();
            this.m_checkBoxSyncDisabledMailbox = new System.Windows.Forms.CheckBox();
            this.m_checkBoxSyncHiddenMailbox = new System.Windows.Forms.CheckBox();
            this.m_checkBoxSyncPDLS = new System.Windows.Forms.CheckBox();
            this.synchronizeDistributionListsCheckbox = new System.Windows.Forms.CheckBox();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_distributedTabPage = new System.Windows.Forms.TabPage();
            this.m_outlookAuthTabPage = new System.Windows.Forms.TabPage();
            this.m_syncTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.directoryConfigPictureBox)).BeginInit();
            this.m_orgInfoPanel.SuspendLayout();
            this.groupBox_Directory.SuspendLayout();
            this.m_tabControl.SuspendLayout();
            this.SuspendLayout();
            this.btn_save.Location = new System.Drawing.Point(260, 684);
            this.btn_save.Name = "btn_save";
            this.btn_save.Size = new System.Drawing.Size(90, 27);
            this.btn_save.TabIndex = 124;
            this.btn_save.Text = "Save";
            this.btn_save.Click += new System.EventHandler(this.btn_save_Click);
            this.btn_cancel.Location = new System.Drawing.Point(359, 684);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(90, 27);
            this.btn_cancel.TabIndex = 125;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            this.m_syncTabPage.BackColor = System.Drawing.Color.Transparent;
            this.m_syncTabPage.Controls.Add(this.directoryConfigPictureBox);
            this.m_syncTabPage.Controls.Add(this.m_orgInfoPanel);
            this.m_syncTabPage.Controls.Add(this.groupBox_Contacts);
            this.m_syncTabPage.Controls.Add(this.directoryConfigInfoLabel);
            this.m_syncTabPage.Controls.Add(this.platformComboBox);
            this.m_syncTabPage.Controls.Add(this.groupBox_Directory);
            this.m_syncTabPage.Location = new System.Drawing.Point(4, 25);
            this.m_syncTabPage.Name = "m_syncTabPage";
            this.m_syncTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.m_syncTabPage.Size = new System.Drawing.Size(772, 637);
            this.m_syncTabPage.TabIndex = 0;
            this.m_syncTabPage.Text = "Sync";
            this.m_syncTabPage.UseVisualStyleBackColor = true;
            this.directoryConfigPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.directoryConfigPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("directoryConfigPictureBox.Image")));
            this.directoryConfigPictureBox.Location = new System.Drawing.Point(7, 7);
            this.directoryConfigPictureBox.Name = "directoryConfigPictureBox";
            this.directoryConfigPictureBox.Size = new System.Drawing.Size(60, 60);
            this.directoryConfigPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.directoryConfigPictureBox.TabIndex = 120;
            this.directoryConfigPictureBox.TabStop = false;
            this.m_orgInfoPanel.Controls.Add(this.m_orgNameTextBox);
            this.m_orgInfoPanel.Controls.Add(this.m_orgRenameButton);
            this.m_orgInfoPanel.Controls.Add(this.m_orgNameLabel);
            this.m_orgInfoPanel.Location = new System.Drawing.Point(343, 51);
            this.m_orgInfoPanel.Name = "m_orgInfoPanel";
            this.m_orgInfoPanel.Size = new System.Drawing.Size(375, 27);
            this.m_orgInfoPanel.TabIndex = 126;
            this.m_orgNameTextBox.Location = new System.Drawing.Point(77, 1);
            this.m_orgNameTextBox.Name = "m_orgNameTextBox";
            this.m_orgNameTextBox.ReadOnly = true;
            this.m_orgNameTextBox.Size = new System.Drawing.Size(182, 22);
            this.m_orgNameTextBox.TabIndex = 2;
            this.m_orgNameTextBox.Text = "textBox1";
            this.m_orgRenameButton.Location = new System.Drawing.Point(269, 0);
            this.m_orgRenameButton.Name = "m_orgRenameButton";
            this.m_orgRenameButton.Size = new System.Drawing.Size(84, 27);
            this.m_orgRenameButton.TabIndex = 1;
            this.m_orgRenameButton.Text = "Rename";
            this.m_orgRenameButton.Click += new System.EventHandler(this.OrgRenameButton_Click);
            this.m_orgNameLabel.Location = new System.Drawing.Point(0, 0);
            this.m_orgNameLabel.Name = "m_orgNameLabel";
            this.m_orgNameLabel.Size = new System.Drawing.Size(77, 27);
            this.m_orgNameLabel.TabIndex = 0;
            this.m_orgNameLabel.Text = "Org Name:";
            this.m_orgNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.groupBox_Contacts.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox_Contacts.Location = new System.Drawing.Point(345, 90);
            this.groupBox_Contacts.Name = "groupBox_Contacts";
            this.groupBox_Contacts.Size = new System.Drawing.Size(420, 540);
            this.groupBox_Contacts.TabIndex = 122;
            this.groupBox_Contacts.TabStop = false;
            this.groupBox_Contacts.Text = "Mailbox Sync Settings";
            this.directoryConfigInfoLabel.BackColor = System.Drawing.Color.Transparent;
            this.directoryConfigInfoLabel.Location = new System.Drawing.Point(84, 7);
            this.directoryConfigInfoLabel.Name = "directoryConfigInfoLabel";
            this.directoryConfigInfoLabel.Size = new System.Drawing.Size(576, 46);
            this.directoryConfigInfoLabel.TabIndex = 119;
            this.directoryConfigInfoLabel.Text = "Use this form to make any changes to your directory and contacts synchronization " +
    "configuration.";
            this.platformComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.platformComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.platformComboBox.Location = new System.Drawing.Point(94, 53);
            this.platformComboBox.Name = "platformComboBox";
            this.platformComboBox.Size = new System.Drawing.Size(211, 25);
            this.platformComboBox.TabIndex = 121;
            this.platformComboBox.SelectedIndexChanged += new System.EventHandler(this.platformComboBox_SelectedIndexChanged);
            this.groupBox_Directory.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox_Directory.Controls.Add(this.m_checkBoxSyncDisabledMailbox);
            this.groupBox_Directory.Controls.Add(this.m_checkBoxSyncHiddenMailbox);
            this.groupBox_Directory.Controls.Add(this.m_checkBoxSyncPDLS);
            this.groupBox_Directory.Controls.Add(this.synchronizeDistributionListsCheckbox);
            this.groupBox_Directory.Location = new System.Drawing.Point(7, 90);
            this.groupBox_Directory.Name = "groupBox_Directory";
            this.groupBox_Directory.Size = new System.Drawing.Size(327, 540);
            this.groupBox_Directory.TabIndex = 123;
            this.groupBox_Directory.TabStop = false;
            this.groupBox_Directory.Text = "Directory Sync Settings";
            this.m_checkBoxSyncDisabledMailbox.BackColor = System.Drawing.Color.Transparent;
            this.m_checkBoxSyncDisabledMailbox.Location = new System.Drawing.Point(6, 120);
            this.m_checkBoxSyncDisabledMailbox.Name = "m_checkBoxSyncDisabledMailbox";
            this.m_checkBoxSyncDisabledMailbox.Size = new System.Drawing.Size(218, 28);
            this.m_checkBoxSyncDisabledMailbox.TabIndex = 2;
            this.m_checkBoxSyncDisabledMailbox.Text = "Synchronize Disabled Mailbox";
            this.m_checkBoxSyncDisabledMailbox.UseVisualStyleBackColor = false;
            this.m_checkBoxSyncDisabledMailbox.Visible = false;
            this.m_checkBoxSyncHiddenMailbox.BackColor = System.Drawing.Color.Transparent;
            this.m_checkBoxSyncHiddenMailbox.Location = new System.Drawing.Point(6, 145);
            this.m_checkBoxSyncHiddenMailbox.Name = "m_checkBoxSyncHiddenMailbox";
            this.m_checkBoxSyncHiddenMailbox.Size = new System.Drawing.Size(208, 28);
            this.m_checkBoxSyncHiddenMailbox.TabIndex = 3;
            this.m_checkBoxSyncHiddenMailbox.Text = "Synchronize Hidden Mailbox";
            this.m_checkBoxSyncHiddenMailbox.UseVisualStyleBackColor = false;
            this.m_checkBoxSyncHiddenMailbox.Visible = false;
            this.m_checkBoxSyncPDLS.Enabled = false;
            this.m_checkBoxSyncPDLS.Location = new System.Drawing.Point(6, 170);
            this.m_checkBoxSyncPDLS.Name = "m_checkBoxSyncPDLS";
            this.m_checkBoxSyncPDLS.Size = new System.Drawing.Size(259, 28);
            this.m_checkBoxSyncPDLS.TabIndex = 1;
            this.m_checkBoxSyncPDLS.Text = "Synchronize Personal Mailing Lists";
            this.m_checkBoxSyncPDLS.Visible = false;
            this.synchronizeDistributionListsCheckbox.BackColor = System.Drawing.Color.Transparent;
            this.synchronizeDistributionListsCheckbox.Checked = true;
            this.synchronizeDistributionListsCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.synchronizeDistributionListsCheckbox.Location = new System.Drawing.Point(6, 195);
            this.synchronizeDistributionListsCheckbox.Name = "synchronizeDistributionListsCheckbox";
            this.synchronizeDistributionListsCheckbox.Size = new System.Drawing.Size(211, 28);
            this.synchronizeDistributionListsCheckbox.TabIndex = 0;
            this.synchronizeDistributionListsCheckbox.Text = "Synchronize Mailing Lists";
            this.synchronizeDistributionListsCheckbox.UseVisualStyleBackColor = false;
            this.m_tabControl.Controls.Add(this.m_syncTabPage);
            this.m_tabControl.Controls.Add(this.m_distributedTabPage);
            this.m_tabControl.Controls.Add(this.m_outlookAuthTabPage);
            this.m_tabControl.Location = new System.Drawing.Point(12, 12);
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            this.m_tabControl.Size = new System.Drawing.Size(780, 666);
            this.m_tabControl.TabIndex = 127;
            this.m_distributedTabPage.BackColor = System.Drawing.Color.Transparent;
            this.m_distributedTabPage.Location = new System.Drawing.Point(4, 25);
            this.m_distributedTabPage.Name = "m_distributedTabPage";
            this.m_distributedTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.m_distributedTabPage.Size = new System.Drawing.Size(760, 626);
            this.m_distributedTabPage.TabIndex = 1;
            this.m_distributedTabPage.Text = "Distributed";
            this.m_distributedTabPage.UseVisualStyleBackColor = true;
            this.m_outlookAuthTabPage.Location = new System.Drawing.Point(4, 25);
            this.m_outlookAuthTabPage.Name = "m_outlookAuthTabPage";
            this.m_outlookAuthTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.m_outlookAuthTabPage.Size = new System.Drawing.Size(760, 626);
            this.m_outlookAuthTabPage.TabIndex = 2;
            this.m_outlookAuthTabPage.Text = "Outlook Authentication Update";
            this.m_outlookAuthTabPage.UseVisualStyleBackColor = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(797, 723);
            this.Controls.Add(this.m_tabControl);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaskConfigForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Sync Properties";
            this.m_syncTabPage.ResumeLayout(false);
            this.m_syncTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.directoryConfigPictureBox)).EndInit();
            this.m_orgInfoPanel.ResumeLayout(false);
            this.m_orgInfoPanel.PerformLayout();
            this.groupBox_Directory.ResumeLayout(false);
            this.m_tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// This fires both on user selection and when populateValues sets SelectedItem. It passes
        /// the index on so all three editor kinds switch to the same platform.
        /// </summary>
        private void platformComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = platformComboBox.SelectedIndex;
            populateSystem(index);
        }

        /// <summary>
        /// Switches the directory, contacts and calendar editors to one platform index. Layout is
        /// suspended, so the group boxes are laid out once after all three swaps.
        /// </summary>
        private void populateSystem(int systemIndex)
        {
            int index = systemIndex;

            this.SuspendLayout();
            populateDirectorySystem(index);
            // Contacts and calendar both toggle groupBox_Contacts.Enabled. Because calendar runs
            // last, its result decides the final state of that group box.
            populateContactsSystem(index);
            populateCalendarSystem(index);

            this.ResumeLayout(true);
            // Update paints the invalidated group boxes now rather than waiting for the message
            // loop.
            this.Update();
        }

        /// <summary>
        /// Builds the directory editor for this platform on first use, then swaps it in as the
        /// shown editor and hides the previous one.
        /// </summary>
        private void populateDirectorySystem(int index)
        {
            string platform = (string)platformComboBox.Items[index];

            // A null result from CreateEditor is not cached, so the editor is built again
            // (possibly showing the error again) the next time this platform is selected.
            if (m_directoryProviderEditors[index] == null)
            {
                m_directoryProviderEditors[index] = CreateEditor(groupBox_Directory, platform, SyncType.Directory);
            }
            // Earlier editors stay in the group box, hidden, so switching back to a platform keeps
            // the values already entered there.
            if (m_currentDirectoryEditor != null)
            {
                m_currentDirectoryEditor.Hide();
            }

            m_currentDirectoryEditor = m_directoryProviderEditors[index];

            if (m_currentDirectoryEditor != null)
            {
                m_currentDirectoryEditor.Show();
                groupBox_Directory.Invalidate(true);
            }
            else
            {
                // Disabling the group box also disables the mailing list and mailbox checkboxes it
                // contains.
                groupBox_Directory.Enabled = false;
            }
        }

        private void populateContactsSystem(int index)
        {
            string platform = (string)platformComboBox.Items[index];

            if (m_contactsProviderEditors[index] == null)
            {
                // Contacts editors are built with SyncType.Mailbox and placed in
                // groupBox_Contacts.
                m_contactsProviderEditors[index] = CreateEditor(groupBox_Contacts, platform, SyncType.Mailbox);
            }
            if (m_currentContactsEditor != null)
            {
                m_currentContactsEditor.Hide();
            }

            m_currentContactsEditor = m_contactsProviderEditors[index];

            if (m_currentContactsEditor != null)
            {
                // The box is enabled again here, because CreateEditor or an earlier platform may
                // have disabled it.
                this.groupBox_Contacts.Enabled = true;
                m_currentContactsEditor.Show();
                this.groupBox_Contacts.Invalidate(true);
            }
            else
            {
                groupBox_Contacts.Enabled = false;
            }
        }

        private void populateCalendarSystem(int index)
        {
            string platform = (string)platformComboBox.Items[index];

            if (m_calendarProviderEditors[index] == null)
            {
                // Calendar editors use the same SyncType.Mailbox and the same group box as
                // contacts, so both kinds of editor sit in groupBox_Contacts.
                m_calendarProviderEditors[index] = CreateEditor(groupBox_Contacts, platform, SyncType.Mailbox);
            }
            if (m_currentCalendarEditor != null)
            {
                m_currentCalendarEditor.Hide();
            }

            m_currentCalendarEditor = m_calendarProviderEditors[index];

            if (m_currentCalendarEditor != null)
            {
                this.groupBox_Contacts.Enabled = true;
                m_currentCalendarEditor.Show();
                this.groupBox_Contacts.Invalidate(true);
            }
            else
            {
                groupBox_Contacts.Enabled = false;
            }
        }

        /// <summary>
        /// Returns null when no provider or editor is available, or when initialization fails after
        /// the error has been shown. Callers treat null as no editor for that platform.
        /// </summary>
        private ProviderConfigEditor CreateEditor(GroupBox ownerGroup, string system, SyncType syncType)
        {
            try
            {
                ProviderConfigUtils m_ProviderConfigUtils = ApplicationState.getInstance().ProviderConfigUtils;

                // The lookup key is the platform name, the "email" category and the sync type, so
                // directory and mailbox editors are found separately.
                ProviderDesc providerDesc = m_ProviderConfigUtils.FindProvider(system, "email", syncType);
                if (providerDesc == null)
                {
                    // No provider exists for this platform and sync type, so the whole group box
                    // is disabled.
                    ownerGroup.Enabled = false;
                    return null;
                }

                ProviderConfigEditor configEditor = null;
                try
                {
                    configEditor = m_ProviderConfigUtils.InitProviderConfigEditor(providerDesc);
                    // EWS editors need a connection validator, backed here by the service's
                    // autodiscovery manager.
                    if (configEditor is EWSProviderConfigEditor)
                    {
                        IEwsConnectionValidator e2kConnectionWizard = new ServiceDelegatedEwsConnectionValidator(ApplicationState.getInstance().SyncManagerClient.EwsAutodiscoveryManager);
                        ((EWSProviderConfigEditor)configEditor).SetEwsConnectionValidator(e2kConnectionWizard);
                    }
                }
                catch (TargetInvocationException ex)
                {
                    // Only a MapiConnectionException wrapped by reflection gets the MAPI-specific
                    // message. Anything else is rethrown unchanged to the outer catch, which shows
                    // the ErrorForm.
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is MapiConnectionException)
                        {
                            string error = "Unable to initialize configuration editor. Please make sure that MAPI CDO is installed.";

                            s_logger.Error(error, ex);
                            MessageBox.Show(error, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Returning here skips the ErrorForm in the outer catch, so the user
                            // sees only this one message box.
                            return null;
                        }
                    }
                    throw;
                }

                // A null editor disables the group box, just as a missing provider does.
                if (configEditor == null)
                {
                    ownerGroup.Enabled = false;
                    return null;
                }

                // This places the editor below the group box caption. Anchoring on all four sides
                // makes it resize with the group box.
                configEditor.Left = 10;
                configEditor.Top = 25;
                // The editor takes the form's background image, so it draws the same background as
                // the dialog.
                configEditor.BackgroundImage = this.BackgroundImage;
                configEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                ownerGroup.Controls.Add(configEditor);

                return configEditor;
            }
            catch (Exception generalException)
            {
                // Any other failure, including one rethrown by the inner catch, is logged and
                // shown in an ErrorForm owned by this dialog. Here the group box is left enabled.
                string message = "Unable to initialize configuration editor. Please make sure all required software is installed.";
                s_logger.Error("Unable to initialize config editor", generalException);
                using (ErrorForm errorForm = new ErrorForm(message, generalException, true, ApplicationState.getInstance().componentContext.logComponent))
                {
                    errorForm.ShowDialog(this);
                }
                return null;
            }
        }
        /// <summary>
        /// doSave catches every exception and reports it itself, so Close always runs after it.
        /// </summary>
        private void btn_save_Click(object sender, EventArgs e) {
			doSave();
			Close();
		}

		private void btn_cancel_Click(object sender, EventArgs e) {
			// Closing skips doSave, so editor changes are dropped. Task names changed by Rename
			// stay changed on the TaskDesc objects the caller passed in.
			Close();
		}

		private void OrgRenameButton_Click(object sender, EventArgs e)
		{
			ApplicationState applicationState = ApplicationState.getInstance();
			ProviderConfigUtils providerConfigUtils = applicationState.ProviderConfigUtils;
			// RenameOrganization receives this form as owner, the directory provider ID, and the
			// three task IDs held by the application state.
			string newOrg = providerConfigUtils.RenameOrganization(this, m_directoryTask.ProviderID, applicationState.componentContext.registrationComponent, applicationState.DirectoryTaskId, applicationState.ContactsTaskId, applicationState.CalendarTaskId);
			// A null result is shown as a failure. On success the task names follow the pattern
			// "<org> Directory", so renaming to "Sales" gives "Sales Directory", "Sales Contacts"
			// and "Sales Calendar". Those names are changed on the TaskDesc objects this form
			// saves.
			if (newOrg != null)
			{
				m_orgNameTextBox.Text = newOrg;
				m_directoryTask.Name = newOrg + " Directory";
				m_contactsTask.Name = newOrg + " Contacts";
				m_calendarTask.Name = newOrg + " Calendar";
			}
			else
			{
				MessageBox.Show(this, "Unable to change org name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Per-platform editor caches with one slot per combo box item. A null slot means the
		/// editor is not built yet or building it failed.
		/// </summary>
		ProviderConfigEditor[] m_directoryProviderEditors;
		ProviderConfigEditor[] m_contactsProviderEditors;
		ProviderConfigEditor[] m_calendarProviderEditors;
		/// <summary>
		/// These are the editors now shown, and doSave reads configs only from them.
		/// </summary>
		ProviderConfigEditor m_currentDirectoryEditor = null;
		ProviderConfigEditor m_currentContactsEditor = null;
		ProviderConfigEditor m_currentCalendarEditor = null;
		GroupBox groupBox_Directory;
		CheckBox synchronizeDistributionListsCheckbox;
		ComboBox platformComboBox;
		PictureBox directoryConfigPictureBox;
		Label directoryConfigInfoLabel;
		GroupBox groupBox_Contacts;
		/// <summary>
		/// Tasks supplied by the caller. doSave and the Rename handler change them in place.
		/// </summary>
		TaskDesc m_directoryTask = null;
		TaskDesc m_contactsTask = null;
		TaskDesc m_calendarTask = null;
		TaskDesc m_outlookAuthTask = null;
		Button btn_save;
		Button btn_cancel;
		/// <summary>
		/// Set once in the constructor and read by populateValues to decide whether the PDLS box is
		/// shown.
		/// </summary>
		bool m_hasPDLS = false;
		CheckBox m_checkBoxSyncPDLS;
		Panel m_orgInfoPanel;
		Label m_orgNameLabel;
		Button m_orgRenameButton;
		TextBox m_orgNameTextBox;
		private TabControl m_tabControl;
		private TabPage m_syncTabPage;
		private TabPage m_distributedTabPage;
		/// <summary>
		/// Null unless the distributed tab was kept. doSave saves it only when it is non-null.
		/// </summary>
		DistributedSyncConfig m_distributedSyncConfig;
		CheckBox m_checkBoxSyncDisabledMailbox;
		CheckBox m_checkBoxSyncHiddenMailbox;
		private TabPage m_outlookAuthTabPage;
		/// <summary>
		/// Null unless the Outlook tab was kept. doSave stores the Outlook authentication task only
		/// when it is non-null.
		/// </summary>
		OutlookAuthSyncConfig m_outlookAuthSyncConfig;
		private System.ComponentModel.Container components;

		/// <summary>
		/// One logger shared by every instance of this form.
		/// </summary>
		private static readonly ILog s_logger = log4net.LogManager.GetLogger(typeof(TaskConfigForm));
    }
}

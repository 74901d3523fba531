/*
 * Wizard page that summarises the chosen recovery sets and gathers the last options before
 * recovery starts. PageActivated fills the read-only summary and counts users, then enables or
 * blocks Start Recovery. It also shows or hides options by licence and archive type, and PageReset
 * clears them again. The checkbox and combo handlers push each choice into Context.Session as it
 * changes. The Start Recovery handler validates the alternate folder and single-mailbox target,
 * then copies the unmatched-user choice and moves on.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using log4net;

using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery.UI
{
	public class RecoverySummaryPage : WizardPanelForm
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.LinkLabel backButton;
		private System.Windows.Forms.LinkLabel StartRecovery;
        private System.Windows.Forms.TextBox m_summaryTextBox;
        private System.Windows.Forms.Panel m_unmatchedHandlingPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton m_manuallyMatchRadioButton;
        private System.Windows.Forms.RadioButton m_skipRadioButton;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cb_recoverToAltFolder;
        private System.Windows.Forms.TextBox tb_alternateRecoveryFolder;
        private System.Windows.Forms.Label lb_outlookRecoveryMode;
        private System.Windows.Forms.ComboBox combo_OutlookRecoveryMode;
        private System.Windows.Forms.CheckBox cb_recoverSinlgeUser;
        private System.Windows.Forms.LinkLabel link_selectMbox;
        private System.Windows.Forms.Label l_selectedMailbox;

        /// <summary>
        /// Sum of the Count of every selected recovery set, rebuilt on each activation and read by
        /// the back link.
        /// </summary>
        private int m_totalRecoverySetCount;
        /// <summary>
        /// Order matters here. A combo index is cast straight to RecoveryModes, so entries 0, 1 and
        /// 2 must line up with enum values 0, 1 and 2.
        /// </summary>
        private string[] m_outlookRecoveryStateStrings = new string[3];

        public RecoverySummaryPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

            TELLERA.Components.Utils.Brander b = TELLERA.Components.Utils.Brander.getInstance();
            label_Description.Text = b.getBrandedText("BrandingText", "RecoveryWizard.UI.RecoverySummary.label_Description", label_Description.Text);

            m_outlookRecoveryStateStrings[0] = "Not Retrieved by Outlook Extension";
            m_outlookRecoveryStateStrings[1] = "Retrieved by Outlook Extension";
            m_outlookRecoveryStateStrings[2] = "All Messages";

            // Items are added after InitializeComponent, so the combo has no selection until
            // PageActivated or PageReset sets an index.
            combo_OutlookRecoveryMode.Items.AddRange(m_outlookRecoveryStateStrings);
        }

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.backButton = new System.Windows.Forms.LinkLabel();
            this.StartRecovery = new System.Windows.Forms.LinkLabel();
            this.m_summaryTextBox = new System.Windows.Forms.TextBox();
            this.m_unmatchedHandlingPanel = new System.Windows.Forms.Panel();
            this.m_manuallyMatchRadioButton = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.m_skipRadioButton = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.l_selectedMailbox = new System.Windows.Forms.Label();
            this.combo_OutlookRecoveryMode = new System.Windows.Forms.ComboBox();
            this.tb_alternateRecoveryFolder = new System.Windows.Forms.TextBox();
            this.link_selectMbox = new System.Windows.Forms.LinkLabel();
            this.lb_outlookRecoveryMode = new System.Windows.Forms.Label();
            this.cb_recoverSinlgeUser = new System.Windows.Forms.CheckBox();
            this.cb_recoverToAltFolder = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.m_unmatchedHandlingPanel.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.m_unmatchedHandlingPanel);
            this.panel1.Controls.Add(this.backButton);
            this.panel1.Controls.Add(this.m_summaryTextBox);
            this.panel1.Controls.Add(this.StartRecovery);
            this.panel1.Controls.SetChildIndex(this.StartRecovery, 0);
            this.panel1.Controls.SetChildIndex(this.m_summaryTextBox, 0);
            this.panel1.Controls.SetChildIndex(this.backButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_unmatchedHandlingPanel, 0);
            this.panel1.Controls.SetChildIndex(this.panel2, 0);
            this.panel1.Controls.SetChildIndex(this.label_Description, 0);
            // 
            // label_Description
            //
            this.label_Description.Size = new System.Drawing.Size(672, 56);
            this.label_Description.Text = "TELLERA RecoveryManager is ready to begin importing mail for the users listed below.\r" +
                "\n\r\nClick the \'Start Recovery\' link below to begin the mailbox recovery process.";
            // 
            // backButton
            // 
            this.backButton.BackColor = System.Drawing.Color.Transparent;
            this.backButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.backButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.backButton.Location = new System.Drawing.Point(512, 392);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(40, 23);
            this.backButton.TabIndex = 225;
            this.backButton.TabStop = true;
            this.backButton.Text = "Back";
            this.backButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.backButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.backButton_LinkClicked);
            // 
            // StartRecovery
            // 
            this.StartRecovery.BackColor = System.Drawing.Color.Transparent;
            this.StartRecovery.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StartRecovery.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.StartRecovery.Location = new System.Drawing.Point(560, 392);
            this.StartRecovery.Name = "StartRecovery";
            this.StartRecovery.Size = new System.Drawing.Size(112, 23);
            this.StartRecovery.TabIndex = 224;
            this.StartRecovery.TabStop = true;
            this.StartRecovery.Text = "Start Recovery";
            this.StartRecovery.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.StartRecovery.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_StartRecovery_LinkClicked);
            // 
            // m_summaryTextBox
            // 
            this.m_summaryTextBox.BackColor = System.Drawing.Color.White;
            this.m_summaryTextBox.Location = new System.Drawing.Point(27, 59);
            this.m_summaryTextBox.Multiline = true;
            this.m_summaryTextBox.Name = "m_summaryTextBox";
            this.m_summaryTextBox.ReadOnly = true;
            this.m_summaryTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_summaryTextBox.Size = new System.Drawing.Size(504, 139);
            this.m_summaryTextBox.TabIndex = 226;
            // 
            // m_unmatchedHandlingPanel
            // 
            this.m_unmatchedHandlingPanel.Controls.Add(this.m_manuallyMatchRadioButton);
            this.m_unmatchedHandlingPanel.Controls.Add(this.label1);
            this.m_unmatchedHandlingPanel.Controls.Add(this.m_skipRadioButton);
            this.m_unmatchedHandlingPanel.Location = new System.Drawing.Point(24, 309);
            this.m_unmatchedHandlingPanel.Name = "m_unmatchedHandlingPanel";
            this.m_unmatchedHandlingPanel.Size = new System.Drawing.Size(504, 80);
            this.m_unmatchedHandlingPanel.TabIndex = 227;
            // 
            // m_manuallyMatchRadioButton
            // 
            this.m_manuallyMatchRadioButton.Checked = true;
            this.m_manuallyMatchRadioButton.Location = new System.Drawing.Point(32, 24);
            this.m_manuallyMatchRadioButton.Name = "m_manuallyMatchRadioButton";
            this.m_manuallyMatchRadioButton.Size = new System.Drawing.Size(469, 16);
            this.m_manuallyMatchRadioButton.TabIndex = 1;
            this.m_manuallyMatchRadioButton.TabStop = true;
            this.m_manuallyMatchRadioButton.Text = "Prompt to manually match to a mailbox";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(216, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Users without a primary mailbox:";
            // 
            // m_skipRadioButton
            // 
            this.m_skipRadioButton.Location = new System.Drawing.Point(32, 46);
            this.m_skipRadioButton.Name = "m_skipRadioButton";
            this.m_skipRadioButton.Size = new System.Drawing.Size(469, 18);
            this.m_skipRadioButton.TabIndex = 1;
            this.m_skipRadioButton.Text = "Skip users without a mailbox";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.l_selectedMailbox);
            this.panel2.Controls.Add(this.combo_OutlookRecoveryMode);
            this.panel2.Controls.Add(this.tb_alternateRecoveryFolder);
            this.panel2.Controls.Add(this.link_selectMbox);
            this.panel2.Controls.Add(this.lb_outlookRecoveryMode);
            this.panel2.Controls.Add(this.cb_recoverSinlgeUser);
            this.panel2.Controls.Add(this.cb_recoverToAltFolder);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Location = new System.Drawing.Point(24, 213);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(504, 93);
            this.panel2.TabIndex = 228;
            // 
            // l_selectedMailbox
            //
            this.l_selectedMailbox.AutoSize = true;
            this.l_selectedMailbox.Location = new System.Drawing.Point(336, 69);
            this.l_selectedMailbox.Name = "l_selectedMailbox";
            this.l_selectedMailbox.Size = new System.Drawing.Size(0, 13);
            this.l_selectedMailbox.TabIndex = 222;
            // 
            // combo_OutlookRecoveryMode
            // 
            this.combo_OutlookRecoveryMode.FormattingEnabled = true;
            this.combo_OutlookRecoveryMode.Location = new System.Drawing.Point(209, 16);
            this.combo_OutlookRecoveryMode.Name = "combo_OutlookRecoveryMode";
            this.combo_OutlookRecoveryMode.Size = new System.Drawing.Size(224, 21);
            this.combo_OutlookRecoveryMode.TabIndex = 224;
            this.combo_OutlookRecoveryMode.SelectedIndexChanged += new System.EventHandler(this.cb_OutlookRecoveryMode_SelectedIndexChanged);
            // 
            // tb_alternateRecoveryFolder
            //
            this.tb_alternateRecoveryFolder.Enabled = false;
            this.tb_alternateRecoveryFolder.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tb_alternateRecoveryFolder.Location = new System.Drawing.Point(209, 44);
            this.tb_alternateRecoveryFolder.Name = "tb_alternateRecoveryFolder";
            this.tb_alternateRecoveryFolder.Size = new System.Drawing.Size(224, 20);
            this.tb_alternateRecoveryFolder.TabIndex = 220;
            // 
            // link_selectMbox
            // 
            this.link_selectMbox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.link_selectMbox.Location = new System.Drawing.Point(242, 69);
            this.link_selectMbox.Name = "link_selectMbox";
            this.link_selectMbox.Size = new System.Drawing.Size(104, 23);
            this.link_selectMbox.TabIndex = 219;
            this.link_selectMbox.TabStop = true;
            this.link_selectMbox.Text = "Select Mailbox";
            this.link_selectMbox.Visible = false;
            this.link_selectMbox.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_selectMbox_LinkClicked);
            // 
            // lb_outlookRecoveryMode
            //
            this.lb_outlookRecoveryMode.AutoSize = true;
            this.lb_outlookRecoveryMode.Location = new System.Drawing.Point(18, 19);
            this.lb_outlookRecoveryMode.Name = "lb_outlookRecoveryMode";
            this.lb_outlookRecoveryMode.Size = new System.Drawing.Size(123, 13);
            this.lb_outlookRecoveryMode.TabIndex = 223;
            this.lb_outlookRecoveryMode.Text = "Outlook Recovery Mode";
            // 
            // cb_recoverSinlgeUser
            // 
            this.cb_recoverSinlgeUser.Location = new System.Drawing.Point(21, 64);
            this.cb_recoverSinlgeUser.Name = "cb_recoverSinlgeUser";
            this.cb_recoverSinlgeUser.Size = new System.Drawing.Size(245, 24);
            this.cb_recoverSinlgeUser.TabIndex = 218;
            this.cb_recoverSinlgeUser.Text = "Recover all messages to single mailbox";
            this.cb_recoverSinlgeUser.CheckedChanged += new System.EventHandler(this.cb_recoverSinlgeUser_CheckedChanged);
            // 
            // cb_recoverToAltFolder
            //
            this.cb_recoverToAltFolder.Location = new System.Drawing.Point(21, 42);
            this.cb_recoverToAltFolder.Name = "cb_recoverToAltFolder";
            this.cb_recoverToAltFolder.Size = new System.Drawing.Size(208, 24);
            this.cb_recoverToAltFolder.TabIndex = 210;
            this.cb_recoverToAltFolder.Text = "Recover to alternate folder";
            this.cb_recoverToAltFolder.CheckedChanged += new System.EventHandler(this.cb_recoverToAltFolder_CheckedChanged);
            // 
            // label2
            //
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(216, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "Recovery Options";
            // 
            // RecoverySummaryPage
            //
            this.Name = "RecoverySummaryPage";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.m_unmatchedHandlingPanel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// Writes index 2 into the session before hiding the combo, so the hidden combo never
        /// leaves an earlier mode in place.
        /// </summary>
        private void hideOutlookRecoveryMode()
        {
            combo_OutlookRecoveryMode.SelectedIndex = 2;
            Context.Session.RecoveryMode = (RecoverySession.RecoveryModes) combo_OutlookRecoveryMode.SelectedIndex;
            lb_outlookRecoveryMode.Hide();
            combo_OutlookRecoveryMode.Hide();
        }


        /// <summary>
        /// Resets the visible combo to index 0 on every activation, so a mode picked before going
        /// Back is not kept.
        /// </summary>
        private void showOutlookRecoveryMode()
        {
            combo_OutlookRecoveryMode.SelectedIndex = 0;
            Context.Session.RecoveryMode = (RecoverySession.RecoveryModes)combo_OutlookRecoveryMode.SelectedIndex;

            lb_outlookRecoveryMode.Show();
            combo_OutlookRecoveryMode.Show();
        }

        public override void PageActivated()
		{
            // The array holds one slot per set name, plus one for the blank separator and one for
            // the closing line. For 3 sets that is 5 slots: names at 0 to 2, the blank at 3, and
            // the total or warning at 4.
            string[] outputMessages = new string[Context.Session.RecoverySetSelection.Count + 2];
            int messageLineNum = 0;
			bool promptForTarget = false;
            m_totalRecoverySetCount = 0;

			// Update the text to show how many folders are registered
            foreach (RecoverySet recoverySet in Context.Session.RecoverySetSelection)
            {
                outputMessages[messageLineNum++] = recoverySet.Name;
                // Becomes true if any selected set asks for a target.
                promptForTarget |= recoverySet.PromptForTarget;
                // The closing line reports this sum as users. Sets with Count 1, 4 and 0 give a
                // total of 5.
                m_totalRecoverySetCount += recoverySet.Count;
            }

            outputMessages[messageLineNum++] = "";

            // Zero users, including an empty selection, blocks Start Recovery and returns early.
            // The option panels below then keep whatever state they had.
            if (m_totalRecoverySetCount <= 0)
            {
                outputMessages[messageLineNum++] = "[WARNING] No user is selected for recovery, please click Back to select user to recover.";
                m_summaryTextBox.Lines = outputMessages;

                // disable statr recovery
                StartRecovery.Enabled = false;

                // show warning popup that stops user from doing anything.
                MessageBox.Show("No user is selected for recovery. Please click Back to select user to recover.", "User selection error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            StartRecovery.Enabled = true;

            outputMessages[messageLineNum++] = "Total of " + m_totalRecoverySetCount + " users to import";
            m_summaryTextBox.Lines = outputMessages;

			// Display the handler for unmatched users if we have any
			m_unmatchedHandlingPanel.Visible = promptForTarget;

            // show/hide outlook-specific options
            TELLERA.Components.Registration.RegistrationComponent reg = Context.Components.registrationComponent;
            // The Outlook mode is shown only when the licence allows Outlook client support and
            // the archive is neither TELLERA type nor PST.
            if (!reg.CustomerCapabilities.HasOutlookClientSupport ||
                Context.ArchiveDirectory.FormatType == ArchiveType.TELLERA ||
                Context.ArchiveDirectory.Format == ArchiveFormat.PST) //PST format is not supported by our outlook extension
            {
                // Hidden when the licence lacks client support, or when the archive matches either
                // of the excluded type or format.
                hideOutlookRecoveryMode();
            }
            else
            {
                showOutlookRecoveryMode();
            }

            // For TELLERA archives the single-mailbox and unmatched-user options are hidden. The
            // alternate folder saved on the first mailbox is restored.
            if (Context.ArchiveDirectory.FormatType == ArchiveType.TELLERA)
            {
                // For this archive type the selected-mailbox label is cleared, and the
                // single-mailbox chooser and unmatched-user panel are hidden.
                l_selectedMailbox.Text = "";
                link_selectMbox.Hide();
                cb_recoverSinlgeUser.Hide();
                m_unmatchedHandlingPanel.Hide();
                
                // there is only one mbox in .aem archive
                foreach (MailboxDesc mbox in Context.ArchiveDirectory.Mailboxes.Values)
                {
                    log.DebugFormat("set alt recovery folder: '{0}'", mbox.Status.AlternateRecoveryFolder);
                    // Only the first mailbox is read. An empty folder there leaves the checkbox
                    // and text box as they are.
                    if (string.IsNullOrEmpty(mbox.Status.AlternateRecoveryFolder))
                    {
                        break;
                    }
                    // If the box was unchecked, checking it fires its handler, which enables the
                    // text box before the saved folder is written in.
                    cb_recoverToAltFolder.Checked = true;
                    tb_alternateRecoveryFolder.Text = mbox.Status.AlternateRecoveryFolder;
                    break;
                }
            }
            else
            {
                cb_recoverSinlgeUser.Show();
                m_unmatchedHandlingPanel.Show();
            }
        }


		/// <summary>
		/// Unchecking the two boxes fires their handlers when they were checked, and those handlers
		/// clear the session's alternate folder and target user. Setting index 0 raises the combo
		/// handler when the index changes.
		/// </summary>
		public override void PageReset()
		{
            cb_recoverToAltFolder.Checked = false;
            tb_alternateRecoveryFolder.Text = null;
            tb_alternateRecoveryFolder.Enabled = false;

            SingleMailboxChooserDisplayed = false;
            cb_recoverSinlgeUser.Checked = false;
            l_selectedMailbox.Text = "";
            link_selectMbox.Hide();
            combo_OutlookRecoveryMode.SelectedIndex = 0;
		}

	

		// User advanced manually
		private void linkLabel_StartRecovery_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
            if (cb_recoverToAltFolder.Checked)
            {
                string targetFolderName = tb_alternateRecoveryFolder.Text;
                if (targetFolderName == null || targetFolderName.Length == 0)
                {
                    MessageBox.Show("Please specify an alternate folder name.", "Alternate Folder Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Context.Session.AlternateRecoveryFolder = null;
                    return;
                }

                // Backslashes become forward slashes before validation, and the converted text is
                // shown back to the user: "Old\Mail" becomes "Old/Mail".
                targetFolderName = targetFolderName.Replace('\\', '/');
                tb_alternateRecoveryFolder.Text = targetFolderName;

                // Any character from Path.GetInvalidPathChars fails the check and clears the
                // session folder, and the page stays put.
                if (targetFolderName.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                {
                    MessageBox.Show("Invalid path separator detected. Please enter a valid folder name.", "Alternate Folder Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Context.Session.AlternateRecoveryFolder = null;
                    return;
                }

                Context.Session.AlternateRecoveryFolder = tb_alternateRecoveryFolder.Text;

                // save info for comlex encrypted archives for now
                if (Context.ArchiveDirectory.FormatType == ArchiveType.TELLERA)
                {
                    // For this archive type the folder is also stored on the first mailbox's
                    // status, where PageActivated reads it back on the next visit.
                    foreach (MailboxDesc mbox in Context.ArchiveDirectory.Mailboxes.Values)
                    {
                        mbox.Status.AlternateRecoveryFolder = Context.Session.AlternateRecoveryFolder;
                        break;
                    }
                }
            }


            if (cb_recoverSinlgeUser.Checked)
            {
                // Both the shown name and the session target must be set. If either is missing,
                // both are cleared so they cannot disagree.
                if (l_selectedMailbox.Text.Length == 0 || Context.Session.TargetUser == null)
                {
                    l_selectedMailbox.Text = "";
                    Context.Session.TargetUser = null;
                    MessageBox.Show("Please select a target user.", "Target User Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

            }

			// Reached only when every check above passed. The radio choice is copied even when its
			// panel is hidden.
			Context.Session.PromptForMailboxes = m_manuallyMatchRadioButton.Checked;
			NextPanel();
		}

		// User advanced manually
		private void backButton_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// If there are no recovery sets registered, jump back to the tasks page
            if (m_totalRecoverySetCount == 0)
			{
			    // With no users counted, Back goes to the "tasks" page instead of the previous
			    // panel.
			    Wizard.JumpToPage("tasks");
			}
			else
			{
                PrevPanel();
            }
		}


        private void cb_recoverSinlgeUser_CheckedChanged(object sender, System.EventArgs e)
        {
            // The select link and its label show only while the box is checked. Unchecking also
            // drops the chosen target.
            SingleMailboxChooserDisplayed = cb_recoverSinlgeUser.Checked;

            if (!cb_recoverSinlgeUser.Checked)
            {
                Context.Session.TargetUser = null;
                l_selectedMailbox.Text = "";
                link_selectMbox.Hide();
            }
            else
            {
                link_selectMbox.Show();
            }
        }

        private void link_selectMbox_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // The dialog is modal and disposed after use. Only an OK result updates the label and
            // session target, so Cancel keeps any earlier choice.
            using(TargetMailboxForm targetMailboxForm = new TargetMailboxForm())
            {
                targetMailboxForm.Description = "Select mailbox where all mail will be imported.";
                targetMailboxForm.SelectedMailUser = null;
                if (targetMailboxForm.ShowDialog(this) == DialogResult.OK)
                {
                    l_selectedMailbox.Text = targetMailboxForm.SelectedMailUser.DisplayName;
                    Context.Session.TargetUser = targetMailboxForm.SelectedMailUser;
                }
            }
        }

        private void cb_recoverToAltFolder_CheckedChanged(object sender, System.EventArgs e)
        {
            // Unchecking clears both the text and the session folder.
            tb_alternateRecoveryFolder.Enabled = cb_recoverToAltFolder.Checked;
            if (!cb_recoverToAltFolder.Checked)
            {
                Context.Session.AlternateRecoveryFolder = null;
                tb_alternateRecoveryFolder.Text = "";
            }
        }

        /// <summary>
        /// Write-only switch that shows or hides the selected-mailbox label and its select link
        /// together.
        /// </summary>
        private bool SingleMailboxChooserDisplayed {
            set
            {
                l_selectedMailbox.Visible = value;
                link_selectMbox.Visible = value;
            }
        }

        private void cb_OutlookRecoveryMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also runs for index changes made in code, so the session mode tracks the combo
            // position.
            Context.Session.RecoveryMode = (RecoverySession.RecoveryModes)combo_OutlookRecoveryMode.SelectedIndex;
        }

        static private ILog log = LogManager.GetLogger(typeof(RecoverySummaryPage));
    }
}

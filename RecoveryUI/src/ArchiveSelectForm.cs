/*
 * Runs the wizard page where the user picks a working directory and a recovery type, then opens an
 * archive from a list. Each activation starts a new session and shows the selector control for the
 * checked type. Selector controls are created on first use, added to the group box, kept there,
 * and swapped by hiding and showing them. Listing and opening archives are left to the current
 * selector, which gets a reference back to this form. Continue starts disabled, and the page
 * advances only when it is enabled and the selected archive opens.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Services.Registration;
namespace TELLERA.Recovery.UI
{
    /// <summary>
    /// Arhive selector form
    /// </summary>
    public class ArchiveSelectForm : UI.WizardPanelForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.LinkLabel refreshButton;
        private System.Windows.Forms.LinkLabel continueButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button m_browseDirectoryButton;
        private System.Windows.Forms.FolderBrowserDialog m_folderBrowserDialog;
        private System.Windows.Forms.TextBox m_workDirectoryTextBox;
        private RadioButton rb_activeRecovery;
        private GroupBox gb_archiveSelector;
        private RadioButton rb_activationRecovery;
        /// <summary>
        /// Two slots, filled on first use by getArchiveSelector and indexed by ARCHIVE_TYPE values.
        /// The array is allocated in the constructor.
        /// </summary>
        private ArchiveSelector[] m_archiveSelectors;
        /// <summary>
        /// Stays null until the first PageActivated. The refresh, continue and radio handlers all
        /// dereference it.
        /// </summary>
        private ArchiveSelector m_currentArchiveSelector;

        /// <summary>
        /// The values double as indexes into m_archiveSelectors, so they must stay 0 and 1.
        /// </summary>
        public enum ARCHIVE_TYPE : int
        {
            ACTIVATION_ARCHIVE =0,
            ACTIVE_ARCHIVE = 1
        }

        public ArchiveSelectForm()
            : base()
        {
            InitializeComponent();
            Brander b = Brander.getInstance();
            // The text already loaded from resources by InitializeComponent is passed as the
            // fallback, so this must come after that call.
            label_Description.Text = b.getBrandedText("BrandingText", "RecoveryWizard.UI.ArchiveSelectForm.label_Description", label_Description.Text);
            m_archiveSelectors =new ArchiveSelector[2];
           
        }
        public RecoveryWizard RecoveryWizard
        {
            get
            {
                return Wizard;
            }
        }
        /// <summary>
        /// Returns the text box contents as typed or browsed. The value is not validated here.
        /// </summary>
        public string WorkPath
        {
            get
            {
                return m_workDirectoryTextBox.Text;
            }
        }

        /// <summary>
        /// Starts false, as set by the designer code. Selectors can change it through the back
        /// reference set in AddArchiveSelectorControl.
        /// </summary>
        public bool ContinueEnabled
        {
            get
            {
                return this.continueButton.Enabled;
            }
            set
            {
                this.continueButton.Enabled = value;
            }
        }
        public override void PageActivated()
        {
            // Each activation starts a fresh session and resets the wizard's pages, so coming back
            // to this page discards earlier choices. This must run before the IsActiveRecovery
            // write below, which goes into the new session.
            Context.Session = new RecoverySession();
            Wizard.ResetPages();

            //set the default path
            m_workDirectoryTextBox.Text = Context.Options.LocalArchivePath;
            
            CustomerCapabilities.ACTIVE_MAILBOX_SUPPORT ActiveMailboxSupport = Context.Components.registrationComponent.CustomerCapabilities.ActiveMailboxSupport;

            // Only the buttons are hidden. The checked one, activation by default, still decides
            // the type below.
            if (ActiveMailboxSupport == CustomerCapabilities.ACTIVE_MAILBOX_SUPPORT.None)
            {
                rb_activationRecovery.Hide();
                rb_activeRecovery.Hide();
            }

            // The form is reused, so the radio state survives between activations. Returning to
            // the page keeps the type that was last chosen.
            ARCHIVE_TYPE type = rb_activeRecovery.Checked ? ARCHIVE_TYPE.ACTIVE_ARCHIVE : ARCHIVE_TYPE.ACTIVATION_ARCHIVE;
            this.m_currentArchiveSelector = getArchiveSelector(type);
            // Keeps the session flag in step with the selector chosen above.
            Context.Session.IsActiveRecovery = type == ARCHIVE_TYPE.ACTIVE_ARCHIVE;
            // The list is filled on every activation, so it reflects the fresh session.
            this.m_currentArchiveSelector.populateArchiveList();
            // Repaints at once rather than waiting for the message loop.
            this.Update();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region likelinks and buttons
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchiveSelectForm));
            this.refreshButton = new System.Windows.Forms.LinkLabel();
            this.continueButton = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.m_workDirectoryTextBox = new System.Windows.Forms.TextBox();
            this.m_browseDirectoryButton = new System.Windows.Forms.Button();
            this.m_folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.rb_activationRecovery = new System.Windows.Forms.RadioButton();
            this.rb_activeRecovery = new System.Windows.Forms.RadioButton();
            this.gb_archiveSelector = new System.Windows.Forms.GroupBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_browseDirectoryButton);
            this.panel1.Controls.Add(this.rb_activationRecovery);
            this.panel1.Controls.Add(this.rb_activeRecovery);
            this.panel1.Controls.Add(this.m_workDirectoryTextBox);
            this.panel1.Controls.Add(this.gb_archiveSelector);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.refreshButton);
            this.panel1.Controls.Add(this.continueButton);
            this.panel1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Controls.SetChildIndex(this.continueButton, 0);
            this.panel1.Controls.SetChildIndex(this.refreshButton, 0);
            this.panel1.Controls.SetChildIndex(this.label1, 0);
            this.panel1.Controls.SetChildIndex(this.gb_archiveSelector, 0);
            this.panel1.Controls.SetChildIndex(this.m_workDirectoryTextBox, 0);
            this.panel1.Controls.SetChildIndex(this.rb_activeRecovery, 0);
            this.panel1.Controls.SetChildIndex(this.rb_activationRecovery, 0);
            this.panel1.Controls.SetChildIndex(this.m_browseDirectoryButton, 0);
            this.panel1.Controls.SetChildIndex(this.label_Description, 0);
            // 
            // label_Description
            // 
            this.label_Description.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Description.Size = new System.Drawing.Size(672, 80);
            this.label_Description.Text = resources.GetString("label_Description.Text");
            // 
            // refreshButton
            // 
            this.refreshButton.BackColor = System.Drawing.Color.Transparent;
            this.refreshButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.refreshButton.Location = new System.Drawing.Point(0, 392);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(104, 23);
            this.refreshButton.TabIndex = 17;
            this.refreshButton.TabStop = true;
            this.refreshButton.Text = "Refresh List";
            this.refreshButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.refreshButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.refreshButton_LinkClicked);
            // 
            // continueButton
            // 
            this.continueButton.BackColor = System.Drawing.Color.Transparent;
            this.continueButton.Enabled = false;
            this.continueButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.continueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.continueButton.Location = new System.Drawing.Point(600, 392);
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new System.Drawing.Size(72, 23);
            this.continueButton.TabIndex = 12;
            this.continueButton.TabStop = true;
            this.continueButton.Text = "Continue";
            this.continueButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.continueButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler (this.ContinueButton_LinkClicked);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 97);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 21);
            this.label1.TabIndex = 209;
            this.label1.Text = "Working directory:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_workDirectoryTextBox
            // 
            this.m_workDirectoryTextBox.Location = new System.Drawing.Point(104, 97);
            this.m_workDirectoryTextBox.Name = "m_workDirectoryTextBox";
            this.m_workDirectoryTextBox.Size = new System.Drawing.Size(480, 21);
            this.m_workDirectoryTextBox.TabIndex = 210;
            // 
            // m_browseDirectoryButton
            // 
            this.m_browseDirectoryButton.BackColor = System.Drawing.SystemColors.Control;
            this.m_browseDirectoryButton.Location = new System.Drawing.Point(597, 96);
            this.m_browseDirectoryButton.Name = "m_browseDirectoryButton";
            this.m_browseDirectoryButton.Size = new System.Drawing.Size(75, 23);
            this.m_browseDirectoryButton.TabIndex = 211;
            this.m_browseDirectoryButton.Text = "Browse ...";
            this.m_browseDirectoryButton.UseVisualStyleBackColor = false;
            this.m_browseDirectoryButton.Click += new System.EventHandler(this.BrowseDirectoryButton_Click);
            // 
            // m_folderBrowserDialog
            // 
            this.m_folderBrowserDialog.Description = "Select Working Folder";
            // 
            // rb_activationRecovery
            // 
            this.rb_activationRecovery.AutoSize = true;
            this.rb_activationRecovery.Checked = true;
            this.rb_activationRecovery.Location = new System.Drawing.Point(104, 135);
            this.rb_activationRecovery.Name = "rb_activationRecovery";
            this.rb_activationRecovery.Size = new System.Drawing.Size(122, 17);
            this.rb_activationRecovery.TabIndex = 213;
            this.rb_activationRecovery.TabStop = true;
            this.rb_activationRecovery.Text = "Activation Recovery";
            this.rb_activationRecovery.UseVisualStyleBackColor = true;
            this.rb_activationRecovery.CheckedChanged += new System.EventHandler(this.rb_recoveryType_CheckedChanged);
            // 
            // rb_activeRecovery
            // 
            this.rb_activeRecovery.AutoSize = true;
            this.rb_activeRecovery.Location = new System.Drawing.Point(232, 135);
            this.rb_activeRecovery.Name = "rb_activeRecovery";
            this.rb_activeRecovery.Size = new System.Drawing.Size(104, 17);
            this.rb_activeRecovery.TabIndex = 214;
            this.rb_activeRecovery.Text = "Active Recovery";
            this.rb_activeRecovery.UseVisualStyleBackColor = true;
            this.rb_activeRecovery.CheckedChanged += new System.EventHandler(this.rb_recoveryType_CheckedChanged);
            // 
            // gb_archiveSelector
            // 
            this.gb_archiveSelector.Location = new System.Drawing.Point(0, 158);
            this.gb_archiveSelector.Name = "gb_archiveSelector";
            this.gb_archiveSelector.Size = new System.Drawing.Size(672, 208);
            this.gb_archiveSelector.TabIndex = 215;
            this.gb_archiveSelector.TabStop = false;
            // 
            // ArchiveSelectForm
            // 
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ArchiveSelectForm";
            this.Size = new System.Drawing.Size(744, 432);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Unlike the link click, this advances without opening an archive.
        /// </summary>
        public void Continue()
        {
            // Calls the base class's NextPanel directly. The Enabled check and openSelectedArchive
            // used by the link handler are skipped.
            NextPanel();

        }

        private void ContinueButton_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
           // The page advances only if the selected archive opens; on false the user stays here.
           if (continueButton.Enabled && m_currentArchiveSelector.openSelectedArchive())
           {
               NextPanel();
           }
        }

        private void refreshButton_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Refills the list of whichever selector is currently shown.
            m_currentArchiveSelector.populateArchiveList();

        }
        private void BrowseDirectoryButton_Click(object sender, System.EventArgs e)
        {
            // Seeding the dialog opens it at the current folder. On cancel the text stays
            // unchanged.
            m_folderBrowserDialog.SelectedPath = m_workDirectoryTextBox.Text;
            if (m_folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                m_workDirectoryTextBox.Text = m_folderBrowserDialog.SelectedPath;
            }
        }
        #endregion
        /// <summary>
        /// Called only by getArchiveSelector, once for each newly created selector.
        /// </summary>
        private void AddArchiveSelectorControl(ArchiveSelector archiveSelector)
        {
            // With no selector, the group box is disabled instead of receiving a control.
            if (archiveSelector == null)
            {
                gb_archiveSelector.Enabled = false;
                return;
            }
            // Gives the selector a reference back to this form, whose public members include
            // ContinueEnabled.
            archiveSelector.ArchiveSelectForm = this;
            // Once added, a selector is never removed from the group box. Switching type hides one
            // selector and shows another.
            gb_archiveSelector.Controls.Add(archiveSelector);
            gb_archiveSelector.Enabled = true;
        }

               

        /// <summary>
        /// Each call creates at most one selector, always filling slot 0 before slot 1. The result
        /// is then read from the slot given by the enum value.
        /// </summary>
        private ArchiveSelector getArchiveSelector(ARCHIVE_TYPE archiveType)
        {
            if (m_archiveSelectors[0] == null)
            {
                m_archiveSelectors[0] = new ActivationArchiveSelector();
                AddArchiveSelectorControl(m_archiveSelectors[0]);
            }
             else if (m_archiveSelectors[1] == null)
            {
                 m_archiveSelectors[1] = new ActiveArchiveSelector();
                AddArchiveSelectorControl(m_archiveSelectors[1]);
            }

            // Example: the first activation with Activation checked fills slot 0 and returns slot
            // 0. Switching to Active then fills slot 1 and returns slot 1.
            return m_archiveSelectors[(int)archiveType];
            
        }

       /// <summary>
       /// Both buttons raise this event on a switch, one unchecking and one checking. The Checked
       /// test lets the selector swap run once.
       /// </summary>
       private void rb_recoveryType_CheckedChanged(object sender, EventArgs e)
        {
           RadioButton rb = sender as RadioButton;
            //If the radio button is checked
            if (rb.Checked == true)
                
            {
                // The outgoing selector is hidden before the field is reassigned, while it can
                // still be reached.
                m_currentArchiveSelector.Hide();
                if (rb.Equals(rb_activeRecovery))
                {
                    m_currentArchiveSelector = getArchiveSelector(ARCHIVE_TYPE.ACTIVE_ARCHIVE);
                   // Keeps the session flag matching the selector, as PageActivated does.
                   Context.Session.IsActiveRecovery = true;
                }
                else
                {
                    m_currentArchiveSelector = getArchiveSelector(ARCHIVE_TYPE.ACTIVATION_ARCHIVE);
                    Context.Session.IsActiveRecovery = false;
                }
                // Each switch refills the incoming selector's list before showing it.
                m_currentArchiveSelector.populateArchiveList();
                m_currentArchiveSelector.Show();
            }
            // Runs on both the unchecking and the checking event, even though only the checking
            // one swaps selectors.
            this.Update();
        }
    }
}

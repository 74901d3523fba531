/*
 * Presents the recovery wizard's task choice page. The user picks whether to recover all users,
 * users by server, chosen users, a group or the dropbox, or, for national XML archives, a
 * discovery archive. Every time the page is activated, PageActivated reads the shared Context's
 * archive directory to refill the progress and analysis counts. It also switches between the
 * normal picker rows and the discovery row, and enables or disables the dropbox and group options.
 * Each task link moves the wizard to a named page, resetting that page's selection first where it
 * has one, and each small icon button just calls its link's handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;


namespace TELLERA.Recovery.UI
{
    public class TaskSelectPage : WizardPanelForm
    {
        #region Private Members

        /// <summary>
        /// Each 16x16 icon button sits to the left of a task link on the same row and forwards its
        /// click to that link's handler.
        /// </summary>
        private System.Windows.Forms.Button m_allUsersButton;
        private System.Windows.Forms.Button m_serverButton;
        private System.Windows.Forms.Button m_usersButton;
        private System.Windows.Forms.Button m_groupButton;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.LinkLabel m_allUsersLinkLabel;
        private System.Windows.Forms.LinkLabel m_serverLinkLabel;
        private System.Windows.Forms.LinkLabel m_usersLinkLabel;
        private System.Windows.Forms.LinkLabel m_groupLinkLabel;
        private System.Windows.Forms.LinkLabel m_dropBoxLinkLabel;
        private System.Windows.Forms.LinkLabel linkLabel_Return;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// These count labels and the progress bar hold designer placeholder values until
        /// PageActivated overwrites them.
        /// </summary>
        private System.Windows.Forms.Label m_mailboxCountLabel;
        private System.Windows.Forms.Label m_recoveredCountLabel;
        private System.Windows.Forms.ProgressBar m_recoveryProgressBar;
        private System.Windows.Forms.Label m_matchedCountLabel;
        private System.Windows.Forms.Label m_unmatchedCountLabel;
        private System.Windows.Forms.LinkLabel m_viewUsersLinkLabel;
        private System.Windows.Forms.LinkLabel m_viewLogLinkLabel;
        private System.Windows.Forms.Button m_dropboxButton;
        private System.Windows.Forms.Label m_allUsersLabel;
        private System.Windows.Forms.Label m_serverLabel;
        private System.Windows.Forms.Label m_usersLabel;
        private System.Windows.Forms.Label m_groupLabel;
        private System.Windows.Forms.LinkLabel m_journalConfigLinkLabel;
        /// <summary>
        /// The discovery button, link and label start hidden and are shown by PageActivated only
        /// for national XML archives, overlapping the user picker rows, which are hidden in that
        /// case.
        /// </summary>
        private System.Windows.Forms.Button m_discoveryButton;
        private System.Windows.Forms.LinkLabel m_discoveryLinkLabel;
        private System.Windows.Forms.Label m_discoveryLabel;


        /// <summary>
        /// Stays null unless a container is assigned, which is why Dispose checks it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Only the description, the dropbox link and the all-users hint get branded text; every
        /// other caption keeps its designer value.
        /// </summary>
        public TaskSelectPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// This must run after InitializeComponent, since the designer text is passed as the
			// fallback when no branded text exists.
			TELLERA.Components.Utils.Brander theBrander = TELLERA.Components.Utils.Brander.getInstance();

			this.label_Description.Text = theBrander.getBrandedText("BrandingText","RecoveryWizard.UI.TaskSelectPage.label_Description",this.label_Description.Text);
			this.m_dropBoxLinkLabel.Text = theBrander.getBrandedText("BrandingText","RecoveryWizard.UI.TaskSelectPage.linkLabel_Dropbox",this.m_dropBoxLinkLabel.Text);
			this.m_allUsersLabel.Text = theBrander.getBrandedText("BrandingText","RecoveryWizard.UI.TaskSelectPage.label2",this.m_allUsersLabel.Text);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The container is disposed only on an explicit Dispose call, not from a finalizer,
			// and only if one exists.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			// The base call runs on both paths so the inherited wizard panel releases its own
			// controls.
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskSelectPage));
            this.m_allUsersLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_serverLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_usersLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_groupLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_dropBoxLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_allUsersButton = new System.Windows.Forms.Button();
            this.m_serverButton = new System.Windows.Forms.Button();
            this.m_usersButton = new System.Windows.Forms.Button();
            this.m_groupButton = new System.Windows.Forms.Button();
            this.m_dropboxButton = new System.Windows.Forms.Button();
            this.linkLabel_Return = new System.Windows.Forms.LinkLabel();
            this.m_mailboxCountLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.m_recoveredCountLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_recoveryProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_viewUsersLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_viewLogLinkLabel = new System.Windows.Forms.LinkLabel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_matchedCountLabel = new System.Windows.Forms.Label();
            this.m_unmatchedCountLabel = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.m_allUsersLabel = new System.Windows.Forms.Label();
            this.m_serverLabel = new System.Windows.Forms.Label();
            this.m_usersLabel = new System.Windows.Forms.Label();
            this.m_groupLabel = new System.Windows.Forms.Label();
            this.m_journalConfigLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_discoveryButton = new System.Windows.Forms.Button();
            this.m_discoveryLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_discoveryLabel = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_allUsersLabel);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.linkLabel_Return);
            this.panel1.Controls.Add(this.m_dropboxButton);
            this.panel1.Controls.Add(this.m_groupButton);
            this.panel1.Controls.Add(this.m_usersButton);
            this.panel1.Controls.Add(this.m_serverButton);
            this.panel1.Controls.Add(this.m_allUsersButton);
            this.panel1.Controls.Add(this.m_groupLinkLabel);
            this.panel1.Controls.Add(this.m_allUsersLinkLabel);
            this.panel1.Controls.Add(this.m_serverLinkLabel);
            this.panel1.Controls.Add(this.m_usersLinkLabel);
            this.panel1.Controls.Add(this.m_dropBoxLinkLabel);
            this.panel1.Controls.Add(this.m_serverLabel);
            this.panel1.Controls.Add(this.m_usersLabel);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.m_groupLabel);
            this.panel1.Controls.Add(this.m_journalConfigLinkLabel);
            this.panel1.Controls.Add(this.m_discoveryButton);
            this.panel1.Controls.Add(this.m_discoveryLinkLabel);
            this.panel1.Controls.Add(this.m_discoveryLabel);
            this.panel1.Controls.SetChildIndex(this.m_discoveryLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_discoveryLinkLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_discoveryButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_journalConfigLinkLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_groupLabel, 0);
            this.panel1.Controls.SetChildIndex(this.groupBox2, 0);
            this.panel1.Controls.SetChildIndex(this.m_usersLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_serverLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_dropBoxLinkLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_usersLinkLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_serverLinkLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_allUsersLinkLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_groupLinkLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_allUsersButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_serverButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_usersButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_groupButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_dropboxButton, 0);
            this.panel1.Controls.SetChildIndex(this.linkLabel_Return, 0);
            this.panel1.Controls.SetChildIndex(this.groupBox1, 0);
            this.panel1.Controls.SetChildIndex(this.m_allUsersLabel, 0);
            this.panel1.Controls.SetChildIndex(this.label_Description, 0);
            // 
            // label_Description
            // 
            this.label_Description.Size = new System.Drawing.Size(672, 61);
            this.label_Description.Text = resources.GetString("label_Description.Text");
            // 
            // m_allUsersLinkLabel
            // 
            this.m_allUsersLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_allUsersLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_allUsersLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_allUsersLinkLabel.Location = new System.Drawing.Point(240, 72);
            this.m_allUsersLinkLabel.Name = "m_allUsersLinkLabel";
            this.m_allUsersLinkLabel.Size = new System.Drawing.Size(208, 16);
            this.m_allUsersLinkLabel.TabIndex = 212;
            this.m_allUsersLinkLabel.TabStop = true;
            this.m_allUsersLinkLabel.Text = "All Users";
            this.m_allUsersLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_allUsersLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_All_LinkClicked);
            // 
            // m_serverLinkLabel
            // 
            this.m_serverLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_serverLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_serverLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_serverLinkLabel.Location = new System.Drawing.Point(240, 128);
            this.m_serverLinkLabel.Name = "m_serverLinkLabel";
            this.m_serverLinkLabel.Size = new System.Drawing.Size(232, 16);
            this.m_serverLinkLabel.TabIndex = 212;
            this.m_serverLinkLabel.TabStop = true;
            this.m_serverLinkLabel.Text = "Users on Specific Server";
            this.m_serverLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_serverLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_Server_LinkClicked);
            // 
            // m_usersLinkLabel
            // 
            this.m_usersLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_usersLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_usersLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_usersLinkLabel.Location = new System.Drawing.Point(240, 184);
            this.m_usersLinkLabel.Name = "m_usersLinkLabel";
            this.m_usersLinkLabel.Size = new System.Drawing.Size(232, 16);
            this.m_usersLinkLabel.TabIndex = 212;
            this.m_usersLinkLabel.TabStop = true;
            this.m_usersLinkLabel.Text = "One or More Select Users";
            this.m_usersLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_usersLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_User_LinkClicked);
            // 
            // m_groupLinkLabel
            // 
            this.m_groupLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_groupLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_groupLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_groupLinkLabel.Location = new System.Drawing.Point(240, 240);
            this.m_groupLinkLabel.Name = "m_groupLinkLabel";
            this.m_groupLinkLabel.Size = new System.Drawing.Size(232, 16);
            this.m_groupLinkLabel.TabIndex = 213;
            this.m_groupLinkLabel.TabStop = true;
            this.m_groupLinkLabel.Text = "Group of Users";
            this.m_groupLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_groupLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_Group_LinkClicked);
            // 
            // m_dropBoxLinkLabel
            // 
            this.m_dropBoxLinkLabel.AutoSize = true;
            this.m_dropBoxLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_dropBoxLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_dropBoxLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_dropBoxLinkLabel.Location = new System.Drawing.Point(240, 296);
            this.m_dropBoxLinkLabel.Name = "m_dropBoxLinkLabel";
            this.m_dropBoxLinkLabel.Size = new System.Drawing.Size(92, 16);
            this.m_dropBoxLinkLabel.TabIndex = 213;
            this.m_dropBoxLinkLabel.TabStop = true;
            this.m_dropBoxLinkLabel.Text = "TELLERA Dropbox";
            this.m_dropBoxLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_dropBoxLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_Dropbox_LinkClicked);
            // 
            // m_allUsersButton
            // 
            this.m_allUsersButton.BackColor = System.Drawing.Color.Transparent;
            this.m_allUsersButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_allUsersButton.Image = ((System.Drawing.Image)(resources.GetObject("m_allUsersButton.Image")));
            this.m_allUsersButton.Location = new System.Drawing.Point(216, 72);
            this.m_allUsersButton.Name = "m_allUsersButton";
            this.m_allUsersButton.Size = new System.Drawing.Size(16, 16);
            this.m_allUsersButton.TabIndex = 214;
            this.m_allUsersButton.UseVisualStyleBackColor = false;
            this.m_allUsersButton.Click += new System.EventHandler(this.AllButton_Clicked);
            // 
            // m_serverButton
            // 
            this.m_serverButton.BackColor = System.Drawing.Color.Transparent;
            this.m_serverButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_serverButton.Image = ((System.Drawing.Image)(resources.GetObject("m_serverButton.Image")));
            this.m_serverButton.Location = new System.Drawing.Point(216, 128);
            this.m_serverButton.Name = "m_serverButton";
            this.m_serverButton.Size = new System.Drawing.Size(16, 16);
            this.m_serverButton.TabIndex = 215;
            this.m_serverButton.UseVisualStyleBackColor = false;
            this.m_serverButton.Click += new System.EventHandler(this.ServerButton_Clicked);
            // 
            // m_usersButton
            // 
            this.m_usersButton.BackColor = System.Drawing.Color.Transparent;
            this.m_usersButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_usersButton.Image = ((System.Drawing.Image)(resources.GetObject("m_usersButton.Image")));
            this.m_usersButton.Location = new System.Drawing.Point(216, 184);
            this.m_usersButton.Name = "m_usersButton";
            this.m_usersButton.Size = new System.Drawing.Size(16, 16);
            this.m_usersButton.TabIndex = 216;
            this.m_usersButton.UseVisualStyleBackColor = false;
            this.m_usersButton.Click += new System.EventHandler(this.UserButton_Clicked);
            // 
            // m_groupButton
            // 
            this.m_groupButton.BackColor = System.Drawing.Color.Transparent;
            this.m_groupButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_groupButton.Image = ((System.Drawing.Image)(resources.GetObject("m_groupButton.Image")));
            this.m_groupButton.Location = new System.Drawing.Point(216, 240);
            this.m_groupButton.Name = "m_groupButton";
            this.m_groupButton.Size = new System.Drawing.Size(16, 16);
            this.m_groupButton.TabIndex = 217;
            this.m_groupButton.UseVisualStyleBackColor = false;
            this.m_groupButton.Click += new System.EventHandler(this.GroupButton_Clicked);
            // 
            // m_dropboxButton
            // 
            this.m_dropboxButton.BackColor = System.Drawing.Color.Transparent;
            this.m_dropboxButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_dropboxButton.Image = ((System.Drawing.Image)(resources.GetObject("m_dropboxButton.Image")));
            this.m_dropboxButton.Location = new System.Drawing.Point(216, 296);
            this.m_dropboxButton.Name = "m_dropboxButton";
            this.m_dropboxButton.Size = new System.Drawing.Size(16, 16);
            this.m_dropboxButton.TabIndex = 218;
            this.m_dropboxButton.UseVisualStyleBackColor = false;
            this.m_dropboxButton.Click += new System.EventHandler(this.DropboxButton_Clicked);
            // 
            // linkLabel_Return
            // 
            this.linkLabel_Return.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel_Return.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.linkLabel_Return.Location = new System.Drawing.Point(448, 392);
            this.linkLabel_Return.Name = "linkLabel_Return";
            this.linkLabel_Return.Size = new System.Drawing.Size(224, 23);
            this.linkLabel_Return.TabIndex = 220;
            this.linkLabel_Return.TabStop = true;
            this.linkLabel_Return.Text = "Return to Recovery Archive List";
            this.linkLabel_Return.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.linkLabel_Return.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_Return_LinkClicked);
            // 
            // m_mailboxCountLabel
            // 
            this.m_mailboxCountLabel.Location = new System.Drawing.Point(128, 24);
            this.m_mailboxCountLabel.Name = "m_mailboxCountLabel";
            this.m_mailboxCountLabel.Size = new System.Drawing.Size(56, 16);
            this.m_mailboxCountLabel.TabIndex = 223;
            this.m_mailboxCountLabel.Text = "123456";
            this.m_mailboxCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(120, 16);
            this.label5.TabIndex = 223;
            this.label5.Text = "Mailboxes in Archive:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 40);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(120, 16);
            this.label7.TabIndex = 223;
            this.label7.Text = "Recovered:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_recoveredCountLabel
            // 
            this.m_recoveredCountLabel.Location = new System.Drawing.Point(128, 40);
            this.m_recoveredCountLabel.Name = "m_recoveredCountLabel";
            this.m_recoveredCountLabel.Size = new System.Drawing.Size(56, 16);
            this.m_recoveredCountLabel.TabIndex = 223;
            this.m_recoveredCountLabel.Text = "123456";
            this.m_recoveredCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_recoveryProgressBar);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.m_mailboxCountLabel);
            this.groupBox1.Controls.Add(this.m_recoveredCountLabel);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.m_viewUsersLinkLabel);
            this.groupBox1.Controls.Add(this.m_viewLogLinkLabel);
            this.groupBox1.Location = new System.Drawing.Point(0, 64);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(192, 120);
            this.groupBox1.TabIndex = 225;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Recovery Progress";
            // 
            // m_recoveryProgressBar
            // 
            this.m_recoveryProgressBar.Location = new System.Drawing.Point(8, 64);
            this.m_recoveryProgressBar.Name = "m_recoveryProgressBar";
            this.m_recoveryProgressBar.Size = new System.Drawing.Size(176, 8);
            this.m_recoveryProgressBar.TabIndex = 224;
            // 
            // m_viewUsersLinkLabel
            // 
            this.m_viewUsersLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_viewUsersLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_viewUsersLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_viewUsersLinkLabel.Location = new System.Drawing.Point(8, 80);
            this.m_viewUsersLinkLabel.Name = "m_viewUsersLinkLabel";
            this.m_viewUsersLinkLabel.Size = new System.Drawing.Size(80, 16);
            this.m_viewUsersLinkLabel.TabIndex = 226;
            this.m_viewUsersLinkLabel.TabStop = true;
            this.m_viewUsersLinkLabel.Text = "User Status ...";
            this.m_viewUsersLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_viewUsersLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ViewUsersLinkLabel_LinkClicked);
            // 
            // m_viewLogLinkLabel
            // 
            this.m_viewLogLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_viewLogLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_viewLogLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_viewLogLinkLabel.Location = new System.Drawing.Point(8, 104);
            this.m_viewLogLinkLabel.Name = "m_viewLogLinkLabel";
            this.m_viewLogLinkLabel.Size = new System.Drawing.Size(120, 13);
            this.m_viewLogLinkLabel.TabIndex = 226;
            this.m_viewLogLinkLabel.TabStop = true;
            this.m_viewLogLinkLabel.Text = "View Recovery Log";
            this.m_viewLogLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_viewLogLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ViewLogLinkLabel_LinkClicked);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.m_matchedCountLabel);
            this.groupBox2.Controls.Add(this.m_unmatchedCountLabel);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.linkLabel1);
            this.groupBox2.Location = new System.Drawing.Point(0, 192);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(192, 96);
            this.groupBox2.TabIndex = 225;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Analysis Results";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 16);
            this.label1.TabIndex = 223;
            this.label1.Text = "Matched to a user:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_matchedCountLabel
            // 
            this.m_matchedCountLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_matchedCountLabel.Location = new System.Drawing.Point(128, 24);
            this.m_matchedCountLabel.Name = "m_matchedCountLabel";
            this.m_matchedCountLabel.Size = new System.Drawing.Size(56, 16);
            this.m_matchedCountLabel.TabIndex = 223;
            this.m_matchedCountLabel.Text = "123456";
            this.m_matchedCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_unmatchedCountLabel
            // 
            this.m_unmatchedCountLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_unmatchedCountLabel.Location = new System.Drawing.Point(128, 40);
            this.m_unmatchedCountLabel.Name = "m_unmatchedCountLabel";
            this.m_unmatchedCountLabel.Size = new System.Drawing.Size(56, 16);
            this.m_unmatchedCountLabel.TabIndex = 223;
            this.m_unmatchedCountLabel.Text = "123456";
            this.m_unmatchedCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(8, 40);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(120, 16);
            this.label11.TabIndex = 223;
            this.label11.Text = "Unmatched mailboxes:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // linkLabel1
            // 
            this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.linkLabel1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabel1.Location = new System.Drawing.Point(8, 72);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(80, 16);
            this.linkLabel1.TabIndex = 226;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Analyze Again";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_Analyze_LinkClicked);
            // 
            // m_allUsersLabel
            // 
            this.m_allUsersLabel.Location = new System.Drawing.Point(248, 96);
            this.m_allUsersLabel.Name = "m_allUsersLabel";
            this.m_allUsersLabel.Size = new System.Drawing.Size(424, 16);
            this.m_allUsersLabel.TabIndex = 226;
            this.m_allUsersLabel.Text = "Recover all users with mail in their TELLERA mailboxes";
            // 
            // m_serverLabel
            // 
            this.m_serverLabel.Location = new System.Drawing.Point(248, 152);
            this.m_serverLabel.Name = "m_serverLabel";
            this.m_serverLabel.Size = new System.Drawing.Size(424, 16);
            this.m_serverLabel.TabIndex = 226;
            this.m_serverLabel.Text = "Select users to recover by routing group, server, or store";
            // 
            // m_usersLabel
            // 
            this.m_usersLabel.Location = new System.Drawing.Point(248, 208);
            this.m_usersLabel.Name = "m_usersLabel";
            this.m_usersLabel.Size = new System.Drawing.Size(424, 16);
            this.m_usersLabel.TabIndex = 226;
            this.m_usersLabel.Text = "Pick individual users to recover";
            // 
            // m_groupLabel
            // 
            this.m_groupLabel.Location = new System.Drawing.Point(248, 264);
            this.m_groupLabel.Name = "m_groupLabel";
            this.m_groupLabel.Size = new System.Drawing.Size(424, 16);
            this.m_groupLabel.TabIndex = 226;
            this.m_groupLabel.Text = "Select users to recover by mailing list membership";
            // 
            // m_journalConfigLinkLabel
            // 
            this.m_journalConfigLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_journalConfigLinkLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_journalConfigLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_journalConfigLinkLabel.Location = new System.Drawing.Point(0, 392);
            this.m_journalConfigLinkLabel.Name = "m_journalConfigLinkLabel";
            this.m_journalConfigLinkLabel.Size = new System.Drawing.Size(343, 23);
            this.m_journalConfigLinkLabel.TabIndex = 213;
            this.m_journalConfigLinkLabel.TabStop = true;
            this.m_journalConfigLinkLabel.Text = "Configure Journaling ...";
            this.m_journalConfigLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_journalConfigLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.JournalConfigLinkLabel_LinkClicked);
            // 
            // m_discoveryButton
            // 
            this.m_discoveryButton.BackColor = System.Drawing.Color.Transparent;
            this.m_discoveryButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_discoveryButton.Image = ((System.Drawing.Image)(resources.GetObject("m_discoveryButton.Image")));
            this.m_discoveryButton.Location = new System.Drawing.Point(216, 168);
            this.m_discoveryButton.Name = "m_discoveryButton";
            this.m_discoveryButton.Size = new System.Drawing.Size(16, 16);
            this.m_discoveryButton.TabIndex = 228;
            this.m_discoveryButton.UseVisualStyleBackColor = false;
            this.m_discoveryButton.Visible = false;
            this.m_discoveryButton.Click += new System.EventHandler(this.m_discoveryButton_Click);
            // 
            // m_discoveryLinkLabel
            // 
            this.m_discoveryLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_discoveryLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_discoveryLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_discoveryLinkLabel.Location = new System.Drawing.Point(240, 168);
            this.m_discoveryLinkLabel.Name = "m_discoveryLinkLabel";
            this.m_discoveryLinkLabel.Size = new System.Drawing.Size(232, 16);
            this.m_discoveryLinkLabel.TabIndex = 227;
            this.m_discoveryLinkLabel.TabStop = true;
            this.m_discoveryLinkLabel.Text = "Discovery Archive";
            this.m_discoveryLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_discoveryLinkLabel.Visible = false;
            this.m_discoveryLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_discoveryLinkLabel_LinkClicked);
            // 
            // m_discoveryLabel
            // 
            this.m_discoveryLabel.Location = new System.Drawing.Point(248, 192);
            this.m_discoveryLabel.Name = "m_discoveryLabel";
            this.m_discoveryLabel.Size = new System.Drawing.Size(424, 16);
            this.m_discoveryLabel.TabIndex = 229;
            this.m_discoveryLabel.Text = "Select user to be used for discovery archive import";
            this.m_discoveryLabel.Visible = false;
            // 
            // TaskSelectPage
            // 
            this.Name = "TaskSelectPage";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        #endregion

        private void linkLabel_Analyze_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Analyze Again steps back one panel instead of jumping by name, so it depends on the
            // page order.
            PrevPanel();
        }

        /// <summary>
        /// Leaves the task choice and goes back to the page registered as archive, without touching
        /// the recovery selection.
        /// </summary>
        private void linkLabel_Return_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            Wizard.ReturnToPage("archive");
        }

        private void linkLabel_All_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Clearing first leaves exactly one AllUsersSet in the selection and drops any earlier
            // server, user or group picks.
            Context.Session.RecoverySetSelection.Clear();
            // This single set covers every user, so no picker page follows.
            Context.Session.RecoverySetSelection.Add(new AllUsersSet());

            // Skips the selection pages and goes straight to the page registered as summary.
            Wizard.JumpToPage("summary");
        }

        private void linkLabel_Server_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // The cast requires the page registered as "server" to be a ServerSelectPage,
            // otherwise it throws InvalidCastException. The same holds for "user" and "group"
            // below.
            ServerSelectPage serverPage = (ServerSelectPage)Wizard.GetPage("server");
            
            // The selection is reset on every entry from this page, before the jump.
            serverPage.ResetSelection();

            // Jumps by page name, so the server page must be registered under this key.
            Wizard.JumpToPage("server");
        }

        private void linkLabel_User_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Same pattern as the server link: fetch the registered page, reset its selection,
            // then jump.
            UserSelectPage userPage = (UserSelectPage)Wizard.GetPage("user");
            userPage.ResetSelection();

            Wizard.JumpToPage("user");
        }
        
        private void linkLabel_Group_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            GroupSelectPage groupPage = (GroupSelectPage)Wizard.GetPage("group");
            // The reset happens before JumpToPage, so the group page opens with no leftover
            // choices.
            groupPage.ResetSelection();
            Wizard.JumpToPage("group");
        }
        
        private void linkLabel_Dropbox_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // No selection is reset here, and the link and its button are enabled only when
            // PageActivated found a dropbox that can import.
            Wizard.JumpToPage("dropbox");
        }

        /// <summary>
        /// This runs on every activation, so counts, visibility and enabled states reflect work
        /// done since the last visit.
        /// </summary>
        public override void PageActivated()
        {
            // Both totals are read once and reused for the labels, the progress bar and the log
            // link, so they agree within one activation.
            int archiveTotal = Context.ArchiveDirectory.TotalCount;
            // RecoveryCount is subtracted from the total, so it is read as the number still left.
            // For example, a total of 120 and a RecoveryCount of 45 shows 75 recovered.
            int recoveredTotal = archiveTotal - Context.ArchiveDirectory.RecoveryCount;

            // hide the picker buttons if we're recovering from national archive
            if (Context.ArchiveDirectory.FormatType == Archive.ArchiveType.NATIONAL_XML)
            {
                // National XML archives offer only the discovery task, so all five picker rows,
                // dropbox included, are hidden and the discovery row is shown.
                m_allUsersButton.Hide();
                m_allUsersLinkLabel.Hide();
                m_allUsersLabel.Hide();
                m_serverButton.Hide();
                m_serverLinkLabel.Hide();
                m_serverLabel.Hide();
                m_usersButton.Hide();
                m_usersLinkLabel.Hide();
                m_usersLabel.Hide();
                m_groupButton.Hide();
                m_groupLinkLabel.Hide();
                m_groupLabel.Hide();
                m_dropboxButton.Hide();
                m_dropBoxLinkLabel.Hide();
                m_discoveryLabel.Show();
                m_discoveryButton.Show();
                m_discoveryLinkLabel.Show();
            }
            else
            {
                // Any other format brings the picker rows back and hides the discovery row,
                // undoing what a national activation did.
                m_allUsersButton.Show();
                m_allUsersLinkLabel.Show();
                m_allUsersLabel.Show();
                m_serverButton.Show();
                m_serverLinkLabel.Show();
                m_serverLabel.Show();
                m_usersButton.Show();
                m_usersLinkLabel.Show();
                m_usersLabel.Show();
                // When group data is ignored, the group controls are not touched here. The Enabled
                // check further down still disables them.
                if (!RecoveryContext.Instance.Options.IgnoreDListAndGroupsData)
                {
                    m_groupButton.Show();
                    m_groupLinkLabel.Show();
                    m_groupLabel.Show();
                }
                m_dropboxButton.Show();
                m_dropBoxLinkLabel.Show();
                m_discoveryLabel.Hide();
                m_discoveryButton.Hide();
                m_discoveryLinkLabel.Hide();
            }

            // The designer placeholder texts are replaced here on each activation.
            m_mailboxCountLabel.Text = archiveTotal.ToString();
            m_recoveredCountLabel.Text = recoveredTotal.ToString();
            m_matchedCountLabel.Text = Context.ArchiveDirectory.MatchedCount.ToString();
            // The unmatched figure comes from Mailboxes.Count, not TotalCount. With 100 mailboxes
            // and 60 matched, it shows 40.
            m_unmatchedCountLabel.Text = (Context.ArchiveDirectory.Mailboxes.Count -
                                          Context.ArchiveDirectory.MatchedCount).ToString();

            m_recoveryProgressBar.Minimum = 0;
            // Maximum is set before Value because a ProgressBar throws ArgumentOutOfRangeException
            // when Value lies outside Minimum..Maximum. Value must stay between 0 and
            // archiveTotal, so RecoveryCount must not exceed TotalCount.
            m_recoveryProgressBar.Maximum = archiveTotal;
            m_recoveryProgressBar.Value = recoveredTotal;

            // The log link stays disabled until at least one mailbox counts as recovered.
            m_viewLogLinkLabel.Enabled = (recoveredTotal > 0);

            // make sure it has something to import
            bool canImport = (Context.ArchiveDirectory.Dropbox != null &&
                               Context.ArchiveDirectory.Dropbox.Status.CanImport);
            // A missing dropbox disables the option the same way as one with nothing to import.
            m_dropBoxLinkLabel.Enabled = canImport;
            // A dropbox whose status says it cannot import leaves both controls visible but
            // disabled.
            m_dropboxButton.Enabled = canImport;

            // Groups are blocked by this test only when a brief analysis ran and the directory
            // reports a secondary sync manager.
            bool canChooseGroup = !Context.BriefAnalyze || !Context.ArchiveDirectory.IsSecondarySyncManager();

            // don't allow the Group if group data is ignored
            if (RecoveryContext.Instance.Options.IgnoreDListAndGroupsData)
                canChooseGroup = false;

            // For example, BriefAnalyze true together with a secondary sync manager gives false,
            // so both group controls are disabled even when shown.
            m_groupLinkLabel.Enabled = canChooseGroup;
            m_groupButton.Enabled = canChooseGroup;

            // Change the link text if the archive has a saved journal config.
            if (Context.ArchiveDirectory.HasSavedJournalConfig())
            {
                // Only the caption changes; the click still opens the same journaling dialog.
                m_journalConfigLinkLabel.Text = "Apply Configured Journal Settings...";
            }
        }

        private void ViewUsersLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // The dialog is disposed when ShowDialog returns, because a modal form is not disposed
            // on close.
            using (UserListForm listDlg = new UserListForm())
            {
                // ShowDialog blocks until the user closes the list, with this page as owner.
                listDlg.ShowDialog(this);
            }
        }

        private void ViewLogLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Showing the log is handed to the application singleton; the link is enabled only
            // when recoveredTotal is above zero.
            RecoveryApplication.Instance.ViewLog();
        }

        private void AllButton_Clicked(object sender, System.EventArgs e)
        {
            // The button handlers forward null event args, so the link handlers they call must
            // never read e.
            linkLabel_All_LinkClicked(sender, null);        
        }

        private void ServerButton_Clicked(object sender, System.EventArgs e)
        {
            // Passes the button as sender; the link handler uses neither argument.
            linkLabel_Server_LinkClicked(sender, null);
        }

        private void UserButton_Clicked(object sender, System.EventArgs e)
        {
            linkLabel_User_LinkClicked(sender, null);
        }

        private void GroupButton_Clicked(object sender, System.EventArgs e)
        {
            linkLabel_Group_LinkClicked(sender, null);
        }

        private void DropboxButton_Clicked(object sender, System.EventArgs e)
        {
            linkLabel_Dropbox_LinkClicked(sender, null);
        }

        private void JournalConfigLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Disposed at the end of the using block for the same reason as the user list dialog.
            using (JournalingConfigForm configForm = new JournalingConfigForm())
            {
                // The tree is filled before the modal dialog opens, so it is populated when first
                // shown.
                configForm.PopulateTree();
                configForm.ShowDialog(this);
            }
        }

        private void m_discoveryLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Reached only from the discovery row, which PageActivated shows only for national XML
            // archives.
            Wizard.JumpToPage("discovery");
        }

        private void m_discoveryButton_Click(object sender, System.EventArgs e)
        {
            // Like the other icon buttons, forwards to its link handler with null event args.
            m_discoveryLinkLabel_LinkClicked(sender, null);
        }
    }
}

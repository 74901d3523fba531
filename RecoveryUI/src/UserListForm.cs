/*
 * Shows a dialog that lists recovery users, filtered by view mode, server and search text. On
 * load, the server list is built from the archive directory's topology, and the user list is
 * filled once. After that, each committed drop-down change and each Search or Reset click goes
 * through PopulateUserList. PopulateUserList passes the current filter state to the user list
 * control. Status messages raised by that control appear in the bottom label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security;
using System.IO;
using Microsoft.Win32;
using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery.UI
{
	public class UserListForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox m_serverDropDown;
		private System.Windows.Forms.ComboBox m_viewModeDropDown;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox m_searchTextBox;
		private System.Windows.Forms.Button m_showAllButton;
		private System.Windows.Forms.Button m_searchButton;
		private System.Windows.Forms.Button m_closeButton;
		private UserListControl m_userListView;
		private System.Windows.Forms.Label m_statusMsgLabel;
		
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The constructor replaces this with branded text before InitializeComponent runs, because
		/// InitializeComponent adds it as the third view-mode item.
		/// </summary>
		private string m_unmatchedMailboxes = "Unmatched TELLERA mailboxes";

		public UserListForm()
		{
			TELLERA.Components.Utils.Brander b = TELLERA.Components.Utils.Brander.getInstance();

			m_unmatchedMailboxes = b.getBrandedText("BrandingText", 
				"RecoveryWizard.UI.treeListView.UserListForm.unmatchedMailboxes",
				m_unmatchedMailboxes);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must follow InitializeComponent, which sets StatusType to Brief, so that Full wins.
			m_userListView.StatusType = UserStatusType.Full;
			m_userListView.IncludeDropbox = true;

			m_userListView.StatusChanged += new UserListStatusChange(UserListView_StatusChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_serverDropDown = new System.Windows.Forms.ComboBox();
			this.m_viewModeDropDown = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.m_searchTextBox = new System.Windows.Forms.TextBox();
			this.m_showAllButton = new System.Windows.Forms.Button();
			this.m_searchButton = new System.Windows.Forms.Button();
			this.m_closeButton = new System.Windows.Forms.Button();
			this.m_userListView = new TELLERA.Recovery.UI.UserListControl();
			this.m_statusMsgLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// serverDropDown
			// 
			this.m_serverDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_serverDropDown.Location = new System.Drawing.Point(344, 8);
			this.m_serverDropDown.Name = "m_serverDropDown";
			this.m_serverDropDown.Size = new System.Drawing.Size(224, 21);
			this.m_serverDropDown.TabIndex = 40;
			this.m_serverDropDown.SelectionChangeCommitted += new System.EventHandler(this.ServerDropDown_SelectedIndexChanged);
			// 
			// viewModeDropDown
			// 
			this.m_viewModeDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_viewModeDropDown.Items.AddRange(new object[] {
																   "All users",
																   "Users with mail to import",
																   this.m_unmatchedMailboxes});							   
			this.m_viewModeDropDown.Location = new System.Drawing.Point(48, 8);
			this.m_viewModeDropDown.Name = "m_viewModeDropDown";
			this.m_viewModeDropDown.Size = new System.Drawing.Size(208, 21);
			this.m_viewModeDropDown.TabIndex = 38;
			this.m_viewModeDropDown.SelectionChangeCommitted += new System.EventHandler(this.ViewModeDropDown_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Location = new System.Drawing.Point(296, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 21);
			this.label3.TabIndex = 41;
			this.label3.Text = "Server:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 21);
			this.label2.TabIndex = 39;
			this.label2.Text = "View:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// searchTextBox
			// 
			this.m_searchTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.m_searchTextBox.Location = new System.Drawing.Point(8, 336);
			this.m_searchTextBox.Name = "m_searchTextBox";
			this.m_searchTextBox.Size = new System.Drawing.Size(192, 20);
			this.m_searchTextBox.TabIndex = 37;
			this.m_searchTextBox.Text = "";
			// 
			// showAllButton
			// 
			this.m_showAllButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.m_showAllButton.Location = new System.Drawing.Point(296, 336);
			this.m_showAllButton.Name = "m_showAllButton";
			this.m_showAllButton.Size = new System.Drawing.Size(75, 20);
			this.m_showAllButton.TabIndex = 35;
			this.m_showAllButton.Text = "Reset";
			this.m_showAllButton.Click += new System.EventHandler(this.ShowAllButton_Click);
			// 
			// searchButton
			// 
			this.m_searchButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.m_searchButton.Location = new System.Drawing.Point(208, 336);
			this.m_searchButton.Name = "m_searchButton";
			this.m_searchButton.Size = new System.Drawing.Size(72, 20);
			this.m_searchButton.TabIndex = 36;
			this.m_searchButton.Text = "Search";
			this.m_searchButton.Click += new System.EventHandler(this.SearchButton_Click);
			// 
			// closeButton
			// 
			this.m_closeButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_closeButton.Location = new System.Drawing.Point(496, 360);
			this.m_closeButton.Name = "m_closeButton";
			this.m_closeButton.TabIndex = 42;
			this.m_closeButton.Text = "Close";
			// 
			// userListView
			// 
			this.m_userListView.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.m_userListView.Location = new System.Drawing.Point(8, 40);
			this.m_userListView.Name = "m_userListView";
			this.m_userListView.Size = new System.Drawing.Size(560, 288);
			this.m_userListView.StatusType = TELLERA.Recovery.UI.UserStatusType.Brief;
			this.m_userListView.TabIndex = 43;
			this.m_userListView.View = System.Windows.Forms.View.Details;
			this.m_statusMsgLabel.Location = new System.Drawing.Point(8, 368);
			this.m_statusMsgLabel.Name = "m_statusMsgLabel";
			this.m_statusMsgLabel.Size = new System.Drawing.Size(464, 16);
			this.m_statusMsgLabel.TabIndex = 44;
			// 
			// UserListForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_closeButton;
			this.ClientSize = new System.Drawing.Size(576, 389);
			this.Controls.Add(this.m_statusMsgLabel);
			this.Controls.Add(this.m_userListView);
			this.Controls.Add(this.m_closeButton);
			this.Controls.Add(this.m_serverDropDown);
			this.Controls.Add(this.m_viewModeDropDown);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_searchTextBox);
			this.Controls.Add(this.m_showAllButton);
			this.Controls.Add(this.m_searchButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserListForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Recovery Users";
			this.Load += new System.EventHandler(this.UserListForm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void PopulateUserList()
		{
			// The view-mode item index is cast directly to the enum, so reordering the drop-down
			// items changes which filter mode is sent.
			UserListFilterMode mode = (UserListFilterMode)m_viewModeDropDown.SelectedIndex;
			m_userListView.PopulateUserList(m_searchTextBox.Text, (string)m_serverDropDown.SelectedItem, mode);
		}

		private void ViewModeDropDown_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PopulateUserList();
			m_userListView.Focus();
		}

		private void ServerDropDown_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PopulateUserList();
			m_userListView.Focus();
		}

		private void ShowAllButton_Click(object sender, System.EventArgs e)
		{
			// Clears only the search text and keeps the current view and server selections.
			m_searchTextBox.Text = "";
			PopulateUserList();
		}

		private void SearchButton_Click(object sender, System.EventArgs e)
		{
			PopulateUserList();
		}

		private void UserListForm_Load(object sender, System.EventArgs e)
		{
		
			m_serverDropDown.Items.Add( "All Servers" );

			// Get the list of servers
			RecoveryArchiveDirectory dir = RecoveryApplication.Context.ArchiveDirectory;
			foreach( TELLERA.Components.Synchronization.Directory.Server server in dir.Topology.Servers )
			{
				m_serverDropDown.Items.Add( server.displayName );
			}

			if( dir.Dropbox != null || dir.Mailboxes.Count > dir.MatchedCount )
			{
				m_serverDropDown.Items.Add( "<none>" );
			}				

			// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the list
			// is filled explicitly below.
			m_viewModeDropDown.SelectedIndex = 0;
			m_serverDropDown.SelectedIndex = 0;

			PopulateUserList();
		}

		private void UserListView_StatusChanged( string msg )
		{
			m_statusMsgLabel.Text = msg;
		}
	}
}

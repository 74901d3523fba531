/*
 * A wizard page where the operator picks the mailboxes to recover. The left list shows archive
 * users, filtered by the view-mode drop-down and the search text. Add and Remove move entries into
 * the right list, and m_selectedUsers holds the same MailboxDesc objects as the Tags of that
 * list's items. Continue copies that set into the session's recovery set selection and jumps to
 * the "summary" page. Defaults are set on the first activation only, while the user list is
 * reloaded on every activation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.Recovery.UI;
using TELLERA.Recovery.Archive;
using TELLERA.Recovery.Util;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// Summary description for UserSelectPage.
	/// </summary>
	public class UserSelectPage : WizardPanelForm
	{
		private LinkLabel backButton;
		private LinkLabel ContinueButton;
		private System.ComponentModel.IContainer components;

		private TextBox m_searchTextBox;
		private Button m_searchButton;
		private Button m_showAllButton;
		private UserListControl m_userListControl;
		private ListView m_selectedUsersControl;
		private Button m_addButton;
		private Button m_removeButton;
		private Button m_propertiesButton;
		private ColumnHeader m_selectUserColumn;
		private ComboBox m_viewModeDropDown;
		private Label label2;

		/// <summary>
		/// The chosen MailboxDesc objects, kept in step with m_selectedUsersControl so the
		/// duplicate check and Continue never read back from the ListView.
		/// </summary>
		private Set m_selectedUsers = new Set();
		/// <summary>
		/// Makes the defaults below apply once, so coming back to this page keeps the operator's
		/// search text and view mode.
		/// </summary>
		private bool m_userControlInited = false;
		private Label m_statusMsgLabel;

		public UserSelectPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Status text reported by the user list is shown in the label under the list.
			m_userListControl.StatusChanged += new UserListStatusChange(UserListControl_StatusChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.backButton = new System.Windows.Forms.LinkLabel();
            this.ContinueButton = new System.Windows.Forms.LinkLabel();
            this.m_searchTextBox = new System.Windows.Forms.TextBox();
            this.m_searchButton = new System.Windows.Forms.Button();
            this.m_showAllButton = new System.Windows.Forms.Button();
            this.m_userListControl = new TELLERA.Recovery.UI.UserListControl();
            this.m_addButton = new System.Windows.Forms.Button();
            this.m_removeButton = new System.Windows.Forms.Button();
            this.m_selectedUsersControl = new System.Windows.Forms.ListView();
            this.m_selectUserColumn = new System.Windows.Forms.ColumnHeader();
            this.m_propertiesButton = new System.Windows.Forms.Button();
            this.m_viewModeDropDown = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_statusMsgLabel = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_statusMsgLabel);
            this.panel1.Controls.Add(this.m_viewModeDropDown);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.m_selectedUsersControl);
            this.panel1.Controls.Add(this.m_addButton);
            this.panel1.Controls.Add(this.m_userListControl);
            this.panel1.Controls.Add(this.m_searchTextBox);
            this.panel1.Controls.Add(this.m_searchButton);
            this.panel1.Controls.Add(this.m_showAllButton);
            this.panel1.Controls.Add(this.backButton);
            this.panel1.Controls.Add(this.ContinueButton);
            this.panel1.Controls.Add(this.m_removeButton);
            this.panel1.Controls.Add(this.m_propertiesButton);
            this.panel1.Location = new System.Drawing.Point(32, 8);
            this.panel1.Name = "panel1";
            this.panel1.Controls.SetChildIndex(this.m_propertiesButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_removeButton, 0);
            this.panel1.Controls.SetChildIndex(this.ContinueButton, 0);
            this.panel1.Controls.SetChildIndex(this.backButton, 0);
            this.panel1.Controls.SetChildIndex(this.label_Description, 0);
            this.panel1.Controls.SetChildIndex(this.m_showAllButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_searchButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_searchTextBox, 0);
            this.panel1.Controls.SetChildIndex(this.m_userListControl, 0);
            this.panel1.Controls.SetChildIndex(this.m_addButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_selectedUsersControl, 0);
            this.panel1.Controls.SetChildIndex(this.label2, 0);
            this.panel1.Controls.SetChildIndex(this.m_viewModeDropDown, 0);
            this.panel1.Controls.SetChildIndex(this.m_statusMsgLabel, 0);
            // 
            // label_Description
            // 
            this.label_Description.Name = "label_Description";
            this.label_Description.Size = new System.Drawing.Size(672, 32);
            this.label_Description.Text = "Select one or more users to recover. Use the text box at the bottom of the form to" +
                " search for users by name. You can view information about the selected user\'s ma" +
                "ilbox using the Properties button.";
            // 
            // backButton
            // 
            this.backButton.BackColor = System.Drawing.Color.Transparent;
            this.backButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.backButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.backButton.Location = new System.Drawing.Point(552, 392);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(40, 23);
            this.backButton.TabIndex = 213;
            this.backButton.TabStop = true;
            this.backButton.Text = "Back";
            this.backButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.backButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.backButton_LinkClicked);
            // 
            // ContinueButton
            // 
            this.ContinueButton.BackColor = System.Drawing.Color.Transparent;
            this.ContinueButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ContinueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ContinueButton.Location = new System.Drawing.Point(600, 392);
            this.ContinueButton.Name = "ContinueButton";
            this.ContinueButton.Size = new System.Drawing.Size(72, 23);
            this.ContinueButton.TabIndex = 212;
            this.ContinueButton.TabStop = true;
            this.ContinueButton.Text = "Continue";
            this.ContinueButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ContinueButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ContinueButton_LinkClicked);
            // 
            // m_searchTextBox
            // 
            this.m_searchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_searchTextBox.Location = new System.Drawing.Point(0, 360);
            this.m_searchTextBox.Name = "m_searchTextBox";
            this.m_searchTextBox.Size = new System.Drawing.Size(200, 20);
            this.m_searchTextBox.TabIndex = 216;
            this.m_searchTextBox.Text = "";
            // 
            // m_searchButton
            // 
            this.m_searchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_searchButton.BackColor = System.Drawing.SystemColors.Control;
            this.m_searchButton.Location = new System.Drawing.Point(208, 360);
            this.m_searchButton.Name = "m_searchButton";
            this.m_searchButton.Size = new System.Drawing.Size(56, 20);
            this.m_searchButton.TabIndex = 215;
            this.m_searchButton.Text = "Search";
            this.m_searchButton.Click += new System.EventHandler(this.SearchButton_Click);
            // 
            // m_showAllButton
            // 
            this.m_showAllButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_showAllButton.BackColor = System.Drawing.SystemColors.Control;
            this.m_showAllButton.Location = new System.Drawing.Point(280, 360);
            this.m_showAllButton.Name = "m_showAllButton";
            this.m_showAllButton.Size = new System.Drawing.Size(56, 20);
            this.m_showAllButton.TabIndex = 214;
            this.m_showAllButton.Text = "Reset";
            this.m_showAllButton.Click += new System.EventHandler(this.ShowAllButton_Click);
            // 
            // m_userListControl
            // 
            this.m_userListControl.FullRowSelect = true;
            this.m_userListControl.HideSelection = false;
            this.m_userListControl.Location = new System.Drawing.Point(0, 64);
            this.m_userListControl.Name = "m_userListControl";
            this.m_userListControl.Size = new System.Drawing.Size(336, 288);
            this.m_userListControl.StatusType = TELLERA.Recovery.UI.UserStatusType.Brief;
            this.m_userListControl.TabIndex = 217;
            this.m_userListControl.View = System.Windows.Forms.View.Details;
            this.m_userListControl.DoubleClick += new System.EventHandler(this.UserListControl_DoubleClick);
            // 
            // m_addButton
            // 
            this.m_addButton.BackColor = System.Drawing.SystemColors.Control;
            this.m_addButton.Location = new System.Drawing.Point(346, 144);
            this.m_addButton.Name = "m_addButton";
            this.m_addButton.TabIndex = 218;
            this.m_addButton.Text = "Add >>";
            this.m_addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // m_removeButton
            // 
            this.m_removeButton.BackColor = System.Drawing.SystemColors.Control;
            this.m_removeButton.Location = new System.Drawing.Point(346, 176);
            this.m_removeButton.Name = "m_removeButton";
            this.m_removeButton.TabIndex = 218;
            this.m_removeButton.Text = "<< Remove";
            this.m_removeButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // m_selectedUsersControl
            // 
            this.m_selectedUsersControl.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_selectUserColumn});
            this.m_selectedUsersControl.FullRowSelect = true;
            this.m_selectedUsersControl.HideSelection = false;
            this.m_selectedUsersControl.Location = new System.Drawing.Point(431, 64);
            this.m_selectedUsersControl.Name = "m_selectedUsersControl";
            this.m_selectedUsersControl.Size = new System.Drawing.Size(239, 288);
            this.m_selectedUsersControl.TabIndex = 219;
            this.m_selectedUsersControl.View = System.Windows.Forms.View.Details;
            this.m_selectedUsersControl.DoubleClick += new System.EventHandler(this.PropertiesButton_Click);
            // 
            // m_selectUserColumn
            // 
            this.m_selectUserColumn.Text = "User";
            this.m_selectUserColumn.Width = 235;
            // 
            // m_propertiesButton
            // 
            this.m_propertiesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_propertiesButton.BackColor = System.Drawing.SystemColors.Control;
            this.m_propertiesButton.Location = new System.Drawing.Point(431, 360);
            this.m_propertiesButton.Name = "m_propertiesButton";
            this.m_propertiesButton.Size = new System.Drawing.Size(80, 20);
            this.m_propertiesButton.TabIndex = 214;
            this.m_propertiesButton.Text = "Properties";
            this.m_propertiesButton.Click += new System.EventHandler(this.PropertiesButton_Click);
            // 
            // m_viewModeDropDown
            // 
            this.m_viewModeDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_viewModeDropDown.Items.AddRange(new object[] {
            "All users in archive",
            "Users with mail to import",
            "Users not matched to a mailbox"});
            this.m_viewModeDropDown.Location = new System.Drawing.Point(48, 40);
            this.m_viewModeDropDown.Name = "m_viewModeDropDown";
            this.m_viewModeDropDown.Size = new System.Drawing.Size(208, 21);
            this.m_viewModeDropDown.TabIndex = 220;
            this.m_viewModeDropDown.SelectionChangeCommitted += new System.EventHandler(this.ViewModeDropDown_SelectionChangeCommitted);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(0, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 21);
            this.label2.TabIndex = 221;
            this.label2.Text = "View:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_statusMsgLabel
            // 
            this.m_statusMsgLabel.Location = new System.Drawing.Point(0, 384);
            this.m_statusMsgLabel.Name = "m_statusMsgLabel";
            this.m_statusMsgLabel.Size = new System.Drawing.Size(336, 32);
            this.m_statusMsgLabel.TabIndex = 222;
            // 
            // UserSelectPage
            // 
            this.Name = "UserSelectPage";
            this.panel1.ResumeLayout(false);

        }
        #endregion

		private void backButton_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			PrevPanel();
		}

		private void ContinueButton_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// With nothing chosen the page refuses to move on.
			if(m_selectedUsers.Count == 0)
			{
				MessageBox.Show("Please select at least one user before continuing.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// create recovery set selection based on selected users
			Context.Session.RecoverySetSelection.Clear();
			// The selection was cleared just above, so going Back and pressing Continue again
			// rebuilds it rather than adding duplicates; each mailbox becomes its own
			// SingleUserSet.
			foreach(MailboxDesc md in m_selectedUsers)
			{
				Context.Session.RecoverySetSelection.Add( new SingleUserSet( md ) );
			}

			// Navigation goes to the page by name rather than to the next panel.
			Wizard.JumpToPage("summary");
		}

		public override void PageActivated()
		{
			if( !m_userControlInited )
			{
				m_userControlInited = true;

				// setup user control
				m_searchTextBox.Text = "";
				// Index 1 is "Users with mail to import". A programmatic change does not raise
				// SelectionChangeCommitted, so the PopulateUserControl call below does the load.
				m_viewModeDropDown.SelectedIndex = 1;
			}
			
			PopulateUserControl();
		}

		private void PopulateUserControl()
		{
			// The cast turns the drop-down index into the enum value with that number, so the item
			// order must match the enum's numbering, e.g. index 2 gives value 2.
			UserListFilterMode mode = (UserListFilterMode) m_viewModeDropDown.SelectedIndex;
			// The search text is passed as typed, and is empty after Reset or the first
			// activation.
			m_userListControl.PopulateUserList( m_searchTextBox.Text, @"All Servers", mode );
		}

		/// <summary>
		/// Event handler for the search button.
		/// </summary>
		private void SearchButton_Click(object sender, System.EventArgs e)
		{
			PopulateUserControl();
		}

		/// <summary>
		/// Event handler for the show all button.
		/// </summary>
		private void ShowAllButton_Click(object sender, System.EventArgs e)
		{
			m_searchTextBox.Text = "";
			PopulateUserControl();
		}

		/// <summary>
		/// Event handler for the user list view mode.
		/// </summary>
		private void ViewModeDropDown_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			PopulateUserControl();
		}

		private string formatUser( MailUser mailUser )
		{
			// Produces text such as "DisplayName (ServerDisplayName)".
			return String.Format("{0} ({1})", mailUser.DisplayName, mailUser.ServerDisplayName );
		}

		private string formatMailboxName( MailboxDesc mailbox )
		{
			// A mailbox without an account shows its own name, followed by " to " and the target
			// user's text when one is mapped; the tripled capacity is only an initial size for the
			// builder.
			if( !mailbox.HasUserAccount )
			{
				//
				// mailbox without an account
				//
				System.Text.StringBuilder str = new System.Text.StringBuilder( mailbox.DisplayName.Length * 3 );
				str.Append( mailbox.DisplayName );
				if( mailbox.TargetUser != null )
				{
					str.Append( " to " );
					str.Append( formatUser( mailbox.TargetUser ) );
				}
				return str.ToString();
			}
			else
			{
				//
				// mailbox with an account
				//
				return formatUser( mailbox.User );
			}
		}


		/// <summary>
		/// Event handler for the add button.
		/// </summary>
		private void AddButton_Click(object sender, System.EventArgs e)
		{
			foreach(ListViewItem item in m_userListControl.SelectedItems)
			{
				// The Tag is cast to MailboxDesc, so every item in the user list must carry one.
				MailboxDesc mailbox = (MailboxDesc)item.Tag;

				// verify this user can be processed before adding to the selected list
				if( !mailbox.Status.CanImport )
					continue;

				// don't add duplicates
				if( m_selectedUsers.Contains( mailbox ) )
					continue;

				ListViewItem newItem = new ListViewItem(formatMailboxName( mailbox ));
				newItem.Tag = mailbox;
				m_selectedUsersControl.Items.Add(newItem);
				// item.Tag is the same object as mailbox, so the set and the new list item refer
				// to one MailboxDesc.
				m_selectedUsers.Add(item.Tag);
			}
		}

		/// <summary>
		/// Event handler for the remove button.
		/// </summary>
		private void RemoveButton_Click(object sender, System.EventArgs e)
		{
			// Copies the selection first, because removing items changes the live SelectedItems
			// collection during the loop.
			ArrayList selectedItemList = new ArrayList(m_selectedUsersControl.SelectedItems);
			foreach(ListViewItem item in selectedItemList)
			{
				m_selectedUsersControl.Items.Remove(item);
				m_selectedUsers.Remove(item.Tag);
			}
		}

		// trap double clicks in the user list control (this is lame)
		private void UserListControl_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-clicking adds the current selection through the same checks as the Add
			// button.
			AddButton_Click( sender, e );
		}


		/// <summary>
		/// Event handler for the properties button.
		/// </summary>
		private void PropertiesButton_Click(object sender, System.EventArgs e)
		{
			// Also runs on a double-click in the selected list; only the first selected item is
			// shown.
			if( m_selectedUsersControl.SelectedItems.Count == 0 )
				return;

			using( MailboxPropertiesForm dlg = new MailboxPropertiesForm() )
			{
				ListViewItem selectedItem = m_selectedUsersControl.SelectedItems[0];
				MailboxDesc currentMailbox = (MailboxDesc)selectedItem.Tag;
				dlg.Mailbox = currentMailbox;

				// The dialog is given the same MailboxDesc, so the item text is rebuilt after it
				// closes and any change made there appears in the list.
				dlg.ShowDialog( this );

				// update list
				selectedItem.Text = formatMailboxName( currentMailbox );
			}
		}

		/// <summary>
		/// Reset the selection in case the user wants to start a new import.
		/// </summary>
		public void ResetSelection()
		{
			// Both are cleared together to keep the list and the set in step.
			m_selectedUsersControl.Items.Clear();
			m_selectedUsers.Clear();
		}

		private void UserListControl_StatusChanged(string msg)
		{
			m_statusMsgLabel.Text = msg;
		}
	}
}

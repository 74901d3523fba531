/*
 * Shows the directory's user accounts as check-box rows on one wizard page and saves the mailbox
 * IDs of the checked rows into the app options. Each time the page is activated, it reloads the
 * rows from a new directory provider and disables Next. Ticking boxes, one at a time or with the
 * select-all box, turns Next back on through a shared handler that recomputes it. Next copies the
 * hidden ID column of the checked rows into SelectedMailboxes and will not advance when none are
 * checked.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.StorageManagementUtil.UI
{
	public class SelectUsersPage : WizardPanelForm
	{
		private IContainer components;

		private System.Windows.Forms.DataGridView _userGrid;

		private System.Windows.Forms.DataGridViewCheckBoxColumn _selectedColumn;

		/// <summary>
		/// Hidden column holding each row's SystemID, which Next reads as the stored value for a
		/// selected mailbox.
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn _mailboxIdColumn;

		private System.Windows.Forms.DataGridViewTextBoxColumn _mailboxUsername;

		private System.Windows.Forms.DataGridViewTextBoxColumn _mailboxServer;

		/// <summary>
		/// Hidden column holding the whole UserAccount object for each row.
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn useraccount;

		private System.Windows.Forms.CheckBox _selectAllUsersCB;

		public SelectUsersPage()
		{
			InitializeComponent();
		}

		public override void PageActivated()
		{
			base.PageActivated();
			// Next stays disabled until at least one row is checked; the grid click handler
			// re-enables it.
			base.Wizard.EnableButtons(false, false, true);
			base.Wizard.ShowBackButton(visible: true);
			base.Wizard.ShowNavigationButtons(visible: true);
			// The provider is disposed when this block ends, so the account enumeration is fully
			// consumed inside it.
			using (IDirectorySyncProvider directoryProvider = StorageManagementUtilApp.GetDirectoryProvider())
			{
				// If the box was checked, unchecking it fires SelectAllUsersCB_CheckedChanged,
				// which sets every old row's box to false and leaves Next disabled before the rows
				// are cleared.
				_selectAllUsersCB.Checked = false;
				_userGrid.Rows.Clear();
				// Values follow the column order: selected flag, mailbox ID, user name, server,
				// account object.
				foreach (UserAccount item in directoryProvider.GetUserAccountEnumerable(new string[0]))
				{
					int index = _userGrid.Rows.Add();
					_userGrid.Rows[index].SetValues(false, item.SystemID, item.DisplayName, item.HomeServerDisplayName, item);
				}
			}
			_userGrid.CellContentClick += UserGridCellContentClick;
		}

		public override bool Next()
		{
			// Cells[0] is the Selected check box and Cells[1] the hidden Mailbox ID column.
			List<string> list = (from row in _userGrid.Rows.Cast<DataGridViewRow>()
				where (bool)row.Cells[0].Value
				select row.Cells[1].Value as string).ToList();
			// With nothing selected, the wizard stays on this page.
			if (list.Count <= 0)
			{
				return false;
			}
			// Replaces any selection left from an earlier pass through this page rather than
			// appending to it.
			StorageManagementUtilApp.Options.SelectedMailboxes.Clear();
			StorageManagementUtilApp.Options.SelectedMailboxes.AddRange(list);
			return true;
		}

		private void UserGridCellContentClick(object sender, System.EventArgs e)
		{
			// A box still in edit mode has not committed its state to Value, so
			// EditedFormattedValue is read instead. Otherwise the click that just ticked the only
			// box would leave Next disabled.
			bool next = _userGrid.Rows.Cast<DataGridViewRow>().Any((DataGridViewRow row) => (row.Cells[0].IsInEditMode && (bool)row.Cells[0].EditedFormattedValue) || (!row.Cells[0].IsInEditMode && (bool)row.Cells[0].Value));
			base.Wizard.EnableButtons(false, next, true);
		}

		private void SelectAllUsersCB_CheckedChanged(object sender, System.EventArgs e)
		{
			bool value = _selectAllUsersCB.Checked;
			foreach (DataGridViewRow row in _userGrid.Rows)
			{
				row.Cells[0].Value = value;
			}
			// Recomputes whether Next is enabled; the handler ignores its arguments.
			UserGridCellContentClick(null, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The AddRange order below fixes the cell indices the rest of the class relies on: 0
		/// selected, 1 mailbox ID, 2 user name, 3 server, 4 account.
		/// </summary>
		private void InitializeComponent()
		{
			this._userGrid = new System.Windows.Forms.DataGridView();
			this._selectedColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this._mailboxIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._mailboxUsername = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._mailboxServer = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.useraccount = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._selectAllUsersCB = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)this._userGrid).BeginInit();
			this.SuspendLayout();
			this._userGrid.AllowUserToAddRows = false;
			this._userGrid.AllowUserToDeleteRows = false;
			this._userGrid.AllowUserToResizeRows = false;
			this._userGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._userGrid.Columns.AddRange(this._selectedColumn, this._mailboxIdColumn, this._mailboxUsername, this._mailboxServer, this.useraccount);
			this._userGrid.Cursor = System.Windows.Forms.Cursors.Default;
			this._userGrid.Location = new System.Drawing.Point(0, 0);
			this._userGrid.MultiSelect = false;
			this._userGrid.Name = "_userGrid";
			this._userGrid.RowHeadersVisible = false;
			this._userGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this._userGrid.Size = new System.Drawing.Size(652, 338);
			this._userGrid.TabIndex = 0;
			this._selectedColumn.HeaderText = "Selected";
			this._selectedColumn.Name = "_selectedColumn";
			this._mailboxIdColumn.HeaderText = "Mailbox ID";
			this._mailboxIdColumn.Name = "_mailboxIdColumn";
			this._mailboxIdColumn.ReadOnly = true;
			this._mailboxIdColumn.Visible = false;
			this._mailboxUsername.HeaderText = "User Name";
			this._mailboxUsername.Name = "_mailboxUsername";
			this._mailboxUsername.ReadOnly = true;
			this._mailboxServer.HeaderText = "Server";
			this._mailboxServer.Name = "_mailboxServer";
			this._mailboxServer.ReadOnly = true;
			this.useraccount.HeaderText = "Column1";
			this.useraccount.Name = "useraccount";
			this.useraccount.Visible = false;
			this._selectAllUsersCB.AutoSize = true;
			this._selectAllUsersCB.Location = new System.Drawing.Point(4, 343);
			this._selectAllUsersCB.Name = "_selectAllUsersCB";
			this._selectAllUsersCB.Size = new System.Drawing.Size(144, 17);
			this._selectAllUsersCB.TabIndex = 1;
			this._selectAllUsersCB.Text = "Select/Unselect all users";
			this._selectAllUsersCB.UseVisualStyleBackColor = true;
			this._selectAllUsersCB.CheckedChanged += new System.EventHandler(SelectAllUsersCB_CheckedChanged);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this._selectAllUsersCB);
			base.Controls.Add(this._userGrid);
			base.Name = "SelectUsersPage";
			base.Size = new System.Drawing.Size(652, 363);
			((System.ComponentModel.ISupportInitialize)this._userGrid).EndInit();
			this.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}

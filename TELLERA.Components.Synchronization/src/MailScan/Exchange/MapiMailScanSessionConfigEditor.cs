/*
 * Edits a MapiMailScanSessionConfig in a Windows Forms control. The constructor copies the start
 * time, retention, users and deleted-items flag into the controls, and ApplyConfigUpdates writes
 * them back. Users are held in a two-column DataTable bound to the grid. Cell validation rejects
 * bad user IDs while they are typed, and the write-back reads every row again before it replaces
 * the config's user list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using TELLERA.Components.Utils;
using DataGridViewDataErrorContexts = System.Windows.Forms.DataGridViewDataErrorContexts;

namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
	public partial class MapiMailScanSessionConfigEditor : MailScanSessionConfigEditor
	{
		#region MapiMailScanSessionConfigEditor
		#region MapiMailScanSessionConfigEditor Members

		public MapiMailScanSessionConfigEditor(
			IProviderManager providerManager
			, MailScanSessionConfigEditorMode mode
			, MapiMailScanSessionConfig config) 
			: base(providerManager, mode, config) 
		{
			InitializeComponent();
			//initialize date time controls
			m_datStartTime.Value = config.StartTimeUtc.ToLocalTime();

			// A retention beyond the box's 0..99999 days (the default TimeSpan.MaxValue: unlimited)
			// shows as its maximum, and is saved as it was unless changed.
			m_numRetention.Value = Math.Min((decimal)config.RetentionInterval.TotalDays, m_numRetention.Maximum);
			bool isEditable = this.IsEditable;
			m_datStartTime.Enabled = isEditable;
			m_grdUsers.Enabled = isEditable;

			// initialize users
			m_users = new DataTable();
			// The column order matters, because USER_ID_COLUMN_INDEX assumes User ID is the second
			// column.
			m_users.Columns.Add(SYSTEM_ID_COLUMN_NAME, typeof(string));
			m_users.Columns.Add(USER_ID_COLUMN_NAME, typeof(int));

			DataRow newRow;

			foreach (MailScanUser user in config.Users) 
			{
				newRow = m_users.NewRow();
				newRow[SYSTEM_ID_COLUMN_NAME] = user.SystemId;
				newRow[USER_ID_COLUMN_NAME] = user.UserId;
				m_users.Rows.Add(newRow);
			}
			m_grdUsers.DataSource = m_users;

			m_scanDeletedItems.Checked = config.IncludeDeletedItemsFolder;
		}

		#endregion
		#region MapiMailScanSessionConfigEditor Overrides

		/// <summary>
		/// The base class applies its own part first, so a config of another type throws only after
		/// those base updates have run.
		/// </summary>
		protected override void ApplyConfigUpdates(object config)
		{
			base.ApplyConfigUpdates(config);

			MapiMailScanSessionConfig mailScanConfig = 
				config as MapiMailScanSessionConfig;
			if (mailScanConfig == null) 
			{
				throw new InvalidOperationException(
					"Mail scan session configuration is not the expected type.");
			}
			ApplyConfigUpdates(mailScanConfig);
		}

		#endregion
		#region MapiMailScanSessionConfigEditor Helpers

		/// <summary>
		/// The start time keeps only the picked date, so local midnight of that day is converted to
		/// UTC. For retention, a config holding TimeSpan.MaxValue shows 99999 in the box; saving
		/// with the box still at 99999 makes the if false, and the unlimited value stays. Setting
		/// the box to 30 saves 30 days, and a 10-day config saved at 99999 becomes 99999 days.
		/// </summary>
		private void ApplyConfigUpdates(MapiMailScanSessionConfig config) 
		{
			// apply start time 
			config.StartTimeUtc = this.m_datStartTime.Value.Date.ToUniversalTime();

			//apply retention, keeping a longer (unlimited) one that the box's maximum stands for
			if (m_numRetention.Value < m_numRetention.Maximum || config.RetentionInterval.TotalDays < (double)m_numRetention.Maximum)
				config.RetentionInterval = TimeSpan.FromDays((double)this.m_numRetention.Value);

			// commit changes to users data
			if (m_grdUsers.IsCurrentRowDirty)
			{
				// Pushes an edit still open in the current row into m_users; otherwise the row
				// loop below would miss the value being typed.
				m_grdUsers.CommitEdit(DataGridViewDataErrorContexts.Commit);
				m_grdUsers.EndEdit();
				m_grdUsers.BindingContext[m_users].EndCurrentEdit();
			}

			// apply user list configuration
			// All rows are read first, so a row without a System ID or User ID throws before the
			// existing user list is changed.
			List<MailScanUser> users = new List<MailScanUser>();
			foreach (DataRow row in m_users.Rows) 
			{
				// Empty cells come back as DBNull, which fails both tests, so a blank System ID or
				// User ID makes the whole update throw.
				string systemId = row[SYSTEM_ID_COLUMN_NAME] as string;
				object userIdValue = row[USER_ID_COLUMN_NAME];
				if (systemId != null && userIdValue is int)
				{
					MailScanUser user = new MailScanUser(systemId, (int)userIdValue);
					users.Add(user);
				}
				else 
				{
					throw CreateInvalidConfigFormatException();
				}
			}
			// The existing Users collection is emptied and refilled in place rather than replaced.
			config.Users.Clear();
			foreach (MailScanUser user in users)
			{
				config.Users.Add(user);
			}

			config.IncludeDeletedItemsFolder = m_scanDeletedItems.Checked;
		}

		/// <summary>
		/// Only the User ID cells of existing rows are checked. For example, "-5" or "abc" sets the
		/// row error and cancels, keeping focus in the cell, while "12" passes. The error text is
		/// cleared first, so a corrected value removes the old message.
		/// </summary>
		private void HandleGridUsersCellValidating(object sender, DataGridViewCellValidatingEventArgs e) 
		{
			DataGridViewRow row = m_grdUsers.Rows[e.RowIndex];
			row.ErrorText = string.Empty;

			if (!row.IsNewRow && e.ColumnIndex == USER_ID_COLUMN_INDEX) 
			{
				int userId = 0;
				if (!int.TryParse(e.FormattedValue.ToString(), out userId) || userId < 0) 
				{
					row.ErrorText = "User ID must be a non-negative numeric value.";
					e.Cancel = true;
				}
			}
		}

		private bool IsEditable
		{
			get
			{
				switch (this.Mode)
				{
					case MailScanSessionConfigEditorMode.New:
					case MailScanSessionConfigEditorMode.NotStarted:
						return true;
					case MailScanSessionConfigEditorMode.Started:
						return false;
					default:
						return false;
				}
			}
		}

		private static Exception CreateInvalidConfigFormatException() 
		{
			return new InvalidOperationException(
				"Unable to add user configuration information "
				+ "because it is in an invalid format.");
		}
		#endregion
		#endregion

		private const string SYSTEM_ID_COLUMN_NAME = "System ID";
		private const string USER_ID_COLUMN_NAME = "User ID";
		
		const int USER_ID_COLUMN_INDEX = 1;

		DataTable m_users;
	}
}

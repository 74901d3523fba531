/*
 * Shows one synchronization task as a panel: a header with the task's display name and picture, a
 * coloured status line, a summary of its last and next runs, and buttons to run, test-run,
 * reschedule or reset it. AssignControl must be called first, because it stores the UIOptions and
 * fetches the task manager that every status and run method uses. Status is read from the task
 * manager by task ID and rebuilt after the schedule dialog closes, on each timer tick of the
 * manual-run dialog, and once more after that dialog closes. A manual run first checks whether a
 * directory sync is allowed now and may ask the user to confirm, cancel or force it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.SyncManager.Core;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Console.Main
{
	public class SyncActionControl : UserControl
	{
		private HeaderGroupBox headerGroupBox;
		private System.Windows.Forms.Label lbl_statusText;
		private System.Windows.Forms.Label lbl_editSchedule;
		private System.Windows.Forms.Button btn_syncNow;
		private System.Windows.Forms.Button btn_editSchedule;
		/// <summary>
		/// Task manager taken from the application's sync client; it stays null until AssignControl
		/// runs, so no status method may be called before that.
		/// </summary>
		private ITaskManager m_itm;
		private UIOptions m_UIOptions;
		private System.Windows.Forms.Button btn_testRun;
		private Panel panel1;
		private PictureBox pict_Image;
		private string m_calSyncError = string.Format("{0} cannot process a calendar sync at this time, because one or more users is active.",TELLERA.Components.Utils.Brander.GetBrandProductName());
		private string m_contactSyncError = string.Format("{0} cannot process a contacts sync at this time, because one or more users is active.",TELLERA.Components.Utils.Brander.GetBrandProductName());

		private string m_testSync = "A test sync will go through the normal process of syncing directory "
			+ "data, but will not actually affect the TELLERA system.  The TELLERA system will "
			+ "respond with a message indicating what this sync would have done, but the TELLERA system's data "
			+ "will not be changed.";
        private System.Windows.Forms.Button btn_ResetSync;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public SyncActionControl()
		{			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Each message is looked up under a BrandingText key, and the text built in the field
			// initializer is passed as the third argument.
			TELLERA.Components.Utils.Brander brand=TELLERA.Components.Utils.Brander.getInstance();
			m_calSyncError=brand.getBrandedText("BrandingText","SyncManager.Console.Main.SyncActionControl.calSyncError", m_calSyncError);
			m_contactSyncError=brand.getBrandedText("BrandingText","SyncManager.Console.Main.SyncActionControl.contactSyncError",m_contactSyncError);
			m_testSync=brand.getBrandedText("BrandingText","SyncManager.Console.Main.SyncActionControl.testSync",m_testSync);
		}

		/// <summary>
		/// When the options carry no task, the whole control is disabled and shows noTaskMessage;
		/// PopulateValues then returns false until the Task setter enables the control again.
		/// </summary>
		public void AssignControl( UIOptions uioptions, string noTaskMessage)
		{
			m_UIOptions = uioptions;
			m_itm = ApplicationState.getInstance().SyncManagerClient.TaskManager;
			headerGroupBox.Text = uioptions.DisplayName;
			// With the test button hidden and disabled, btn_testRun_Click cannot be reached for
			// this task.
			if( !uioptions.ShowTestButton )
			{
				btn_testRun.Enabled = false;
				btn_testRun.Visible = false;
			}

			// disable if null task
			if( uioptions.Task == null )
			{
				this.Enabled = false;
				PopulateDisabledStrings( noTaskMessage );
			}
			else
			{
				PopulateValues();
			}
			pict_Image.Image = uioptions.Graphic;
		}

		/// <summary>
		/// Populates the values on a sync action control.
		/// </summary>
		/// <returns>True if the task is running.</returns>
		public bool PopulateValues()
		{
			// A disabled control has no task, so this returns before reading m_UIOptions.Task.
			if( !this.Enabled )
				return false;
			PopulateStrings();
			TaskStatus status = m_itm.GetTaskStatus(m_UIOptions.Task.ID);
			// A missing status returns false; PopulateStrings has already put "Error retrieving
			// status" in the label.
			if( status == null )
				return false;
            // Only the task whose ID matches the application's Outlook authentication task gets
            // relabelled buttons; every other task keeps the designer texts.
            if (m_UIOptions.Task.ID.Equals(ApplicationState.getInstance().OutlookAuthTaskId))
            {
                btn_ResetSync.Text = "Reset";
                btn_syncNow.Text = "Update Now";
            }
			return status.IsRunning();
		}

		/// <summary>
		/// Populates the status with strings suitable for a disabled task.
		/// </summary>
		private void PopulateDisabledStrings( string statusText )
		{
			// A null message shows as an empty label rather than failing.
			lbl_statusText.Text = (statusText == null ) ? "" : statusText;
			setStatusTextColor(System.Drawing.SystemColors.ControlText);
			lbl_editSchedule.Text = "";
		}

		/// <summary>
		/// Updates the status of this task (used as a thread event handler)
		/// </summary>
		private void PopulateStrings( object sender, EventArgs e )
		{
			PopulateStrings();
			this.Update(); // assure that the help is updated (strings can change sizes)
		}

		/// <summary>
		/// Updates the status of this task.
		/// </summary>
		private void PopulateStrings()
		{
			TaskStatus status = m_itm.GetTaskStatus(m_UIOptions.Task.ID);
			if( status == null )
			{
				PopulateDisabledStrings("Error retrieving status");
				return;
			}

			// Falls back to the state's mapped name when the status has no text; otherwise
			// newlines become spaces so that, for example, "Done\nwith 2 warnings" shows as "Done
			// with 2 warnings".
			if( StringUtils.isEmptyOrNull(status.Text) )
				lbl_statusText.Text = TaskStatusMap.GetName( status.State );
			else
				lbl_statusText.Text = status.Text.Replace('\n',' ').Trim();

			// Never run, running and disabled get the neutral colour, SucceededWithWarnings gets
			// green, and any other state is shown in red.
			if( status.State == TaskState.NeverRun ||
				status.IsRunning() ||
				status.State == TaskState.Disabled )
			{
				setStatusTextColor(System.Drawing.SystemColors.ControlText);
			}
			else if( status.State == TaskState.SucceededWithWarnings )
			{
				setStatusTextColor(System.Drawing.Color.Green);
			}
			else
			{
				setStatusTextColor(System.Drawing.Color.Red);
			}

			if( status.State == TaskState.NeverRun )
			{
				lbl_editSchedule.Text = "No run on record.";
			}
			else
			{
				// Produces, for example, "Last scheduled run on <timestamp>." for any run type
				// other than MANUAL.
				lbl_editSchedule.Text = "Last " 
					+ ((status.Type == RunType.MANUAL) ? "manual" : "scheduled" )
					+ " run on " + status.Timestamp.ToString() + ".";
			}

			// An unscheduled task stops after the last-run line plus "Not Scheduled."; a scheduled
			// one gets the next transition time and the schedule's own text, for three lines in
			// all.
			if( !m_UIOptions.Task.Schedule.IsScheduled )
			{
				lbl_editSchedule.Text += "\nNot Scheduled.";
				return;
			}
			
			lbl_editSchedule.Text += "\nNext run at ";

			lbl_editSchedule.Text += m_UIOptions.Task.Schedule.GetNextTransition().ToString() + ".";
			lbl_editSchedule.Text += "\n" + "Scheduled " + m_UIOptions.Task.Schedule.ToString();

		}

		private void setStatusTextColor(Color color)
		{
			// Builds a new bold font from the label's current font on each call, using the
			// control's font style plus Bold.
			lbl_statusText.Font = new Font(lbl_statusText.Font, this.Font.Style | FontStyle.Bold );
			lbl_statusText.ForeColor = color;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncActionControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this.headerGroupBox = new TELLERA.SyncManager.Console.Main.HeaderGroupBox();
            this.btn_ResetSync = new System.Windows.Forms.Button();
            this.lbl_statusText = new System.Windows.Forms.Label();
            this.btn_testRun = new System.Windows.Forms.Button();
            this.lbl_editSchedule = new System.Windows.Forms.Label();
            this.btn_editSchedule = new System.Windows.Forms.Button();
            this.btn_syncNow = new System.Windows.Forms.Button();
            this.pict_Image = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            this.headerGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pict_Image)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.headerGroupBox);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(724, 100);
            this.panel1.TabIndex = 0;
            // 
            // headerGroupBox
            // 
            this.headerGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.headerGroupBox.Controls.Add(this.btn_ResetSync);
            this.headerGroupBox.Controls.Add(this.lbl_statusText);
            this.headerGroupBox.Controls.Add(this.btn_testRun);
            this.headerGroupBox.Controls.Add(this.lbl_editSchedule);
            this.headerGroupBox.Controls.Add(this.btn_editSchedule);
            this.headerGroupBox.Controls.Add(this.btn_syncNow);
            this.headerGroupBox.Controls.Add(this.pict_Image);
            this.headerGroupBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.headerGroupBox.Location = new System.Drawing.Point(8, 5);
            this.headerGroupBox.Name = "headerGroupBox";
            this.headerGroupBox.Size = new System.Drawing.Size(708, 89);
            this.headerGroupBox.TabIndex = 0;
            this.headerGroupBox.TabStop = false;
            this.headerGroupBox.Text = "headerText";
            // 
            // btn_ResetSync
            // 
            this.btn_ResetSync.BackColor = System.Drawing.SystemColors.Control;
            this.btn_ResetSync.Location = new System.Drawing.Point(574, 62);
            this.btn_ResetSync.Name = "btn_ResetSync";
            this.btn_ResetSync.Size = new System.Drawing.Size(80, 23);
            this.btn_ResetSync.TabIndex = 4;
            this.btn_ResetSync.Text = "Reset Sync";
            this.btn_ResetSync.UseVisualStyleBackColor = false;
            this.btn_ResetSync.Click += new System.EventHandler(this.btn_ResetSync_Click);
            // 
            // lbl_statusText
            // 
            this.lbl_statusText.Location = new System.Drawing.Point(80, 17);
            this.lbl_statusText.Name = "lbl_statusText";
            this.lbl_statusText.Size = new System.Drawing.Size(348, 42);
            this.lbl_statusText.TabIndex = 0;
            this.lbl_statusText.Text = "lbl_statusText";
            // 
            // btn_testRun
            // 
            this.btn_testRun.BackColor = System.Drawing.SystemColors.Control;
            this.btn_testRun.Location = new System.Drawing.Point(174, 62);
            this.btn_testRun.Name = "btn_testRun";
            this.btn_testRun.Size = new System.Drawing.Size(80, 23);
            this.btn_testRun.TabIndex = 2;
            this.btn_testRun.Text = "Sync Test";
            this.btn_testRun.UseVisualStyleBackColor = false;
            this.btn_testRun.Click += new System.EventHandler(this.btn_testRun_Click);
            // 
            // lbl_editSchedule
            // 
            this.lbl_editSchedule.Location = new System.Drawing.Point(431, 16);
            this.lbl_editSchedule.Name = "lbl_editSchedule";
            this.lbl_editSchedule.Size = new System.Drawing.Size(270, 42);
            this.lbl_editSchedule.TabIndex = 0;
            this.lbl_editSchedule.Text = "lbl_editSchedule";
            // 
            // btn_editSchedule
            // 
            this.btn_editSchedule.BackColor = System.Drawing.SystemColors.Control;
            this.btn_editSchedule.Location = new System.Drawing.Point(434, 62);
            this.btn_editSchedule.Name = "btn_editSchedule";
            this.btn_editSchedule.Size = new System.Drawing.Size(112, 23);
            this.btn_editSchedule.TabIndex = 3;
            this.btn_editSchedule.Text = "Edit Schedule ...";
            this.btn_editSchedule.UseVisualStyleBackColor = false;
            this.btn_editSchedule.Click += new System.EventHandler(this.btn_editSchedule_Click);
            // 
            // btn_syncNow
            // 
            this.btn_syncNow.BackColor = System.Drawing.SystemColors.Control;
            this.btn_syncNow.Location = new System.Drawing.Point(80, 62);
            this.btn_syncNow.Name = "btn_syncNow";
            this.btn_syncNow.Size = new System.Drawing.Size(88, 23);
            this.btn_syncNow.TabIndex = 1;
            this.btn_syncNow.Text = "Sync Now";
            this.btn_syncNow.UseVisualStyleBackColor = false;
            this.btn_syncNow.Click += new System.EventHandler(this.btn_syncNow_Click);
            // 
            // pict_Image
            // 
            this.pict_Image.BackColor = System.Drawing.Color.Transparent;
            this.pict_Image.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pict_Image.Image = ((System.Drawing.Image)(resources.GetObject("pict_Image.Image")));
            this.pict_Image.Location = new System.Drawing.Point(8, 20);
            this.pict_Image.Name = "pict_Image";
            this.pict_Image.Size = new System.Drawing.Size(64, 56);
            this.pict_Image.TabIndex = 0;
            this.pict_Image.TabStop = false;
            // 
            // SyncActionControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel1);
            this.Name = "SyncActionControl";
            this.Size = new System.Drawing.Size(732, 100);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SyncActionControl_Paint);
            this.panel1.ResumeLayout(false);
            this.headerGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pict_Image)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		private void btn_editSchedule_Click(object sender, System.EventArgs e)
		{
			// The form is disposed when the modal dialog closes; the labels are refreshed after it
			// because the schedule may have changed.
			using( EditScheduleForm form = new EditScheduleForm( m_UIOptions ) )
			{
				form.ShowDialog(this);
			}
			PopulateStrings();
		}

		private void btn_syncNow_Click(object sender, System.EventArgs e)
		{
			RunType rt = RunType.MANUAL;
			ApplicationState appstate = ApplicationState.getInstance();
			SynchronizationComponent sc = appstate.componentContext.synchronizationComponent;

			if ( m_UIOptions.Task.ID.Equals(appstate.OutlookAuthTaskId) )
			{
				// Check if it is safe to authenticate SPA (only on Manual Sync)
				try
				{
					// If a manual directory sync is not allowed now, the user must answer Yes to
					// go on; if the check itself throws, a separate question is asked. Answering
					// No to either returns without running.
					if ( !sc.CanSyncDirectory(RunType.MANUAL) && 
						DialogResult.Yes != MessageBox.Show("Warning: You are currently active. If your mailboxes are inaccesible, then Outlook Auth will fail for those users.\r\nDo you wish to proceed anyway?", "Outlook Authentication", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) )
						return;
				}
				catch(Exception)
				{
					if ( DialogResult.Yes != MessageBox.Show("Unable to check with TELLERA Backend if there is an active users. If your mailboxes are inaccesible, then Outlook Auth will fail for those users.\r\nDo you wish to proceed anyway?", "Outlook Authentication", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) )
						return;
				}
				// To make use of OutlookAuthenticationOptionsForm, we need TaskDesc
				TaskDesc td = appstate.SyncManagerClient.TaskManager.Tasks[appstate.OutlookAuthTaskId];
				DialogResult dr;
				using ( OutlookAuthenticationOptionsForm oadf = new OutlookAuthenticationOptionsForm(td) )
				{
					// display the form until the user cancels or the settings are saved
					while ( true )
					{
						dr = oadf.ShowDialog(this);

						// exit if user explicitly cancels
						if ( DialogResult.Cancel == dr )
							return;

						// show the form again while OK did not save the settings
						if ( DialogResult.OK == dr && !oadf.SaveStatus )
							continue;

						break;
					}
				}
			}
			else
			{
				// disallow contacts and calendars manual sync if TELLERA is active
                if (!sc.CanSyncDirectory(rt))
                {
                    if (m_UIOptions.Task.ID.Equals(appstate.ContactsTaskId))
                    {
                        MessageBox.Show(this, m_contactSyncError, "Manual Contacts Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    else
                    {
                        if (m_UIOptions.Task.ID.Equals(appstate.CalendarTaskId))
                        {
                            MessageBox.Show(this, m_calSyncError, "Manual Calendar Sync", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        else
                        {
                            using (TELLERA.SyncManager.Console.Common.ForceManualRunDialog form = new TELLERA.SyncManager.Console.Common.ForceManualRunDialog(this.m_UIOptions))
                            {
                                form.ShowDialog(this);
                                if (!form.shouldForce()) return; // exit by declining forced run
                                else rt = RunType.MANUAL_FORCED;        // forced run
                            }
                        }
                    }
                }
			}

			// The delegate is kept in a local so that the same instance can be removed from
			// TimerRefresh in the finally block.
			EventHandler refreshCallback = new EventHandler(this.PopulateStrings);
			using( TELLERA.SyncManager.Console.Common.ManualRunDialog form = new TELLERA.SyncManager.Console.Common.ManualRunDialog() )
			{
				try
				{
					form.TimerRefresh += refreshCallback;
					form.Text = "Synchronizing " + m_UIOptions.DisplayName + " ...";
					form.TaskID = m_UIOptions.Task.ID;
					form.RunType = rt;
					// ExecuteTask starts the run; if the returned state is Error, the status text
					// is shown and the progress dialog is skipped.
					TaskStatus startStatus = m_itm.ExecuteTask( m_UIOptions.Task.ID, rt );
					if( startStatus.State == TaskState.Error )
					{
						MessageBox.Show( this, "Unable to start " + m_UIOptions.DisplayName
							+ " synchronization.\r\n" + startStatus.Text, "Error",
							MessageBoxButtons.OK, MessageBoxIcon.Error );
					}
					else
					{
						form.ShowAsDialog(this);
					}
				}
				finally
				{
					if( form != null)
					{
						// Unsubscribing stops later timer ticks from calling back into this
						// control once the dialog is over.
						form.TimerRefresh -= refreshCallback;
						form.Dispose();
					}
				}
				// A final refresh after the dialog closes
				PopulateStrings();
			}
		}

		private void btn_testRun_Click(object sender, System.EventArgs e)
		{
			// Runs only if the user accepts the explanation with OK. MANUAL_NOCOMMIT is passed to
			// both the dialog and ExecuteTask, and there is no timer refresh or final
			// PopulateStrings, so the labels keep their earlier text.
			DialogResult result = MessageBox.Show( this, m_testSync, "Test sync",
				MessageBoxButtons.OKCancel, MessageBoxIcon.Information );
			if( result == DialogResult.OK )
			{
				using( TELLERA.SyncManager.Console.Common.ManualRunDialog form = new TELLERA.SyncManager.Console.Common.ManualRunDialog() )
				{
					form.Text = "Test-synchronizing " + m_UIOptions.DisplayName + " ...";
					form.TaskID = m_UIOptions.Task.ID;
					form.RunType = RunType.MANUAL_NOCOMMIT;
					TaskStatus startStatus = m_itm.ExecuteTask( m_UIOptions.Task.ID, RunType.MANUAL_NOCOMMIT );
					if( startStatus.State == TaskState.Error )
					{
						MessageBox.Show( this, "Unable to start test-synchronization of " + m_UIOptions.DisplayName
							+ ".\r\n" + startStatus.Text, "Error",
							MessageBoxButtons.OK, MessageBoxIcon.Error );
					}
					else
					{
						form.ShowAsDialog(this);
					}
				}
			}
		}

		private void SyncActionControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// To match the WXP style set a vertical rule (relative to headergroupbox).
			VerticalRule( e, 390, 24, 94 );
		}

		/// <summary>
		/// Puts a vertical rule on the specified graphics context.
		/// </summary>
		public static void VerticalRule( PaintEventArgs e, int x, int y, int height )
		{
			// A negative height is clamped to zero, so the rule shrinks to a point. Checked
			// arithmetic throws OverflowException instead of wrapping when y + height or x + 1
			// passes int.MaxValue.
			if( height < 0)
				height = 0;
			Graphics g = e.Graphics;
			// Two one-pixel lines side by side, a ControlLight one at x and a WhiteSmoke one at x
			// + 1, so x 390 draws at 390 and 391.
			Pen p1 = new Pen( Color.FromKnownColor(KnownColor.ControlLight), 1);
			Pen p2 = new Pen( Color.WhiteSmoke, 1);
			g.DrawLine(p1, x, y, x, checked(y + height));
			g.DrawLine(p2, checked(x+1), y, checked(x+1), checked(y + height));
		}

		/// <summary>
		/// Write-only and needs m_UIOptions from AssignControl. A non-null task re-enables and
		/// refreshes the control; null is stored, but Enabled and the labels are left unchanged.
		/// </summary>
		public TaskDesc Task
		{
			set
			{
				m_UIOptions.Task = value;
				if( m_UIOptions.Task != null )
				{
					this.Enabled = true;
					PopulateValues();
				}
			}
		}

        private void btn_ResetSync_Click(object sender, EventArgs e)
        {
            // Passes the current TaskDesc to ResetSync.ResetTask; the labels are not refreshed
            // afterwards.
            ResetSync.ResetTask(this.m_UIOptions.Task);
        }
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TELLERA.Harvester.HarvesterCore;

using TELLERA.Harvester.Console.Properties;
using log4net;


namespace TELLERA.Harvester.Console.Main
{
	/// <summary>
	/// Shows the state of the storage management task and lets the user control it.
	/// </summary>
	public class StubbingSummary : UserControl
	{
		private static ILog s_logger = LogManager.GetLogger( typeof( StubbingSummary ) );
		private ITaskManager m_manager;
		private bool m_waitingForSuspend;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox m_sectionPicture;
		private System.Windows.Forms.Label m_lblStatusDescription;
		private System.Windows.Forms.Label m_lblScheduleDescription;
		private System.Windows.Forms.Timer m_timRefresh;
		private System.Windows.Forms.Label m_titleLabel;
		private System.Windows.Forms.Button m_startStopButton;
		private System.Windows.Forms.Button m_editScheduleButton;
		private System.ComponentModel.BackgroundWorker m_suspendTask;

		public StubbingSummary()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();

			m_manager = ApplicationState.GetInstance().GetTaskManager();
			m_timRefresh.Interval = ConsoleUtils.REFRESH_INTERVAL_MILLISECONDS;
		}

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );

			if ( !DesignMode )
			{
				RefreshView();
			}
		}

		private TaskDesc GetStubbingTask()
		{
			return ConsoleUtils.GetDefaultStubbingJob( m_manager );
		}

		public void RefreshView()
		{
			TaskDesc job = GetStubbingTask();
			if ( job == null )
			{
				m_lblStatusDescription.Text = AppResources.MessageNoActiveStubbingJob;
				m_lblScheduleDescription.Text = string.Empty;
				m_timRefresh.Enabled = false;
				return;
			}

			m_timRefresh.Enabled = true;

			// update button caption
			if ( job.Schedule.IsScheduled || m_waitingForSuspend )
			{
				m_startStopButton.Text = "Stop";
				m_editScheduleButton.Enabled = false;
			}
			else
			{
				m_startStopButton.Text = "Start";
				m_editScheduleButton.Enabled = true;
			}

			// update status
			TaskStatus js = m_manager.GetTaskStatus( job.ID );

			m_lblStatusDescription.Text = ConsoleUtils.GetJobStatusDescription( js );
			if ( m_waitingForSuspend )
			{
				m_lblScheduleDescription.Text = "Waiting for task to stop execution.";
			}
			else
			{
				m_lblScheduleDescription.Text = ConsoleUtils.GetJobScheduleDescription( job, js );
			}
		}

		private void HandleTimRefreshTick( object sender, EventArgs e )
		{
			RefreshView();
		}

		private void HandleStartStopButtonClick( object sender, EventArgs e )
		{
			TaskDesc job = GetStubbingTask();
			if ( job == null )
			{
				MessageBox.Show( this, AppResources.MessageNoActiveStubbingJob, AppResources.TitleError );
				return;
			}

			if ( job.Schedule.IsScheduled )
			{
				s_logger.Debug( "Suspending storage management task." );

				m_waitingForSuspend = true;
				m_startStopButton.Enabled = false;
				m_suspendTask.RunWorkerAsync( job.ID );
			}
			else
			{
				s_logger.Debug( "Scheduling storage management task." );
				m_manager.RunOnSchedule( job.ID );
				s_logger.Debug( "Storage management task scheduled." );
			}

			RefreshView();
		}

		private void HandleEditScheduleButtonClick( object sender, EventArgs e )
		{
			TaskDesc job = GetStubbingTask();
			if ( job == null )
			{
				MessageBox.Show( this, AppResources.MessageNoActiveStubbingJob, AppResources.TitleError );
				return;
			}

			TaskChangeAction changeAction = TaskChangeAction.Update;
			using ( StubbingConfigForm stubbingForm = new StubbingConfigForm( changeAction, job ) )
			{
				if ( stubbingForm.ShowDialog( this ) == DialogResult.OK )
				{
					job = stubbingForm.GetUpdatedTask();

					s_logger.Debug( "Modifying stubbing task." );
					changeAction.CommitChange( m_manager, job );
					s_logger.Debug( "Stubbing task modifications saved." );
					RefreshView();

					m_manager.Activate( job.ID );
				}
			}
		}

		private void SuspendTask( object sender, DoWorkEventArgs e )
		{
			e.Result = false;
			try
			{
				m_manager.Suspend( ( string ) e.Argument );
				s_logger.Debug( "Storage management task suspended." );
				e.Result = true;
			}
			catch
			{
			}
		}

		private void TaskSuspended( object sender, RunWorkerCompletedEventArgs e )
		{
			if ( !( bool ) e.Result )
			{
				MessageBox.Show( this, "The task could not be suspended." );
			}

			m_waitingForSuspend = false;
			m_startStopButton.Enabled = true;
			RefreshView();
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
			this.components = new System.ComponentModel.Container();
			this.m_lblScheduleDescription = new System.Windows.Forms.Label();
			this.m_startStopButton = new System.Windows.Forms.Button();
			this.m_editScheduleButton = new System.Windows.Forms.Button();
			this.m_lblStatusDescription = new System.Windows.Forms.Label();
			this.m_sectionPicture = new System.Windows.Forms.PictureBox();
			this.m_timRefresh = new System.Windows.Forms.Timer(this.components);
			this.m_titleLabel = new System.Windows.Forms.Label();
			this.m_suspendTask = new System.ComponentModel.BackgroundWorker();
			( ( System.ComponentModel.ISupportInitialize )( this.m_sectionPicture ) ).BeginInit();
			this.SuspendLayout();
			// 
			// m_lblScheduleDescription
			// 
			this.m_lblScheduleDescription.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_lblScheduleDescription.AutoSize = true;
			this.m_lblScheduleDescription.Location = new System.Drawing.Point( 79, 48 );
			this.m_lblScheduleDescription.Name = "m_lblScheduleDescription";
			this.m_lblScheduleDescription.Size = new System.Drawing.Size( 64, 13 );
			this.m_lblScheduleDescription.TabIndex = 4;
			this.m_lblScheduleDescription.Text = "Sched desc";
			// 
			// m_startStopButton
			// 
			this.m_startStopButton.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.m_startStopButton.Location = new System.Drawing.Point( 82, 76 );
			this.m_startStopButton.Name = "m_startStopButton";
			this.m_startStopButton.Size = new System.Drawing.Size( 111, 23 );
			this.m_startStopButton.TabIndex = 7;
			this.m_startStopButton.Text = "Start/Stop";
			this.m_startStopButton.UseVisualStyleBackColor = true;
			this.m_startStopButton.Click += new System.EventHandler( this.HandleStartStopButtonClick );
			// 
			// m_editScheduleButton
			// 
			this.m_editScheduleButton.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.m_editScheduleButton.Location = new System.Drawing.Point( 199, 76 );
			this.m_editScheduleButton.Name = "m_editScheduleButton";
			this.m_editScheduleButton.Size = new System.Drawing.Size( 111, 23 );
			this.m_editScheduleButton.TabIndex = 7;
			this.m_editScheduleButton.Text = "Edit Settings ...";
			this.m_editScheduleButton.UseVisualStyleBackColor = true;
			this.m_editScheduleButton.Click += new System.EventHandler( this.HandleEditScheduleButtonClick );
			// 
			// m_lblStatusDescription
			// 
			this.m_lblStatusDescription.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.m_lblStatusDescription.AutoSize = true;
			this.m_lblStatusDescription.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( ( byte )( 0 ) ) );
			this.m_lblStatusDescription.Location = new System.Drawing.Point( 79, 32 );
			this.m_lblStatusDescription.Name = "m_lblStatusDescription";
			this.m_lblStatusDescription.Size = new System.Drawing.Size( 89, 16 );
			this.m_lblStatusDescription.TabIndex = 1;
			this.m_lblStatusDescription.Text = "Status desc";
			// 
			// m_sectionPicture
			// 
			this.m_sectionPicture.Dock = System.Windows.Forms.DockStyle.Left;
			this.m_sectionPicture.Image = global::TELLERA.Harvester.Console.Properties.Resources.archive;
			this.m_sectionPicture.Location = new System.Drawing.Point( 0, 32 );
			this.m_sectionPicture.Name = "m_sectionPicture";
			this.m_sectionPicture.Size = new System.Drawing.Size( 73, 70 );
			this.m_sectionPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.m_sectionPicture.TabIndex = 2;
			this.m_sectionPicture.TabStop = false;
			// 
			// m_timRefresh
			// 
			this.m_timRefresh.Tick += new System.EventHandler( this.HandleTimRefreshTick );
			// 
			// m_titleLabel
			// 
			this.m_titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_titleLabel.Font = new System.Drawing.Font( "Trebuchet MS", 13F );
			this.m_titleLabel.ForeColor = System.Drawing.Color.DarkRed;
			this.m_titleLabel.Location = new System.Drawing.Point( 0, 0 );
			this.m_titleLabel.Margin = new System.Windows.Forms.Padding( 0, 0, 0, 25 );
			this.m_titleLabel.Name = "m_titleLabel";
			this.m_titleLabel.Size = new System.Drawing.Size( 470, 32 );
			this.m_titleLabel.TabIndex = 6;
			this.m_titleLabel.Text = "Storage Management Task";
			// 
			// m_suspendTask
			// 
			this.m_suspendTask.DoWork += new System.ComponentModel.DoWorkEventHandler( this.SuspendTask );
			this.m_suspendTask.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler( this.TaskSuspended );
			// 
			// StubbingSummary
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.m_lblStatusDescription );
			this.Controls.Add( this.m_editScheduleButton );
			this.Controls.Add( this.m_lblScheduleDescription );
			this.Controls.Add( this.m_sectionPicture );
			this.Controls.Add( this.m_startStopButton );
			this.Controls.Add( this.m_titleLabel );
			this.Name = "StubbingSummary";
			this.Size = new System.Drawing.Size( 470, 102 );
			( ( System.ComponentModel.ISupportInitialize )( this.m_sectionPicture ) ).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion
	}

	/// <summary>
	/// The event args for action activation
	/// </summary>
	public class ImportJobActivatedEventArgs : EventArgs
	{
		private TaskDesc m_job;

		public ImportJobActivatedEventArgs( TaskDesc job )
		{
			if ( job == null ) throw new ArgumentNullException( "job" );

			m_job = job;
		}

		public TaskDesc Job
		{
			get { return m_job; }
		}
	}
}

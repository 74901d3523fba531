/*
 * Shows one import task as a card of name, source, status and schedule labels with four links, and
 * keeps it current against an ITaskManager. RefreshView copies the held TaskDesc into the labels
 * and works out whether the schedule is started or suspended. That derived state decides the
 * start/suspend link text, whether Edit is enabled and whether the refresh timer runs. The
 * start/suspend link, the edit link and each timer tick re-read or replace the task through the
 * manager and then call RefreshView again. Cancel and View Log clicks are not acted on here but
 * raised as events for the host to handle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELLERA.Harvester.HarvesterCore;


namespace TELLERA.Harvester.Console.Main
{
  /// <summary>
  /// A user control that is used to display an active import job.
  /// </summary>
  public class ImportJobActiveView : System.Windows.Forms.UserControl
  {
    #region Private constants
    /// <summary>
    /// Texts for the start/suspend link, which shows the action a click will perform: a suspended
    /// task reads Start and a scheduled one reads Suspend.
    /// </summary>
    private const string LABEL_SUSPEND = "Suspend";
    private const string LABEL_START = "Start";
    #endregion
    
    #region Private fields
    /// <summary>
    /// Source of task status and schedule actions; it is set once in the constructor and is never
    /// null after it.
    /// </summary>
    private ITaskManager m_manager;

    /// <summary>
    /// Current snapshot of the task; start/suspend clicks and timer ticks replace it with fresh
    /// copies, so it changes after construction.
    /// </summary>
    private TaskDesc m_task;
    /// <summary>
    /// Set by the last RefreshView; the start/suspend handler reads it to choose which action to
    /// send, so it matches what the link shows.
    /// </summary>
    private ScheduleState m_scheduleState;
    #endregion

    #region Event support fields
    /// <summary>
    /// Keys into the control's Events list; each event has its own object instance, so handlers for
    /// the two events are stored apart.
    /// </summary>
    private static readonly object EventCancelClicked = new object();
    private static readonly object EventViewLogClicked = new object();
    #endregion

    #region Ctor
    /// <summary>
    /// Creates a new active import job view.
    /// </summary>
    /// <param name="task">The task that the view shows.</param>
    public ImportJobActiveView(ITaskManager manager, TaskDesc task)
    {
      if (manager == null)
      {
        throw new ArgumentNullException("manager");
      }

      if (task == null)
      {
        throw new ArgumentNullException("task");
      }

      // 
      // Required designer support
      //
      InitializeComponent();

      m_manager = manager;
      m_task = task;
      // The interval is set after InitializeComponent because that call creates m_timRefresh; the
      // timer stays off until RefreshView finds the task scheduled.
      m_timRefresh.Interval = ConsoleUtils.REFRESH_INTERVAL_MILLISECONDS;
    }
    #endregion

    #region Overrides

    /// <summary>
    /// Handles the OnLoad event.
    /// </summary>
    /// <param name="e">Event arguments</param>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad (e);

      // Only load the schedule if we're not being hosted in the forms designer.

      if (!this.DesignMode)
      {
        RefreshView();
      }
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets the underlying task description.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TaskDesc Task
    {
      get
      {
        return m_task;
      }
    }
    #endregion
    
    #region Methods
    public void RefreshView()
    {
      m_lblJobNameValue.Text = m_task.Name;

      // Only IsScheduled is consulted, so there are exactly two outcomes: true gives Started and
      // false gives Suspended.
      m_scheduleState = m_task.Schedule.IsScheduled ? 
        ScheduleState.Started : ScheduleState.Suspended;

      switch (m_scheduleState)
      {
        case ScheduleState.Suspended:
        {
          m_lnkStartSuspend.Text = LABEL_START;
          // A suspended task can be edited and needs no polling; a started one has editing
          // disabled and is polled by the timer.
          m_lnkEdit.Enabled = true;
          m_timRefresh.Enabled = false;
          break;
        }
        case ScheduleState.Started:
        {
          m_lnkStartSuspend.Text = LABEL_SUSPEND;
          m_lnkEdit.Enabled = false;
          m_timRefresh.Enabled = true;
          break;
        }
      }

      // Parameters of any other type, or null, leave the source label empty instead of throwing.
      ImportTaskParameters parameters = m_task.Parameters as ImportTaskParameters;

      m_lblSourceDescription.Text = 
        parameters != null ? 
        parameters.ImportSystemType : string.Empty;

      // When the manager returns no status, the status and schedule labels keep the text they
      // showed before.
      TaskStatus status = m_manager.GetTaskStatus(m_task.ID);

      if (status != null)
      {
        m_lblStatusDescription.Text = ConsoleUtils.GetJobStatusDescription(status);
        m_lblScheduleDescription.Text = ConsoleUtils.GetJobScheduleDescription(m_task, status);
      }
    }
    #endregion
    
    #region Events
    #region CancelClicked
    /// <summary>
    /// Occurs when a cancel event occurs.
    /// </summary>
    [Category("Action")]
    public event EventHandler<EventArgs> CancelClicked
    {
      add
      {
        Events.AddHandler(EventCancelClicked, value);
      }
      remove
      {
        Events.RemoveHandler(EventCancelClicked, value);
      }
    }
    #endregion

    #region ViewLogClicked
    /// <summary>
    /// Occurs when a view log event occurs.
    /// </summary>
    [Category("Action")]
    public event EventHandler<EventArgs> ViewLogClicked
    {
      add
      {
        Events.AddHandler(EventViewLogClicked, value);
      }
      remove
      {
        Events.RemoveHandler(EventViewLogClicked, value);
      }
    }
    #endregion

    #region Event methods

    /// <summary>
    /// Raises the cancel clicked event.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected virtual void OnCancelClicked(EventArgs e)
    {
      this.RaiseEvent<EventArgs>(EventCancelClicked, e);
    }

    /// <summary>
    /// Raises the view log clicked event.
    /// </summary>
    /// <param name="e"></param>
    protected virtual void OnViewLogClicked(EventArgs e)
    {
      this.RaiseEvent<EventArgs>(EventViewLogClicked, e);
    }

    // Helper method used to raise an event.
    private void RaiseEvent<TEventArgs>(object eventKey, TEventArgs e) where TEventArgs : EventArgs
    {
      // Looks up the handler chain stored under the key; with no subscribers the lookup yields
      // null and nothing is raised.
      EventHandler<TEventArgs> handler = Events[eventKey] as EventHandler<TEventArgs>;

      if (handler != null)
      {
        handler(this, e);
      }
    }
    #endregion
    #endregion

    #region Event handlers
    private void HandleLnkCancelLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      OnCancelClicked(EventArgs.Empty);
    }

    private void HandleLnkViewLogLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      OnViewLogClicked(EventArgs.Empty);
    }

    private void HandleLnkStartSuspendLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      // Acts on the state shown at the last refresh: a suspended task is put back on its schedule
      // and a started one is suspended.
      switch (m_scheduleState)
      {
        case ScheduleState.Suspended:
        {
          m_manager.RunOnSchedule(m_task.ID);
          break;
        }
        case ScheduleState.Started:
        {
          m_manager.Suspend(m_task.ID);
          break;
        }
      }

      // Get a fresh copy of the task description.
      m_task = m_manager.GetTaskDescsByCategory("Import")[m_task.ID];

      // Works out the schedule state again from the reloaded task, which updates the link text,
      // the Edit link and the timer.
      RefreshView();
    }

    private void HandleLnkEditLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      // The view is refreshed only when the edit call returns true; otherwise the labels stay as
      // they are.
      if (ConsoleUtils.EditImportJob(this, m_manager, m_task))
      {
        RefreshView();
      }
    }
    
    private void HandleTimRefreshTick(object sender, System.EventArgs e)
    {
      // Looks the task up by ID in the manager's full task list; a null result stops polling and
      // keeps the current task and labels.
      TaskDesc newTask = m_manager.TaskDescs[m_task.ID];
          
      if (newTask == null)
      {
        m_timRefresh.Enabled = false;
        return;
      }

      m_task = newTask;
          
      // RefreshView turns the timer off again if the fresh copy is no longer scheduled.
      RefreshView();
    }
    #endregion
    
    #region Component Designer generated code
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

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof(ImportJobActiveView));
      this.m_tblLayout = new System.Windows.Forms.TableLayoutPanel ();
      this.m_picSchedule = new System.Windows.Forms.PictureBox ();
      this.m_lblJobName = new System.Windows.Forms.Label ();
      this.m_lblScheduleDescription = new System.Windows.Forms.Label ();
      this.m_lblJobNameValue = new System.Windows.Forms.Label ();
      this.m_lnkStartSuspend = new System.Windows.Forms.LinkLabel ();
      this.m_lnkEdit = new System.Windows.Forms.LinkLabel ();
      this.m_lnkViewLog = new System.Windows.Forms.LinkLabel ();
      this.m_lnkCancel = new System.Windows.Forms.LinkLabel ();
      this.m_lblSource = new System.Windows.Forms.Label ();
      this.m_lblSourceDescription = new System.Windows.Forms.Label ();
      this.m_lblSchedule = new System.Windows.Forms.Label ();
      this.m_lblStatus = new System.Windows.Forms.Label ();
      this.m_lblStatusDescription = new System.Windows.Forms.Label ();
      this.m_timRefresh = new System.Windows.Forms.Timer(this.components);
      this.m_tblLayout.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_picSchedule)).BeginInit();
      this.SuspendLayout();
      // 
      // m_tblLayout
      // 
      this.m_tblLayout.ColumnCount = 4;
      this.m_tblLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 78F));
      this.m_tblLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
      this.m_tblLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.m_tblLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
      this.m_tblLayout.Controls.Add(this.m_picSchedule, 0, 0);
      this.m_tblLayout.Controls.Add(this.m_lblJobName, 1, 0);
      this.m_tblLayout.Controls.Add(this.m_lblScheduleDescription, 2, 3);
      this.m_tblLayout.Controls.Add(this.m_lblJobNameValue, 2, 0);
      this.m_tblLayout.Controls.Add(this.m_lnkStartSuspend, 3, 0);
      this.m_tblLayout.Controls.Add(this.m_lnkEdit, 3, 1);
      this.m_tblLayout.Controls.Add(this.m_lnkViewLog, 3, 2);
      this.m_tblLayout.Controls.Add(this.m_lnkCancel, 3, 3);
      this.m_tblLayout.Controls.Add(this.m_lblSource, 1, 1);
      this.m_tblLayout.Controls.Add(this.m_lblSourceDescription, 2, 1);
      this.m_tblLayout.Controls.Add(this.m_lblSchedule, 1, 3);
      this.m_tblLayout.Controls.Add(this.m_lblStatus, 1, 2);
      this.m_tblLayout.Controls.Add(this.m_lblStatusDescription, 2, 2);
      this.m_tblLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_tblLayout.Location = new System.Drawing.Point(0, 0);
      this.m_tblLayout.Name = "m_tblLayout";
      this.m_tblLayout.RowCount = 4;
      this.m_tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.m_tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.m_tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.m_tblLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.m_tblLayout.Size = new System.Drawing.Size(494, 104);
      this.m_tblLayout.TabIndex = 0;
      // 
      // m_picSchedule
      // 
      this.m_picSchedule.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.m_picSchedule.Image = ((System.Drawing.Image)(resources.GetObject("m_picSchedule.Image")));
      this.m_picSchedule.Location = new System.Drawing.Point(10, 22);
      this.m_picSchedule.Name = "m_picSchedule";
      this.m_tblLayout.SetRowSpan(this.m_picSchedule, 4);
      this.m_picSchedule.Size = new System.Drawing.Size(58, 60);
      this.m_picSchedule.TabIndex = 2;
      this.m_picSchedule.TabStop = false;
      // 
      // m_lblJobName
      // 
      this.m_lblJobName.AutoSize = true;
      this.m_lblJobName.Location = new System.Drawing.Point(81, 0);
      this.m_lblJobName.Name = "m_lblJobName";
      this.m_lblJobName.Size = new System.Drawing.Size(38, 13);
      this.m_lblJobName.TabIndex = 0;
      this.m_lblJobName.Text = "Name:";
      // 
      // m_lblScheduleDescription
      // 
      this.m_lblScheduleDescription.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_lblScheduleDescription.Location = new System.Drawing.Point(151, 78);
      this.m_lblScheduleDescription.Name = "m_lblScheduleDescription";
      this.m_lblScheduleDescription.Size = new System.Drawing.Size(230, 26);
      this.m_lblScheduleDescription.TabIndex = 4;
      // 
      // m_lblJobNameValue
      // 
      this.m_lblJobNameValue.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_lblJobNameValue.Location = new System.Drawing.Point(151, 0);
      this.m_lblJobNameValue.Name = "m_lblJobNameValue";
      this.m_lblJobNameValue.Size = new System.Drawing.Size(230, 26);
      this.m_lblJobNameValue.TabIndex = 1;
      // 
      // m_lnkStartSuspend
      // 
      this.m_lnkStartSuspend.AutoSize = true;
      this.m_lnkStartSuspend.Location = new System.Drawing.Point(387, 0);
      this.m_lnkStartSuspend.Name = "m_lnkStartSuspend";
      this.m_lnkStartSuspend.Size = new System.Drawing.Size(49, 13);
      this.m_lnkStartSuspend.TabIndex = 2;
      this.m_lnkStartSuspend.TabStop = true;
      this.m_lnkStartSuspend.Text = LABEL_SUSPEND;
      this.m_lnkStartSuspend.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleLnkStartSuspendLinkClicked);
      // 
      // m_lnkEdit
      // 
      this.m_lnkEdit.AutoSize = true;
      this.m_lnkEdit.Location = new System.Drawing.Point(387, 26);
      this.m_lnkEdit.Name = "m_lnkEdit";
      this.m_lnkEdit.Size = new System.Drawing.Size(37, 13);
      this.m_lnkEdit.TabIndex = 5;
      this.m_lnkEdit.TabStop = true;
      this.m_lnkEdit.Text = "Edit ...";
      this.m_lnkEdit.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleLnkEditLinkClicked);
      // 
      // m_lnkViewLog
      // 
      this.m_lnkViewLog.AutoSize = true;
      this.m_lnkViewLog.Location = new System.Drawing.Point(387, 52);
      this.m_lnkViewLog.Name = "m_lnkViewLog";
      this.m_lnkViewLog.Size = new System.Drawing.Size(63, 13);
      this.m_lnkViewLog.TabIndex = 6;
      this.m_lnkViewLog.TabStop = true;
      this.m_lnkViewLog.Text = "View Log ...";
      this.m_lnkViewLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleLnkViewLogLinkClicked);
      // 
      // m_lnkCancel
      // 
      this.m_lnkCancel.AutoSize = true;
      this.m_lnkCancel.Location = new System.Drawing.Point(387, 78);
      this.m_lnkCancel.Name = "m_lnkCancel";
      this.m_lnkCancel.Size = new System.Drawing.Size(40, 13);
      this.m_lnkCancel.TabIndex = 7;
      this.m_lnkCancel.TabStop = true;
      this.m_lnkCancel.Text = "Cancel";
      this.m_lnkCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleLnkCancelLinkClicked);
      // 
      // m_lblSource
      // 
      this.m_lblSource.AutoSize = true;
      this.m_lblSource.Location = new System.Drawing.Point(81, 26);
      this.m_lblSource.Name = "m_lblSource";
      this.m_lblSource.Size = new System.Drawing.Size(44, 13);
      this.m_lblSource.TabIndex = 8;
      this.m_lblSource.Text = "Source:";
      // 
      // m_lblSourceDescription
      // 
      this.m_lblSourceDescription.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_lblSourceDescription.Location = new System.Drawing.Point(151, 26);
      this.m_lblSourceDescription.Name = "m_lblSourceDescription";
      this.m_lblSourceDescription.Size = new System.Drawing.Size(230, 26);
      this.m_lblSourceDescription.TabIndex = 9;
      // 
      // m_lblSchedule
      // 
      this.m_lblSchedule.AutoSize = true;
      this.m_lblSchedule.Location = new System.Drawing.Point(81, 78);
      this.m_lblSchedule.Name = "m_lblSchedule";
      this.m_lblSchedule.Size = new System.Drawing.Size(55, 13);
      this.m_lblSchedule.TabIndex = 3;
      this.m_lblSchedule.Text = "Schedule:";
      // 
      // m_lblStatus
      // 
      this.m_lblStatus.AutoSize = true;
      this.m_lblStatus.Location = new System.Drawing.Point(81, 52);
      this.m_lblStatus.Name = "m_lblStatus";
      this.m_lblStatus.Size = new System.Drawing.Size(40, 13);
      this.m_lblStatus.TabIndex = 10;
      this.m_lblStatus.Text = "Status:";
      // 
      // m_lblStatusDescription
      // 
      this.m_lblStatusDescription.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_lblStatusDescription.Location = new System.Drawing.Point(151, 52);
      this.m_lblStatusDescription.Name = "m_lblStatusDescription";
      this.m_lblStatusDescription.Size = new System.Drawing.Size(230, 26);
      this.m_lblStatusDescription.TabIndex = 11;
      // 
      // m_timRefresh
      // 
      this.m_timRefresh.Tick += new System.EventHandler(this.HandleTimRefreshTick);
      // 
      // ImportJobActiveView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_tblLayout);
      this.Name = "ActiveImportJobView";
      this.Size = new System.Drawing.Size(494, 104);
      this.m_tblLayout.ResumeLayout(false);
      this.m_tblLayout.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_picSchedule)).EndInit();
      this.ResumeLayout(false);
    }
    
    #endregion

    #region Private types
    private enum ScheduleState
    {
      Started,
      Suspended
    }

    private IContainer components;
    private TableLayoutPanel m_tblLayout;
    private PictureBox m_picSchedule;
    private Label m_lblJobName;
    private Label m_lblSchedule;
    private Label m_lblScheduleDescription;
    private Label m_lblJobNameValue;
    private LinkLabel m_lnkViewLog;
    private LinkLabel m_lnkCancel;
    private LinkLabel m_lnkStartSuspend;
    private LinkLabel m_lnkEdit;
    private Label m_lblSource;
    private Label m_lblSourceDescription;
    private Label m_lblStatus;
    private Label m_lblStatusDescription;
    private Timer m_timRefresh;
    #endregion
  }
}

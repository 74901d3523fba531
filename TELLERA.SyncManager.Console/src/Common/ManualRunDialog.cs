/*
 * Shows the progress of one sync task, identified by TaskID, by polling the task manager from a
 * timer tick and writing the state, text and timestamp into labels. ShowAsDialog starts the
 * polling and runs the modal loop. Each tick fetches the status, refreshes the labels and raises
 * TimerRefresh. On the first state that is not running, the tick stops the timer and switches the
 * dialog to its finished layout. Two flags carry that outcome: m_canClose turns the stop button
 * into a close button, and m_finished makes ShowAsDialog report OK. TaskID and RunType must be set
 * before ShowAsDialog, because every tick reads them.
 */
using System;
using System.Windows.Forms;
using TELLERA.SyncManager.Core;
using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Console.Common
{
    /// <summary>
    /// Shows a started sync task, polling its status once a second through the designer-set timer
    /// interval. When the task stops, the Cancel button becomes a Close button.
    /// </summary>
    public class ManualRunDialog : Form
    {
        private Label label1;
        private Label label_TimestampLabel;
        private Label label3;
        private Label label_State;
        private Label label_Timestamp;
        private Label label_StatusText;
        private Button button_Stop;
        private PictureBox pictureBox2;
        private Label label_OperationName;

        private System.Windows.Forms.Timer m_statusUpdateTimer;
        private System.ComponentModel.IContainer components;
        private string m_taskId;
        private RunType m_runType;
        private ITaskManager m_itm;
        private CheckBox checkBox_AutoClose;

        public string TaskID       { get { return m_taskId; } set { m_taskId = value; } }
        public RunType RunType     { get { return m_runType; } set { m_runType = value; } }

        public ManualRunDialog()
        {
            InitializeComponent();

            // The task manager is fetched once here, so ApplicationState must already hold a
            // connected client when the dialog is constructed.
            m_itm = ApplicationState.getInstance().SyncManagerClient.TaskManager;
            m_canClose = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ManualRunDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.label_TimestampLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label_State = new System.Windows.Forms.Label();
            this.label_Timestamp = new System.Windows.Forms.Label();
            this.label_StatusText = new System.Windows.Forms.Label();
            this.button_Stop = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label_OperationName = new System.Windows.Forms.Label();
            this.checkBox_AutoClose = new System.Windows.Forms.CheckBox();
            this.m_statusUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Current State:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_TimestampLabel
            // 
            this.label_TimestampLabel.Location = new System.Drawing.Point(16, 72);
            this.label_TimestampLabel.Name = "label_TimestampLabel";
            this.label_TimestampLabel.Size = new System.Drawing.Size(80, 16);
            this.label_TimestampLabel.TabIndex = 0;
            this.label_TimestampLabel.Text = "Time Started:";
            this.label_TimestampLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 16);
            this.label3.TabIndex = 0;
            this.label3.Text = "Status:";
            // 
            // label_State
            // 
            this.label_State.Location = new System.Drawing.Point(96, 48);
            this.label_State.Name = "label_State";
            this.label_State.Size = new System.Drawing.Size(344, 16);
            this.label_State.TabIndex = 0;
            this.label_State.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_Timestamp
            // 
            this.label_Timestamp.BackColor = System.Drawing.Color.Transparent;
            this.label_Timestamp.Location = new System.Drawing.Point(96, 72);
            this.label_Timestamp.Name = "label_Timestamp";
            this.label_Timestamp.Size = new System.Drawing.Size(344, 16);
            this.label_Timestamp.TabIndex = 0;
            this.label_Timestamp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_StatusText
            // 
            this.label_StatusText.Location = new System.Drawing.Point(96, 96);
            this.label_StatusText.Name = "label_StatusText";
            this.label_StatusText.Size = new System.Drawing.Size(344, 48);
            this.label_StatusText.TabIndex = 0;
            // 
            // button_Stop
            // 
            this.button_Stop.Location = new System.Drawing.Point(368, 168);
            this.button_Stop.Name = "button_Stop";
            this.button_Stop.TabIndex = 110;
            this.button_Stop.Text = "Cancel";
            this.button_Stop.Click += new System.EventHandler(this.button_Stop_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(16, 8);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(32, 32);
            this.pictureBox2.TabIndex = 112;
            this.pictureBox2.TabStop = false;
            // 
            // label_OperationName
            // 
            this.label_OperationName.Location = new System.Drawing.Point(56, 8);
            this.label_OperationName.Name = "label_OperationName";
            this.label_OperationName.Size = new System.Drawing.Size(352, 32);
            this.label_OperationName.TabIndex = 113;
            this.label_OperationName.Text = "What?";
            this.label_OperationName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBox_AutoClose
            // 
            this.checkBox_AutoClose.Location = new System.Drawing.Point(16, 144);
            this.checkBox_AutoClose.Name = "checkBox_AutoClose";
            this.checkBox_AutoClose.Size = new System.Drawing.Size(384, 24);
            this.checkBox_AutoClose.TabIndex = 114;
            this.checkBox_AutoClose.Text = "Close this dialog when synchronization completes successfully";
            // 
            // m_statusUpdateTimer
            // 
            this.m_statusUpdateTimer.Interval = 1000;
            this.m_statusUpdateTimer.Tick += new System.EventHandler(this.m_statusUpdateTimer_Tick);
            // 
            // ManualRunDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(448, 197);
            this.Controls.Add(this.checkBox_AutoClose);
            this.Controls.Add(this.label_OperationName);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.button_Stop);
            this.Controls.Add(this.label_StatusText);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label_TimestampLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label_State);
            this.Controls.Add(this.label_Timestamp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ManualRunDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The caller sets Text before calling this, because it is copied into the header label.
        /// The timer starts before the modal loop so polling runs while the dialog is open.
        /// </summary>
        public DialogResult ShowAsDialog(IWin32Window owner)
        {
            m_statusUpdateTimer.Start();

            label_OperationName.Text = Text;
            label_TimestampLabel.Text = "Started:";

            this.DialogResult = DialogResult.OK;
            DialogResult result = ShowDialog(owner);
            // Closing a modal form with Close() yields Cancel, so this maps a finished task to OK
            // whether the user auto-closed, pressed Close or used the window's close box.
            return m_finished ? DialogResult.OK : result;
        }

        private void ShowTaskStatus(TaskStatus status)
        {
            label_State.Text = TaskStatusMap.GetName(status.State);
            label_StatusText.Text = status.Text;
            // Only the time of day is shown, in the current culture's long time format, with no
            // date.
            label_Timestamp.Text = status.Timestamp.ToLongTimeString();
        }

        /// <summary>
        /// Before the task stops, this stops it. Afterwards it only closes the dialog.
        /// </summary>
        private void button_Stop_Click(object sender, EventArgs e)
        {
            if (m_canClose)
            {
                Close();
                return;
            }

            try
            {
                // StopTask runs on the UI thread, so the wait cursor shows until it returns. If it
                // throws, DialogResult is not set and the dialog stays open.
                Cursor.Current = Cursors.WaitCursor;

                m_itm.StopTask(m_taskId, 10000);
                // Assigning DialogResult ends the modal loop, and ShowAsDialog then returns Cancel
                // unless a tick has already set m_finished.
                DialogResult = DialogResult.Cancel;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void m_statusUpdateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The flag passed to GetTaskStatus is true only for MANUAL_NOCOMMIT, and every
                // other run type passes false.
                bool isAutomatedRun = RunType.Equals(RunType.MANUAL_NOCOMMIT); 
                TaskStatus taskStatus = m_itm.GetTaskStatus(m_taskId, isAutomatedRun);

                ShowTaskStatus(taskStatus);

                // This is raised on every tick after the labels are refreshed, including the final
                // tick, so subscribers also see the final state.
                if (TimerRefresh != null)
                    TimerRefresh(this, e);

                if (!taskStatus.IsRunning())
                {
                    // Polling stops at the first state that is not running.
                    m_statusUpdateTimer.Stop();

                    if (taskStatus.State == TaskState.FINISHED)
                    {
                        // This is set before the auto-close below, so ShowAsDialog still returns
                        // OK even though Close() alone would give Cancel.
                        m_finished = true;

                        // Only FINISHED can auto-close. Any other final state stays on screen for
                        // the operator to read.
                        if (checkBox_AutoClose.Checked)
                        {
                            Close();
                            return;
                        }

                        // The chained assignment puts the same message in the window caption and
                        // the header label.
                        label_OperationName.Text = this.Text = "Synchronization completed successfully";
                    }
                    else
                    {
                        label_OperationName.Text = this.Text = "Synchronization did not complete successfully";
                    }

                    button_Stop.Text = "Close";
                    // From here on, button_Stop_Click closes the dialog instead of calling
                    // StopTask.
                    m_canClose = true;
                    label_TimestampLabel.Text = "Finished:";

                    // This repaints the new text now, because the Sleep below holds the UI thread
                    // for 500 ms.
                    Update();
                    System.Threading.Thread.Sleep(500);
                }
            }
            catch (Exception)
            {
                // Any exception from the status call or the label refresh ends polling for good.
                // The stop button is disabled and m_canClose stays false, leaving the window's
                // close box as the only way out.
                label_StatusText.Text = "Unable to get synchronization status";

                m_statusUpdateTimer.Stop();
                button_Stop.Enabled = false;
            }
        }

        /// <summary>
        /// The sender is the dialog and the arguments are the timer's own EventArgs. The event is
        /// skipped on a tick that throws before reaching it.
        /// </summary>
        public event EventHandler TimerRefresh;

        /// <summary>
        /// This is false from construction until the first non-running status is seen.
        /// </summary>
        bool m_canClose;

        /// <summary>
        /// This is true only when the final state is FINISHED, and ShowAsDialog reads it after the
        /// modal loop returns.
        /// </summary>
        bool m_finished;
    }
}

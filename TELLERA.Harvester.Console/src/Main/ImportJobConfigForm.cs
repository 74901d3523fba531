/*
 * Shows the import jobs from an ITaskManager and which one is active, and lets the user activate
 * or cancel a job. The constructor requires the manager, builds the designer controls, hands the
 * manager to the jobs list, then asks the manager for the active "Import" task to choose the
 * starting view. Activating a job from the list swaps the placeholder for an active-job view,
 * marks the job in the list, then tells the manager. Cancelling reads the task ID, tears down the
 * active view, restores the placeholder, clears the list mark, then deactivates the task.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TELLERA.Harvester.HarvesterCore;

namespace TELLERA.Harvester.Console.Main
{
    public class ImportJobConfigForm : ConsoleForm
    {
        private System.ComponentModel.IContainer components;
        private Button m_btnClose;
        private GroupBox m_grpImportJobs;
        private GroupBox m_grpActiveJob;
        private ImportJobsView m_importJobs;
        private ITaskManager m_manager;

        /// <summary>
        /// Placeholder panel shown while no job is active; it is null after an active-job view
        /// replaces it.
        /// </summary>
        private Control m_inactiveJobView;
        /// <summary>
        /// View of the active job; it is set on activation and nulled once it is cancelled.
        /// </summary>
        private ImportJobActiveView m_activeJobView;

        public ImportJobConfigForm(ITaskManager manager)
            : base()
        {
            if (manager == null) { throw new ArgumentNullException("manager"); }

            InitializeComponent();

            m_manager = manager;

            m_importJobs.SetTaskManager(manager);

            string activeJobID = m_manager.GetActiveTask("Import");
            // A null ID means no import job is active. If an ID comes back but its description is
            // null, neither view is added.
            if (activeJobID == null)
            {
                SetNoJobActivated();
            }
            else
            {
                TaskDesc activeJob = m_manager.GetTaskDescsByCategory("Import")[activeJobID];
                if (activeJob != null)
                {
                    SetActiveJobViewActivated(activeJob);
                }
            }
        }

        private void HandleBtnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void HandleImportsJobsJobActivated(object sender, ImportJobActivatedEventArgs e)
        {
            SetActiveJobViewActivated(e.Job);
            // The UI is switched before the manager is told.
            m_manager.Activate(e.Job.ID);
        }

        private void HandleActiveImportJobCancelClicked(object sender, EventArgs e)
        {
            // The ID is read first because SetActiveJobViewCancelled disposes the view and nulls
            // this field.
            string taskID = m_activeJobView.Task.ID;
            SetActiveJobViewCancelled();
            m_manager.Deactivate(taskID);
        }

        private void HandleActiveImportJobViewLogClicked(object sender, EventArgs e)
        {
            MessageBox.Show(this, "Under construction", "TELLERA Harvester",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// A one-cell table fills the group box, and a label anchored to no edge sits centred in
        /// its cell.
        /// </summary>
        private static Control CreateInactiveJobView()
        {
            TableLayoutPanel panel = new TableLayoutPanel();
            panel.ColumnCount = 1;
            panel.ColumnStyles.Add(new ColumnStyle());
            panel.RowCount = 1;
            panel.RowStyles.Add(new RowStyle());
            panel.Dock = DockStyle.Fill;

            Label lbl = new Label();
            lbl.Anchor = AnchorStyles.None;
            lbl.AutoSize = true;
            lbl.Text = "No active import job.";
            panel.Controls.Add(lbl, 0, 0);

            return panel;
        }

        private void SetActiveJobViewActivated(TaskDesc job)
        {
            // The placeholder is disposed and nulled so that SetNoJobActivated can build a new one
            // later.
            if (m_inactiveJobView != null)
            {
                m_grpActiveJob.Controls.Remove(m_inactiveJobView);
                m_inactiveJobView.Dispose();
                m_inactiveJobView = null;
            }

            m_activeJobView = new ImportJobActiveView(m_manager, job);
            m_activeJobView.Dock = DockStyle.Fill;
            // These subscriptions are undone in SetActiveJobViewCancelled before the view is
            // disposed.
            m_activeJobView.CancelClicked +=
                new EventHandler<System.EventArgs>(HandleActiveImportJobCancelClicked);
            m_activeJobView.ViewLogClicked +=
                new EventHandler<System.EventArgs>(HandleActiveImportJobViewLogClicked);

            m_grpActiveJob.Controls.Add(m_activeJobView);

            m_importJobs.SetActiveJob(job);
        }

        private void SetActiveJobViewCancelled()
        {
            // Handlers are detached before disposal so the disposed view keeps no references to
            // this form.
            m_activeJobView.CancelClicked -= HandleActiveImportJobCancelClicked;
            m_activeJobView.ViewLogClicked -= HandleActiveImportJobViewLogClicked;

            m_importJobs.Controls.Remove(m_activeJobView);

            m_activeJobView.Dispose();
            m_activeJobView = null;

            SetNoJobActivated();

            m_importJobs.ClearActiveJob();
        }

        private void SetNoJobActivated()
        {
            // A new panel is built on each call because the previous one was disposed on
            // activation.
            m_inactiveJobView = CreateInactiveJobView();
            m_grpActiveJob.Controls.Add(m_inactiveJobView);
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

        private void InitializeComponent()
        {
            this.m_btnClose = new System.Windows.Forms.Button();
            this.m_grpImportJobs = new System.Windows.Forms.GroupBox();
            this.m_importJobs = new TELLERA.Harvester.Console.Main.ImportJobsView();
            this.m_grpActiveJob = new System.Windows.Forms.GroupBox();
            this.m_grpImportJobs.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_btnClose
            // 
            this.m_btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnClose.Location = new System.Drawing.Point(455, 487);
            this.m_btnClose.Name = "m_btnClose";
            this.m_btnClose.Size = new System.Drawing.Size(75, 23);
            this.m_btnClose.TabIndex = 0;
            this.m_btnClose.Text = "&Close";
            this.m_btnClose.UseVisualStyleBackColor = true;
            this.m_btnClose.Click += new System.EventHandler(this.HandleBtnCloseClick);
            // 
            // m_grpImportJobs
            // 
            this.m_grpImportJobs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_grpImportJobs.Controls.Add(this.m_importJobs);
            this.m_grpImportJobs.Location = new System.Drawing.Point(10, 195);
            this.m_grpImportJobs.Name = "m_grpImportJobs";
            this.m_grpImportJobs.Size = new System.Drawing.Size(518, 286);
            this.m_grpImportJobs.TabIndex = 3;
            this.m_grpImportJobs.TabStop = false;
            this.m_grpImportJobs.Text = "Import Jobs";
            // 
            // m_importJobs
            // 
            this.m_importJobs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_importJobs.Location = new System.Drawing.Point(3, 16);
            this.m_importJobs.Name = "m_importJobs";
            this.m_importJobs.Size = new System.Drawing.Size(512, 267);
            this.m_importJobs.TabIndex = 0;
            this.m_importJobs.JobActivated += new System.EventHandler<TELLERA.Harvester.Console.Main.ImportJobActivatedEventArgs>(this.HandleImportsJobsJobActivated);
            // 
            // m_grpActiveJob
            // 
            this.m_grpActiveJob.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_grpActiveJob.Location = new System.Drawing.Point(12, 86);
            this.m_grpActiveJob.Name = "m_grpActiveJob";
            this.m_grpActiveJob.Padding = new System.Windows.Forms.Padding(13, 3, 34, 3);
            this.m_grpActiveJob.Size = new System.Drawing.Size(518, 103);
            this.m_grpActiveJob.TabIndex = 4;
            this.m_grpActiveJob.TabStop = false;
            this.m_grpActiveJob.Text = "Active Job";
            // 
            // ImportJobConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BannerDescription = "Add, delete, schedule, and activate import jobs.";
            this.BannerTitle = "Import Job Schedule";
            this.ClientSize = new System.Drawing.Size(542, 522);
            this.Controls.Add(this.m_grpActiveJob);
            this.Controls.Add(this.m_grpImportJobs);
            this.Controls.Add(this.m_btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(548, 556);
            this.Name = "ImportJobConfigForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Controls.SetChildIndex(this.m_btnClose, 0);
            this.Controls.SetChildIndex(this.m_grpImportJobs, 0);
            this.Controls.SetChildIndex(this.m_grpActiveJob, 0);
            this.m_grpImportJobs.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

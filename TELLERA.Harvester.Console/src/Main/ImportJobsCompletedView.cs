/*
 * Hosts an ImportJobListView under a toolbar that holds a single View Log button, and enables the
 * button only while a job is selected in the list. AddJob throws ArgumentNullException for a null
 * job or status. Clicking View Log reads the selected job from the list and, when there is one,
 * shows an information message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELLERA.Harvester.HarvesterCore;


namespace TELLERA.Harvester.Console.Main
{
  /// <summary>
  /// A user control that is used to show import jobs that are complete.
  /// </summary>
  public class ImportJobsCompletedView : System.Windows.Forms.UserControl
  {
    #region Ctor

    /// <summary>
    /// Creates a new completed import jobs view.
    /// </summary>
    public ImportJobsCompletedView()
    {
      //
      // Required designer support
      //
      InitializeComponent();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Adds a job to the view.
    /// </summary>
    /// <param name="job">The job.</param>
    /// <param name="status">The job status.</param>
    public void AddJob(TaskDesc job, TaskStatus status)
    {
      // The job is checked first, so a null job is the one reported even when status is also null.
      if (job == null)
      {
        throw new ArgumentNullException("job");
      }

      if (status == null)
      {
        throw new ArgumentNullException("status");
      }
    }
    #endregion

    #region Event handlers

    private void HandleLvwJobsSelectedIndexChanged(object sender, System.EventArgs e)
    {
      // The list allows only one selected row, so the count is 0 or 1; the button starts disabled
      // and is enabled only while a row is selected.
      bool enableViewLog = m_lvwJobs.SelectedItems.Count > 0;

      m_tspViewLog.Enabled = enableViewLog;
    }

    private void HandleTspViewLogClick(object sender, System.EventArgs e)
    {
      TaskDesc job = m_lvwJobs.GetSelectedJob();

      // A null result skips the message box, so a click with no selected job does nothing.
      if (job != null)
      {
        MessageBox.Show(this, "Under construction", "TELLERA Harvester", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportJobsCompletedView));
      this.m_tspViewLog = new System.Windows.Forms.ToolStripButton();
      this.m_lvwJobs = new TELLERA.Harvester.Console.Main.ImportJobListView();
      this.m_tspActions = new System.Windows.Forms.ToolStrip();
      this.m_tspActions.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_tspViewLog
      // 
      this.m_tspViewLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_tspViewLog.Enabled = false;
      this.m_tspViewLog.Image = ((System.Drawing.Image)(resources.GetObject("m_tspViewLog.Image")));
      this.m_tspViewLog.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.m_tspViewLog.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.m_tspViewLog.Name = "m_tspViewLog";
      this.m_tspViewLog.Size = new System.Drawing.Size(23, 22);
      this.m_tspViewLog.Text = "View Log";
      this.m_tspViewLog.Click += new System.EventHandler(this.HandleTspViewLogClick);
      // 
      // m_lvwJobs
      // 
      this.m_lvwJobs.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_lvwJobs.FullRowSelect = true;
      this.m_lvwJobs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.m_lvwJobs.HideSelection = false;
      this.m_lvwJobs.Location = new System.Drawing.Point(0, 25);
      this.m_lvwJobs.MultiSelect = false;
      this.m_lvwJobs.Name = "m_lvwJobs";
      this.m_lvwJobs.Size = new System.Drawing.Size(470, 195);
      this.m_lvwJobs.TabIndex = 7;
      this.m_lvwJobs.UseCompatibleStateImageBehavior = false;
      this.m_lvwJobs.View = System.Windows.Forms.View.Details;
      this.m_lvwJobs.SelectedIndexChanged += new System.EventHandler(this.HandleLvwJobsSelectedIndexChanged);
      // 
      // m_tspActions
      // 
      this.m_tspActions.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.m_tspActions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_tspViewLog});
      this.m_tspActions.Location = new System.Drawing.Point(0, 0);
      this.m_tspActions.Name = "m_tspActions";
      this.m_tspActions.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.m_tspActions.Size = new System.Drawing.Size(470, 25);
      this.m_tspActions.TabIndex = 6;
      this.m_tspActions.Text = "toolStrip1";
      // 
      // ImportJobsCompletedView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_lvwJobs);
      this.Controls.Add(this.m_tspActions);
      this.Name = "ImportJobsCompletedView";
      this.Size = new System.Drawing.Size(470, 220);
      this.m_tspActions.ResumeLayout(false);
      this.m_tspActions.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private IContainer components;
    private ToolStripButton m_tspViewLog;
    private ImportJobListView m_lvwJobs;
    private ToolStrip m_tspActions;
  }
}

/*
 * A modal dialog that edits a stubbing task's schedule grid, scan delay, cleanup interval and
 * deleted-items flag. The constructor copies the task's values into the controls and clamps them
 * to each spin box's range. The OK handler keeps the dialog open until at least one schedule entry
 * is nonzero. After the dialog closes, GetUpdatedTask writes the control values back into the
 * stored task's Schedule and Parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Harvester.Console.Main
{
  /// <summary>
  /// Form to retrieve frequency settings for a storage management job.
  /// </summary>
  public class StubbingConfigForm : Form
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="StubbingConfigForm"/> class.
    /// </summary>
    /// <param name="action">The requested action.</param>
    /// <param name="task">The task to edit.</param>
    public StubbingConfigForm( TaskChangeAction action, HarvesterCore.TaskDesc task )
    {
      // Both arguments are checked before InitializeComponent, so a bad call fails without
      // building any controls.
      if ( action == null )
      {
        throw new ArgumentNullException( "action" );
      }
      if ( task == null )
      {
        throw new ArgumentNullException( "task" );
      }

      // The task's Parameters must be a StubbingTaskParameters; otherwise the cast gives null and
      // the reads below fail.
      HarvesterCore.StubbingTaskParameters parameters = task.Parameters as HarvesterCore.StubbingTaskParameters;

      // InitializeComponent must run first, because the steps below read and set the controls it
      // creates.
      InitializeComponent();
      this.m_action = action;
      this.m_task = task;

      this.m_grdSchedule.ScheduleData =
        ScheduleGridData.FromUInt32Array( task.Schedule.TimesOfDay );

      // convert delay minutes to numeric in hours
      int scanDelayHours = parameters.NextCycleDelayMinutes / 60;
      // Integer division truncates, so 90 minutes gives 1 hour and 30 minutes gives 0, which is
      // raised to the Minimum of 1 (the range is 1 to 336). NumericUpDown throws if Value is set
      // outside its range, so the value is clamped first.
      if ( scanDelayHours < this.m_scanDelayNumeric.Minimum )
      {
        scanDelayHours = (int) this.m_scanDelayNumeric.Minimum;
      }
      else if ( scanDelayHours > this.m_scanDelayNumeric.Maximum )
      {
        scanDelayHours = (int) this.m_scanDelayNumeric.Maximum;
      }
      this.m_scanDelayNumeric.Value = scanDelayHours;

      int spinCycleDays = parameters.SpinCycleIntervalDays;      
      // Days are used as stored, clamped to the spin box's range of 1 to 90.
      if ( spinCycleDays < this.m_spinCycleNumeric.Minimum )
      {
        spinCycleDays = (int)this.m_spinCycleNumeric.Minimum;
      }
      else if ( spinCycleDays > this.m_spinCycleNumeric.Maximum )
      {
        spinCycleDays = (int)this.m_spinCycleNumeric.Maximum;
      }
      this.m_spinCycleNumeric.Value = spinCycleDays;

      this.m_scanDeletedItems.Checked = parameters.ScanDeletedItems;
    }

    /// <summary>
    /// Gets the requested action.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public TaskChangeAction Action
    {
      get { return this.m_action; }
    }

    /// <summary>
    /// Returns the <see cref="HarvesterCore.TaskDesc"/>
    /// that was passed to the constructor, with updated property
    /// values.
    /// </summary>
    /// <returns></returns>
    public HarvesterCore.TaskDesc GetUpdatedTask()
    {
      // Control values are written into the stored task rather than a new one, so any other holder
      // of that same object sees the changes.
      uint[] timesOfDay = this.m_grdSchedule.ScheduleData.ToUInt32Array();
      HarvesterCore.TaskDesc updatedTask = this.m_task;
      updatedTask.Schedule.TimesOfDay = timesOfDay;

      HarvesterCore.StubbingTaskParameters stubbingParams = updatedTask.Parameters as HarvesterCore.StubbingTaskParameters;
      // Hours are turned back into minutes, so a task loaded with 90 minutes comes back with 60.
      stubbingParams.NextCycleDelayMinutes = ( (int) this.m_scanDelayNumeric.Value ) * 60;
      stubbingParams.SpinCycleIntervalDays = (int) this.m_spinCycleNumeric.Value;
      stubbingParams.ScanDeletedItems = this.m_scanDeletedItems.Checked;

      return updatedTask;
    }

    /// <summary>
    /// Handles the OK button click.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void HandleOkButtonClick( object sender, EventArgs e )
    {
      // The OK button's DialogResult is already OK, so the form closes unless this handler resets
      // it.
      uint[] timesOfDayIntervals = this.m_grdSchedule.ScheduleData.ToUInt32Array();
      foreach ( uint interval in timesOfDayIntervals )
      {
        // A single nonzero entry is enough to accept the schedule.
        if ( interval != 0 )
        {
          this.DialogResult = DialogResult.OK;
          return;
        }
      }

      MessageBox.Show( this, AppResources.ScheduleNeedsActiveTime, AppResources.TitleError, MessageBoxButtons.OK, MessageBoxIcon.Error );
      // Resetting to None cancels the close the OK button would cause, so the user can fix the
      // schedule.
      this.DialogResult = DialogResult.None;
    }


    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected override void Dispose( bool disposing )
    {
      if ( disposing && ( components != null ) )
      {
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
      this.m_btnOK = new System.Windows.Forms.Button();
      this.m_btnCancel = new System.Windows.Forms.Button();
      this.m_formDescriptionLabel = new System.Windows.Forms.Label();
      this.m_scanDelayLabel = new System.Windows.Forms.Label();
      this.m_scanDelayUnitsLabel = new System.Windows.Forms.Label();
      this.m_spinCycleLabel = new System.Windows.Forms.Label();
      this.m_spinCycleUnitsLabel = new System.Windows.Forms.Label();
      this.m_scanDelayNumeric = new System.Windows.Forms.NumericUpDown();
      this.m_spinCycleNumeric = new System.Windows.Forms.NumericUpDown();
      this.m_grdSchedule = new ScheduleGrid();
      this.m_scanDeletedItems = new System.Windows.Forms.CheckBox();
      ( (System.ComponentModel.ISupportInitialize)( this.m_scanDelayNumeric ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize)( this.m_spinCycleNumeric ) ).BeginInit();
      this.SuspendLayout();
      // 
      // m_btnOK
      // 
      this.m_btnOK.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.m_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.m_btnOK.Location = new System.Drawing.Point( 368, 350 );
      this.m_btnOK.Name = "m_btnOK";
      this.m_btnOK.Size = new System.Drawing.Size( 75, 23 );
      this.m_btnOK.TabIndex = 2;
      this.m_btnOK.Text = "OK";
      this.m_btnOK.UseVisualStyleBackColor = true;
      this.m_btnOK.Click += new System.EventHandler( this.HandleOkButtonClick );
      // 
      // m_btnCancel
      // 
      this.m_btnCancel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_btnCancel.Location = new System.Drawing.Point( 449, 350 );
      this.m_btnCancel.Name = "m_btnCancel";
      this.m_btnCancel.Size = new System.Drawing.Size( 75, 23 );
      this.m_btnCancel.TabIndex = 3;
      this.m_btnCancel.Text = "Cancel";
      this.m_btnCancel.UseVisualStyleBackColor = true;
      // 
      // m_formDescriptionLabel
      // 
      this.m_formDescriptionLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.m_formDescriptionLabel.Location = new System.Drawing.Point( 12, 9 );
      this.m_formDescriptionLabel.Name = "m_formDescriptionLabel";
      this.m_formDescriptionLabel.Size = new System.Drawing.Size( 512, 26 );
      this.m_formDescriptionLabel.TabIndex = 0;
      this.m_formDescriptionLabel.Text = "Select the hours when the Storage Management Task should run. To reduce load on th" +
    "e Exchange servers, select off-peak hours and weekends.";
      // 
      // m_scanDelayLabel
      // 
      this.m_scanDelayLabel.AutoSize = true;
      this.m_scanDelayLabel.Location = new System.Drawing.Point( 12, 260 );
      this.m_scanDelayLabel.Name = "m_scanDelayLabel";
      this.m_scanDelayLabel.Size = new System.Drawing.Size( 173, 13 );
      this.m_scanDelayLabel.TabIndex = 4;
      this.m_scanDelayLabel.Text = "Delay between consecutive scans:";
      // 
      // m_scanDelayUnitsLabel
      // 
      this.m_scanDelayUnitsLabel.AutoSize = true;
      this.m_scanDelayUnitsLabel.Location = new System.Drawing.Point( 260, 260 );
      this.m_scanDelayUnitsLabel.Name = "m_scanDelayUnitsLabel";
      this.m_scanDelayUnitsLabel.Size = new System.Drawing.Size( 33, 13 );
      this.m_scanDelayUnitsLabel.TabIndex = 6;
      this.m_scanDelayUnitsLabel.Text = "hours";
      // 
      // m_spinCycleLabel
      // 
      this.m_spinCycleLabel.AutoSize = true;
      this.m_spinCycleLabel.Location = new System.Drawing.Point( 15, 286 );
      this.m_spinCycleLabel.Name = "m_spinCycleLabel";
      this.m_spinCycleLabel.Size = new System.Drawing.Size( 170, 13 );
      this.m_spinCycleLabel.TabIndex = 7;
      this.m_spinCycleLabel.Text = "Deleted message cleanup interval:";
      // 
      // m_spinCycleUnitsLabel
      // 
      this.m_spinCycleUnitsLabel.AutoSize = true;
      this.m_spinCycleUnitsLabel.Location = new System.Drawing.Point( 260, 286 );
      this.m_spinCycleUnitsLabel.Name = "m_spinCycleUnitsLabel";
      this.m_spinCycleUnitsLabel.Size = new System.Drawing.Size( 29, 13 );
      this.m_spinCycleUnitsLabel.TabIndex = 6;
      this.m_spinCycleUnitsLabel.Text = "days";
      // 
      // m_scanDelayNumeric
      // 
      this.m_scanDelayNumeric.Location = new System.Drawing.Point( 191, 258 );
      this.m_scanDelayNumeric.Maximum = new decimal( new int[] {
            336,
            0,
            0,
            0} );
      this.m_scanDelayNumeric.Minimum = new decimal( new int[] {
            1,
            0,
            0,
            0} );
      this.m_scanDelayNumeric.Name = "m_scanDelayNumeric";
      this.m_scanDelayNumeric.Size = new System.Drawing.Size( 63, 20 );
      this.m_scanDelayNumeric.TabIndex = 8;
      this.m_scanDelayNumeric.Value = new decimal( new int[] {
            1,
            0,
            0,
            0} );
      // 
      // m_spinCycleNumeric
      // 
      this.m_spinCycleNumeric.Location = new System.Drawing.Point( 191, 284 );
      this.m_spinCycleNumeric.Maximum = new decimal( new int[] {
            90,
            0,
            0,
            0} );
      this.m_spinCycleNumeric.Minimum = new decimal( new int[] {
            1,
            0,
            0,
            0} );
      this.m_spinCycleNumeric.Name = "m_spinCycleNumeric";
      this.m_spinCycleNumeric.Size = new System.Drawing.Size( 63, 20 );
      this.m_spinCycleNumeric.TabIndex = 8;
      this.m_spinCycleNumeric.Value = new decimal( new int[] {
            1,
            0,
            0,
            0} );
      // 
      // m_grdSchedule
      // 
      this.m_grdSchedule.Location = new System.Drawing.Point( 12, 63 );
      this.m_grdSchedule.Name = "m_grdSchedule";
      this.m_grdSchedule.Size = new System.Drawing.Size( 512, 176 );
      this.m_grdSchedule.TabIndex = 1;
      // 
      // m_scanDeletedItems
      // 
      this.m_scanDeletedItems.AutoSize = true;
      this.m_scanDeletedItems.Location = new System.Drawing.Point( 15, 322 );
      this.m_scanDeletedItems.Name = "m_scanDeletedItems";
      this.m_scanDeletedItems.Size = new System.Drawing.Size( 237, 17 );
      this.m_scanDeletedItems.TabIndex = 9;
      this.m_scanDeletedItems.Text = "Apply Storage Management to Deleted Items";
      this.m_scanDeletedItems.UseVisualStyleBackColor = true;
      // 
      // StubbingConfigForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size( 536, 385 );
      this.Controls.Add( this.m_scanDeletedItems );
      this.Controls.Add( this.m_spinCycleNumeric );
      this.Controls.Add( this.m_scanDelayNumeric );
      this.Controls.Add( this.m_spinCycleLabel );
      this.Controls.Add( this.m_spinCycleUnitsLabel );
      this.Controls.Add( this.m_scanDelayUnitsLabel );
      this.Controls.Add( this.m_scanDelayLabel );
      this.Controls.Add( this.m_formDescriptionLabel );
      this.Controls.Add( this.m_btnCancel );
      this.Controls.Add( this.m_grdSchedule );
      this.Controls.Add( this.m_btnOK );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "StubbingConfigForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Storage Management Settings";
      ( (System.ComponentModel.ISupportInitialize)( this.m_scanDelayNumeric ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize)( this.m_spinCycleNumeric ) ).EndInit();
      this.ResumeLayout( false );
      this.PerformLayout();

    }

    #endregion

    /// <summary>
    /// Action returns m_action unchanged, and GetUpdatedTask edits m_task.
    /// </summary>
    private TaskChangeAction m_action;
    private HarvesterCore.TaskDesc m_task;
    private System.ComponentModel.IContainer components;
    private ScheduleGrid m_grdSchedule;
    private System.Windows.Forms.Button m_btnOK;
    private System.Windows.Forms.Button m_btnCancel;
    private System.Windows.Forms.Label m_formDescriptionLabel;
    private System.Windows.Forms.Label m_scanDelayLabel;
    private System.Windows.Forms.Label m_scanDelayUnitsLabel;
    private System.Windows.Forms.Label m_spinCycleLabel;
    private System.Windows.Forms.Label m_spinCycleUnitsLabel;
    private System.Windows.Forms.NumericUpDown m_scanDelayNumeric;
    private System.Windows.Forms.NumericUpDown m_spinCycleNumeric;
    private System.Windows.Forms.CheckBox m_scanDeletedItems;
  }
}

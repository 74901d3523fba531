/*
 * A user control that shows a main status label, a secondary status label and a progress bar. Each
 * status message is repainted at once and also appended to an in-memory log exposed through
 * LogList. The bar's range and position are set through write-only properties that forward to it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace RedirectorManager
{
	public class GenericProgress : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label lbl_subProgress;
		private System.Windows.Forms.Label lbl_progress;
		private System.Windows.Forms.ProgressBar prog_Progress;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public void UpdateProgress(string message)
		{
			lbl_progress.Text = message;
			lbl_progress.Update();
			// Update repaints synchronously, so the text shows even while the caller keeps the UI
			// thread busy with long work.
			this.Update();    
			// Main and sub messages share one log, kept in call order.
			logList.Add(message);
		}

		public void UpdateSubProgress(string message)
		{
			lbl_subProgress.Text = message;
			lbl_subProgress.Update();
			this.Update();    
			logList.Add(message);
		}

       public IList LogList
       {
          get{ return logList; }
       }

		/// <summary>
		/// LogList returns this same list rather than a copy, so callers see and can change it.
		/// </summary>
		private System.Collections.IList logList = new System.Collections.ArrayList();

		public GenericProgress()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.lbl_subProgress = new System.Windows.Forms.Label();
			this.lbl_progress = new System.Windows.Forms.Label();
			this.prog_Progress = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// lbl_subProgress
			// 
			this.lbl_subProgress.Location = new System.Drawing.Point(48, 48);
			this.lbl_subProgress.Name = "lbl_subProgress";
			this.lbl_subProgress.Size = new System.Drawing.Size(312, 24);
			this.lbl_subProgress.TabIndex = 5;
			// 
			// lbl_progress
			// 
			this.lbl_progress.Location = new System.Drawing.Point(0, 8);
			this.lbl_progress.Name = "lbl_progress";
			this.lbl_progress.Size = new System.Drawing.Size(360, 40);
			this.lbl_progress.TabIndex = 4;
			this.lbl_progress.Text = "Progress";
			// 
			// prog_Progress
			// 
			this.prog_Progress.Location = new System.Drawing.Point(0, 72);
			this.prog_Progress.Name = "prog_Progress";
			this.prog_Progress.Size = new System.Drawing.Size(360, 23);
			this.prog_Progress.TabIndex = 3;
			// 
			// GenericProgress
			// 
			this.Controls.Add(this.lbl_subProgress);
			this.Controls.Add(this.lbl_progress);
			this.Controls.Add(this.prog_Progress);
			this.Name = "GenericProgress";
			this.Size = new System.Drawing.Size(360, 104);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The ProgressBar throws if the value lies outside Minimum..Maximum, so set the range
		/// first.
		/// </summary>
		public int Value { set { prog_Progress.Value = value; } }
		public int Minimum { set { prog_Progress.Minimum = value; } }
		public int Maximum { set { prog_Progress.Maximum = value; } }
		public int Step { set { prog_Progress.Step = value; } }

		public void PerformStep()
		{
			// Adds Step to Value, clamped to Maximum: with Step 10, Value 95 and Maximum 100, the
			// result is 100.
			prog_Progress.PerformStep();
		}
	}
}

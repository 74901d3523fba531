/*
 * Runs the account processing on a thread-pool thread each time the page is shown, and shows its
 * progress in a progress bar. ProcessAccounts receives UpdateProgress and Finished as callbacks.
 * Both callbacks re-invoke themselves on the UI thread before they touch any control. When the run
 * finishes, the report from that same ProcessAccounts instance is handed to the wizard's "results"
 * page, and the button states are changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace TELLERA.StorageManagementUtil.UI
{
	public class ProcessingPage : WizardPanelForm
	{
		private ProcessAccounts _processAccounts;
		private IContainer components;
		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.ProgressBar progressBar1;

		public ProcessingPage()
		{
			InitializeComponent();
		}

		public override void PageActivated()
		{
			base.PageActivated();
			base.Wizard.EnableButtons(true, false, true);
			base.Wizard.ShowBackButton(visible: true);
			base.Wizard.ShowNavigationButtons(visible: true);
			// A new instance is created on every activation, so coming back to this page reruns
			// the processing, and Finished reads the report of the latest run.
			_processAccounts = new ProcessAccounts(UpdateProgress, Finished);
			ThreadPool.QueueUserWorkItem(_processAccounts.Run);
		}

		protected void UpdateProgress(int progress)
		{
			if (progressBar1.InvokeRequired)
			{
				base.Invoke(new Action<int>(UpdateProgress), progress);
				return;
			}
			// Values outside 0–100 are dropped, because setting them on a bar with its default
			// range would throw.
			if (progress >= 0 && progress <= 100)
			{
				progressBar1.Value = progress;
			}
		}

		protected void Finished()
		{
			if (progressBar1.InvokeRequired)
			{
				Invoke(new Action(Finished));
				return;
			}
			progressBar1.Value = 100;
			ResultsPage resultsPage = base.Wizard.GetPage("results") as ResultsPage;
			resultsPage.Results = _processAccounts.GenerateResultReport();
			base.Wizard.EnableButtons(false, true, true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Processing selected mailboxes...";
			this.progressBar1.Location = new System.Drawing.Point(0, 70);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(450, 23);
			this.progressBar1.TabIndex = 1;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.progressBar1);
			base.Controls.Add(this.label1);
			base.Name = "ProcessingPage";
			base.Size = new System.Drawing.Size(450, 234);
			this.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}

/*
 * Shows the report text held in Results and lets the user write it to a file. Saving goes through
 * a SaveFileDialog whose FileOk handler writes the text and sets SavedResults. If the wizard
 * finishes before anything is saved, the user is asked whether to save. A yes opens the dialog,
 * holds finishing back, and sets _exiting so that a completed save closes the wizard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TELLERA.StorageManagementUtil.UI
{
	public class ResultsPage : WizardPanelForm
	{
		private bool _exiting;

		private IContainer components;

		private System.Windows.Forms.TextBox _resultsTextBox;

		private System.Windows.Forms.SaveFileDialog _saveFileDialog;

		private System.Windows.Forms.Button _saveButton;

		public string Results
		{
			get;
			set;
		}

		public bool SavedResults
		{
			get;
			private set;
		}

		public ResultsPage()
		{
			InitializeComponent();
		}

		public override void PageActivated()
		{
			base.PageActivated();
			base.Wizard.ShowNavigationButtons(visible: false);
			// Results must be assigned before the page is shown; ProcessingPage assigns it when
			// processing ends.
			_resultsTextBox.Text = Results;
		}

		public override bool Finish()
		{
			if (!SavedResults && MessageBox.Show("Do you want to save the results before exiting?", string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				_exiting = true;
				SaveButtonClick(null, null);
				// Returning false keeps the wizard open. If the modal dialog is cancelled, FileOk
				// never fires, so the user stays on this page with _exiting still set.
				return false;
			}
			return true;
		}

		private void SaveButtonClick(object sender, EventArgs e)
		{
			_saveFileDialog.ShowDialog();
		}

		private void SaveFileDialogFileOk(object sender, CancelEventArgs e)
		{
			string fileName = _saveFileDialog.FileName;
			// WriteAllText replaces any existing file at the chosen path.
			File.WriteAllText(fileName, Results);
			SavedResults = true;
			if (_exiting)
			{
				base.Wizard.Close();
			}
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
			this._resultsTextBox = new System.Windows.Forms.TextBox();
			this._saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._saveButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this._resultsTextBox.Dock = System.Windows.Forms.DockStyle.Top;
			this._resultsTextBox.Location = new System.Drawing.Point(0, 0);
			this._resultsTextBox.Multiline = true;
			this._resultsTextBox.Name = "_resultsTextBox";
			this._resultsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this._resultsTextBox.Size = new System.Drawing.Size(727, 348);
			this._resultsTextBox.TabIndex = 0;
			this._resultsTextBox.WordWrap = false;
			this._saveFileDialog.DefaultExt = "txt";
			this._saveFileDialog.Filter = "Text files|*.txt|All files|*.*";
			this._saveFileDialog.Title = "Save Results";
			this._saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(SaveFileDialogFileOk);
			this._saveButton.Location = new System.Drawing.Point(3, 354);
			this._saveButton.Name = "_saveButton";
			this._saveButton.Size = new System.Drawing.Size(81, 23);
			this._saveButton.TabIndex = 1;
			this._saveButton.Text = "Save Results";
			this._saveButton.UseVisualStyleBackColor = true;
			this._saveButton.Click += new System.EventHandler(SaveButtonClick);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this._saveButton);
			base.Controls.Add(this._resultsTextBox);
			base.Name = "ResultsPage";
			base.Size = new System.Drawing.Size(727, 380);
			this.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}

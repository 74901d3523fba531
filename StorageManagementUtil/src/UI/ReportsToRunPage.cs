/*
 * Lets the user pick, with five checkboxes, which mailbox reports to run. Nothing is stored while
 * the boxes are toggled; the states are copied into the shared StorageManagementUtilApp.Options
 * only when the wizard calls Next.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.StorageManagementUtil.UI
{
	public class ReportsToRunPage : WizardPanelForm
	{
		private IContainer components;
		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.CheckBox _allMailCB;

		private System.Windows.Forms.CheckBox _stubbedMailCB;

		private System.Windows.Forms.CheckBox _unstubbedMailCB;

		private System.Windows.Forms.CheckBox _classifiedMailCB;

		private System.Windows.Forms.CheckBox _dateRangeCB;

		public ReportsToRunPage()
		{
			InitializeComponent();
		}

		public override void PageActivated()
		{
			base.PageActivated();
			base.Wizard.EnableButtons(next: true, back: true, cancel: true);
			base.Wizard.ShowBackButton(visible: true);
			base.Wizard.ShowNavigationButtons(visible: true);
		}

		/// <summary>
		/// Every call overwrites all five options, so going back and changing boxes replaces the
		/// earlier choices rather than adding to them. The result comes from the base class, whose
		/// WizardPanelForm version always returns true.
		/// </summary>
		public override bool Next()
		{
			StorageManagementUtilApp.Options.CountAllMail = _allMailCB.Checked;
			StorageManagementUtilApp.Options.CountStubbedMail = _stubbedMailCB.Checked;
			StorageManagementUtilApp.Options.CollectUnstubbedMail = _unstubbedMailCB.Checked;
			StorageManagementUtilApp.Options.CountClassifiedMail = _classifiedMailCB.Checked;
			// This box sets a "collect" option for stubbed mail whose dates are out of range, not
			// a count.
			StorageManagementUtilApp.Options.CollectStubbingMailWithWrongDates = _dateRangeCB.Checked;
			return base.Next();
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
			this._allMailCB = new System.Windows.Forms.CheckBox();
			this._stubbedMailCB = new System.Windows.Forms.CheckBox();
			this._unstubbedMailCB = new System.Windows.Forms.CheckBox();
			this._classifiedMailCB = new System.Windows.Forms.CheckBox();
			this._dateRangeCB = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(22, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Select Reports to Run";
			this._allMailCB.AutoSize = true;
			this._allMailCB.Location = new System.Drawing.Point(25, 45);
			this._allMailCB.Name = "_allMailCB";
			this._allMailCB.Size = new System.Drawing.Size(88, 17);
			this._allMailCB.TabIndex = 1;
			this._allMailCB.Text = "Count all mail";
			this._allMailCB.UseVisualStyleBackColor = true;
			this._stubbedMailCB.AutoSize = true;
			this._stubbedMailCB.Location = new System.Drawing.Point(25, 69);
			this._stubbedMailCB.Name = "_stubbedMailCB";
			this._stubbedMailCB.Size = new System.Drawing.Size(116, 17);
			this._stubbedMailCB.TabIndex = 2;
			this._stubbedMailCB.Text = "Count stubbed mail";
			this._stubbedMailCB.UseVisualStyleBackColor = true;
			this._unstubbedMailCB.AutoSize = true;
			this._unstubbedMailCB.Location = new System.Drawing.Point(25, 93);
			this._unstubbedMailCB.Name = "_unstubbedMailCB";
			this._unstubbedMailCB.Size = new System.Drawing.Size(132, 17);
			this._unstubbedMailCB.TabIndex = 3;
			this._unstubbedMailCB.Text = "Collect unstubbed mail";
			this._unstubbedMailCB.UseVisualStyleBackColor = true;
			this._classifiedMailCB.AutoSize = true;
			this._classifiedMailCB.Location = new System.Drawing.Point(25, 117);
			this._classifiedMailCB.Name = "_classifiedMailCB";
			this._classifiedMailCB.Size = new System.Drawing.Size(121, 17);
			this._classifiedMailCB.TabIndex = 4;
			this._classifiedMailCB.Text = "Count classified mail";
			this._classifiedMailCB.UseVisualStyleBackColor = true;
			this._dateRangeCB.AutoSize = true;
			this._dateRangeCB.Location = new System.Drawing.Point(25, 141);
			this._dateRangeCB.Name = "_dateRangeCB";
			this._dateRangeCB.Size = new System.Drawing.Size(240, 17);
			this._dateRangeCB.TabIndex = 5;
			this._dateRangeCB.Text = "Collect stubbed mail with incorrect date range";
			this._dateRangeCB.UseVisualStyleBackColor = true;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this._dateRangeCB);
			base.Controls.Add(this._classifiedMailCB);
			base.Controls.Add(this._unstubbedMailCB);
			base.Controls.Add(this._stubbedMailCB);
			base.Controls.Add(this._allMailCB);
			base.Controls.Add(this.label1);
			base.Name = "ReportsToRunPage";
			this.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}

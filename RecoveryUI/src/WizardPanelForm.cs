using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// A page of the recovery wizard: a panel with the page's description at its top, the wizard
	/// that shows it and the recovery context it works on.
	/// </summary>
	public class WizardPanelForm : UserControl
	{
		protected Panel panel1;
		protected Label label_Description;

		public WizardPanelForm()
		{
			panel1 = new Panel();
			label_Description = new Label();
			SuspendLayout();
			panel1.SuspendLayout();
			label_Description.Location = new Point(30, 10);
			label_Description.Size = new Size(672, 60);
			label_Description.Name = "label_Description";
			panel1.Controls.Add(label_Description);
			panel1.Dock = DockStyle.Fill;
			panel1.Name = "panel1";
			Controls.Add(panel1);
			Size = new Size(744, 448);
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>The page's position in the wizard (set by RecoveryWizard.AddPage).</summary>
		public int Index { get; set; }

		public RecoveryWizard Wizard
		{
			get { return (RecoveryWizard) FindForm(); }
		}

		public RecoveryContext Context
		{
			get { return RecoveryApplication.Context; }
		}

		public virtual void PageActivated()
		{
		}

		public virtual void PageDeactivated()
		{
		}

		public virtual void PageReset()
		{
		}

		protected void NextPanel()
		{
			Wizard.ShowNextPanel();
		}

		protected void PrevPanel()
		{
			Wizard.ShowPrevPanel();
		}
	}
}

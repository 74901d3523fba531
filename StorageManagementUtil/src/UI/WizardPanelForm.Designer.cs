using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace TELLERA.StorageManagementUtil.UI
{
	public class WizardPanelForm : UserControl
	{
		private IContainer components;

		public int Index
		{
			get;
			set;
		}

		protected Cursor CachedCursor
		{
			get;
			set;
		}

		protected StorageManagementUtilWizard Wizard => Parent as StorageManagementUtilWizard;

		public WizardPanelForm()
		{
			InitializeComponent();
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

		public virtual bool Cancel()
		{
			return true;
		}

		public virtual bool Next()
		{
			return true;
		}

		public virtual bool Back()
		{
			return true;
		}

		public virtual bool Finish()
		{
			return true;
		}

		protected void NextPanel()
		{
			Wizard.ShowNextPanel();
		}

		protected void PrevPanel()
		{
			Wizard.ShowPrevPanel();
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
			this.SuspendLayout();
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Name = "WizardPanelForm";
			base.Size = new System.Drawing.Size(672, 416);
			this.ResumeLayout(false);
		}
	}
}

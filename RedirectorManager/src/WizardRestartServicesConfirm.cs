/*
 * Asks the user to confirm that services should be restarted; WizardRestartServices sends the
 * wizard here from Next only when its Restart Services check box is checked. When the page becomes
 * active it enables Back and Next, then fills the wizard title, page title, subtitle and two
 * confirmation labels. Each text comes from WizardText, keyed by the action, this page's number
 * and a slot from 0 to 4.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SMS.Windows.Forms;
using TELLERA.Components.Utils;

namespace RedirectorManager
{
	public class WizardRestartServicesConfirm : InteriorWizardPage
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lbl_Confirmation;
		private System.Windows.Forms.Label lbl_Confirmation2;

		private WizardText wizardText;
		private int page = (int) PAGE.RESTART_SERVICES_CONFIRM;
		/// <summary>
		/// Set from the ACTION passed to the constructor, it picks which action's text getText
		/// returns; it stays -1 if the parameterless constructor is used.
		/// </summary>
		private int m_Action = -1;

		public WizardRestartServicesConfirm() { wizardText = WizardText.getInstance(); }

		public WizardRestartServicesConfirm(ACTION action)
		{
			wizardText = WizardText.getInstance();

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			m_Action = (int)action;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardRestartServicesConfirm));
			this.lbl_Confirmation = new System.Windows.Forms.Label();
			this.lbl_Confirmation2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// m_titleLabel
			// 
			this.m_titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold);
			// 
			// m_subtitleLabel
			// 
			this.m_subtitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F);
			// 
			// m_headerPicture
			// 
			this.m_headerPicture.Image = ((System.Drawing.Image)(resources.GetObject("m_headerPicture.Image")));
			// 
			// lbl_Confirmation
			// 
			this.lbl_Confirmation.Location = new System.Drawing.Point(48, 88);
			this.lbl_Confirmation.Name = "lbl_Confirmation";
			this.lbl_Confirmation.Size = new System.Drawing.Size(392, 40);
			this.lbl_Confirmation.TabIndex = 5;
			this.lbl_Confirmation.Text = "lbl_Confirmation";
			// 
			// lbl_Confirmation2
			// 
			this.lbl_Confirmation2.Location = new System.Drawing.Point(48, 136);
			this.lbl_Confirmation2.Name = "lbl_Confirmation2";
			this.lbl_Confirmation2.Size = new System.Drawing.Size(392, 40);
			this.lbl_Confirmation2.TabIndex = 6;
			this.lbl_Confirmation2.Text = "lbl_Confirmation2";
			// 
			// WizardRestartServicesConfirm
			// 
			this.Controls.Add(this.lbl_Confirmation2);
			this.Controls.Add(this.lbl_Confirmation);
			this.Name = "WizardRestartServicesConfirm";
			this.Controls.SetChildIndex(this.lbl_Confirmation, 0);
			this.Controls.SetChildIndex(this.m_headerPanel, 0);
			this.Controls.SetChildIndex(this.m_headerSeparator, 0);
			this.Controls.SetChildIndex(this.m_titleLabel, 0);
			this.Controls.SetChildIndex(this.m_subtitleLabel, 0);
			this.Controls.SetChildIndex(this.m_headerPicture, 0);
			this.Controls.SetChildIndex(this.lbl_Confirmation2, 0);
			((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		protected override bool OnSetActive()
		{
			if ( !base.OnSetActive() )
				return false;
      
			// Set the enabled state for the wizard buttons.
			Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);
			// Set the wizard's title text.
			((MainWizardForm) Wizard).Title = wizardText.getText(m_Action, page, 0);
			// Set the text at the top of the page.
			m_titleLabel.Text = wizardText.getText(m_Action, page, 1);
			// Set the text at the top left under the title text.
			m_subtitleLabel.Text = wizardText.getText(m_Action, page, 2);
			// Set the first confirmation label.
			lbl_Confirmation.Text = wizardText.getText(m_Action, page, 3);
			// Set the second confirmation label.
			lbl_Confirmation2.Text = wizardText.getText(m_Action, page, 4);
			return true;
		}
	}
}

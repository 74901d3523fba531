using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SMS.Windows.Forms;
using TELLERA.Components.Utils;

namespace RedirectorManager
{
	public class WizardRestartServices : InteriorWizardPage
	{
		/// <summary>
		/// The page number is the second key to WizardText.getText, so it picks this page's texts.
		/// </summary>
		private static int page = (int) PAGE.RESTART_SERVICES;

		private System.Windows.Forms.CheckBox checkBox1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lbl_Restart;
		private System.Windows.Forms.Label lbl_RestartDescription;

		private WizardText wizardText;
		/// <summary>
		/// Stays -1 unless the ACTION constructor sets it; it is the first key to
		/// WizardText.getText.
		/// </summary>
		private int m_Action = -1;

		public WizardRestartServices() { wizardText = WizardText.getInstance(); }

		public WizardRestartServices(ACTION action)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardRestartServices));
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.lbl_Restart = new System.Windows.Forms.Label();
			this.lbl_RestartDescription = new System.Windows.Forms.Label();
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
			// checkBox1
			// 
			this.checkBox1.Location = new System.Drawing.Point(48, 128);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(168, 24);
			this.checkBox1.TabIndex = 5;
			this.checkBox1.Text = "Restart Services";
			// 
			// lbl_Restart
			// 
			this.lbl_Restart.Location = new System.Drawing.Point(40, 88);
			this.lbl_Restart.Name = "lbl_Restart";
			this.lbl_Restart.Size = new System.Drawing.Size(344, 32);
			this.lbl_Restart.TabIndex = 6;
			// 
			// lbl_RestartDescription
			// 
			this.lbl_RestartDescription.Location = new System.Drawing.Point(48, 192);
			this.lbl_RestartDescription.Name = "lbl_RestartDescription";
			this.lbl_RestartDescription.Size = new System.Drawing.Size(400, 80);
			this.lbl_RestartDescription.TabIndex = 7;
			this.lbl_RestartDescription.Text = "label1";
			// 
			// WizardRestartServices
			// 
			this.Controls.Add(this.lbl_RestartDescription);
			this.Controls.Add(this.lbl_Restart);
			this.Controls.Add(this.checkBox1);
			this.Name = "WizardRestartServices";
			this.Controls.SetChildIndex(this.checkBox1, 0);
			this.Controls.SetChildIndex(this.lbl_Restart, 0);
			this.Controls.SetChildIndex(this.lbl_RestartDescription, 0);
			this.Controls.SetChildIndex(this.m_headerPanel, 0);
			this.Controls.SetChildIndex(this.m_headerSeparator, 0);
			this.Controls.SetChildIndex(this.m_titleLabel, 0);
			this.Controls.SetChildIndex(this.m_subtitleLabel, 0);
			this.Controls.SetChildIndex(this.m_headerPicture, 0);
			((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		protected override bool OnSetActive()
		{
			// If the base page refuses activation, none of the texts or buttons below are updated.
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
			// Set the label next to the check box.
			lbl_Restart.Text = wizardText.getText(m_Action, page, 3);
			// Set the label explaining why the check box is there.
			lbl_RestartDescription.Text = wizardText.getText(m_Action, page, 4);

			// Only install and uninstall offer a restart. For other actions the box is hidden and
			// disabled, so it cannot be ticked and Next goes to WizardConfirmActions.
			if (m_Action == (int) ACTION.INSTALL || m_Action == (int) ACTION.UNINSTALL)
			{
				checkBox1.Visible = true;
				checkBox1.Enabled = true;
			}
			else
			{
				checkBox1.Visible = false;
				checkBox1.Enabled = false;
			}

			return true;
		}

		/// <summary>
		/// The returned name picks the next page. The flag is stored before branching, so it is set
		/// on both routes.
		/// </summary>
		protected override string OnWizardNext()
		{
			// Indicate if services should be restarted.
			((MainWizardForm) Wizard).RestartServices = checkBox1.Checked;

			// If the check box is checked, make sure they want to restart the services.
			if(checkBox1.Checked)
				return "WizardRestartServicesConfirm";

			return "WizardConfirmActions";
		}
	}
}

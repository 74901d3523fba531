/*
 * Builds the first, exterior page of the wizard, which has a watermark picture, a title and a
 * description. Construction lays out the designer controls, then lets Brander replace the
 * watermark image and title, passing the designer values as fallbacks. When the page becomes
 * active it fills the title and description from WizardText and enables only Next.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SMS.Windows.Forms;
using TELLERA.Components.Utils;


namespace RedirectorManager
{
	public class WizardWelcome : ExteriorWizardPage
	{
		/// <summary>
		/// Never assigned, so it holds 0, which is the value of PAGE.WELCOME and the page number
		/// passed to getText.
		/// </summary>
		static int page;
		private System.Windows.Forms.Label lbl_Description;
		private System.ComponentModel.IContainer components;

		private WizardText wizardText;
		private int m_Action = -1;

		public WizardWelcome()
		{
			wizardText = WizardText.getInstance();
			InitializeComponent();
			// Must run after InitializeComponent, because the branding reads and writes controls
			// that InitializeComponent creates.
			initializeBrandedData();
		}

		public WizardWelcome(ACTION action)
		{
			wizardText = WizardText.getInstance();

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			initializeBrandedData();
			m_Action = (int)action;
		}

		private void initializeBrandedData()
		{
			Brander brander = Brander.getInstance();
			m_watermarkPicture.Image = brander.getBrandedImage("RedirectorManager.WizardWelcome.watermarkPicture", "Image", m_watermarkPicture.Image);
			m_titleLabel.Text = brander.getBrandedText("BrandingText", "RedirectorManager.WizardWelcome.titleLabel", m_titleLabel.Text);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardWelcome));
			this.lbl_Description = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_watermarkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// m_titleLabel
			// 
			this.m_titleLabel.Size = new System.Drawing.Size(292, 113);
			this.m_titleLabel.Text = "Welcome to the TELLERA Redirector Sink Install Wizard";
			// 
			// m_watermarkPicture
			// 
			this.m_watermarkPicture.Image = ((System.Drawing.Image)(resources.GetObject("m_watermarkPicture.Image")));
			// 
			// lbl_Description
			// 
			this.lbl_Description.Location = new System.Drawing.Point(176, 126);
			this.lbl_Description.Name = "lbl_Description";
			this.lbl_Description.Size = new System.Drawing.Size(288, 144);
			this.lbl_Description.TabIndex = 2;
			// 
			// WizardWelcome
			// 
			this.Controls.Add(this.lbl_Description);
			this.Name = "WizardWelcome";
			this.Controls.SetChildIndex(this.m_watermarkPicture, 0);
			this.Controls.SetChildIndex(this.lbl_Description, 0);
			this.Controls.SetChildIndex(this.m_titleLabel, 0);
			((System.ComponentModel.ISupportInitialize)(this.m_watermarkPicture)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		protected override bool OnSetActive()
		{
			if ( !base.OnSetActive() )
				return false;
      
			// Set the wizard's title text.
			((MainWizardForm) Wizard).Title = wizardText.getText(m_Action, page, 0);
			// This overwrites any branded title from initializeBrandedData every time the page
			// becomes active.
			m_titleLabel.Text = wizardText.getText(m_Action, page, 1);
			lbl_Description.Text = wizardText.getText(m_Action, page, 2);

			// Set the enabled state for the wizard buttons.
			Wizard.SetWizardButtons(WizardButton.Next);

			// Redraw the page.
			this.Update();

			return true;
		}	
	}
}

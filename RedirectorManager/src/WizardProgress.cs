/*
 * Runs the wizard's chosen actions and shows their progress in a GenericProgress control. On
 * activation the page sets its title, header texts and description from WizardText for the action
 * given to the constructor. It also passes the wizard to the progress control through its Tag,
 * then hides Cancel, Back and Next. The base page calls DoAction, which hands the progress control
 * to the wizard's Action. It then stores the control's log on the wizard and asks to move to the
 * next page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SMS.Windows.Forms;

namespace RedirectorManager
{
    public class WizardProgress : InteriorWizardPage
	{
        private IContainer components;
        private GenericProgress genericProgress;
        private WizardText wizardText;
        /// <summary>
        /// Page index for WizardText.getText.
        /// </summary>
        private int page = 5;
        /// <summary>
        /// Stays -1 unless the ACTION constructor runs, and only that constructor calls
        /// InitializeComponent.
        /// </summary>
        private int m_Action = -1;
        private Label lbl_ProgressDescription;
        
        /// <summary>
        /// Builds no controls, so the label and progress control stay null.
        /// </summary>
        public WizardProgress()
        {
            wizardText = WizardText.getInstance();
        }

        public WizardProgress(ACTION action)
        {
            wizardText = WizardText.getInstance();
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

            m_Action = (int)action;
        }

        protected override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;
            // Only Next is enabled, but the three Set*Visible calls below hide it along with
            // Cancel and Back.
            base.Wizard.SetWizardButtons(SMS.Windows.Forms.WizardButton.Next);
            // Gives the progress control the wizard it reports to. DoAction sets it again before
            // running.
            genericProgress.Tag = base.Wizard;
            MainWizardForm wizard = (MainWizardForm)base.Wizard;
            wizard.Title = wizardText.getText(m_Action,page, 0);
            m_titleLabel.Text = wizardText.getText(m_Action, page, 1);
            m_subtitleLabel.Text = wizardText.getText(m_Action, page, 2);
            lbl_ProgressDescription.Text = wizardText.getText(m_Action, page, 3);

            // With all three buttons hidden, the operator can't leave the page while the actions
            // run.
            wizard.SetCancelVisible(false);
            wizard.SetBackVisible(false);
            wizard.SetNextVisible(false);
            return true;
        }

        /// <summary>
        /// Adds nothing to the base step.
        /// </summary>
        protected override string OnWizardNext()
        {
            return base.OnWizardNext();
        }

        /// <summary>
        /// Runs the wizard's actions with the progress control. LogList is copied only after Action
        /// returns, and the page then asks for Next.
        /// </summary>
        protected override WizardButton DoAction()
        {
            MainWizardForm wizard = (MainWizardForm)base.Wizard;
            genericProgress.Tag = wizard;
            wizard.Action(genericProgress);
            wizard.LogList = genericProgress.LogList;
            return SMS.Windows.Forms.WizardButton.Next;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardProgress));
            this.genericProgress = new global::RedirectorManager.GenericProgress();
            this.lbl_ProgressDescription = new System.Windows.Forms.Label();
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
            // genericProgress
            // 
            this.genericProgress.Location = new System.Drawing.Point(68, 104);
            this.genericProgress.Name = "genericProgress";
            this.genericProgress.Size = new System.Drawing.Size(360, 104);
            this.genericProgress.TabIndex = 5;
            // 
            // lbl_ProgressDescription
            // 
            this.lbl_ProgressDescription.Location = new System.Drawing.Point(64, 80);
            this.lbl_ProgressDescription.Name = "lbl_ProgressDescription";
            this.lbl_ProgressDescription.Size = new System.Drawing.Size(360, 23);
            this.lbl_ProgressDescription.TabIndex = 6;
            this.lbl_ProgressDescription.Text = "lbl_ProgressDescription";
            // 
            // WizardProgress
            // 
            this.Controls.Add(this.lbl_ProgressDescription);
            this.Controls.Add(this.genericProgress);
            this.Name = "WizardProgress";
            this.Enter += new System.EventHandler(this.WizardProgress_Enter);
            this.Controls.SetChildIndex(this.genericProgress, 0);
            this.Controls.SetChildIndex(this.lbl_ProgressDescription, 0);
            this.Controls.SetChildIndex(this.m_headerPanel, 0);
            this.Controls.SetChildIndex(this.m_headerSeparator, 0);
            this.Controls.SetChildIndex(this.m_titleLabel, 0);
            this.Controls.SetChildIndex(this.m_subtitleLabel, 0);
            this.Controls.SetChildIndex(this.m_headerPicture, 0);
            ((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).EndInit();
            this.ResumeLayout(false);

        } 
		#endregion

        private void WizardProgress_Enter(object sender, EventArgs e)
        {
        }

	}
}

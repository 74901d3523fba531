/*
 * Shows the operator every step the wizard is about to take, before anything runs. On activation
 * the page takes its window title, header texts and description from WizardText, keyed by the
 * action given to the constructor. It then replaces the designer's sample entries with one install
 * line for each server in the wizard's ActiveServerList, plus a restart line when RestartServices
 * is set. ActiveServerList must already be filled, as WizardChooseServers does when leaving its
 * page. Back returns to whichever restart page matches that same RestartServices flag.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SMS.Windows.Forms;

namespace RedirectorManager
{
	public class WizardConfirmActions : InteriorWizardPage
	{
		private readonly System.ComponentModel.IContainer components;
        /// <summary>
        /// Stays -1 unless the ACTION constructor runs, and only that constructor builds the
        /// controls OnSetActive writes to.
        /// </summary>
        private int m_Action = -1;
        /// <summary>
        /// Page index for WizardText.getText. Ordinals 4 and 5 are the install and restart
        /// prefixes.
        /// </summary>
        private int page = 4;
        private WizardText wizardText;
        private Label lbl_Description;
        private ListBox lst_Actions;


        /// <summary>
        /// Builds no controls, so this page can't be shown when made this way.
        /// </summary>
        public WizardConfirmActions()
        {
            wizardText = WizardText.getInstance();
        }

        public WizardConfirmActions(ACTION action)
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
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardConfirmActions));
            this.lst_Actions = new System.Windows.Forms.ListBox();
            this.lbl_Description = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // m_titleLabel
            // 
            this.m_titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Bold);
            this.m_titleLabel.Text = "Confirm the actions that this will do.";
            // 
            // m_subtitleLabel
            // 
            this.m_subtitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F);
            this.m_subtitleLabel.Text = "This shows exactly what the wizard is going to do.";
            // 
            // m_headerPicture
            // 
            this.m_headerPicture.Image = ((System.Drawing.Image)(resources.GetObject("m_headerPicture.Image")));
            // 
            // lst_Actions
            // 
            this.lst_Actions.Items.AddRange(new object[] {
            "Install on Server1",
            "Restart Services on Server1",
            "Install on Server2",
            "Restart Services on Server2",
            "Install on Server3",
            "Restart Services on Server3"});
            this.lst_Actions.Location = new System.Drawing.Point(40, 117);
            this.lst_Actions.Name = "lst_Actions";
            this.lst_Actions.Size = new System.Drawing.Size(424, 186);
            this.lst_Actions.TabIndex = 5;
            // 
            // lbl_Description
            // 
            this.lbl_Description.Location = new System.Drawing.Point(40, 72);
            this.lbl_Description.Name = "lbl_Description";
            this.lbl_Description.Size = new System.Drawing.Size(424, 42);
            this.lbl_Description.TabIndex = 6;
            this.lbl_Description.Text = "The TELLERA Controller will do the following stuff.";
            // 
            // WizardConfirmActions
            // 
            this.Controls.Add(this.lbl_Description);
            this.Controls.Add(this.lst_Actions);
            this.Name = "WizardConfirmActions";
            this.Controls.SetChildIndex(this.lst_Actions, 0);
            this.Controls.SetChildIndex(this.lbl_Description, 0);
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
            if (!base.OnSetActive())
                return false;

            // Next is enabled at once, since this page only displays a list and takes no input.
            base.Wizard.SetWizardButtons(WizardButton.Back | WizardButton.Next);

            ((MainWizardForm)Wizard).Title = wizardText.getText(m_Action, page, 0);
            m_titleLabel.Text = wizardText.getText(m_Action, page, 1);
            m_subtitleLabel.Text = wizardText.getText(m_Action, page, 2);
            lbl_Description.Text = wizardText.getText(m_Action, page, 3);

            // Removes the designer sample entries before the real list is built.
            lst_Actions.Items.Clear();
 
            PopulateList();

            return true;
        }


        /// <summary>
        /// One install line per active server, each followed by a restart line when RestartServices
        /// is set. Example: three servers with restart give six lines, alternating install and
        /// restart.
        /// </summary>
        private void PopulateList()
        {

            // An empty ActiveServerList leaves the list blank after the clear above.
            foreach (UIServer server in ((MainWizardForm)Wizard).ActiveServerList)
            {
                lst_Actions.Items.Add(wizardText.getText(m_Action, page, 4) + server.Name);
                // The prefixes from ordinals 4 and 5 are joined straight onto the server name, so
                // any separating space must be part of the text.
                if (((MainWizardForm)Wizard).RestartServices)
                {
                    lst_Actions.Items.Add(wizardText.getText(m_Action, page, 5) + server.Name);
                }
            }
        }
    
        /// <summary>
        /// Back goes to whichever restart page matches the current RestartServices choice.
        /// </summary>
        protected override string OnWizardBack()
        {
            if (((MainWizardForm)Wizard).RestartServices)
            {
                return "WizardRestartServicesConfirm";
            }
            else
            {
                return "WizardRestartServices";
            }
        }
	}
}

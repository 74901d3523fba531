/*
 * Last wizard page, shown once an archive is done. One link sends the wizard back to the page
 * keyed "archive" so another can be picked, and the other ends the application. The two small
 * image buttons sit beside the links as icons, and no click handler is wired to them.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TELLERA.Recovery.UI
{
	public class RecoveryCompletePage : WizardPanelForm
	{
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.LinkLabel m_pickArchiveLinkLabel;
		private System.Windows.Forms.LinkLabel m_exitLinkLabel;
		private System.ComponentModel.IContainer components;

		public RecoveryCompletePage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

            TELLERA.Components.Utils.Brander b = TELLERA.Components.Utils.Brander.getInstance();
            // Brander looks up text under this key, and the designer text is passed as the last
            // argument. This must run after InitializeComponent, or the label would not exist yet.
            m_exitLinkLabel.Text = b.getBrandedText("BrandingText", "RecoveryWizard.UI.RecoveryCompletePage.m_exitLinkLabel", m_exitLinkLabel.Text);
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RecoveryCompletePage));
            this.button5 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.m_pickArchiveLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_exitLinkLabel = new System.Windows.Forms.LinkLabel();
            this.panel1.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button5);
            this.panel1.Controls.Add(this.button4);
            this.panel1.Controls.Add(this.m_pickArchiveLinkLabel);
            this.panel1.Controls.Add(this.m_exitLinkLabel);
            this.panel1.Name = "panel1";
            this.panel1.Controls.SetChildIndex(this.label_Description, 0);
            this.panel1.Controls.SetChildIndex(this.m_exitLinkLabel, 0);
            this.panel1.Controls.SetChildIndex(this.m_pickArchiveLinkLabel, 0);
            this.panel1.Controls.SetChildIndex(this.button4, 0);
            this.panel1.Controls.SetChildIndex(this.button5, 0);
            // 
            // label_Description
            //
            this.label_Description.Name = "label_Description";
            this.label_Description.Size = new System.Drawing.Size(672, 56);
            this.label_Description.Text = "You are done with this archive. What would you like to do next?";
            // 
            // button5
            // 
            this.button5.BackColor = System.Drawing.Color.Transparent;
            this.button5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button5.Image = ((System.Drawing.Image)(resources.GetObject("button5.Image")));
            this.button5.Location = new System.Drawing.Point(120, 168);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(16, 16);
            this.button5.TabIndex = 222;
            // 
            // button4
            // 
            this.button4.BackColor = System.Drawing.Color.Transparent;
            this.button4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button4.Image = ((System.Drawing.Image)(resources.GetObject("button4.Image")));
            this.button4.Location = new System.Drawing.Point(120, 112);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(16, 16);
            this.button4.TabIndex = 221;
            // 
            // m_pickArchiveLinkLabel
            // 
            this.m_pickArchiveLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_pickArchiveLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_pickArchiveLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_pickArchiveLinkLabel.Location = new System.Drawing.Point(144, 112);
            this.m_pickArchiveLinkLabel.Name = "m_pickArchiveLinkLabel";
            this.m_pickArchiveLinkLabel.Size = new System.Drawing.Size(240, 16);
            this.m_pickArchiveLinkLabel.TabIndex = 219;
            this.m_pickArchiveLinkLabel.TabStop = true;
            this.m_pickArchiveLinkLabel.Text = "Select another archive to recover";
            this.m_pickArchiveLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_pickArchiveLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PickArchiveLinkLabel_LinkClicked);
            // 
            // m_exitLinkLabel
            // 
            this.m_exitLinkLabel.AutoSize = true;
            this.m_exitLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_exitLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_exitLinkLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_exitLinkLabel.Location = new System.Drawing.Point(144, 168);
            this.m_exitLinkLabel.Name = "m_exitLinkLabel";
            this.m_exitLinkLabel.Size = new System.Drawing.Size(232, 16);
            this.m_exitLinkLabel.TabIndex = 220;
            this.m_exitLinkLabel.TabStop = true;
            this.m_exitLinkLabel.Text = "Exit TELLERA RecoveryManager";
            this.m_exitLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_exitLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ExitLinkLabel_LinkClicked);
            // 
            // RecoveryCompletePage
            // 
            this.Name = "RecoveryCompletePage";
            this.panel1.ResumeLayout(false);

        }
        #endregion

        private void PickArchiveLinkLabel_LinkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e )
		{
			// Return to the first panel
			Wizard.ReturnToPage( "archive" );
		}

		private void ExitLinkLabel_LinkClicked( object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e )
		{
			// Exit the application
			System.Windows.Forms.Application.Exit();
		}
	}
}

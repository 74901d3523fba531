using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SMS.Windows.Forms;
using TELLERA.Components.Utils;

namespace RedirectorManager
{
	public class WizardSummary : InteriorWizardPage
	{
		private System.Windows.Forms.ListBox lst_Summary;
		private System.Windows.Forms.Button btn_Save;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lbl_ActionDescription;

		private WizardText wizardText;
		private int page = (int) PAGE.SUMMARY;
		private int m_Action = -1;

		public WizardSummary() {wizardText = WizardText.getInstance();}
		
		public WizardSummary(ACTION action)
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

		protected override bool OnSetActive()
		{
			if ( !base.OnSetActive() )
				return false;
      
			// Set the enabled state for the wizard buttons.
			// In this case, the wizard will have no back button and a finish button
			// instead of the next button.  Also, change the text in the finish button
			// to something less generic.
			Wizard.SetFinishText(wizardText.getText(m_Action, page, 4));
			Wizard.SetWizardButtons(WizardButton.Finish);
			MainWizardForm Wiz = (MainWizardForm) Wizard;
			// Back is hidden as well as left out of the enabled buttons, so the user cannot return
			// from the summary.
			Wiz.SetBackVisible(false);
			
			// Set the wizard's title text.
			((MainWizardForm) Wizard).Title = wizardText.getText(m_Action, page, 0);
			// Set the text at the top of the page.
			m_titleLabel.Text = wizardText.getText(m_Action, page, 1);
			// Set the text at the top left under the title text.
			m_subtitleLabel.Text = wizardText.getText(m_Action, page, 2);
			// Set the label describing the actions.
			lbl_ActionDescription.Text = wizardText.getText(m_Action, page, 3);

			// Reset the actions
			lst_Summary.Items.Clear();
			// The list is cleared first so activating the page again does not duplicate lines.
			// Each log entry becomes one list item.
			foreach(string l in Wiz.LogList)
			{
				lst_Summary.Items.Add(l);
			}						
			return true;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardSummary));
			this.lst_Summary = new System.Windows.Forms.ListBox();
			this.btn_Save = new System.Windows.Forms.Button();
			this.lbl_ActionDescription = new System.Windows.Forms.Label();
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
			// lst_Summary
			// 
			this.lst_Summary.Location = new System.Drawing.Point(8, 96);
			this.lst_Summary.Name = "lst_Summary";
			this.lst_Summary.Size = new System.Drawing.Size(480, 186);
			this.lst_Summary.TabIndex = 5;
			this.lst_Summary.DoubleClick += new System.EventHandler(this.lst_Summary_DoubleClick);
			// 
			// btn_Save
			// 
			this.btn_Save.Location = new System.Drawing.Point(416, 288);
			this.btn_Save.Name = "btn_Save";
			this.btn_Save.Size = new System.Drawing.Size(75, 23);
			this.btn_Save.TabIndex = 6;
			this.btn_Save.Text = "Save";
			this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
			// 
			// lbl_ActionDescription
			// 
			this.lbl_ActionDescription.Location = new System.Drawing.Point(8, 72);
			this.lbl_ActionDescription.Name = "lbl_ActionDescription";
			this.lbl_ActionDescription.Size = new System.Drawing.Size(472, 23);
			this.lbl_ActionDescription.TabIndex = 7;
			this.lbl_ActionDescription.Text = "lbl_ActionDescription";
			// 
			// WizardSummary
			// 
			this.Controls.Add(this.btn_Save);
			this.Controls.Add(this.lst_Summary);
			this.Controls.Add(this.lbl_ActionDescription);
			this.Name = "WizardSummary";
			this.Controls.SetChildIndex(this.lbl_ActionDescription, 0);
			this.Controls.SetChildIndex(this.lst_Summary, 0);
			this.Controls.SetChildIndex(this.btn_Save, 0);
			this.Controls.SetChildIndex(this.m_headerPanel, 0);
			this.Controls.SetChildIndex(this.m_headerSeparator, 0);
			this.Controls.SetChildIndex(this.m_titleLabel, 0);
			this.Controls.SetChildIndex(this.m_subtitleLabel, 0);
			this.Controls.SetChildIndex(this.m_headerPicture, 0);
			((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void btn_Save_Click(object sender, System.EventArgs e)
		{
			// Saves exactly the listed items, which are the log as it stood when the page was last
			// activated.
			RedirectorManager.SaveToFile(lst_Summary.Items);
		}

		private void lst_Summary_DoubleClick(object sender, System.EventArgs e)
		{
			// A double-click with no selection does nothing. The string cast holds because
			// OnSetActive adds only strings.
			if(lst_Summary.SelectedItem != null)
			{
				// Shows the whole entry in a message box, since it may be wider than the list.
				System.Windows.Forms.MessageBox.Show((string)lst_Summary.SelectedItem, "Summary Information");
			}
		}
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.Components;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Logging;

using TELLERA.Utils.Mail;


namespace TELLERA.SyncManager.Console.Main
{
	/// <summary>
	/// Summary description for SendInformationForm.
	/// </summary>
	public class SendInformationForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btn_Ok;
		private System.Windows.Forms.Button btn_cancel;
		private System.Windows.Forms.TextBox text_email;
        private string requestUpgradeText = "EAS Base user requesting information on EAS Premium upgrade.";
        private string OkCickButtonErrorText = "The message could not be sent to DalroNex.  It is likely that either this machine cannot reach the internet, or that TELLERA is down.  If this problem persists, contact your DalroNex representative.";

		private System.ComponentModel.Container components = null;

		public SendInformationForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            TELLERA.Components.Utils.Brander brander = TELLERA.Components.Utils.Brander.getInstance();
            label2.Text = brander.getBrandedText("BrandingText", "SyncManager.Console.Main.SendInformationForm.SendInfoLabel2Text", label2.Text);
            requestUpgradeText = brander.getBrandedText("BrandingText", "SyncManager.Console.Main.SendInformationForm.requestUpgradeText", requestUpgradeText);
            OkCickButtonErrorText = brander.getBrandedText("BrandingText", "SyncManager.Console.Main.SendInformationForm.OkCickButtonErrorText", OkCickButtonErrorText);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.btn_Ok = new System.Windows.Forms.Button();
			this.btn_cancel = new System.Windows.Forms.Button();
			this.text_email = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();

			//
			// btn_Ok
			//
			this.btn_Ok.Location = new System.Drawing.Point(56, 120);
			this.btn_Ok.Name = "btn_Ok";
			this.btn_Ok.TabIndex = 0;
			this.btn_Ok.Text = "Ok";
			this.btn_Ok.Click += new System.EventHandler(this.btn_Ok_Click);

			//
			// btn_cancel
			//
			this.btn_cancel.Location = new System.Drawing.Point(152, 120);
			this.btn_cancel.Name = "btn_cancel";
			this.btn_cancel.TabIndex = 1;
			this.btn_cancel.Text = "Cancel";
			this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);

			//
			// text_email
			//
			this.text_email.Location = new System.Drawing.Point(80, 80);
			this.text_email.Name = "text_email";
			this.text_email.Size = new System.Drawing.Size(200, 20);
			this.text_email.TabIndex = 2;
			this.text_email.Text = "";

			//
			// label1
			//
			this.label1.Location = new System.Drawing.Point(16, 80);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 23);
			this.label1.TabIndex = 3;
			this.label1.Text = "Email";

			//
			// label2
			//
			this.label2.Location = new System.Drawing.Point(16, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(264, 40);
			this.label2.TabIndex = 4;
			this.label2.Text = "You are currently using the Base version of EAS.  To receive information on the " +
				"Premium version of EAS please enter your email address and click Ok.";

			//
			// SendInformationForm
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 159);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.text_email);
			this.Controls.Add(this.btn_cancel);
			this.Controls.Add(this.btn_Ok);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SendInformationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Upgrade Information";
			this.ResumeLayout(false);

		}
		#endregion

		private void btn_Ok_Click(object sender, System.EventArgs e)
		{
			bool done = false;
       
			do
			{
				try
				{
					Rfc822AddressParser parser = new Rfc822AddressParser();

					if((text_email.Text == null) || (!(parser.Parse(text_email.Text) == true)))
					{
						MessageBox.Show(this, "Please enter a valid email address.", "Email Address");
						break;
					}

					TELLERA.Components.ComponentContext componentContext =
						TELLERA.Components.ComponentContext.newInstance();

				
					componentContext.logComponent.sendInformation(((TELLERA.Components.Registration.Registration)componentContext.registrationComponent.LocalRegistration).Key,text_email.Text,requestUpgradeText);
			
					done = true;
					Close();
				}
				catch(Exception)
				{

					if(MessageBox.Show(this, OkCickButtonErrorText, "Error", MessageBoxButtons.RetryCancel,MessageBoxIcon.Error) == DialogResult.Cancel)
						done = true;

				}

			}while(!done);

		}

		private void btn_cancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}

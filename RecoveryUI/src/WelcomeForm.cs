/*
 * The first wizard page, where an administrator signs in through the login control. The
 * constructor applies branded texts and wires NextPanelCallback to NextPanel. A successful
 * AuthenticationComplete event is moved onto the wizard's UI thread. That handler stores the
 * credentials in Context.Options, fills in customer capabilities when none exist, and may prompt
 * for an organization name before moving to the next panel. A failed sign-in is only logged, and
 * the page stays where it is.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using TELLERA.Utils.UI;
using TELLERA.Components;
using TELLERA.Components.Registration;
using TELLERA.Components.Utils;
using TELLERA.UI.UserControls.WindowsForms;
using TELLERA.UI.UserControls.WPF;

using log4net;

namespace TELLERA.Recovery.UI
{
	/// <summary>
	/// Summary description for WelcomeForm.
	/// </summary>
	public class WelcomeForm : WizardPanelForm
	{
		private static readonly ILog s_logger = LogManager.GetLogger(typeof(WelcomeForm));

		/// <summary>
		/// Subscribed in the constructor to NextPanel and invoked at the end of a successful
		/// authentication.
		/// </summary>
		public event NextPanelCall NextPanelCallback;		// for next panel call

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblPermissionsWarning;
		private TELLERA.UI.UserControls.WindowsForms.LoginControl _loginControl;

        private String m_authWithServer  = "Error authenticating with TELLERA server: ";
        private String m_tellera_recovery = "TELLERA Recovery";

		public WelcomeForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            //instantiate the Brander object
            Brander brander = Brander.getInstance();

            //brand the labels
            label_Description.Text = brander.getBrandedText("BrandingText", "RecoveryWizard.UI.WelcomeForm.label_Description", label_Description.Text);
            // Each branded lookup falls back to the current text when no branded value exists.
            // m_tellera_recovery becomes the caption of the error box.
            m_tellera_recovery = brander.getBrandedText("BrandingText", "RecoveryWizard.UI.WelcomeForm.tellera_recovery", m_tellera_recovery);
            m_authWithServer = brander.getBrandedText("BrandingText", "RecoveryWizard.UI.WelcomeForm.authWithServer", m_authWithServer);

            // setup custom "next panel"
            NextPanelCallback += new NextPanelCall(this.NextPanel);

            // require admin access
            _loginControl.RequireAdminAccess = true;

            // The literal is the fallback used when no branded value exists.
            String customerMessage_welcome = brander.getBrandedText("BrandingText", "RecoveryWizard.UI.LoginControl.WelcomeText",
                                                                    "Welcome to the RecoveryManager");

            String customerMessage_description = brander.getBrandedText("BrandingText", "RecoveryWizard.UI.LoginControl.DescriptionText",
                                                                        "The RecoveryManager receives messages from the data center mailstore and sends them to the users' mailbox exchange during  recovery state.");

            // Joins the welcome and description texts with a blank line between them.
            _loginControl.InformationalMessage = string.Format("{0}\r\n\r\n{1}", customerMessage_welcome, customerMessage_description);
		}

        private void AuthenticationCompleted(object sender, TelleraAuthenticationEventArgs e)
        {
            // if there was an error then this will be non-zero
            if (e.Result != TelleraAuthenticationEventArgs.AuthenticationResult.Success)
            {
                // Failure is checked before any thread switch; the method returns without
                // navigating, so the login control stays on screen.
                s_logger.Error("Failed to authenticate the user.");
                return;
            }

            if (Wizard.InvokeRequired)
            {
                // The event may arrive off the UI thread, so the handler calls itself again on the
                // wizard's thread with the same arguments; the success check then runs a second
                // time and passes.
                Wizard.Invoke(new System.Action(() => this.AuthenticationCompleted(sender, e)));
                return;
            }

            StoreCredentials();

            //save customer capabilities
            if (Context.Components.registrationComponent.CustomerCapabilities == null)
            {
                // Existing capabilities are kept; only a null value is filled from the login
                // control.
                Context.Components.registrationComponent.CustomerCapabilities = _loginControl.CustomerCapabilities;
            }

            // save org name
            var rc = Context.Components.registrationComponent;
            // This may show a modal dialog and handles its own errors, so the page moves to the
            // next panel even if the prompt is cancelled or fails.
            GetOrganizationName(rc);

            // move to the next page
            this.Invoke(NextPanelCallback);
        }

        public override void PageActivated()
        {
            base.PageActivated();

            this.ActiveControl = _loginControl;
            // Each activation gives focus to the login control and shows its authentication fields
            // again.
            _loginControl.ShowAuthenticationComponents();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WelcomeForm));
		    this.lblPermissionsWarning = new System.Windows.Forms.Label();
            this._loginControl = new TELLERA.UI.UserControls.WindowsForms.LoginControl();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._loginControl);
            this.panel1.Controls.Add(this.lblPermissionsWarning);
            this.panel1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Controls.SetChildIndex(this.lblPermissionsWarning, 0);
            this.panel1.Controls.SetChildIndex(this.label_Description, 0);
            this.panel1.Controls.SetChildIndex(this._loginControl, 0);
            // 
            // label_Description
            // 
            this.label_Description.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Description.Size = new System.Drawing.Size(672, 142);
            this.label_Description.Text = resources.GetString("label_Description.Text");
            // 
            // lblPermissionsWarning
            // 
            this.lblPermissionsWarning.ForeColor = System.Drawing.Color.Red;
            this.lblPermissionsWarning.Location = new System.Drawing.Point(3, 339);
            this.lblPermissionsWarning.Name = "lblPermissionsWarning";
            this.lblPermissionsWarning.Size = new System.Drawing.Size(643, 34);
            this.lblPermissionsWarning.TabIndex = 211;
            this.lblPermissionsWarning.Text = ((string)(resources.GetObject("lblPermissionsWarning.Text")));
            // 
            // _loginControl
            // 
            this._loginControl.EmailAddress = "user@example.com";
            this._loginControl.ErrorMessage = null;
            this._loginControl.InformationalMessage = "";
            this._loginControl.Location = new System.Drawing.Point(30, 180);
            this._loginControl.Name = "_loginControl";
            this._loginControl.Originator = "Default Originator";
            this._loginControl.Size = new System.Drawing.Size(300, 100);
            this._loginControl.TabIndex = 212;
            this._loginControl.AuthenticationComplete += new TELLERA.UI.UserControls.WindowsForms.LoginControl.AuthenticationCompleteHandler(this.AuthenticationCompleted);
            // 
            // WelcomeForm
            // 
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "WelcomeForm";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public void GetOrganizationName(RegistrationComponent rc)
		{
			// Any exception is logged and shown in a message box with the branded caption, but is
			// not rethrown, so the caller carries on.
			try
			{
				// multiorg enabled, customer requires org name
				if (rc.CustomerCapabilities.MultiOrgEnabled &&
					rc.LocalRegistration.OrgNameConfigured == false)
				{
					// prompt customer for org name
					using (OrgSelectForm orgSelectForm = new OrgSelectForm())
					{
						// Cancel or an empty name leaves the registration unchanged and saves
						// nothing.
						if (orgSelectForm.ShowDialog() == DialogResult.Cancel)
						{
							// canceled
							return;
						}

						string orgName = orgSelectForm.OrgName;
						if (orgName == null || orgName.Length == 0)
						{
							// no org name
							return;
						}

                        rc.LocalRegistration.OrgName = orgName;
                        // The name is written to the local registration and saved at once.
                        rc.LocalRegistration.Save();
                    }
				}
			}
			catch (Exception ex)
			{
				s_logger.Error("Get organization name failed", ex);
                MessageBox.Show(this.Wizard, "Error getting the organization name " + ex.Message, m_tellera_recovery,
								MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
        private void StoreCredentials()
        {
            Context.Options.AuthenticationType = _loginControl.AuthenticationType;
            Context.Options.Username = _loginControl.EmailAddress;
            // The Password option receives the authentication response token, not a typed
            // password.
            Context.Options.Password = _loginControl.TelleraAuthResponseToken;

            // Only the user name and authentication type are logged, not the token.
            s_logger.Debug("For user: " + Context.Options.Username + ", authentication type: " + Context.Options.AuthenticationType);
        }
	}
}

using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

using TELLERA.Datacenter;
using TELLERA.Datacenter.Services.Authentication;
using TELLERA.Datacenter.Services.Registration;
using TELLERA.UI.UserControls.WPF;

using log4net;

namespace TELLERA.UI.UserControls.WindowsForms
{
    /// <summary>
    /// WinForms sign-in control: e-mail and password, basic sign-in against the Datacenter's
    /// registration service (as the WPF control's basic sign-in does), then AuthenticationComplete.
    /// </summary>
    public class LoginControl : UserControl
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(LoginControl));

        public delegate void AuthenticationCompleteHandler(object sender, TelleraAuthenticationEventArgs e);
        public event AuthenticationCompleteHandler AuthenticationComplete;

        private readonly Label m_info = new Label();
        private readonly TextBox m_email = new TextBox();
        private readonly TextBox m_password = new TextBox();
        private readonly Button m_signIn = new Button();
        private readonly Label m_error = new Label();

        public LoginControl()
        {
            m_info.SetBounds(0, 0, 300, 60);
            m_email.SetBounds(0, 64, 220, 20);
            m_email.Name = "EmailAddress";
            m_password.SetBounds(0, 88, 220, 20);
            m_password.Name = "Password";
            m_password.UseSystemPasswordChar = true;
            m_signIn.SetBounds(226, 87, 74, 22);
            m_signIn.Text = "Sign in";
            m_signIn.Click += (s, e) => SignIn(m_password.Text);
            m_error.SetBounds(0, 112, 300, 34);
            m_error.ForeColor = Color.Red;
            Controls.AddRange(new Control[] { m_info, m_email, m_password, m_signIn, m_error });
        }

        public bool RequireAdminAccess { get; set; }
        public string Originator { get; set; }
        public UserAuthenticationType AuthenticationType { get; private set; }
        public CustomerCapabilities CustomerCapabilities { get; private set; }
        public string TelleraAuthResponseToken { get; private set; }
        public string EmailAddress { get { return m_email.Text; } set { m_email.Text = value; } }
        public string InformationalMessage { get { return m_info.Text; } set { m_info.Text = value; } }
        public string ErrorMessage { get { return m_error.Text; } set { m_error.Text = value; } }

        public void ShowAuthenticationComponents()
        {
            m_email.Visible = m_password.Visible = m_signIn.Visible = true;
            m_email.Focus();
        }

        /// <summary>
        /// Signs in on a background task; AuthenticationComplete is raised from that task.
        /// </summary>
        public Task SignIn(string password)
        {
            string email = EmailAddress;
            m_signIn.Enabled = false;
            return Task.Factory.StartNew(() =>
            {
                var args = new TelleraAuthenticationEventArgs { EmailAddress = email, Result = TelleraAuthenticationEventArgs.AuthenticationResult.Failure };
                string error = null;
                try
                {
                    var registration = ServicesManager.GetInstance().Registration;
                    LoginResponse response = registration.login(email, password, Originator, RequireAdminAccess);
                    for (int retry = 1; response.Status == LoginResponse.LoginStatus.Pending && retry < 3; retry++)
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(10));
                        response = registration.checkLoginStatus(email);
                    }
                    if (response.Status == LoginResponse.LoginStatus.Success)
                    {
                        AuthenticationType = UserAuthenticationType.Basic;
                        CustomerCapabilities = response.Capabilities;
                        TelleraAuthResponseToken = password;
                        args.Result = TelleraAuthenticationEventArgs.AuthenticationResult.Success;
                        args.AuthenticationType = AuthenticationType;
                        args.AuthenticationResponseToken = password;
                        args.Capabilities = CustomerCapabilities;
                    }
                    else if (response.Status == LoginResponse.LoginStatus.InvalidLogin)
                        error = "Login or password is invalid.";
                    else
                        error = "Failed to authenticate against your organization's mail system.";
                }
                catch (Exception ex)
                {
                    s_logger.Error("Error authenticating with TELLERA datacenter.", ex);
                    error = ex.Message;
                }
                if (IsHandleCreated)
                    BeginInvoke(new Action(() => { ErrorMessage = error; m_signIn.Enabled = true; }));
                if (AuthenticationComplete != null)
                    AuthenticationComplete(this, args);
            });
        }
    }
}

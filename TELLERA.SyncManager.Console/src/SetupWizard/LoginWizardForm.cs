using System;
using System.Windows.Forms;
using TELLERA.Datacenter.Services.Registration;

namespace TELLERA.SyncManager.Console.SetupWizard
{
	/// <summary>
	/// Signs in to the Datacenter with the administrator's account.
	/// </summary>
	public class LoginWizardForm : WizardRootForm
	{
		private readonly TextBox text_userName = new TextBox { Left = 120, Top = 0, Width = 250 };
		private readonly TextBox text_password = new TextBox { Left = 120, Top = 30, Width = 250, UseSystemPasswordChar = true };

		public LoginWizardForm() : base("Sign in")
		{
			Body.Controls.Add(new Label { Text = "User name:", Left = 0, Top = 3 });
			Body.Controls.Add(new Label { Text = "Password:", Left = 0, Top = 33 });
			Body.Controls.AddRange(new Control[] { text_userName, text_password });
			text_userName.Text = applicationState.LoadUserName();
		}

		protected override bool OnNext()
		{
			int result;
			try
			{
				result = componentContext.registrationComponent.Login(text_userName.Text, text_password.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Sign in", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			if (result != (int)LoginResponse.LoginStatus.Success)
			{
				MessageBox.Show(this, "The user name or password is incorrect.", "Sign in", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			ApplicationState.SaveUserName(text_userName.Text);
			return true;
		}
	}
}

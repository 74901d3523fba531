using System.Drawing;
using System.Windows.Forms;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
	/// <summary>
	/// Settings panel for directory sync: the Domino server, the password of the user on the local
	/// client and the Domino Directory's file on that server.
	/// </summary>
	public class NotesConfigEditor : ProviderConfigEditor
	{
		private TextBox textBox_Server = new TextBox();
		private TextBox textBox_Password = new TextBox();
		private TextBox textBox_FileName = new TextBox();

		public NotesConfigEditor()
		{
			AddField("Domino Server:", textBox_Server, 8);
			AddField("Password:", textBox_Password, 32);
			AddField("Directory file:", textBox_FileName, 56);
			textBox_Password.PasswordChar = '*';
			this.Name = "NotesConfigEditor";
			this.Size = new Size(280, 80);
		}

		private void AddField(string text, TextBox textBox, int top)
		{
			Label label = new Label();
			label.BackColor = Color.Transparent;
			label.Location = new Point(16, top + 2);
			label.Size = new Size(88, 16);
			label.Text = text;
			textBox.Location = new Point(104, top);
			textBox.Size = new Size(176, 20);
			this.Controls.Add(label);
			this.Controls.Add(textBox);
		}

		protected override void OnSetConfig(ProviderConfig providerConfig)
		{
			NotesProviderConfig config = (NotesProviderConfig) providerConfig;
			textBox_Server.Text = config.DominoServer;
			textBox_Password.Text = config.Password;
			textBox_FileName.Text = config.FileName;
		}

		protected override ProviderConfig OnGetConfig(ProviderConfig providerConfig)
		{
			NotesProviderConfig config = (NotesProviderConfig) providerConfig;
			config.DominoServer = textBox_Server.Text;
			config.Password = textBox_Password.Text;
			config.FileName = textBox_FileName.Text;
			return config;
		}
	}
}

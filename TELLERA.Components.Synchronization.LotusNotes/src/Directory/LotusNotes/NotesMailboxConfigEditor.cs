/*
 * Edits a NotesMailboxProviderConfig through a Windows Forms control that holds a Domino server
 * name and password, plus a checkbox to reuse the settings saved for directory sync. OnSetConfig
 * fills the controls from the config and OnGetConfig writes them back into the same object. While
 * the checkbox is ticked, the server and password panel is disabled and shows the values loaded
 * under "Notes.Directory". The CheckedChanged handler keeps the panel's enabled state matched to
 * the checkbox.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using TELLERA.Utils;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory.LotusNotes;

namespace TELLERA.Components.Synchronization.Directory.LotusNotes
{
	public class NotesMailboxConfigEditor : ProviderConfigEditor
	{
		private System.Windows.Forms.Label serverNameLabel;
		private System.Windows.Forms.Label label_Password;
		private System.Windows.Forms.TextBox textBox_Password;
		private System.Windows.Forms.TextBox textBox_Server;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel_Config;
		private System.Windows.Forms.CheckBox checkBox_useDirectory;
		private System.ComponentModel.Container components = null;

		public NotesMailboxConfigEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// brand the label texts
			Brander brander = Brander.getInstance();
			// The designer text is passed as the fallback, so the label keeps it when no branded
			// text is found for this key.
			label1.Text = brander.getBrandedText("BrandingText", "TELLERAComponents.Synchronization.Mailbox.LotusNotes.NotesMailboxConfigEditor.label1", label1.Text);
		}

		protected override void OnSetConfig(ProviderConfig providerConfig)
		{
			NotesMailboxProviderConfig config = (NotesMailboxProviderConfig) providerConfig;

			if (config.UseDirectoryConfig) 
			{
				checkBox_useDirectory.Checked = true;
				panel_Config.Enabled = false;

				// If no "Notes.Directory" config is loaded, the text boxes keep whatever text they
				// already held.
				NotesProviderConfig directoryConfig = (NotesProviderConfig)this.ProviderManager.LoadProviderConfig("Notes.Directory");

				if (directoryConfig != null) 
				{
					textBox_Server.Text = directoryConfig.DominoServer;
					textBox_Password.Text = directoryConfig.Password;
				}
			
				// Returning here skips the mailbox's own server and password, so the disabled
				// boxes show the directory values.
				return;
			}

			// Not using directory settings
			checkBox_useDirectory.Checked = false;
			panel_Config.Enabled = true;

			textBox_Server.Text = config.DominoServer;	
			textBox_Password.Text = config.Password;	
		}

		protected override ProviderConfig OnGetConfig(ProviderConfig providerConfig)
		{
			NotesMailboxProviderConfig config = (NotesMailboxProviderConfig) providerConfig;

			// Server and password are copied whatever the checkbox says, so with directory
			// settings on, the directory values shown are stored into this config as well.
			config.UseDirectoryConfig = checkBox_useDirectory.Checked;
			config.DominoServer = textBox_Server.Text;
			config.Password = textBox_Password.Text;

			return config;
		}

		#region Component Designer generated code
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
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.serverNameLabel = new System.Windows.Forms.Label();
			this.textBox_Server = new System.Windows.Forms.TextBox();
			this.label_Password = new System.Windows.Forms.Label();
			this.textBox_Password = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel_Config = new System.Windows.Forms.Panel();
			this.checkBox_useDirectory = new System.Windows.Forms.CheckBox();
			this.panel_Config.SuspendLayout();
			this.SuspendLayout();
			// 
			// serverNameLabel
			// 
			this.serverNameLabel.BackColor = System.Drawing.Color.Transparent;
			this.serverNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.serverNameLabel.Location = new System.Drawing.Point(16, 10);
			this.serverNameLabel.Name = "serverNameLabel";
			this.serverNameLabel.Size = new System.Drawing.Size(88, 16);
			this.serverNameLabel.TabIndex = 1;
			this.serverNameLabel.Text = "Domino Server:";
			// 
			// textBox_Server
			// 
			this.textBox_Server.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox_Server.Location = new System.Drawing.Point(104, 8);
			this.textBox_Server.Name = "textBox_Server";
			this.textBox_Server.Size = new System.Drawing.Size(176, 20);
			this.textBox_Server.TabIndex = 2;
			// 
			// label_Password
			// 
			this.label_Password.BackColor = System.Drawing.Color.Transparent;
			this.label_Password.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_Password.Location = new System.Drawing.Point(16, 34);
			this.label_Password.Name = "label_Password";
			this.label_Password.Size = new System.Drawing.Size(88, 16);
			this.label_Password.TabIndex = 5;
			this.label_Password.Text = "Password:";
			// 
			// textBox_Password
			// 
			this.textBox_Password.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox_Password.Location = new System.Drawing.Point(104, 32);
			this.textBox_Password.Name = "textBox_Password";
			this.textBox_Password.PasswordChar = '*';
			this.textBox_Password.Size = new System.Drawing.Size(176, 20);
			this.textBox_Password.TabIndex = 6;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(280, 40);
			this.label1.TabIndex = 7;
			this.label1.Text = "In order to access contacts TELLERA needs the full name of a Domino server and the pas" +
				"sword of the user on the local client.";
			// 
			// panel_Config
			// 
			this.panel_Config.BackColor = System.Drawing.Color.Transparent;
			this.panel_Config.Controls.Add(this.textBox_Password);
			this.panel_Config.Controls.Add(this.textBox_Server);
			this.panel_Config.Controls.Add(this.label_Password);
			this.panel_Config.Controls.Add(this.serverNameLabel);
			this.panel_Config.Enabled = false;
			this.panel_Config.Location = new System.Drawing.Point(0, 64);
			this.panel_Config.Name = "panel_Config";
			this.panel_Config.Size = new System.Drawing.Size(280, 56);
			this.panel_Config.TabIndex = 8;
			// 
			// checkBox_useDirectory
			// 
			this.checkBox_useDirectory.BackColor = System.Drawing.Color.Transparent;
			this.checkBox_useDirectory.Checked = true;
			this.checkBox_useDirectory.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox_useDirectory.Location = new System.Drawing.Point(0, 48);
			this.checkBox_useDirectory.Name = "checkBox_useDirectory";
			this.checkBox_useDirectory.Size = new System.Drawing.Size(272, 16);
			this.checkBox_useDirectory.TabIndex = 9;
			this.checkBox_useDirectory.Text = "Use same settings as Directory sync";
			this.checkBox_useDirectory.UseVisualStyleBackColor = false;
			this.checkBox_useDirectory.CheckedChanged += new System.EventHandler(this.checkBox_useDirectory_CheckedChanged);
			// 
			// NotesMailboxConfigEditor
			// 
			this.Controls.Add(this.checkBox_useDirectory);
			this.Controls.Add(this.panel_Config);
			this.Controls.Add(this.label1);
			this.Name = "NotesMailboxConfigEditor";
			this.Size = new System.Drawing.Size(280, 136);
			this.panel_Config.ResumeLayout(false);
			this.panel_Config.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void checkBox_useDirectory_CheckedChanged(object sender, System.EventArgs e)
		{
			// The designer starts the checkbox ticked with the panel disabled, which matches this
			// rule.
			panel_Config.Enabled = ! checkBox_useDirectory.Checked;
		}

	}

	[Serializable]
	public class NotesMailboxProviderConfig : NotesProviderConfig
	{
		public bool UseDirectoryConfig 
		{ 
			get { return m_useDirectorySettings; }
			set { m_useDirectorySettings = value; }
		}

		/// <summary>
		/// Defaults to true, matching the checkbox's initial designer state.
		/// </summary>
		private bool m_useDirectorySettings = true;
	}


}

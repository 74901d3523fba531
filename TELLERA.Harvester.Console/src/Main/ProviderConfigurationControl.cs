/*
 * Lets the user edit and save the configuration of a directory provider and a mailbox provider,
 * each in its own group box. A caller passes a ProviderDesc to SetDirectoryProvider or
 * SetMailboxProvider, and ConfigureEditor then loads or creates that provider's config through
 * ProviderManager. It builds the editor type the config names by reflection and adds the editor to
 * the group. Save validates and stores each editor's config through the same manager.
 * ProviderManager falls back to the application's remote provider manager on first read, so any
 * replacement must be assigned before a provider is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELLERA.Components.Synchronization;
using log4net;

namespace TELLERA.Harvester.Console.Main
{
	/// <summary>
	/// Hosts the configuration editors of the directory and mailbox providers.
	/// </summary>
	public class ProviderConfigurationControl : UserControl
	{
		private static ILog s_logger = LogManager.GetLogger( typeof( ProviderConfigurationControl ) );
		private System.ComponentModel.IContainer components;
		private IProviderManager m_providerManager;
		private ProviderConfigEditor m_directoryEditor;
		private ProviderConfigEditor m_mailboxEditor;
		private System.Windows.Forms.GroupBox m_directoryGroup;
		private System.Windows.Forms.GroupBox m_mailboxGroup;

		public ProviderConfigurationControl()
		{
			InitializeComponent();
			m_providerManager = null;

			// Both groups stay hidden until a provider is assigned to them.
			m_directoryGroup.Visible = false;
			m_mailboxGroup.Visible = false;
		}

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );

			if ( DesignMode )
			{
				// initialize Designer view with remote elements for view purposes
				m_directoryGroup.Visible = true;
				m_mailboxGroup.Visible = true;
			}
		}

		public void SetDirectoryProvider( ProviderDesc directoryDesc )
		{
			// Unlike the mailbox editor, this one is not docked and keeps the fixed offset from
			// ConfigureEditor. The group is shown even when the editor is null, in which case it
			// may be disabled or empty.
			m_directoryEditor = this.ConfigureEditor( m_directoryGroup, directoryDesc );
			m_directoryGroup.Visible = true;
		}

		public void SetMailboxProvider( ProviderDesc mailboxDesc )
		{
			m_mailboxEditor = this.ConfigureEditor( m_mailboxGroup, mailboxDesc );
			if ( m_mailboxEditor != null ) m_mailboxEditor.Dock = DockStyle.Fill;
			m_mailboxGroup.Visible = true;
		}

		/// <summary>
		/// Stops at the first failure, so an invalid directory config leaves the mailbox config
		/// unsaved. Returns true when neither editor exists.
		/// </summary>
		public bool Save()
		{
			if ( m_directoryEditor != null )
			{
				if ( !SaveProviderConfig( m_directoryEditor.ProviderConfig ) ) return false;
			}
			if ( m_mailboxEditor != null )
			{
				if ( !SaveProviderConfig( m_mailboxEditor.ProviderConfig ) ) return false;
			}

			return true;
		}

		[ System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden ) ]
		[ System.ComponentModel.Browsable( false ) ]
		public IProviderManager ProviderManager
		{
			get
			{
				// Fetched lazily and cached, so later reads reuse the same manager.
				if ( m_providerManager == null )
				{
					m_providerManager = ApplicationState.GetInstance().GetRemoteProviderManager();
				}

				return m_providerManager;
			}
			set
			{
				if ( value == null ) throw new ArgumentNullException( "value" );

				m_providerManager = value;
			}
		}

		/// <summary>
		/// Returns null in two cases. When no config can be loaded or created, it disables the
		/// group. When an exception is thrown, it shows an error dialog and leaves the group
		/// enabled but empty.
		/// </summary>
		private ProviderConfigEditor ConfigureEditor( GroupBox ownerGroup, ProviderDesc pd )
		{
			try
			{
				ProviderConfigEditor editor = InitProviderConfigEditor( pd );
				if ( editor == null )
				{
					ownerGroup.Enabled = false;
					return null;
				}

				editor.Left = 6;
				editor.Top = 19;
				editor.BackgroundImage = this.BackgroundImage;
				ownerGroup.Controls.Add( editor );
				return editor;
			}
			catch ( Exception exc )
			{
				Form ef = ConsoleUtils.CreateErrorForm( "Unable to initialize configuration editor. Please make sure all required software is installed.", exc, true );
				try
				{
					ef.ShowDialog( this );
				}
				finally
				{
					if ( ef != null ) ef.Dispose();
				}

				return null;
			}
		}

		private ProviderConfigEditor InitProviderConfigEditor( ProviderDesc pd )
		{
			// A missing stored config is replaced by a newly created one. If that also fails,
			// there is no editor.
			ProviderConfig providerConfig = ProviderManager.LoadProviderConfig( pd.ID );
			if ( providerConfig == null )
			{
				providerConfig = ProviderManager.CreateProviderConfig( pd.ID );

				if ( providerConfig == null ) return null;
			}

			// An unresolvable type name makes Type.GetType return null, and CreateInstance then
			// throws. ConfigureEditor reports that through its error form.
			Type t = Type.GetType( providerConfig.EditorTypeName );
			ProviderConfigEditor editor = ( ProviderConfigEditor ) Activator.CreateInstance( t );
			if ( editor != null )
			{
				editor.ProviderManager = ProviderManager;
				editor.ProviderConfig = providerConfig;
			}

			return editor;
		}


		private bool SaveProviderConfig( ProviderConfig cfg )
		{
			try
			{
				string providerID = cfg.ProviderID;

				// A non-null message means validation failed. It is shown to the user, and nothing
				// is saved.
				string errorMessage = ProviderManager.ValidateProviderConfig( providerID, cfg );
				if ( errorMessage != null )
				{
					MessageBox.Show( errorMessage, AppResources.TitleError, MessageBoxButtons.OK, MessageBoxIcon.Error );
					return false;
				}

				if ( !ProviderManager.SaveProviderConfig( providerID, cfg ) )
				{
					MessageBox.Show( AppResources.MessageUnableToSaveConfiguration, AppResources.TitleError, MessageBoxButtons.OK, MessageBoxIcon.Error );
					return false;
				}

				return true;
			}
			catch ( Exception exc )
			{
				// Only exceptions are logged. Validation and save failures are just shown in a
				// message box.
				s_logger.Error( "Unable to save provider config", exc );
				MessageBox.Show( AppResources.MessageUnableToSaveConfiguration, AppResources.TitleError, MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			}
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
			this.m_directoryGroup = new System.Windows.Forms.GroupBox();
			this.m_mailboxGroup = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// m_directoryGroup
			// 
			this.m_directoryGroup.BackColor = System.Drawing.Color.Transparent;
			this.m_directoryGroup.Location = new System.Drawing.Point( 13, 4 );
			this.m_directoryGroup.Margin = new System.Windows.Forms.Padding( 4 );
			this.m_directoryGroup.Name = "m_directoryGroup";
			this.m_directoryGroup.Padding = new System.Windows.Forms.Padding( 4 );
			this.m_directoryGroup.Size = new System.Drawing.Size( 400, 640 );
			this.m_directoryGroup.TabIndex = 127;
			this.m_directoryGroup.TabStop = false;
			this.m_directoryGroup.Text = "Directory Access Settings";
			// 
			// m_mailboxGroup
			// 
			this.m_mailboxGroup.BackColor = System.Drawing.Color.Transparent;
			this.m_mailboxGroup.Location = new System.Drawing.Point( 420, 4 );
			this.m_mailboxGroup.Margin = new System.Windows.Forms.Padding( 4 );
			this.m_mailboxGroup.Name = "m_mailboxGroup";
			this.m_mailboxGroup.Padding = new System.Windows.Forms.Padding( 4 );
			this.m_mailboxGroup.Size = new System.Drawing.Size( 550, 640 );
			this.m_mailboxGroup.TabIndex = 126;
			this.m_mailboxGroup.TabStop = false;
			this.m_mailboxGroup.Text = "Mailbox Access Settings";
			// 
			// ProviderConfigurationControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 8F, 16F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.m_directoryGroup );
			this.Controls.Add( this.m_mailboxGroup );
			this.Margin = new System.Windows.Forms.Padding( 4 );
			this.Name = "ProviderConfigurationControl";
			this.Size = new System.Drawing.Size( 980, 655 );
			this.ResumeLayout( false );

		}
		#endregion
	}
}

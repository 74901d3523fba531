using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELLERA.Components.Synchronization;

namespace TELLERA.Components.Synchronization
{
	/// <summary>
	/// Base control for editing a provider's settings. Subclasses override OnSetConfig and
	/// OnGetConfig to move values between the controls and the config object.
	/// </summary>
	public class ProviderConfigEditor : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private IProviderManager m_providerManager;
		private ProviderConfig	 m_config;

		public ProviderConfigEditor()
		{
			InitializeComponent();
		}

		public ProviderConfig DefaultConfiguration
		{
			// Passes the currently held config to the overridable hook. That config is null until
			// ProviderConfig has been set.
			get { return GetDefaultConfiguration(m_config); }
		}

		/// <summary>
		/// Get the default configuration.
		/// </summary>
		public virtual ProviderConfig GetDefaultConfiguration(ProviderConfig config)
		{
			return config;
		}
		
		public virtual ProviderConfig ProviderConfig
		{
			// Each read goes through OnGetConfig, so a subclass can copy its control values into
			// the config before returning it.
			get { return OnGetConfig(m_config); }
			set 
			{
				// Stores the config first so that OnSetConfig and later reads see the same object.
				m_config = value;
				OnSetConfig(m_config);
			}
		}

		protected virtual void OnSetConfig(ProviderConfig config)
		{}

		protected virtual ProviderConfig OnGetConfig(ProviderConfig config)
		{
			return config;
		}

		public IProviderManager ProviderManager
		{
			get { return m_providerManager; }
			set { m_providerManager = value; }
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			// 
			// ProviderConfigEditor
			// 
			this.Name = "ProviderConfigEditor";
			this.Size = new System.Drawing.Size(400, 550);

		}
		#endregion
	}
}

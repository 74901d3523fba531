using System;
using System.Windows.Forms;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.Components.Synchronization
{
	/// <summary>
	/// Configuration for a provider.
	/// </summary>
	/// <remarks>
	/// Sub-class this for any provider that needs to save config data.
	/// In particular you *will* need to provide a no-argument constructor.
	/// </remarks>
	[Serializable]
	public class ProviderConfig
	{
		private String m_editorType;
		private String m_providerId;

		/// <summary>
		/// Create a configuration from the default values.
		/// </summary>
		public ProviderConfig()
		{}

		/// <summary>
		/// Create a configuration by copying the values from another.
		/// </summary>
		public ProviderConfig(ProviderConfig config)
		{
			// Copies only the two base fields. Subclasses must copy their own settings themselves.
			m_editorType = config.m_editorType;
			m_providerId = config.m_providerId;
		}

		/// <summary>
		/// The id of the provider this is configured for.
		/// </summary>
		[RegistryIgnore]
		public String ProviderID
		{
			get { return m_providerId; }
			set { m_providerId = value; }
		}

		/// <summary>
		/// The type name of the editor for this configuration.
		/// </summary>
		/// <remarks>
		/// Note that the framework will ignore this property when serializing.
		/// </remarks>
		[RegistryIgnore]
		public String EditorTypeName
		{
			get { return m_editorType; }
			set { m_editorType = value; }
		}

		/// <summary>
		/// Persist this configuration.
		/// </summary>
		public virtual bool Persist()
		{
			return false;
		}
	}
}

using System;
using System.Xml.Serialization;

namespace TELLERA.Components.Synchronization
{
	/// <summary>
	/// Encapsulates Type information for Provider Serialization
	/// </summary>
	public class ProviderImplementation
	{
		/// <summary>
		/// The type name of the provider implementation.
		/// </summary>
		[XmlAttribute("type")]
		public String TypeName;

		/// <summary>
		/// The type name of the configuration.
		/// </summary>
		[XmlAttribute("config")]
		public String ConfigTypeName;

		/// <summary>
		/// The type name of the editor.
		/// </summary>
		[XmlAttribute("editor")]
		public String EditorTypeName;

		public ProviderImplementation()
		{}
	}
}

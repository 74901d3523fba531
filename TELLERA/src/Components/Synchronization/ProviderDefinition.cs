namespace TELLERA.Components.Synchronization
{
	using System.Xml.Serialization;

	/// <summary>
	/// Combines serializable provider description with Implementation information
	/// so we can load and manage loading multiple providers.
	/// </summary>
	public class ProviderDefinition
	{
		[XmlElement("desc")]
		public ProviderDesc Desc;

		[XmlElement("impl")]
		public ProviderImplementation Impl;

		public ProviderDefinition()
		{}
	}
}

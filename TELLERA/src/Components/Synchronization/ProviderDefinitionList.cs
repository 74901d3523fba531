using System.Xml.Serialization;

namespace TELLERA.Components.Synchronization
{
	/// <summary>
	/// Container class for serialization of provider definition list.
	/// </summary>
	[XmlRoot("providers")]
	public class ProviderDefinitionList
	{
		[XmlArray("definitions")]
		[XmlArrayItem("provider", typeof(ProviderDefinition))]
		public ProviderDefinition[] Definitions;

		public ProviderDefinitionList()
		{}
	}
}

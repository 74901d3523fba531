namespace TELLERA.EWS
{
	using Microsoft.Exchange.WebServices.Data;

	/// <summary>
	/// Named properties in the Address property set that describe distribution list membership.
	/// Each is a BinaryArray with one entry per member.
	/// </summary>
	public class OutlookContactExtendedProps
	{
        /// <summary>
        /// Name and email address of each one-off member in a distribution list.
        /// </summary>
        public static readonly ExtendedPropertyDefinition DISTRIBUTION_LIST_ONE_OFF_MEMBERS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address ,0x8054, MapiPropertyType.BinaryArray);
        /// <summary>
        /// Global address list (GAL) index of each member in a distribution list.
        /// </summary>
        public static readonly ExtendedPropertyDefinition DISTRIBUTION_LIST_MEMBERS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8055, MapiPropertyType.BinaryArray);
	}
}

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

        /// <summary>
        /// The contact fields the contacts sync sends: the contact's own MAPI properties, then the
        /// named ones of the Address property set (e-mail addresses and the work address).
        /// </summary>
        public static readonly ExtendedPropertyDefinition TITLE = new ExtendedPropertyDefinition(0x3A17, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition COMPANY_NAME = new ExtendedPropertyDefinition(0x3A16, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_ADDRESS_STREET = new ExtendedPropertyDefinition(0x3A29, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_ADDRESS_CITY = new ExtendedPropertyDefinition(0x3A27, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_ADDRESS_STATE_OR_PROVINCE = new ExtendedPropertyDefinition(0x3A28, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_ADDRESS_POSTAL_CODE = new ExtendedPropertyDefinition(0x3A2A, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_ADDRESS_STREET = new ExtendedPropertyDefinition(0x3A5D, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_ADDRESS_CITY = new ExtendedPropertyDefinition(0x3A59, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_ADDRESS_POSTAL_CODE = new ExtendedPropertyDefinition(0x3A5B, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_ADDRESS_STATE_OR_PROVINCE = new ExtendedPropertyDefinition(0x3A5C, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_TELEPHONE_NUMBER = new ExtendedPropertyDefinition(0x3A09, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_TELEPHONE_NUMBER = new ExtendedPropertyDefinition(0x3A08, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition MOBILE_TELEPHONE_NUMBER = new ExtendedPropertyDefinition(0x3A1C, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_FAX_NUMBER = new ExtendedPropertyDefinition(0x3A24, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition EMAIL1_ADDRESS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8083, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition EMAIL2_ADDRESS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8093, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition EMAIL3_ADDRESS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A3, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition WORK_ADDRESS_STREET = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8045, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition WORK_ADDRESS_CITY = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8046, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition WORK_ADDRESS_STATE_OR_PROVINCE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8047, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition WORK_ADDRESS_POSTAL_CODE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8048, MapiPropertyType.String);
	}
}

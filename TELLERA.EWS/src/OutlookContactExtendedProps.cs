/*
 * Declares shared, read-only EWS extended property definitions for contact and distribution-list
 * fields, so callers ask for and read these values through the same definition objects. Two kinds
 * are built: the distribution-list members, e-mail addresses and work address are named
 * properties, found by the Address default property set plus a numeric id, while title, company,
 * home and business address, phone and fax are found directly by a MAPI property tag from
 * MapiPropertyTags. Each definition also fixes the value type, which decides the type a caller
 * gets back.
 */
namespace TELLERA.EWS
{
	using Microsoft.Exchange.WebServices.Data;

	/// <summary>
	/// Holds only static fields, so the definitions are created once per process and shared by
	/// every caller.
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
        public static readonly ExtendedPropertyDefinition TITLE = new ExtendedPropertyDefinition(MapiPropertyTags.PR_TITLE, MapiPropertyType.String);
        /// <summary>
        /// Like TITLE, each tag-based definition here has no property set and no id, so
        /// ToDetailString prints {nothing} for Id, PropertySetId and PropertySet and shows only the
        /// Tag.
        /// </summary>
        public static readonly ExtendedPropertyDefinition COMPANY_NAME = new ExtendedPropertyDefinition(MapiPropertyTags.PR_COMPANY_NAME, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_ADDRESS_STREET = new ExtendedPropertyDefinition(MapiPropertyTags.PR_BUSINESS_ADDRESS_STREET, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_ADDRESS_CITY = new ExtendedPropertyDefinition(MapiPropertyTags.PR_BUSINESS_ADDRESS_CITY, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_ADDRESS_STATE_OR_PROVINCE = new ExtendedPropertyDefinition(MapiPropertyTags.PR_BUSINESS_ADDRESS_STATE_OR_PROVINCE, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_ADDRESS_POSTAL_CODE = new ExtendedPropertyDefinition(MapiPropertyTags.PR_BUSINESS_ADDRESS_POSTAL_CODE, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_ADDRESS_STREET = new ExtendedPropertyDefinition(MapiPropertyTags.PR_HOME_ADDRESS_STREET, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_ADDRESS_CITY = new ExtendedPropertyDefinition(MapiPropertyTags.PR_HOME_ADDRESS_CITY, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_ADDRESS_POSTAL_CODE = new ExtendedPropertyDefinition(MapiPropertyTags.PR_HOME_ADDRESS_POSTAL_CODE, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_ADDRESS_STATE_OR_PROVINCE = new ExtendedPropertyDefinition(MapiPropertyTags.PR_HOME_ADDRESS_STATE_OR_PROVINCE, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition HOME_TELEPHONE_NUMBER = new ExtendedPropertyDefinition(MapiPropertyTags.PR_HOME_TELEPHONE_NUMBER, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_TELEPHONE_NUMBER = new ExtendedPropertyDefinition(MapiPropertyTags.PR_BUSINESS_TELEPHONE_NUMBER, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition MOBILE_TELEPHONE_NUMBER = new ExtendedPropertyDefinition(MapiPropertyTags.PR_MOBILE_TELEPHONE_NUMBER, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition BUSINESS_FAX_NUMBER = new ExtendedPropertyDefinition(MapiPropertyTags.PR_BUSINESS_FAX_NUMBER, MapiPropertyType.String);
        /// <summary>
        /// A named property matches only when both the Address set and the id agree; the three
        /// e-mail ids step by 0x10, from 0x8083 to 0x8093 to 0x80A3.
        /// </summary>
        public static readonly ExtendedPropertyDefinition EMAIL1_ADDRESS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8083, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition EMAIL2_ADDRESS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8093, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition EMAIL3_ADDRESS = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A3, MapiPropertyType.String);
        /// <summary>
        /// The work address comes from named Address-set properties while the business address
        /// above uses MAPI tags; these are separate definitions, and a caller gets only the ones it
        /// requests.
        /// </summary>
        public static readonly ExtendedPropertyDefinition WORK_ADDRESS_STREET = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8045, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition WORK_ADDRESS_CITY = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8046, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition WORK_ADDRESS_STATE_OR_PROVINCE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8047, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition WORK_ADDRESS_POSTAL_CODE = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8048, MapiPropertyType.String);
	}
}

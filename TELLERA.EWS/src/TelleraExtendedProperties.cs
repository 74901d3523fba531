/*
 * Defines EWS extended property definitions for tagging, auth token, archiving and stubbing
 * values, all named properties in one private property set, each found by that GUID plus a numeric
 * id, together with message class strings for stubbed, locked, restored and internal items.
 */
namespace TELLERA.EWS
{
	using System;
    using Microsoft.Exchange.WebServices.Data;

	public class TelleraExtendedProperties
    {
		/// <summary>
		/// Every nested definition uses this GUID; a named property matches only on both set and
		/// id, so changing it stops these definitions from reaching values already on items.
		/// </summary>
		private static readonly Guid propertySet = new Guid("958DB3CF-41AB-4d05-9DE7-3ACC0D3FABF3");

		/// <summary>
		/// Ids keep the groups apart inside the set: stubbing 0x1e to 0x22, tagging 0x3c to 0x3d,
		/// archiving 70 (0x46), auth token 0x64.
		/// </summary>
		public class TaggingProperties
		{
			public static readonly ExtendedPropertyDefinition MESSAGE_TAGGING_STATUS = new ExtendedPropertyDefinition(propertySet, 0x3c, MapiPropertyType.Integer);
			public static readonly ExtendedPropertyDefinition MESSAGE_POLICY_TAG = new ExtendedPropertyDefinition(propertySet, 0x3d, MapiPropertyType.String);
		}

		public static class AuthTokenProperties
		{
			public static readonly ExtendedPropertyDefinition AUTH_TOKEN = new ExtendedPropertyDefinition(propertySet, 0x64, MapiPropertyType.String);
		}

		public static class ArchivingProperties
		{
			public static readonly ExtendedPropertyDefinition MESSAGE_ARCHIVING_STATUS = new ExtendedPropertyDefinition(propertySet, 70, MapiPropertyType.Integer);
		}

		public static class StubbingProperties
		{
			public static readonly ExtendedPropertyDefinition MESSAGE_STUBBING_STATUS = new ExtendedPropertyDefinition(propertySet, 0x1e, MapiPropertyType.Integer);
			public static readonly ExtendedPropertyDefinition MESSAGE_KEEP_LOCAL = new ExtendedPropertyDefinition(propertySet, 0x1f, MapiPropertyType.Boolean);
			public static readonly ExtendedPropertyDefinition MESSAGE_ATTACHMENTS_WERE_HIDDEN = new ExtendedPropertyDefinition(propertySet, 0x20, MapiPropertyType.Boolean);
			/// <summary>
			/// Typed as Binary and Integer, so these values come back as a byte array and an int.
			/// </summary>
			public static readonly ExtendedPropertyDefinition MESSAGE_ADDRESS = new ExtendedPropertyDefinition(propertySet, 0x21, MapiPropertyType.Binary);
			public static readonly ExtendedPropertyDefinition MESSAGE_ORIGINAL_SIZE = new ExtendedPropertyDefinition(propertySet, 0x22, MapiPropertyType.Integer);
		}

        /// <summary>
        /// Message class for stubbed message.
        /// </summary>
        public const string MESSAGE_CLASS_STUBBED = "IPM.Note.DalroNexStubbed";
        
        /// <summary>
        /// Message class for locked message.
        /// </summary>
        public const string MESSAGE_CLASS_LOCKED = "IPM.Note.DalroNexLocked";
        
        /// <summary>
        /// Message class for restored message.
        /// </summary>
        public const string MESSAGE_CLASS_RESTORED = "IPM.Note";
        
        /// <summary>
        /// Message class for internal message.
        /// </summary>
        public const string MESSAGE_CLASS_INTERNAL = "IPC.DalroNex.ExtensionInternal";
		
		/// <summary>
		/// These enums list the same ids, some in decimal: 100 equals 0x64 and 60 equals 0x3c.
		/// </summary>
		private enum AuthTokenPropIDs
		{
			MESSAGE_AUTH_TOKEN = 100
		}

		private enum StubbingPropIDs : uint
		{
			MESSAGE_STUBBING_STATUS = 0x1e,
			MESSAGE_KEEP_LOCAL = 0x1f,
			MESSAGE_ATTACHMENTS_WERE_HIDDEN = 0x20,
			MESSAGE_ADDRESS = 0x21,
			MESSAGE_ORIGINAL_SIZE = 0x22
		}

		private enum TaggingPropIDs : uint
		{
			MESSAGE_TAGGING_STATUS = 60,
			MESSAGE_POLICY_TAG = 0x3d
		}

		private enum ArchivingPropIDs : uint
		{
			MESSAGE_ARCHIVING_STATUS = 70
		}
	}
}

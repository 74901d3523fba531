/*
 * Defines the identifiers for this program's own MAPI named properties: message class strings, a
 * property-set GUID, numeric property IDs in three enums (extension, stubbing, tagging), and
 * NamedPropEntry fields that pair each ID with a MAPI property type. The preservable-property
 * table then maps standard attachment tags onto stubbing entries. This lets other code copy
 * attachment properties into named properties and back by walking one list. All members are
 * static, and nothing here holds per-message state.
 */
using System;
using System.Runtime.InteropServices;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	/// <summary>
	/// Manage TELLERA Named Props for TELLERA messages in our Sync store
	/// </summary>
	internal class TELLERANamedProps
	{
		/// <summary>
		/// The private constructor keeps the class from being instantiated, so every member is
		/// reached through the type name.
		/// </summary>
		private TELLERANamedProps() { }

		/// <summary>
		/// Message classes we need to identify certain messages
		/// </summary>
		internal const string MESSAGE_CLASS_STUBBED = "IPM.Note.DalroNexStubbed";
		/// <summary>
		/// The stubbed and locked classes both extend the plain "IPM.Note" class with a suffix.
		/// Comparing the exact class string therefore separates them from each other and from
		/// restored messages, whose class is just "IPM.Note".
		/// </summary>
		internal const string MESSAGE_CLASS_LOCKED = "IPM.Note.DalroNexLocked";
		internal const string MESSAGE_CLASS_RESTORED = "IPM.Note";
		/// <summary>
		/// This class uses the IPC prefix rather than IPM, which is the MAPI prefix for items that
		/// are not interpersonal messages.
		/// </summary>
		internal const string MESSAGE_CLASS_INTERNAL = "IPC.DalroNex.ExtensionInternal";

		/// <summary>
		/// The MAPI Named Properties we use in our sync store
		/// </summary>
		internal static readonly Guid PropertySet = new Guid("{958DB3CF-41AB-4d05-9DE7-3ACC0D3FABF3}");
		
		/// <summary>
		/// Extension properties
		/// </summary>
		internal static class ExtensionProperties
		{
			/// <summary>
			/// Each NamedPropEntry pairs a MAPI property type with a numeric ID from the enums
			/// below. This one stores the token as an 8-bit string.
			/// </summary>
			public static readonly NamedPropEntry MESSAGE_AUTH_TOKEN = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)ExtensionPropIDs.MESSAGE_AUTH_TOKEN);
		}

		/// <summary>
		/// Stubbing properties
		/// </summary>
		internal static class StubbingProperties
		{
			/// <summary>
			/// All stubbing entries take their IDs from one enum, but their types follow the data:
			/// PT_LONG for status values and sizes, PT_BOOLEAN for yes/no flags, and PT_BINARY for
			/// the address.
			/// </summary>
			public static readonly NamedPropEntry MESSAGE_STUBBING_STATUS = 
				new NamedPropEntry(MapiPropTagTypes.PT_LONG, (uint)StubbingPropIDs.MESSAGE_STUBBING_STATUS);
			public static readonly NamedPropEntry MESSAGE_KEEP_LOCAL = 
				new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, (uint)StubbingPropIDs.MESSAGE_KEEP_LOCAL);
            public static readonly NamedPropEntry MESSAGE_ATTACHMENTS_WERE_HIDDEN =
                new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, (uint)StubbingPropIDs.MESSAGE_ATTACHMENTS_WERE_HIDDEN);
			public static readonly NamedPropEntry MESSAGE_ADDRESS = 
				new NamedPropEntry(MapiPropTagTypes.PT_BINARY, (uint)StubbingPropIDs.MESSAGE_ADDRESS);
			public static readonly NamedPropEntry MESSAGE_ORIGINAL_SIZE = 
				new NamedPropEntry(MapiPropTagTypes.PT_LONG, (uint)StubbingPropIDs.MESSAGE_ORIGINAL_SIZE);
			public static readonly NamedPropEntry ATTACHMENT_STUBBING_STATUS = 
				new NamedPropEntry(MapiPropTagTypes.PT_LONG, (uint)StubbingPropIDs.ATTACHMENT_STUBBING_STATUS);
			public static readonly NamedPropEntry ATTACHMENT_HASH = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)StubbingPropIDs.ATTACHMENT_HASH);
			/// <summary>
			/// String attachment properties appear twice, as an _A entry of type PT_STRING8 and a
			/// _W entry of type PT_UNICODE. The two share the same ID; for example, both filename
			/// entries use ID 42 and differ only in type.
			/// </summary>
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_FILENAME_A = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_FILENAME);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_LONG_FILENAME_A = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_LONG_FILENAME);
			/// <summary>
			/// Hidden, rendering position, flags and size are not strings, so each has only one
			/// entry, with no _A/_W pair.
			/// </summary>
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_HIDDEN = 
				new NamedPropEntry(MapiPropTagTypes.PT_BOOLEAN, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_HIDDEN);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_EXTENSION_A = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_EXTENSION);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_DISPLAY_NAME_A = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_DISPLAY_NAME);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_RENDERING_POSITION = 
				new NamedPropEntry(MapiPropTagTypes.PT_LONG, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_RENDERING_POSITION);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_CONTENT_ID_A = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_CONTENT_ID);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_FLAGS = 
				new NamedPropEntry(MapiPropTagTypes.PT_LONG, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_FLAGS);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_MIME_TAG_A = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_MIME_TAG);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_CONTENT_LOCATION_A = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_CONTENT_LOCATION);
			/// <summary>
			/// The size entry is the only one that the preservable table below lists with false as
			/// its third argument.
			/// </summary>
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_SIZE = 
				new NamedPropEntry(MapiPropTagTypes.PT_LONG, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_SIZE);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_FILENAME_W = 
				new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_FILENAME);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_LONG_FILENAME_W = 
				new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_LONG_FILENAME);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_EXTENSION_W = 
				new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_EXTENSION);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_DISPLAY_NAME_W = 
				new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_DISPLAY_NAME);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_CONTENT_ID_W = 
				new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_CONTENT_ID);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_MIME_TAG_W = 
				new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_MIME_TAG);
			public static readonly NamedPropEntry ATTACHMENT_PRESERVE_CONTENT_LOCATION_W = 
				new NamedPropEntry(MapiPropTagTypes.PT_UNICODE, (uint)StubbingPropIDs.ATTACHMENT_PRESERVE_CONTENT_LOCATION);
		}

		/// <summary>
		/// Tagging properties
		/// </summary>
		internal static class TaggingProperties
		{
			public static readonly NamedPropEntry MESSAGE_TAGGING_STATUS = 
				new NamedPropEntry(MapiPropTagTypes.PT_LONG, (uint)TaggingPropIDs.MESSAGE_TAGGING_STATUS);
			public static readonly NamedPropEntry MESSAGE_POLICY_TAG = 
				new NamedPropEntry(MapiPropTagTypes.PT_STRING8, (uint)TaggingPropIDs.MESSAGE_POLICY_TAG);
		}

		/// <summary>
		/// Extension property IDs
		/// </summary>
		internal enum ExtensionPropIDs : uint
		{
			/// <summary>
			/// C# does not reject duplicate enum values, and the three enums are separate types. A
			/// new ID therefore has to be checked by hand against the numbers in all three enums.
			/// </summary>
			MESSAGE_AUTH_TOKEN = 100
		}

		/// <summary>
		/// Stubbing property IDs
		/// </summary>
		internal enum StubbingPropIDs : uint
		{
			/// <summary>
			/// Message-level stubbing IDs run from 30 to 34, and attachment-level IDs run from 40
			/// to 52, so 35 to 39 are unused.
			/// </summary>
			MESSAGE_STUBBING_STATUS = 30,
			MESSAGE_KEEP_LOCAL = 31,
			MESSAGE_ATTACHMENTS_WERE_HIDDEN = 32,
			MESSAGE_ADDRESS = 33,
			MESSAGE_ORIGINAL_SIZE = 34,
			/// <summary>
			/// The preservable table uses IDs 42 through 52. IDs 40 and 41 hold the attachment's
			/// own stubbing status and hash, which are not copied from any standard tag.
			/// </summary>
			ATTACHMENT_STUBBING_STATUS = 40,
			ATTACHMENT_HASH = 41,
			ATTACHMENT_PRESERVE_FILENAME = 42,
			ATTACHMENT_PRESERVE_LONG_FILENAME = 43,
			ATTACHMENT_PRESERVE_HIDDEN = 44,
			ATTACHMENT_PRESERVE_EXTENSION = 45,
			ATTACHMENT_PRESERVE_DISPLAY_NAME = 46,
			ATTACHMENT_PRESERVE_RENDERING_POSITION = 47,
			ATTACHMENT_PRESERVE_CONTENT_ID = 48,
			ATTACHMENT_PRESERVE_FLAGS = 49,
			ATTACHMENT_PRESERVE_MIME_TAG = 50,
			ATTACHMENT_PRESERVE_CONTENT_LOCATION = 51,
			ATTACHMENT_PRESERVE_SIZE = 52,
		}

		/// <summary>
		/// Tagging property IDs
		/// </summary>
		internal enum TaggingPropIDs : uint
		{
			/// <summary>
			/// Tagging IDs start at 60, above the whole stubbing range.
			/// </summary>
			MESSAGE_TAGGING_STATUS = 60,
			MESSAGE_POLICY_TAG = 61,
		}

		/// <summary>
		/// The properties we need to maintain between Stubbing and Restore
		/// </summary>
		public static PreservableProperty[] PreservableProperties
		{
			// Returns the static array itself, not a copy, so every caller sees the same 18
			// entries, and a write to an element is visible everywhere. Each entry pairs a
			// standard attachment tag, ANSI or Unicode, with the stubbing entry of matching string
			// type that holds its saved value. For example, PR_ATTACH_FILENAME_W pairs with
			// ATTACHMENT_PRESERVE_FILENAME_W.
			get { return s_preservableProperties; }
		}
	
		// MAPI PT_ tags for the NamedProps
		// The named properties are needed to copy the attachment properties around.
		private static PreservableProperty[] s_preservableProperties = new PreservableProperty[] 
		{
			new PreservableProperty(MapiPropTags.PR_ATTACH_FILENAME, StubbingProperties.ATTACHMENT_PRESERVE_FILENAME_A, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_LONG_FILENAME, StubbingProperties.ATTACHMENT_PRESERVE_LONG_FILENAME_A, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_EXTENSION, StubbingProperties.ATTACHMENT_PRESERVE_EXTENSION_A, true),
			new PreservableProperty(MapiPropTags.PR_ATTACHMENT_HIDDEN, StubbingProperties.ATTACHMENT_PRESERVE_HIDDEN, true),
			new PreservableProperty(MapiPropTags.PR_DISPLAY_NAME, StubbingProperties.ATTACHMENT_PRESERVE_DISPLAY_NAME_A, true),
			new PreservableProperty(MapiPropTags.PR_RENDERING_POSITION, StubbingProperties.ATTACHMENT_PRESERVE_RENDERING_POSITION, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_CONTENT_ID_A, StubbingProperties.ATTACHMENT_PRESERVE_CONTENT_ID_A, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_FLAGS, StubbingProperties.ATTACHMENT_PRESERVE_FLAGS, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_MIME_TAG, StubbingProperties.ATTACHMENT_PRESERVE_MIME_TAG_A, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_CONTENT_LOCATION_A, StubbingProperties.ATTACHMENT_PRESERVE_CONTENT_LOCATION_A, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_SIZE, StubbingProperties.ATTACHMENT_PRESERVE_SIZE, false),
			new PreservableProperty(MapiPropTags.PR_ATTACH_FILENAME_W, StubbingProperties.ATTACHMENT_PRESERVE_FILENAME_W, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_LONG_FILENAME_W, StubbingProperties.ATTACHMENT_PRESERVE_LONG_FILENAME_W, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_EXTENSION_W, StubbingProperties.ATTACHMENT_PRESERVE_EXTENSION_W, true),
			new PreservableProperty(MapiPropTags.PR_DISPLAY_NAME_W, StubbingProperties.ATTACHMENT_PRESERVE_DISPLAY_NAME_W, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_CONTENT_ID_W, StubbingProperties.ATTACHMENT_PRESERVE_CONTENT_ID_W, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_MIME_TAG_W, StubbingProperties.ATTACHMENT_PRESERVE_MIME_TAG_W, true),
			new PreservableProperty(MapiPropTags.PR_ATTACH_CONTENT_LOCATION_W, StubbingProperties.ATTACHMENT_PRESERVE_CONTENT_LOCATION_W, true),
		};
	}
}

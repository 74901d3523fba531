using System;
using System.Collections;
using System.Text;

using log4net;

using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange
{
	/// <summary>
	/// Wrap all the messages of PersonalDistributionList class in a folder as 
	/// one transaction.
	/// </summary>
	public class DistListContainer : SyncObjectContainer
	{
		private const string PDL_MESSAGE_CLASS = "IPM.DistList";

		/// <summary>
		/// Identifies one-off entries
		/// </summary>
		private const string MUID_ONEOFF   = "812B1FA4BEA310199D6E00DD010F5402";
		/// <summary>
		/// Identifies EMSAB (that's the global address list in Exchange 2000/2003) entries
		/// </summary>
		private const string MUID_EMSAB    = "DCA740C8C042101AB4B908002B2FE182";

		private static readonly ILog s_logger = 
			LogManager.GetLogger(typeof(DistListContainer));

		private static readonly MapiPropTags[] s_distListProps = new MapiPropTags[] {
			MapiPropTags.PR_RECORD_KEY,
			MapiPropTags.PR_ENTRYID,
			MapiPropTags.PR_LAST_MODIFICATION_TIME,
			MapiPropTags.PR_CREATION_TIME,
			MapiPropTags.PR_BODY_W,
			MapiPropTags.PR_DISPLAY_NAME_W,
		};

		private static readonly OutlookContactProps[] s_distListOutlookProps = new OutlookContactProps[]
		{
			OutlookContactProps.DL_NAME,
			OutlookContactProps.DL_MEMBERS,
			OutlookContactProps.DL_ONEOFF_MEMBERS,
		};

		private static readonly MapiPropTagTypes[] s_distListOutlookTypes = new MapiPropTagTypes[]
		{
			MapiPropTagTypes.PT_UNICODE,
			MapiPropTagTypes.PT_MV_BINARY,
			MapiPropTagTypes.PT_MV_BINARY,
		};

		/// <summary>
		/// These are the indexes into the array of properties we get from Exchange
		/// </summary>
		private enum DistListPropIndex
		{
			RECORD_KEY    = 0,
			ENTRYID       = 1,
			LAST_MODIFICATION_TIME = 2,
			CREATION_TIME = 3,
			BODY          = 4,
			DISPLAY_NAME  = 5,
			DL_NAME       = 6,
			DL_MEMBERS    = 7,
			DL_ONEOFF_MEMBERS = 8,
			NUM_PROPS,
		}

		/// <summary>
		/// Wraps access to the storage for the sythetic distribution lists
		/// </summary>
		private MapiWrapper.IFolder		m_folder;


		/// <summary>
		/// Create a new DistListContainer from a folder, which should be part of
		/// a store opened specially for synchronization
		/// </summary>
		/// <param name="folder">Folder to get/set sync messages in</param>
		public DistListContainer(MapiWrapper.IFolder folder)
		{
			m_folder = folder;
		}

		/// <summary>
		/// How many distribution lists does this provider have?
		/// </summary>
		/// <returns>Number of lists</returns>
		public int GetDistListCount()
		{
			return RecursiveCount(m_folder);
		}

		/// <summary>
		/// Get a list of *all* distribution lists fromn this provider
		/// </summary>
		/// <returns></returns>
		public IList GetAllDistLists()
		{
			IList all = new ArrayList(5);

			RecursiveGetObjects(m_folder, DateTime.MinValue, all);

			return all;
		}

		protected override void SetRestrictions(MapiWrapper.IFolder folder)
		{
			folder.RestrictIpmClass(PDL_MESSAGE_CLASS);
		}

		protected override void SetAlternativeRestrictions(MapiWrapper.IFolder folder)
		{
			// use the same restriction for Exchange/Disconnected mode
			SetRestrictions(folder);
		}

		protected override UInt32 [] GetPropertiesToQuery()
		{
			// The array is sized to NUM_PROPS, so the fixed tags fill indexes 0-5 and the mapped
			// named properties 6-8; DistListPropIndex must stay in step with both arrays.
			UInt32 [] properties = new UInt32[(int)DistListPropIndex.NUM_PROPS];

			// Copy over the known typed properties
			Array.Copy(s_distListProps, properties, s_distListProps.Length);

			// And the named properties for the distlist (resolve into  PT_ property IDs)
			Array messageProps = m_folder.MapNamedProps(OutlookPropSets.Contacts, s_distListOutlookProps, false);

			// Debug: Check that none of the Named Props maps failed
			for (int i = 0; i < messageProps.Length; i++)
			{
				// Each mapped ID is combined with its type from s_distListOutlookTypes by
				// position, so that array must list types in the same order as
				// s_distListOutlookProps.
				UInt32 propValue = (UInt32)messageProps.GetValue(i);
				// PT_ERROR marks a failed mapping
				if (propValue == (UInt32)MapiPropTagTypes.PT_ERROR)
				{
					s_logger.Debug(String.Format("Couldn't map named property {0:x}", s_distListOutlookProps[i]));
					// A failed mapping still gets a slot so later indexes do not shift; reading
					// that column is expected to yield no usable value.
					properties [s_distListProps.Length + i] = (UInt32)MapiPropTagTypes.PT_UNICODE;
				}
				else
					properties [s_distListProps.Length + i] = propValue | (UInt32)s_distListOutlookTypes[i];
			}

			return properties;
		}

		/// <summary>
		/// Convert a MAPI row to an TELLERA distribution list
		/// </summary>
		/// <param name="row">Row to convert</param>
		/// <returns>DistributionList object</returns>
		protected override object ConvertObject(MapiWrapper.IRow row)
		{
			string name = "Unknown";
			try
			{
				// Any failure while reading the row falls to the catch below; the list is then
				// logged and null is returned, and the row counts as unparseable instead of
				// stopping the sync.
				using (ResultRowAdapter resultRow = new ResultRowAdapter(row, m_folder, 1))
				{
					DistributionList pdl = new DistributionList();
					// DL_NAME may be empty, in which case the display name is used.
					name = resultRow.GetString((int)DistListPropIndex.DL_NAME);
					// Sometimes only the Displayname has a value
					if ((name == null) || (name.Length == 0))
						name = resultRow.GetString((int)DistListPropIndex.DISPLAY_NAME);
					pdl.DisplayName = name;
					pdl.CreatedTime = resultRow.GetDateTime((int)DistListPropIndex.CREATION_TIME);
					pdl.LastModifiedTime = resultRow.GetDateTime((int)DistListPropIndex.LAST_MODIFICATION_TIME);
					pdl.DistinguishedName = resultRow.GetString((int)DistListPropIndex.RECORD_KEY);
					// Exchange DistinguishedNames are suprisingly case sensitive
					pdl.DistinguishedName = pdl.DistinguishedName.ToLower();
					pdl.Description = resultRow.GetString((int)DistListPropIndex.BODY);
					// Outlook washes the Description down to 255 chars, MAPI gets 1024 right
					if (pdl.Description.Length == 255)
					{
						// PR_BODY (PT_STRING8)
						pdl.Description = resultRow.MapiMessage.GetProperty((UInt32)0x1000001E).ToString();
						// Unlimit this by truncating to 1024 chars
						if (pdl.Description.Length > 1024)
							pdl.Description = pdl.Description.Substring(0, 1024);
					}
					pdl.ReplaceMembers(ParseMembers(resultRow));
					return pdl;
				}
			}
			catch(Exception ex)
			{
				s_logger.Warn("Can't parse personal distribution list '" + name + "'", ex);
				return null;
			}
		}

		/// <summary>
		/// Parse distribution list members from Exchange data
		/// </summary>
		/// <param name="adapter">Result row to parse from</param>
		/// <returns></returns>
		private IList ParseMembers(ResultRowAdapter adapter)
		{
			// A property that is absent or of another type becomes null through SafeCast rather
			// than throwing.
			string [] members = (string[])ResultRowAdapter.SafeCast(adapter[(int)DistListPropIndex.DL_MEMBERS], typeof(string[]), null);
			string [] oneOffMembers = (string[])ResultRowAdapter.SafeCast(adapter[(int)DistListPropIndex.DL_ONEOFF_MEMBERS], typeof(string[]), null);

			// With no member entries the list gets an empty member collection, even if one-off
			// data exists.
			if (members == null)
				return new ArrayList(0);

			IList retMembers = new ArrayList(members.Length);

			for (int i = 0; i < members.Length; i++)
			{
				string address = null; 
				string name = "Unknown"; 
				string displayName = "";
				// -1 marks a member type that could not be classified; it is passed on unchanged.
				DListDataType memberType = (DListDataType)(-1);

				// Parse the first myte to see if we have a proper DL member at all
				if (members[i].IndexOf(MUID_ONEOFF) >= 0)
				{
					// Member entries are hex strings, and here the one-off MUID appears inside the
					// member entry itself, so name and address come from that entry.
					OneOffData oneOff = OneOffData.Parse(members[i]);
					switch(oneOff.AddressType)
					{
							// An Exchange member stored as one-off
						case "EX":
							memberType = DListDataType.USER;
							break;
							// An Internet member stored as one-off
						case "SMTP":
							memberType = DListDataType.EMAIL;
							break;
							// Something else - ignore
						default:
							// Inside the switch, continue skips to the next member, so address
							// types other than EX and SMTP are dropped.
							continue;
					}

					// Save the extracted information from the one-off
					name = oneOff.Name;
					displayName = address = oneOff.Address;
				}
				else
				{
					OneOffData oneOff = null;
					if (oneOffMembers != null)
					{
						// oneOffMembers is indexed with the same i as members, so the two arrays
						// are assumed to run in parallel.
						oneOff = OneOffData.Parse(oneOffMembers[i]);
						name = oneOff.Name;
						displayName = oneOff.Address;
					}

					// Match a Global Address List entry
					int pos = members[i].IndexOf(MUID_EMSAB);
					if (pos >= 0)
					{
						// pos was found in the hex string, so pos / 2 turns a character index into
						// a byte index before 20 is added.
						byte[] memberData = ResultRowAdapter.ConvertByteArray(members[i]);

						// First MAPI display type after the 16 byte MUID of the MUID_EMSAB
						pos = (pos / 2) + 20;
						// The display type is read as a 4-byte little-endian value from the byte
						// array.
						MapiDisplayType displayType = (MapiDisplayType)BitConverter.ToUInt32(memberData, pos);

						switch (displayType)
						{
							case MapiDisplayType.DT_MAILUSER:
								memberType = DListDataType.USER;
								break;
							case MapiDisplayType.DT_DISTLIST:
								memberType = DListDataType.GROUP;
								break;
							case MapiDisplayType.DT_FORUM:
								memberType = DListDataType.FOLDER;
								break;
							case MapiDisplayType.DT_REMOTE_MAILUSER:
								memberType = DListDataType.EXTERNAL;
								break;
							default:
								memberType = (DListDataType)(-1);
								break;
						}

						// Calculate the position where the address can be found
						pos += 4;
						// The address runs from after the display type to the end, minus one byte
						// for the trailing zero; for 60 bytes and pos 28 that is 31 bytes.
						address = Encoding.ASCII.GetString(memberData, pos, (memberData.Length - pos) - 1);
					}
					else
					{
						// only evaluate stuff we have a onOff member for
						if (oneOff == null)
							continue;

						// Extract the exact mailbox ID
						address = members[i].Substring(50);

						// Address types other than MAPIPDL and SMTP are skipped when the entry is
						// not from the global address list.
						if (oneOff.AddressType == "MAPIPDL")
						{
							memberType = DListDataType.GROUP;

							// For a DL we modify the structure to match the EntryID to get the 
							// GUID of the DL represented in the local database
							address = "00000000" + address.Remove(32, 52).Insert(32, "0100");
						}
						else if (oneOff.AddressType == "SMTP")
						{
							memberType = DListDataType.EMAIL;
							// SMTP one offs are identified by entry id plus address
							address += ":" + oneOff.Name;
						}
						else
							continue;
					}
				}

				// Addresses are lower-cased, like distinguished names, so matching does not depend
				// on case.
				retMembers.Add(new DistributionListMember(address.ToLower(), name, displayName, memberType));
			}

			return retMembers;
		}

		/// <summary>
		/// Represents one entry in the list of one-off addresses
		/// </summary>
		class OneOffData
		{
			public string Name;
			public string AddressType;
			public string Address;

			/// <summary>
			/// Parse the underlying data from a one-off propery entry into an object
			/// </summary>
			/// <param name="oneOffData"></param>
			/// <returns></returns>
			public static OneOffData Parse(string oneOffData)
			{
				OneOffData oneOff = new OneOffData();

				// Convert the hex-encoded string to data
				byte[] bin = ResultRowAdapter.ConvertByteArray(oneOffData);
		
				// Extract the chars counts
				int offset = 20;

				// Get ulCharCount
				uint head = BitConverter.ToUInt32(bin, offset);
				// The text after the 4-byte flags word holds three zero-terminated strings: name,
				// address type, address.
				offset += 4;

				Encoding enc;
				int		termZeroCount;
				// Plain ASCII
				if ((head & 0x80000000) == 0)
				{
					enc = Encoding.ASCII;
					// ASCII contains one term. zero per string
					termZeroCount = 1;
				}
				else
				{
					enc = Encoding.Unicode;
					// Unicode stores two term. zero per string
					termZeroCount = 2;
				}
		
				oneOff.Name        = ParseString(bin, enc, termZeroCount, ref offset);
				oneOff.AddressType = ParseString(bin, enc, termZeroCount, ref offset);
				oneOff.Address     = ParseString(bin, enc, termZeroCount, ref offset);

				return oneOff;
			}

			private static string ParseString(byte [] data, Encoding enc, int termZeroCount, ref int offset)
			{			
				// count term. zeros
				int zeros = 0;
				int start = offset;

				// Find terminating zero(s)
				while (offset + termZeroCount <= data.Length)
				{
					// The string is read in whole code units; one whose bytes are all zero ends it.
					zeros = 0;
					while (zeros < termZeroCount && data[offset + zeros] == 0)
						zeros++;
					// full termination
					if (zeros == termZeroCount)
						break;

					offset += termZeroCount;
				}

				// The length excludes the terminator, giving e.g. 8 for "name" in UTF-16.
				int length = offset - start;

				// Skip string plus  terminating zeros for the next parse run
				offset += termZeroCount;

				// No content in text?
				if (length == 0)
					return "";

				return enc.GetString(data, start, length);
			}
		}
	}
}

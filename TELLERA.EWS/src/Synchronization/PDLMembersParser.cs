/*
 * Turns the hex-text member entries of a personal distribution list into DistributionListMember
 * objects. Each entry is searched for one of two marker substrings. Entries with the first marker
 * are decoded by OneOffData.Parse. Entries with the second are classified by a display-type number
 * read from their bytes. Any other entry falls back to the oneOffMembers entry at the same index.
 * Entries of unhandled types are skipped, so the list returned can be shorter than members.
 */
using System;
using System.Text;
using System.Collections;
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.EWS.Synchronization
{
	public static class PDLMembersParser
	{
		private const string MUID_ONEOFF = "812B1FA4BEA310199D6E00DD010F5402";
		private const string MUID_EMSAB = "DCA740C8C042101AB4B908002B2FE182";

		internal enum MapiDisplayType : uint 
		{
			DT_MAILUSER = 0,
			DT_DISTLIST = 1,
			DT_FORUM = 2,
			DT_AGENT = 3,
			DT_ORGANIZATION = 4,
			DT_PRIVATE_DISTLIST = 5,
			DT_REMOTE_MAILUSER = 6
		}

		/// <summary>
		/// When oneOffMembers is not null it is read at the same index as members, so it must be at
		/// least as long.
		/// </summary>
		public static IList ParseMembers(string[] members, string[] oneOffMembers)
		{
			if (members.Length == 0)
				return new ArrayList(0);

			IList retVal = new ArrayList(members.Length);

			for (int i = 0; i < members.Length; i++)
			{
				string address = null;
				string name = "Unknown";
				string smtpAddress = "";
				// The value -1 marks an unknown type and can reach the result through the
				// display-type path.
				DListDataType memberType = (DListDataType)(-1);

				if (members[i].IndexOf(MUID_ONEOFF) >= 0)
				{
					OneOffData oneOffData = OneOffData.Parse(members[i]);
					switch (oneOffData.AddressType)
					{
						case "SMTP":
							memberType = DListDataType.EMAIL;
							break;
						case "EX":
							memberType = DListDataType.USER;
							break;
						default:
							continue;
					}
					name = oneOffData.Name;
					smtpAddress = address = oneOffData.Address;
				}
				else
				{
					OneOffData oneOffData = null;
					if (oneOffMembers != null)
					{
						oneOffData = OneOffData.Parse(oneOffMembers[i]);
						name = oneOffData.Name;
						smtpAddress = oneOffData.Address;
					}

					int pos = members[i].IndexOf(MUID_EMSAB);
					if (pos >= 0)
					{
						byte[] entry = ConvertHelper.ConvertByteArray(members[i]);
						// Halving treats the text as two characters per byte. Adding 20 skips the
						// 32-character marker (16 bytes) and four more bytes, so a marker at
						// character 56 reads the type at byte 48.
						pos = pos / 2 + 20;

						MapiDisplayType displayType = (MapiDisplayType)BitConverter.ToUInt32(entry, pos);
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
								memberType = DListDataType.CONTACT;
								break;
							default:
								memberType = (DListDataType)(-1);
								break;
						}

						pos += 4;
						// The rest of the entry, minus its final byte, becomes the address.
						address = Encoding.ASCII.GetString(entry, pos, entry.Length - pos - 1);
					}
					else
					{
						if (oneOffData == null)
							continue;

						address = members[i].Substring(50);
						if (oneOffData.AddressType == "MAPIPDL")
						{
							memberType = DListDataType.PDL;
							// Remove needs at least 84 characters after the first 50 are dropped.
							// A 90-character remainder becomes 8 zeros, 32 characters, "0100" and
							// the last 6 characters, 50 in all.
							address = "00000000" + address.Remove(32, 52).Insert(32, "0100");
						}
						else if (oneOffData.AddressType == "SMTP")
						{
							// Appending the display name makes the same address under different
							// names give distinct values.
							address += ":" + oneOffData.Name;
							memberType = DListDataType.EMAIL;
						}
						else continue;
					}
				}

				// Only the address is lowercased; smtpAddress keeps the case found in the entry.
				retVal.Add(new DistributionListMember(address.ToLower(), name, smtpAddress, memberType));
			}

			return retVal;
		}

		private class OneOffData
		{
			public string Name, AddressType, Address;

			public static OneOffData Parse(string oneOffData)
			{
				OneOffData retVal = new OneOffData();
				byte[] data = ConvertHelper.ConvertByteArray(oneOffData);

				//Parsing Header
				int offset = 20;
				// The high flag bit selects UTF-16 with two-byte terminators; otherwise ASCII with
				// one-byte terminators is used.
				uint flags = BitConverter.ToUInt32(data, offset);
				offset += 4;

				Encoding enc;
				int termZeroCount;

				if ((flags & 0x80000000u) != 0)
				{
					enc = Encoding.Unicode;
					termZeroCount = 2;
				}
				else
				{
					enc = Encoding.ASCII;
					termZeroCount = 1;
				}

				// The three strings lie back to back, and the ref offset carries each end to the
				// next read.
				retVal.Name = ParseString(data, enc, termZeroCount, ref offset);
				retVal.AddressType = ParseString(data, enc, termZeroCount, ref offset);
				retVal.Address = ParseString(data, enc, termZeroCount, ref offset);

				return retVal;
			}

			private static string ParseString(byte[] data, Encoding enc, int termZeroCount, ref int offset)
			{
				int zeroCount = 0;
				int firstIndex = offset;

				while (offset < data.Length)
				{
					// Resetting at each character boundary means only zeros within one aligned
					// character can end the string.
					if ((offset - firstIndex) % termZeroCount == 0)
						zeroCount = 0;

					if (data[offset] == 0)
					{
						zeroCount++;
						if (zeroCount == termZeroCount)
							break;
					}
					else
						zeroCount = 0;

					offset++;
				}

				// For UTF-16 bytes 41 00 00 00, the loop stops at offset 3 and steps back to 2,
				// giving 2 bytes of text. The next read then starts at 4.
				if (zeroCount == termZeroCount)
					offset -= termZeroCount - 1;

				int charNumber = offset - firstIndex;

				offset += termZeroCount;

				if (charNumber == 0)
					return "";
				return enc.GetString(data, firstIndex, charNumber);
			}
		}
	}
}

/*
 * Looks up a domain's MX records through the Windows DNS API, bypassing the resolver cache, and
 * returns each mail exchanger host name with its preference. The native result is a linked list:
 * each node is copied into MXRecord and followed through pNext until a null pointer. The list is
 * freed in finally whether the walk succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace TELLERA.ReadinessLib
{
    /**
     * Mode of use according http://social.msdn.microsoft.com/Forums/en-US/csharpgeneral/thread/85143129-4f30-480d-99d0-b80ee8adfe48
     */
    public class MXRecordChecker
    {
        enum QueryTypes : int
        {
            DNS_TYPE_MX = 15,   //	Mail exchanger	[RFC974]
        }

        /// <summary>
        /// Marked as flags so options can be OR-ed together; only DNS_QUERY_BYPASS_CACHE is passed
        /// below.
        /// </summary>
        [Flags]
        internal enum QueryOptions : int
        {
            DNS_QUERY_ACCEPT_TRUNCATED_RESPONSE = 0x00000001,
            DNS_QUERY_BYPASS_CACHE = 0x00000008,
            DNS_QUERY_DONT_RESET_TTL_VALUES = 0x00100000,
            DNS_QUERY_NO_HOSTS_FILE = 0x00000040,
            DNS_QUERY_NO_LOCAL_NAME = 0x00000020,
            DNS_QUERY_NO_NETBT = 0x00000080,
            DNS_QUERY_NO_RECURSION = 0x00000004,
            DNS_QUERY_NO_WIRE_QUERY = 0x00000010,
            DNS_QUERY_RESERVED = unchecked((int)0xff000000),
            DNS_QUERY_RETURN_MESSAGE = 0x00000200,
            DNS_QUERY_STANDARD = 0x00000000,
            DNS_QUERY_TREAT_AS_FQDN = 0x00001000,
            DNS_QUERY_USE_TCP_ONLY = 0x00000002,
            DNS_QUERY_WIRE_ONLY = 0x00000100,
        }


        [DllImport("dnsapi", EntryPoint = "DnsQuery_W", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        static extern int DnsQuery(
            [MarshalAs(UnmanagedType.VBByRefStr)]ref string pszName,
            QueryTypes wType,
            QueryOptions options,
            int aipServers,
            ref IntPtr ppQueryResults,
            int pReserved);

        [DllImport("dnsapi", CharSet = CharSet.Auto, SetLastError = true)]
        static extern void DnsRecordListFree(IntPtr pRecordList, int FreeType);

        /// <summary>Returns a Dictionary of mx records and preferences for the domain. <para/>
        /// The lowest preference is highest priority.<para/>
	    ///</summary>
	    public static Dictionary<string, short> GetMXRecords(string domain)
	    {
		    IntPtr ptr1 = IntPtr.Zero;
		    IntPtr ptr2 = IntPtr.Zero;
		    // Platforms other than NT are rejected before any native call.
		    if (Environment.OSVersion.Platform != PlatformID.Win32NT)
		    {
			    throw new NotSupportedException();
		    }

		    MXRecordChecker.MXRecord mXRecord;

			var result = new Dictionary<string, short>();

		    try
		    {
			    int status = DnsQuery(ref domain, QueryTypes.DNS_TYPE_MX, QueryOptions.DNS_QUERY_BYPASS_CACHE, 0, ref ptr1, 0);
			    if (status != 0)
			    {
				    // Status 9003 does not throw; it becomes one entry keyed by the code's own
				    // message with preference -1, so callers must tell that entry apart from real
				    // hosts. Any other nonzero status becomes a Win32Exception.
				    if (status == 9003)
				    {
						result.Add("DNS record does not exist",-1);
					}
				    else
				    {
					    throw new Win32Exception(status);
				    }

			    }

			    for (ptr2 = ptr1; !ptr2.Equals(IntPtr.Zero); ptr2 = mXRecord.pNext)
			    {
				    mXRecord = (MXRecordChecker.MXRecord)Marshal.PtrToStructure(ptr2, typeof(MXRecordChecker.MXRecord));
				    // Only records whose type equals DNS_TYPE_MX (15) are kept, and a host name
				    // seen twice makes Dictionary.Add throw.
				    if (mXRecord.wType == 0xf)
				    {
					    string mxDomain =
						    Marshal.PtrToStringAuto(mXRecord.pNameExchange);
						result.Add(mxDomain, mXRecord.wPreference);

				    }
			    }



		    }
		    finally
		    {
			    // Frees the list returned by DnsQuery on every path, including after an exception.
			    DnsRecordListFree(ptr1, 0);
		    }

		    return result;
	    }

	    /// <summary>
	    /// Field order and types must stay as they are, because PtrToStructure maps them by
	    /// position onto the native record and pNext, wType, pNameExchange and wPreference are read
	    /// from that mapping.
	    /// </summary>
	    private struct MXRecord
		{
			public IntPtr pNext;
			public string pName;
			public short wType;
			public short wDataLength;
			public int flags;
			public int dwTtl;
			public int dwReserved;
			public IntPtr pNameExchange;
			public short wPreference;
			public short Pad;
		}
    }
}

/*
 * Identifies the local machine as a string, preferring the first address its own DNS host entry
 * lists and otherwise using the machine name. Lookup failures are logged rather than thrown, so
 * callers can receive an empty string and must handle it.
 */
using System;
using System.Net;
using log4net;

namespace TELLERA.Components.Utils
{
    public static class SystemProperty
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof (SystemProperty));

        /// <summary>
        /// Returns the as a string the ip address of the computer
        /// </summary>
        public static string GetIPAddress()
        {
            // The empty string stays as the result when the lookup throws or lists no non-null
            // address.
            string ipaddress = String.Empty;
            try
            {
                // The machine resolves its own host name, and the list may mix IPv4, IPv6 and
                // loopback entries, so whichever non-null entry comes first is returned.
                IPHostEntry ipEntry = Dns.GetHostEntry(Dns.GetHostName());

                IPAddress[] addresses = ipEntry.AddressList;
                if (addresses != null)
                {
                    for (int idx = 0; idx < addresses.Length; ++idx)
                    {
                        if (addresses[idx] != null)
                        {
                            ipaddress = addresses[idx].ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (s_logger != null)
                {
                    s_logger.Error("Error occurred while retrieving computer's IP Address");
                    // Only a short message goes out at Error level; the full exception is logged
                    // at Debug level.
                    s_logger.Debug("exception in GetIPAddress", ex);
                }
            }

            return ipaddress;
        }

        /// <summary>
        /// This method returns the IP Address and if that is not possible the computer name that originated the 
        /// activity called by the client.
        /// </summary>
        public static string GetIPOrNameOfOriginator()
        {
            string originator = String.Empty;
            try
            {
                originator = GetIPAddress();
                // GetIPAddress swallows its own exceptions, so an empty result is the only signal
                // to fall back to the machine name.
                if (String.IsNullOrEmpty(originator))
                {
                    originator = System.Environment.MachineName;
                }
            }
            catch (Exception exp)
            {
                if (s_logger != null)
                {
                    s_logger.Error("Error occurred while retrieving computer's identity");
                    s_logger.Debug("exception in GetIPOrNameOfOriginator ", exp);
                }
            }
            return originator;
        }
    }
}

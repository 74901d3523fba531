using System;

using log4net;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// This class defines Friendly strings associated with Exchange Server major Versions.
    /// Microsoft does not offer "human readable" Exchange version identification through the
    /// Web Services API.  The version data returned is in the format:
    /// "Major.Minor.BuildNumber.Revision"
    /// This class converts that data into the standard version strings used by Microsoft.
    ///
    /// See documentation: http://msdn.microsoft.com/en-us/library/aa487086(v=exchg.140).aspx
    /// </summary>
    public static class ExchangeServerVersion
    {
        /// <summary>
        /// Pairs a minimum version with its display name.
        /// </summary>
        struct VersionToFriendly
        {
            public Version VERSION { get; set; }
            public string FriendlyVersion {get;set;}
        }


        /// <summary>
        /// The list must stay sorted from highest to lowest version, because the lookup takes the
        /// first entry the input reaches.
        /// </summary>
        class FriendlyVersionsContainer
        {
            //Note to be updated per requirement
            //This only works if lowest version is at the bottom of the list!
            public static VersionToFriendly[] FriendlyVersions = new VersionToFriendly[]{

            new VersionToFriendly(){VERSION = new Version(8, 0,  0, 0), FriendlyVersion = "Exchange 2007"}, //Exchange 2007
            new VersionToFriendly(){VERSION = new Version(6, 5, 7638), FriendlyVersion = "Exchange Server 2003 SP2"}, //Exchange Server 2003 SP2
	        new VersionToFriendly(){VERSION = new Version(6, 5, 7226), FriendlyVersion = "Exchange Server 2003 SP1"}, //Exchange Server 2003 SP1
	        new VersionToFriendly(){VERSION = new Version(6, 5, 6944), FriendlyVersion = "Exchange Server 2003"}, //Exchange Server 2003
	        new VersionToFriendly(){VERSION = new Version(6, 0, 6249), FriendlyVersion = "Exchange Server 2000 SP3"}, //Exchange Server 2000 SP3
	        new VersionToFriendly(){VERSION = new Version(6, 0, 5762), FriendlyVersion = "Exchange Server 2000 SP2"}, //Exchange Server 2000 SP2
	        new VersionToFriendly(){VERSION = new Version(6, 0, 4712), FriendlyVersion = "Exchange Server 2000 SP1"}, //Exchange Server 2000 SP1
	        new VersionToFriendly(){VERSION = new Version(6, 0, 4417), FriendlyVersion = "Exchange Server 2000"}, //Exchange Server 2000
	        new VersionToFriendly(){VERSION = new Version(5, 5, 2653), FriendlyVersion = "Exchange Server 5.5 SP4"}, //Exchange Server 5.5 SP4
	        new VersionToFriendly(){VERSION = new Version(5, 5, 2650), FriendlyVersion = "Exchange Server 5.5 SP3"}, //Exchange Server 5.5 SP3
	        new VersionToFriendly(){VERSION = new Version(5, 5, 2650), FriendlyVersion = "Exchange Server 5.5 SP2"}, //Exchange Server 5.5 SP2
	        new VersionToFriendly(){VERSION = new Version(5, 5, 2232), FriendlyVersion = "Exchange Server 5.5 SP1"}, //Exchange Server 5.5 SP1
	        new VersionToFriendly(){VERSION = new Version(5, 0, 1460), FriendlyVersion = "Exchange Server 5.0 SP2"}, //Exchange Server 5.0 SP2
	        new VersionToFriendly(){VERSION = new Version(5, 0, 1458), FriendlyVersion = "Exchange Server 5.0 SP1"}, //Exchange Server 5.0 SP1
	        new VersionToFriendly(){VERSION = new Version(4, 0, 996), FriendlyVersion = "Exchange Server 4.0 SP5"}, //Exchange Server 4.0 SP5
	        new VersionToFriendly(){VERSION = new Version(4, 0, 995), FriendlyVersion = "Exchange Server 4.0 SP4"}, //Exchange Server 4.0 SP4
	        new VersionToFriendly(){VERSION = new Version(4, 0, 994), FriendlyVersion = "Exchange Server 4.0 SP3"}, //Exchange Server 4.0 SP3
	        new VersionToFriendly(){VERSION = new Version(4, 0, 993), FriendlyVersion = "Exchange Server 4.0 SP2"}, //Exchange Server 4.0 SP2
	        new VersionToFriendly(){VERSION = new Version(4, 0, 838), FriendlyVersion = "Exchange Server 4.0 SP1"} //Exchange Server 4.0 SP1
            };
        }

        private static ILog Logger { get { return m_logger; } }
        static readonly ILog m_logger = LogManager.GetLogger(typeof(ExchangeServerVersion));
        /// <summary>
        /// This method returns a user friendly string associated to a Exchange version.
        /// </summary>
        /// <param name="version">Exchange Version</param>
        /// <returns>User friendly string associated to the version passed in or "Microsoft Exchange"</returns>
        public static string GetFriendlyVersion(Version version)
        {
            string friendlyVersion = string.Empty;

            try
            {
                // For example, 6.5.7300 skips the 7638 entry and matches the 7226 entry, giving
                // SP1.
                foreach (VersionToFriendly info in FriendlyVersionsContainer.FriendlyVersions)
                {
                    // A null version makes the comparison false for every entry, so the result
                    // falls back to the default name.
                    if (version >= info.VERSION)
                    {
                        // Anything at or above 8.0 reports Exchange 2007.
                        friendlyVersion = info.FriendlyVersion;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error Getting Friendly version", ex);
            }

             //by default "Microsoft Exchange"
            if (string.IsNullOrEmpty(friendlyVersion))
            {
                friendlyVersion = "Microsoft Exchange";
            }

            return friendlyVersion;
        }

        /// <summary>
        /// This method returns a user friendly string associated to a Exchange version.
        /// </summary>
        /// <param name="version">Exchange Version</param>
        /// <returns>User version description ("Microsoft Exchange (MajorVersion.MinorVersion...)").  If friendly Exchange
        /// version cannot be found, a generic equivalent is returned (i.e. "Microsoft Exchange (6.5.2653.0)").</returns>
        public static string GetFullFriendlyVersion(Version version)
        {
            string description = string.Empty;

            //Get the major version name
            string friendlyVersion = GetFriendlyVersion(version);
            // For example, 6.5.7638.0 gives "Exchange Server 2003 SP2 (6.5.7638.0)".
            description = $"{friendlyVersion} ({version})";

            return description;
        }
    }
}

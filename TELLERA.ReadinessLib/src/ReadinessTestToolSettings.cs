/*
 * Holds the thresholds, target hosts and feature switches that the readiness runner reads, with a
 * shared Default instance that is built lazily and used when no settings are passed.
 */
using System;

namespace TELLERA.ReadinessLib
{
    public class ReadinessTestToolSettings
    {
        private static ReadinessTestToolSettings _default;

        /// <summary>
        /// Created on first read and returned every time after that, so changes made through
        /// Default are seen by later readers, including any runner built without settings.
        /// </summary>
        public static ReadinessTestToolSettings Default
        {
            get
            {
                if (_default == null)
                {
                    // Properties not set here keep their type defaults: IgnoreSslErrors is false,
                    // and ConsoleWidth and ConsoleHeight are 0.
                    _default = new ReadinessTestToolSettings()
                    {
                        // MSI Installer test settings
                        MinMsiInstallerMajorVersion = 4,
                        MinMsiInstallerMinorVersion = 5,

                        // Port Test
                        LocalPortsToTest = "10709,8000",

                        // MAPI test settings
                        MapiProfilesToTest = "DalroNex.ROT,DalroNex.ROH",

                        // Hardware Test Final Settings
                        MinCpuClockSpeedInMHz = 2000,
                        MinMemorySizeInMB = 2000,

                        BinaryReportSearchPattern = "*.*",
                        BinaryReportCompanyNameSearchPattern = "",
                        BinaryReportSearchTopDirectoryOnly = true,

                        // Datacenter Communication Test
                        TelleraDatacenterHost = "datacenter.qa.example",

                        // Client Environment Check
                        MinFreeDiskSpaceInMB = 512,

                        // SFTP Port Test
                        TelleraSftpServer = "sftp-int.qa.example",

						// Exchange MAPI Version
						MinExchangeMapiMajorVersion = 6,
						MinExchangeMapiMinorVersion = 5,
						MinExchangeMapiBuildVersion = 8309,

						// What tests are run
						ArchivingTestEnabled = true,
						PowerShellTestEnabled = true,
						MapiTestsEnabled = true,
                    };
                }

                return _default;
            }
        }

        /// <summary>
        /// Passed to the MSI version test as major and minor parts; Default gives 4 and 5.
        /// </summary>
        public short MinMsiInstallerMajorVersion { get; set; }
        public short MinMsiInstallerMinorVersion { get; set; }

        /// <summary>
        /// Comma-separated port numbers that the runner parses with int.Parse; an empty entry, as
        /// in "10709,,8000", makes that parse throw.
        /// </summary>
        public string LocalPortsToTest { get; set; }

        public string MapiProfilesToTest { get; set; }

        public double MinCpuClockSpeedInMHz { get; set; }
        public int MinMemorySizeInMB { get; set; }
        
        public string BinaryReportSearchPattern { get; set; }
        public string BinaryReportCompanyNameSearchPattern { get; set; }
        public bool BinaryReportSearchTopDirectoryOnly { get; set; }

        public string TelleraDatacenterHost { get; set; }
        public bool IgnoreSslErrors { get; set; }

        public int MinFreeDiskSpaceInMB { get; set; }

        public string TelleraSftpServer { get; set; }

        public int ConsoleWidth { get; set; }
        public int ConsoleHeight { get; set; }

	    /// <summary>
	    /// Three parts passed to the MAPI version test; Default gives 6, 5 and build 8309.
	    /// </summary>
	    public int MinExchangeMapiMajorVersion { get; set; }
		public int MinExchangeMapiMinorVersion { get; set; }
		public int MinExchangeMapiBuildVersion { get; set; }

		/// <summary>
		/// ArchivingTestEnabled switches the SFTP, SMTP and POP3 tests, and PowerShellTestEnabled
		/// and MapiTestsEnabled switch their own tests in the software group.
		/// </summary>
		public bool ArchivingTestEnabled { get; set; }
		public bool PowerShellTestEnabled { get; set; }
		public bool MapiTestsEnabled { get; set; }
	}
}

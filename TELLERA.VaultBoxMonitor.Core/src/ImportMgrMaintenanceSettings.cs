using TELLERA.Components.Config;
using log4net;
using Microsoft.Win32;
using System;
using System.IO;
using System.Security.AccessControl;

namespace TELLERA.VaultBoxMonitor.Core
{
    /// <summary>
    /// Holds the import service maintenance settings; the constructor fills in defaults and
    /// LoadSettings overlays values from configuration and the registry.
    /// </summary>
    public class ImportMgrMaintenanceSettings
    {
        public const string UIConsoleName = "moConsole";
        private const string CompactToolName = "CompactMDB.exe";
        private const string DefaultImportSVC = "ImportService";
        private const string DefaultImportSVCDBFolder = "Database";
        private const string DefaultImportSVCDBName = "mo.mdb";
        private const string ImportServiceRegistryKeyX64 = @"Software\Wow6432Node\ZenleNo Group\DalroNex Import Service\Config";
        private const string ImportServiceRegistryKeyX86 = @"Software\ZenleNo Group\DalroNex Import Service\Config";
        private const string VBRegistryInstallRegistryValue = "INSTALLDIR";

        // Import service registry values describing its maintenance thresholds.
        private const string RegName_ImportServiceDBStopAccepting = "db-stop-accepting-at";
        private const string RegName_ImportServiceDBShutDownAt = "db-shutdown-at";
        //VaultBox keys for ImportManager maintenance keys
        private const string RegName_ServiceName = "ImportServiceName";
        private const string RegName_MaintenancePeriod = "MaintenancePeriod";
        private const string RegName_MaximumMaintainTime = "MaximumMaintainTime";
        private const string RegName_KillMaintenanceNotFinished = "KillMaintenanceNotFinished";
        private const string RegName_FreeDiskSpaceRequiredPercent = "FreeDiskSpaceRequiredPercent";
        private const string RegName_DiskSpaceNecessary = "DiskSpaceNecessary";
        private const string RegName_INSTALLDIR = "INSTALLDIR";
        private const string RegName_ImportServiceDatabasePath = "ImportServiceDatabasePath";
        private const string RegName_ImportServiceCompactPath = "CompactToolPath";

        // Default installation path for import mgr databases and tools
        private const string DefaultDatabaseSubPath = @"ImportService\Database\mo.mdb";
        private const string DefaultCompactToolSubPath = @"ImportService\CompactMDB.exe";
        
        // Default Maintenance Settings
        private const string DefaultServiceName = @"DalroNex Import Service";
        private const int DefaultMaintenancePeriod = 300;
        private const int DefaultMaximumMaintainTime = 2400;
        private const int DefaultKillMaintenanceNotFinished = 1;
        private const double DefaultFreeDiskSpaceRequiredPercent = 1.1;
        private const int DefaultDiskSpaceNecessary = 1;
        private const double DefaultShutdownService = 90.0d;
        private const double DefaultStopAccepting = 80.0d;

        private static ILog Logger { get; set; }

        static ImportMgrMaintenanceSettings()
        {
            ImportMgrMaintenanceSettings.Logger = LogManager.GetLogger(typeof(ImportMgrMaintenanceSettings));
        }

        public ImportMgrMaintenanceSettings()
        {
            ServiceName = DefaultServiceName;
            MaintenancePeriod = DefaultMaintenancePeriod;
            MaximumMaintainTime = DefaultMaximumMaintainTime;
            // The integer default 1 converts to true; any nonzero value would also give true.
            KillMaintenanceNotFinished = Convert.ToBoolean(DefaultKillMaintenanceNotFinished);
            FreeDiskSpaceRequiredPercent = DefaultFreeDiskSpaceRequiredPercent;
            DiskSpaceNecessary = Convert.ToBoolean(DefaultDiskSpaceNecessary);
            ShutdownService = DefaultShutdownService;
            StopAccepting = DefaultStopAccepting;
            // Paths start null so IsSettingValid fails until LoadSettings resolves them.
            DatabasePath = null;
            CompactToolPath = null;
        }

        public string ServiceName { get; set; }
        public int MaintenancePeriod { get; set; }
        public int MaximumMaintainTime { get; set; }
        public Boolean KillMaintenanceNotFinished { get; set; }
        public Boolean DiskSpaceNecessary { get; set; }
        public double FreeDiskSpaceRequiredPercent { get; set; }
        public string InstallDirectory { get; set; }
        public double ShutdownService { get; set; }
        public double StopAccepting { get; set; }
        public string DatabasePath { get; set; }
        public string CompactToolPath { get; set; }

        /// <summary>
        /// Valid only when both the compact tool and the database file exist on disk right now; the
        /// other settings are not checked.
        /// </summary>
        public Boolean IsSettingValid()
        {
            bool validCompactPath = false;
            if (!String.IsNullOrEmpty(CompactToolPath) && File.Exists(CompactToolPath))
            {
                validCompactPath = true;
            }

            bool validDatabasePath = false;
            if (!String.IsNullOrEmpty(DatabasePath) && File.Exists(DatabasePath))
            {
                validDatabasePath = true;
            }

            // Logs the full settings on every check, whether or not they turn out valid.
            Logger.InfoFormat("Settings {0}", this.ToString());

            return validCompactPath && validDatabasePath;
        }

        /// <summary>
        /// Never throws: a failure partway through is logged and the settings read so far are
        /// returned, with the remaining fields left at their constructor defaults.
        /// </summary>
        public static ImportMgrMaintenanceSettings LoadSettings()
        {
            Logger.Debug("Begining ImportManagerMaintenance LoadSettings");
            ImportMgrMaintenanceSettings newSettings = new ImportMgrMaintenanceSettings();
            try
            {
                newSettings.ServiceName =
                    ConfigManager.Instance.GetValue(
                        "VBMONITOR_COMPONENT",
                        RegName_ServiceName, DefaultServiceName);
                newSettings.MaintenancePeriod =
                    ConfigManager.Instance.GetValue(
                        "VBMONITOR_COMPONENT",
                        RegName_MaintenancePeriod, DefaultMaintenancePeriod);
                newSettings.MaximumMaintainTime =
                    ConfigManager.Instance.GetValue(
                        "VBMONITOR_COMPONENT",
                        RegName_MaximumMaintainTime, DefaultMaximumMaintainTime);
                newSettings.KillMaintenanceNotFinished =
                    Convert.ToBoolean(ConfigManager.Instance.GetValue(
                        "VBMONITOR_COMPONENT",
                        RegName_KillMaintenanceNotFinished, DefaultKillMaintenanceNotFinished));
                newSettings.DiskSpaceNecessary =
                    Convert.ToBoolean(ConfigManager.Instance.GetValue(
                        "VBMONITOR_COMPONENT",
                        RegName_DiskSpaceNecessary, DefaultDiskSpaceNecessary));
                newSettings.FreeDiskSpaceRequiredPercent =
                    Convert.ToDouble(ConfigManager.Instance.GetValue(
                        "VBMONITOR_COMPONENT",
                        RegName_FreeDiskSpaceRequiredPercent, Convert.ToString(DefaultFreeDiskSpaceRequiredPercent)));

                // Look up install location.
                newSettings.InstallDirectory = ConfigManager.Instance.GetValue<string>("VB_COMPONENT",
                                                                                       VBRegistryInstallRegistryValue,
                                                                                       null);

                // Get the percentage where the ImportManager service shutsdown accepting new requests
                // Get the percentage where the ImportManager service initiates a process to shutdown.
                newSettings.StopAccepting = GetStopAcceptingAtPercentage();
                // Both percentages come from the import service's own registry key, not from
                // ConfigManager.
                newSettings.ShutdownService = GetShutdownServicePercentage();

                newSettings.DatabasePath =
                    ConfigManager.Instance.GetValue(
                        "VBMONITOR_COMPONENT",
                        RegName_ImportServiceDatabasePath, (string)null);
                // If a registry key is not found, then attempt to use the install directory.
                if (String.IsNullOrEmpty(newSettings.DatabasePath))
                {
                    // If unable to locate the database by registry key, then lets attempt to
                    // find the database based on the installation directory path
                    newSettings.DatabasePath = GetDatabaseFullPath(newSettings.InstallDirectory);
                }

                // Read even when the database path came from the install directory; the two paths
                // are resolved independently.
                newSettings.CompactToolPath =
                    ConfigManager.Instance.GetValue(
                        "VBMONITOR_COMPONENT",
                        RegName_ImportServiceCompactPath, (string)null);
                // If a registry key is not found, then attempt to use the install directory.
                if (String.IsNullOrEmpty(newSettings.CompactToolPath))
                {
                    // If unable to locate the compact tool by registry key, then lets attempt to
                    // find it based on the installation directory path
                    newSettings.CompactToolPath = GetCompactToolFullPath(newSettings.InstallDirectory);
                }
            }
            catch (Exception e)
            {
                Logger.Error("LoadSettings", e);
            }
            Logger.Debug("Ending ImportManagerMaintenance LoadSettings");
            return newSettings;
        }

        /// <summary>
        /// Based on the process (x64 or x86), return the registry path.
        /// </summary>
        public static string AutoPickImportServiceRegistryKey
        {
            get
            {
                // IntPtr.Size reflects the bitness of this process, not of the OS; a 64-bit
                // process reads the Wow6432Node view where the 32-bit import service keeps its
                // settings.
                if (IntPtr.Size == 8)
                {
                    // Registry has a different path for x64/amd64 environments. Pick the right one.
                    return ImportServiceRegistryKeyX64;
                }
                else
                {
                    return ImportServiceRegistryKeyX86;
                }
            }
        }

        /// <summary>
        /// Returns the percentage at which the import manager service has been configured to
        /// stop accepting new messages (Ex: set to 80%, meaning it will not accept new
        /// messages once the database has reached 80% of it's maximum size).
        /// </summary>
        /// <returns>Maximum database size percentage where the service will not accept new messages</returns>
        public static Double GetStopAcceptingAtPercentage()
        {
            return GetServiceMaintenancePercentage(RegName_ImportServiceDBStopAccepting, DefaultStopAccepting);
        }

        /// <summary>
        /// Returns the percentage at which the import manager service has been configured to
        /// shutdown and initiate an internal clean up and compacting process.
        /// </summary>
        /// <returns>Maximum database size percentage where the import manager service will 
        /// initiate shutdown and compact</returns>
        public static Double GetShutdownServicePercentage()
        {
            return GetServiceMaintenancePercentage(RegName_ImportServiceDBShutDownAt, DefaultShutdownService);
        }

        /// <summary>
        /// Returns the percentage value as provided in the import manager service registry key.
        /// </summary>
        /// <param name="valueKeyNameKey">The Name of the value in the registry key to look up.</param>
        /// <param name="DefaultValue">A default to set as the percentage, if registry value is not found.</param>
        /// <returns>percentage value.</returns>
        public static Double GetServiceMaintenancePercentage(String valueKeyNameKey, Double DefaultValue)
        {
            // Returned when the key is missing, when the value is empty, or when reading or
            // parsing throws; DefaultValue also applies when the key exists but the value name
            // does not.
            Double percentage = DefaultValue;
            try
            {
                // Opens HKLM read-only; null is returned rather than an exception when the key
                // does not exist.
                using (RegistryKey sRegistrtyKey =
                    Registry.LocalMachine.OpenSubKey(
                    AutoPickImportServiceRegistryKey,
                    RegistryKeyPermissionCheck.ReadSubTree,
                    RegistryRights.ExecuteKey))
                {
                    if (sRegistrtyKey == null)
                    {
                        Logger.Warn("Unable to find registry: " + valueKeyNameKey + " because ImportManagerService registry key is null. This could be because ImportManager is not installed.");
                    }
                    else
                    {
                        // The cast throws if the value is stored as a DWORD; the catch then logs
                        // it and returns DefaultValue.
                        string valueString = (string)sRegistrtyKey.GetValue(valueKeyNameKey, DefaultValue.ToString());

                        if (!String.IsNullOrEmpty(valueString))
                        {
                            // Parsed with the current culture, so "80.5" may not parse as expected
                            // under a comma-decimal culture.
                            percentage = Convert.ToDouble(valueString);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("GetServiceMaintenancePercentage", e);
            }
            return percentage;
        }

        /// <summary>
        /// Based on the install directory, returns the full path to the database file.
        /// Returns null if unable to locate database path.
        /// </summary>
        /// <param name="installDir">Harvester configuration install path</param>
        /// <returns>DatabasePath</returns>
        public static string GetDatabaseFullPath(string installDir)
        {
            // The only expected exception is from a null or invalid installDir; the file is not
            // checked for existence here.
            try
            {
                return Path.Combine(installDir, DefaultDatabaseSubPath);
            }
            catch (Exception e)
            {
                Logger.Error("GetDatabaseFullPath", e);
            }
            return null;
        }

        /// <summary>
        /// Based on the install directory, returns the full path to the compact tool.
        /// Returns null if unable to locate compact tool path.
        /// </summary>
        /// <param name="installDir">Harvester configuration install path</param>
        /// <returns>CompactToolPath</returns>
        public static string GetCompactToolFullPath(string installDir)
        {
            try
            {
                // Same as GetDatabaseFullPath: the path is built but not checked for existence.
                return Path.Combine(installDir, DefaultCompactToolSubPath);
            }
            catch (Exception e)
            {
                Logger.Error("GetCompactToolFullPath", e);
            }
            return null;
        }

        public override string ToString()
        {
            return string.Format(@"
				ServiceName {0}
				MaintenancePeriod {1}
				MaximumMaintainTime {2}
				KillMaintenanceNotFinished {3}
				FreeDiskSpaceRequiredPercent {4}
				DiskSpaceNecessary {5}
				ShutdownService {6}
				StopAccepting {7}
				DatabasePath {8}
				CompactToolPath {9}",
                    ServiceName,
                    MaintenancePeriod,
                    MaximumMaintainTime,
                    KillMaintenanceNotFinished,
                    FreeDiskSpaceRequiredPercent,
                    DiskSpaceNecessary,
                    ShutdownService,
                    StopAccepting,
                    DatabasePath,
                    CompactToolPath);
        }
    }
}

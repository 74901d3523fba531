using System;
using System.IO;
using Microsoft.Win32;
using TELLERA.Components.Config;
using TELLERA.Components.Logging;
using TELLERA.Components.Replication;
using TELLERA.VaultBoxMonitor.Core;
using Xunit;

namespace Backend.Tests.VaultBoxMonitor
{
    /// <summary>The rules the Vault Box monitor's samples and the Import Manager maintenance rest on.</summary>
    public class MonitorRuleTests
    {
        [Fact]
        public void DiskSpacePassesOnlyAboveTheTransferServiceMargin()
        {
            string folder = ProgramRunner.NewFolder();
            ConfigManager.Instance.SaveObject(ConfigManager.STORE_DRIVER_COMPONENT,
                new StoreDriverParameters { CompressionDirectory = folder }, typeof(StoreDriverParameters));
            int margin = ConfigManager.Instance.GetValue(ConfigManager.TRANSFER_SERVICE_COMPONENT, "DiskMarginMB", 0);
            try
            {
                ConfigManager.Instance.SetValue(ConfigManager.TRANSFER_SERVICE_COMPONENT, "DiskMarginMB", 1);
                Assert.True(Sample("DiskSpaceMonitor"));

                long freeMB = new DriveInfo("/").AvailableFreeSpace / 1048576;
                ConfigManager.Instance.SetValue(ConfigManager.TRANSFER_SERVICE_COMPONENT, "DiskMarginMB", (int) freeMB + 100);
                Assert.False(Sample("DiskSpaceMonitor"));
            }
            finally
            {
                // The Harvester's mail scans check the same margin.
                ConfigManager.Instance.SetValue(ConfigManager.TRANSFER_SERVICE_COMPONENT, "DiskMarginMB", margin);
            }
        }

        [Fact]
        public void StoreDriverFailsOnAStaleOrForeignHeartBeat()
        {
            using (MeasurementTimer heartBeat = new MeasurementTimer("StoreDriverHeartBeat", LoggingComponent.TYPE_HEART_BEAT_STORE_DRIVER, () => null))
            {
                heartBeat.ForceTimerTick("up");
            }
            Assert.True(Sample("StoreDriverMonitor"));

            HeartBeat(LoggingComponent.TYPE_HEART_BEAT_STORE_DRIVER, DateTime.Now.AddMinutes(-6));
            Assert.False(Sample("StoreDriverMonitor"));
            HeartBeat(LoggingComponent.TYPE_HEART_BEAT_STORE_DRIVER + 1, DateTime.Now);
            Assert.False(Sample("StoreDriverMonitor"));
        }

        [Fact]
        public void MaintenanceRunsTheCompactToolOnTheImportDatabase()
        {
            string folder = ProgramRunner.NewFolder();
            string database = Path.Combine(folder, "mo.mdb");
            File.WriteAllText(database, new string('x', 4096));
            string tool = Path.Combine(folder, "CompactMDB.sh");
            File.WriteAllText(tool, "#!/bin/sh\nprintf compacted > \"$1\"\n");
            Syscall("chmod", "+x \"" + tool + "\"");
            ConfigManager.Instance.SetValue(ConfigManager.VBMONITOR_COMPONENT, "ImportServiceDatabasePath", database);
            ConfigManager.Instance.SetValue(ConfigManager.VBMONITOR_COMPONENT, "CompactToolPath", tool);

            ImportMgrMaintenanceSettings settings = ImportMgrMaintenanceSettings.LoadSettings();
            Assert.True(settings.IsSettingValid());
            using (PerformMaintenance maintenance = new PerformMaintenance())
            {
                Assert.True(maintenance.DoMaintenance(settings));
            }
            Assert.Equal("compacted", File.ReadAllText(database));
        }

        [Fact]
        public void DatabaseNeedsMaintenanceFromTheLowerOfTheImportServiceLimits()
        {
            // Without the import service's key its defaults stand: stop accepting at 80%, shut down at 90%.
            Registry.LocalMachine.DeleteSubKeyTree(ImportMgrMaintenanceSettings.AutoPickImportServiceRegistryKey, false);
            Assert.Equal(new[] { 80d, 90d }, new[] { ImportMgrMaintenanceSettings.GetStopAcceptingAtPercentage(), ImportMgrMaintenanceSettings.GetShutdownServicePercentage() });
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ImportMgrMaintenanceSettings.AutoPickImportServiceRegistryKey))
            {
                key.SetValue("db-stop-accepting-at", "90");
                key.SetValue("db-shutdown-at", "80");
            }
            string database = Path.Combine(ProgramRunner.NewFolder(), "mo.mdb");
            ImportMgrMaintenanceSettings settings = new ImportMgrMaintenanceSettings
            {
                DatabasePath = database,
                StopAccepting = ImportMgrMaintenanceSettings.GetStopAcceptingAtPercentage(),
                ShutdownService = ImportMgrMaintenanceSettings.GetShutdownServicePercentage(),
            };
            try
            {
                using (FileStream file = File.Create(database))
                {
                    file.SetLength(PerformMaintenance.ConvertSizeBasedOnPercentage(80) - 1);
                }
                Assert.False(new PerformMaintenance().DoesDBNeedsMaintenance(settings));
                using (FileStream file = File.OpenWrite(database))
                {
                    file.SetLength(PerformMaintenance.ConvertSizeBasedOnPercentage(80));
                }
                Assert.True(new PerformMaintenance().DoesDBNeedsMaintenance(settings));
            }
            finally
            {
                File.Delete(database);
            }
        }

        /// <summary>One sample of a monitor the service runs, as its timer task reads it.</summary>
        private static bool Sample(string monitor)
        {
            Type type = typeof(VaultBoxMonitorServer).Assembly.GetType("TELLERA.VaultBoxMonitor.Core." + monitor);
            object instance = Activator.CreateInstance(type, true);
            return (bool) type.GetProperty("CurrentValue").GetValue(instance);
        }

        private static void HeartBeat(int type, DateTime entered)
        {
            ConfigManager.Instance.SetValue(ConfigManager.MEASUREMENT_COMPONENT, "StoreDriverHeartBeat",
                new NameValue("StoreDriverHeartBeat", "up", type, entered).ToString());
        }

        private static void Syscall(string program, string arguments)
        {
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(program, arguments))
            {
                process.WaitForExit();
            }
        }
    }
}

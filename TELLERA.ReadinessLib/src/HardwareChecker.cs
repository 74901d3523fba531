/*
 * Reads machine capacity through WMI: the clock speed of CPU0, free space per disk and total
 * physical memory. Sizes are turned into megabytes by dividing by 1,048,576.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Management;

namespace TELLERA.ReadinessLib
{
    public static class HardwareChecker
    {
        private const int BYTES_IN_MB = 1048576;

        public static uint GetCurrentCPUClockSpeed()
        {
            // Only the processor with DeviceID CPU0 is queried; the unboxing cast throws if the
            // property is missing or is not a uint.
            using (var moreInfo = new ManagementObject("Win32_Processor.DeviceID='CPU0'"))
            {
                return (uint)moreInfo["CurrentClockSpeed"];
            }
        }

        public static Dictionary<string, float> GetHarddriveFreespaces()
        {
            var result = new Dictionary<string, float>();

            try
            {
                var conOpts = new ConnectionOptions();
                conOpts.Impersonation = ImpersonationLevel.Impersonate;
                conOpts.Authentication = AuthenticationLevel.PacketPrivacy; // wmi security is set to PacketPrivacy (= level 6) for CIMV2 namespace" 
                var scope = new ManagementScope(@"\\127.0.0.1\root\CIMV2", conOpts);
                // A null return means the query failed; an empty dictionary means no disk with
                // DriveType 3 came back.
                var objectQuery = new ObjectQuery("SELECT * FROM Win32_LogicalDisk where DriveType=3");
                var searcher = new ManagementObjectSearcher(scope, objectQuery);
                using (ManagementObjectCollection moc = searcher.Get())
                {
                    foreach (ManagementObject drive in moc)
                    {
                        // Integer division happens before the float cast, so the result is whole
                        // megabytes: 1,572,864 free bytes gives 1, not 1.5.
                        var freeSpaceMb = (float)((ulong)drive["FreeSpace"] / BYTES_IN_MB);
                        result.Add(drive["Name"].ToString(), freeSpaceMb);
                    }
                }
                return result;
            }
            catch
            {
                return null;
            }
        }

        public static int GetMemorySize()
        {
            double memorySize = 0;
            using (
                var searcher = new ManagementObjectSearcher
                    ("Select * From Win32_ComputerSystem"))
            {
                // If several objects come back, the last one wins, and a failed parse leaves 0
                // because TryParse writes 0 on failure. For example, 8,589,934,592 bytes becomes
                // 8192.
                foreach (ManagementObject obj in searcher.Get())
                {
                    if (double.TryParse(obj["TotalPhysicalMemory"].ToString(), out memorySize))
                        memorySize /= BYTES_IN_MB;
                }
            }
            return (int) Math.Round(memorySize);
        }
    }
}

/*
 * Reports whether the drive holding the store driver's compression directory has more free space
 * than the transfer configuration's disk margin. Each sample reloads both configurations, maps the
 * directory to a drive, and compares the sizes. A missing configuration, an unmapped drive or any
 * exception yields false. Sampling happens on demand through the base class's CurrentValue, with
 * no timer.
 */
using TELLERA.Components.Replication;
using log4net;
using System;
using System.IO;

namespace TELLERA.VaultBoxMonitor.Core
{
    internal class DiskSpaceMonitor : SampledMonitor
    {
        /// <summary>
        /// Bytes per MB (1024 × 1024), used to convert the configured margin to bytes.
        /// </summary>
        const long BYTES_IN_MB = 1048576;
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(DiskSpaceMonitor));

        public DiskSpaceMonitor()
            : base("Disk Space")
        {
        }

        protected override bool ReadCurrentValue()
        {
            try
            {
                // Both configurations are reloaded on every sample, so edits take effect at the
                // next read.
                StoreDriverParameters sdc = StoreDriverParameters.LoadStoreDriverConfigurationData();
                if (sdc == null)
                {
                    s_logger.Debug("Can't read store driver configuration");
                    return false;
                }

                TransferParameters tc = TransferParameters.LoadTransferConfigurationData();
                if (tc == null)
                {
                    s_logger.Debug("Can't read transfer service configuration");
                    return false;
                }

                DriveInfo driveInfo = InitializeDiskInfo(sdc.CompressionDirectory);
                if (driveInfo == null)
                {
                    s_logger.Debug("Can't access drive for " + sdc.CompressionDirectory);
                    return false;
                    
                }
                
                // The comparison is strict. For example, a 500 MB margin becomes 524,288,000
                // bytes, and exactly that much free space still gives false. AvailableFreeSpace
                // counts what the current user may use, so it can be less than the drive's total
                // free space.
                return driveInfo.AvailableFreeSpace > (tc.DiskMarginMB * BYTES_IN_MB);
            }
            catch (Exception ex)
            {
                s_logger.Error("Unable to monitor free space", ex);
                return false;
            }
        }

        /// <summary>
        /// Gets a drive info object for the compression directory
        /// </summary>
        /// <param name="compressionDirectory"></param>
        /// <returns></returns>
        private DriveInfo InitializeDiskInfo(string compressionDirectory)
        {
            // A relative path is resolved against the process's current directory.
            if (!Path.IsPathRooted(compressionDirectory))
            {
                // Get full path of compression directory
                compressionDirectory = Path.GetFullPath(compressionDirectory);
            }

            // Initialize drive info object
            string driveRoot = Path.GetPathRoot(compressionDirectory);
            // Under Mono on Unix the root is "/", which DriveInfo takes as the root file system.
            if (driveRoot == "/")
            {
                return new DriveInfo(driveRoot);
            }
            // A Windows drive root such as "C:\" has length 3, and "C:" is passed to DriveInfo.
            // Other roots, such as a UNC share root, fall through to null, which the caller logs
            // and reports as false.
            if ((driveRoot != null) && (driveRoot.Length == 3))
            {
                string diskName = driveRoot.Substring(0, 2);
                return new DriveInfo(diskName);
            }
            return null;
        }
    }
}

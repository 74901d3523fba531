/*
 * Finds the drive that holds a path once. On each check it compares that drive's free space with a
 * margin and fills in status text when space falls below it.
 */
using System.IO;

namespace TELLERA.Components.Utils
{
    public class DiskFreeSpaceChecker
    {
        const string _driveSpaceLongStatus = "The available free disk space is less than the specified free disk space margin. {0} bytes free, {1} bytes free space margin.";
        const string _driveSpaceShortStatus = "{0} bytes free, {1} bytes free space margin";
        const long _oneMB = 1048576;

        readonly string _deviceID;
        readonly long _freeSpaceMargin;

        public DiskFreeSpaceChecker(string filePath, int freeSpaceMarginInMB)
        {
            // Multiplying by a long constant keeps the product in long range: 500 MB gives
            // 524,288,000 bytes.
            _freeSpaceMargin = freeSpaceMarginInMB * _oneMB;
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                // This is a prefix match that ignores case. If several drive names match, the last
                // one enumerated wins; if none match, the checker always reports space available.
                if (filePath.StartsWith(drive.Name, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    _deviceID = drive.Name;
                }
            }
        }

        public bool IsFreeDiskSpaceAvailable(out string shortStatus, out string longStatus)
        {
            shortStatus = string.Empty;
            longStatus = string.Empty;

            if (string.IsNullOrEmpty(_deviceID)) //no path specified (i.e. checker is disabled)
            {
                return true;
            }

            DriveInfo disk = new DriveInfo(_deviceID); //throws exception in mono
            // Both status strings stay empty when enough space is free.
            if (disk.AvailableFreeSpace < _freeSpaceMargin)
            {
                shortStatus = string.Format(_driveSpaceShortStatus, disk.AvailableFreeSpace, _freeSpaceMargin);
                longStatus = string.Format(_driveSpaceLongStatus, disk.AvailableFreeSpace, _freeSpaceMargin);
                return false;
            }
            return true;
        }
    }
}

/*
 * Rewrites each *.log4net.config file in a folder, replacing the text "M1LOGGINGROOT_TOREPLACE"
 * with the logging output directory. It throws InvalidOperationException when the folder does not
 * exist.
 */
using System;

using System.IO;

using TELLERA.Components;

namespace TELLERA.Components.Logging
{
    public class Utility
    {
        public static void ReplaceLoggingVariables(string loggingOutputDir,string loggingConfigDir)
        {

            if (!Directory.Exists(loggingConfigDir))
            {
                throw new InvalidOperationException(String.Format("The logging configuration folder (LoggingConfigFolder) does not appear to exist at {0}", loggingConfigDir));
            }

            DirectoryInfo loggingConfigDirPath = new DirectoryInfo(loggingConfigDir);
            // Only the folder itself is searched; subfolders are not scanned.
            FileInfo[] fis = loggingConfigDirPath.GetFiles("*.log4net.config");

            foreach (FileInfo fi in fis)
            {

                Extensions.ReplaceTextInFile(fi, "M1LOGGINGROOT_TOREPLACE", loggingOutputDir);
               
            }
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;
using log4net;
    
namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Contains utility methods that deal with zipping and un-zipping operations
    /// </summary>
    public sealed class ZipUtils
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ZipUtils));

        private ZipUtils()
        {
        }

        /// <summary>
        /// Extracts the zip file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="destDir">The dest dir.</param>
        /// <returns>true is file was un-zipped successfully</returns>
        public static bool ExtractZipFile(string fileName, string destDir)
        {
            // The destination is created if it is missing. ExtractToDirectory still throws if a
            // file it would write already exists there.
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }
            // A missing or unreadable archive raises an exception from OpenRead rather than
            // producing a false result.
            using (var zipt = ZipFile.OpenRead(fileName))
            {
                if (zipt == null)
                {
                    return false;
                }
                
                zipt.ExtractToDirectory(destDir);
            }

            return true;
        }

        /// <summary>
        /// Generates the zip.
        /// </summary>
        /// <param name="sourceDir">The source dir.</param>
        /// <param name="zipFileFullName">Full name of the zip file.</param>
        /// <param name="logInfo">The log info.</param>
        /// <returns>true if successful, false otherwise</returns>
        public static bool GenerateZip(string sourceDir, string zipFileFullName, string logInfo)
        {
            // A missing source or destination directory is logged and returns false. Failures
            // after this point throw instead.
            if (!Directory.Exists(sourceDir))
            {
                _logger.Error(logInfo + "Unable to zip the files. Error: the source directory does not exist. Source dir: " + sourceDir);
                return false;
            }
            var destDir = Path.GetDirectoryName(zipFileFullName);
            if (!Directory.Exists(destDir))
            {
                _logger.Error(logInfo + "Unable to zip the files. Error: the destination directory does not exist. Destination dir: " + destDir);
                return false;
            }
            // The archive is built under a temporary name and moved into place only when complete,
            // so the final name never holds a partial zip. For example, "out.zip" is first written
            // as "out.zip.temp".
            var tempZipFileFullName = zipFileFullName + ".temp";
            _logger.Info(logInfo + "Going to zip files in source directory: " + sourceDir + " and create a zip file name: " + zipFileFullName);
            //  Create the zip archive from the source directory structure.
            ZipFile.CreateFromDirectory(sourceDir, tempZipFileFullName, CompressionLevel.Optimal, false);
            //	If a different extension for the zip file was desired,
            //	then that can be done simply by renaming the .zip file after compression.
            try
            {
                // File.Move throws if the final name already exists. The catch then removes the
                // temp file and rethrows.
                File.Move(tempZipFileFullName, zipFileFullName);
                _logger.Info(logInfo + "Completed zipping files in source directory: " + sourceDir + " and created a zip file name: " + zipFileFullName);
                return true;
            }
            catch (Exception)
            {
                //  If the zip set to the temp file name (*.zip.temp) still exists
                if (File.Exists(tempZipFileFullName))
                {
                    //  Attempt to delete the zip set to the temp file name (*.zip.temp)
                    try
                    {
                        // Delete failures are only logged, so the exception rethrown is the one
                        // from the move.
                        File.Delete(tempZipFileFullName);
                    }
                    catch (IOException exc)
                    {
                        _logger.Error(logInfo + "Unable to delete temp zip file for clean up. Temp zip file: " + tempZipFileFullName, exc);
                    }
                }
                // Callers get this exception, not a false return.
                throw;
            }
        }
    }
}

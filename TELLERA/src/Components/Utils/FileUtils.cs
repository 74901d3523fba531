/*
 * Static helpers for file names and common folders: a validator and two sanitizers for names, a
 * line-by-line copier from a reader to a file, and folder lookups that log errors and return an
 * empty string instead of throwing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

using log4net;

using TELLERA.Components.Replication;

namespace TELLERA.Components.Utils
{
    public class FileUtils
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(FileUtils));

        /// <summary>
        /// Accepts only letters, digits and the characters - _ @ $ . Letters include non-ASCII
        /// ones, and an empty name passes.
        /// </summary>
        public static bool IsValidFileName(string name)
        {
            foreach (char c in name)
            {
                if (!Char.IsLetterOrDigit(c) && !Char.IsNumber(c) && ("-_@$.".IndexOf(c) == -1))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same allowed set as IsValidFileName but replaces each rejected character with
        /// an underscore, keeping the length: "a b/c" becomes "a_b_c".
        /// </summary>
        public static string CreateVaildFileName(string uncheckedFileName)
        {
            StringBuilder outputFileName = new StringBuilder(uncheckedFileName);

            for (int i = 0, n = outputFileName.Length; i < n; i++)
            {
                if (!Char.IsLetterOrDigit(outputFileName[i]) && !Char.IsNumber(outputFileName[i]) && ("-_@$.".IndexOf(outputFileName[i]) == -1))
                {
                    outputFileName[i] = '_';
                }
            }
            return outputFileName.ToString();

        }

        // Returns a filename that doesn't contain invalid characters ("\\/:*?\"<>|") - used to sanitize hard-coded attachment file names
        public static string CreateValidFileName(string uncheckedFileName)
        {
            // Only the listed characters are replaced, so spaces and other punctuation stay: "Q1:
            // a/b" becomes "Q1_ a_b".
            StringBuilder outputFileName = new StringBuilder(uncheckedFileName);

            for (int i = 0, n = outputFileName.Length; i < n; i++)
            {
                if ("\\/:*?\"<>|".IndexOf(outputFileName[i]) != -1)
                {
                    outputFileName[i] = '_';
                }
            }
            return outputFileName.ToString();
        }

        /// <summary>
        /// Copies line by line, so each line ends with the writer's newline whatever the source
        /// used. File.Create overwrites an existing file, and this method does not dispose src.
        /// </summary>
        public static void WriteTextStreamToFile(TextReader src, String fileName)
        {
            using (TextWriter dest = new StreamWriter(File.Create(fileName)))
            {
                String line;
                while ((line = src.ReadLine()) != null)
                {
                    dest.WriteLine(line);
                }
            }
        }

        public static String GetFileFullPathInAppDirectory(String filename)
        {
            string fullfilePath = string.Empty;

            try
            {
                String path = GetAssemblyFolder();
                // GetAssemblyFolder returns an empty string after an error, and then the result is
                // just filename, relative to the current directory.
                fullfilePath = Path.Combine(path, filename);
                s_logger.Info("FileUtils.GetFileFullPathInAppDirectory returning:" + fullfilePath);
            }
            catch (Exception exception)
            {
                s_logger.Error("FileUtils.GetFileFullPathInAppDirectory encountered an exception:", exception);
            }

            return fullfilePath;
        }

        public static String GetAssemblyFolder()
        {
            string folderpath = string.Empty;

            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                if (asm != null)
                {
                    folderpath = Path.GetDirectoryName(asm.Location);
                    // Adds a trailing separator so callers can append names directly: C:\App
                    // becomes C:\App\. The check looks specifically for a backslash.
                    if (!string.IsNullOrEmpty(folderpath) && '\\' != folderpath[folderpath.Length - 1])
                    {
                        folderpath += Path.DirectorySeparatorChar; // only on minor chance we need this
                    }
                }
            }
            catch (Exception exception)
            {
                s_logger.Error("FileUtils.GetAssemblyFolder encountered an exception:", exception);
            }

            return folderpath;
        }

        public static String GetTransferDirectory()
        {
            string transferDirectory = string.Empty;

            try
            {
                StoreDriverParameters storeDriverParameters = StoreDriverParameters.LoadStoreDriverConfigurationData();
                if (storeDriverParameters != null)
                {
                    transferDirectory = storeDriverParameters.CompressionDirectory;
                }

                // Falls back to the default when the configuration is missing or its directory is
                // empty. An exception while loading leaves the empty string.
                if (string.IsNullOrEmpty(transferDirectory))
                {
                    transferDirectory = StoreDriverParameters.DefaultCompressionString;
                }
            }
            catch (Exception exception)
            {
                s_logger.Error("FileUtils.GetTransferDirectory encountered an exception:", exception);
            }

            return transferDirectory;
        }

        public static String GetCommonApplicationData()
        {
            string commonApplicationData = string.Empty;

            try
            {
                // Returns the empty string if the folder lookup throws.
                commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            catch (Exception exception)
            {
                s_logger.Error("FileUtils.GetTransferDirectory encountered an exception:", exception);
            }

            return commonApplicationData;
        }

        public static string GetBrandNameFolder()
        {
            string brandFolder = string.Empty;
            try
            {
                // Joins the company and product names with a single space, and returns the empty
                // string if either lookup throws.
                brandFolder = string.Format("{0} {1}", Brander.GetBrandCompanyName(), Brander.GetBrandProductName());
            }
            catch(Exception expception)
            {
                s_logger.Error("FileUtils.GetTransferDirectory encountered an exception:", expception);
            }

            return brandFolder;
        }
    }
}

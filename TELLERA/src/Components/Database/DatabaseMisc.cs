/*
 * Rebuilds the two PDL database folders as copies of the directory and expanded distribution list
 * database folders. CopyDirectoryFiles first asks all four database singletons to close their
 * pools. It then checks the two PDL target paths, empties or creates each target folder, and calls
 * CopyFiles once per folder pair. Last, it checks that both source settings are enabled. Every
 * failure is logged through the shared static logger and reported as false or a zero count rather
 * than thrown.
 */
using System;
using System.Linq;
using System.IO;
using System.Data.SqlServerCe;
using System.Diagnostics;
using log4net;
using TELLERA.Components.Synchronization.Utils;

namespace TELLERA.Components.Database
{
    public class DatabaseMisc
    {
        public static ILog s_logger = LogManager.GetLogger(typeof(DatabaseMisc));
        /// <summary>
        /// Returns true only when both folder copies produced at least one file and both source
        /// settings are enabled. Any exception, including one from the file deletes, is caught and
        /// yields false, so the PDL folders may already be emptied when it returns false.
        /// </summary>
        public static bool CopyDirectoryFiles()
        {
            bool result = false;
            try
            {
                //close all existing connections to ensure data base access for file copy. 
                DirectoryDB.Instance.CloseAllPools();
                FullyExpandedDListDB.Instance.CloseAllPools();
                PDLDirectoryDB.Instance.CloseAllPools();
                PDLFullyExpandedDListDB.Instance.CloseAllPools();



                // These two paths are the copy destinations; the non-PDL DirectoryDBSetting and
                // ExpDListDBSetting folders logged below are the sources.
                string pdlDirectoryDir = SyncDatabaseSettings.Instance.PDLDirectoryDBSetting.DatabaseDirectory;
                string pdlDListDir = SyncDatabaseSettings.Instance.PDLFullyExpDListDBSetting.DatabaseDirectory;

                s_logger.Debug("DatabaseMisc.CopyDirectoryFiles PDLDirectoryDBSetting is " + pdlDirectoryDir);
                s_logger.Debug("DatabaseMisc.CopyDirectoryFiles PDLFullyExpDListDBSetting is " + pdlDListDir);

                s_logger.Debug("DatabaseMisc.CopyDirectoryFiles DirectoryDBSetting is" + SyncDatabaseSettings.Instance.DirectoryDBSetting.DatabaseDirectory);
                s_logger.Debug("DatabaseMisc.CopyDirectoryFiles ExpDListDBSetting is" + SyncDatabaseSettings.Instance.ExpDListDBSetting.DatabaseDirectory);
                // ensuring that we do not copy root files
                if (pdlDirectoryDir.Length <= 3)
                {
                    // Reached when the path has 3 characters or fewer: C:\ has length 3 and is
                    // refused, while C:\d has length 4 and passes, so the deletes below never
                    // target a bare drive root.
                    s_logger.Error(string.Format("PDL Directory database location too short {0}", pdlDirectoryDir));
                    return false;
                }

                if (pdlDListDir.Length <= 3)
                {
                    s_logger.Error(string.Format("PDL DistributionList database location too short {0}", pdlDListDir));
                    return false;
                }

                #region Clear Files in PDL Database locations

                // Only top-level files are deleted and subfolders are left in place; a missing
                // folder is created so the copies below have a target.
                if ( Directory.Exists(pdlDirectoryDir))
                {
                   var files =  Directory.GetFiles(pdlDirectoryDir);
                   foreach (string file in files)
                   {
                       File.Delete(file);
                   }
                    
                }
                else
                {
                    Directory.CreateDirectory(pdlDirectoryDir);
                }

                 if ( Directory.Exists(pdlDListDir))
                {
                   var files =  Directory.GetFiles(pdlDListDir);
                   foreach (string file in files)
                   {
                       File.Delete(file);
                   }
                    
                }
                else
                {
                    Directory.CreateDirectory(pdlDListDir);
                }
                    

                #endregion          

                // directory sync section
                if (CopyFiles( pdlDirectoryDir , SyncDatabaseSettings.Instance.DirectoryDBSetting.DatabaseDirectory) == 0)
                {
                    // CopyFiles takes the destination first. A zero count means the source folder
                    // was missing or empty, or a copy failed part way, and each of these is
                    // treated as failure.
                    s_logger.Error("Cannot copy the Directory databases.");
                    return false;
                }

                // distribution list sync section
                if (CopyFiles(pdlDListDir, SyncDatabaseSettings.Instance.ExpDListDBSetting.DatabaseDirectory ) == 0)
                {
                    s_logger.Error("No files were copied from the expanded distribution list database.");
                    return false;
                }

                // The enabled flags are checked only after both copies, so a disabled setting
                // returns false with the PDL folders already refilled.
                if (!SyncDatabaseSettings.Instance.DirectoryDBSetting.IsEnabled)
                {
                    s_logger.Error("Cannot copy the Directory database, it is not enabled.");
                    return false;
                }
                if (!SyncDatabaseSettings.Instance.ExpDListDBSetting.IsEnabled)
                {
                    s_logger.Error("Cannot copy the expanded Distribution list database, it is not enabled.");
                    return false;
                }


                result = true;
            }
            catch (Exception ex)
            {
                s_logger.Error("DatabaseMisc.CopyDirectoryFiles encountered an exception.", ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns how many files were copied, or zero on any failure; errors are logged, not thrown, so
        /// a partial copy gives a zero count.
        /// </summary>
        private static int CopyFiles(String DstDirectory, String SrcDirectory)
        {
            int filesCopied = 0;
            try
            {
                // A missing source returns 0, which CopyDirectoryFiles treats as a failed copy.
                if (!Directory.Exists(SrcDirectory))
                {
                    s_logger.Warn("DatabaseMisc.CopyFiles skiping CopyFiles because this source directory does not exist." + SrcDirectory );
                    return filesCopied;
                }
                if (!Directory.Exists(DstDirectory))
                {
                    s_logger.Info("DatabaseMisc.CopyFiles destination directory does not exist creating it." + DstDirectory);
                    try
                    {
                        Directory.CreateDirectory(DstDirectory);
                    }
                    catch (Exception ex)
                    {
                        // A failure to create the destination is only logged; the first File.Copy
                        // below then throws, and the outer catch resets the count to 0.
                        s_logger.Info("DatabaseMisc.CopyFiles Error creating destination directory.", ex);
                    }
                }

                // GetFiles lists top-level files only, so nested folders are not copied, and an
                // empty source folder leaves the count at 0. Destination files with the same name
                // are overwritten.
                foreach (string directoryFilePath in Directory.GetFiles(SrcDirectory))
                {
                    // Takes the file name, e.g. C:\db\dir.sdf gives dir.sdf, which is rejoined to
                    // the source and destination folders.
                    string fileName = Path.GetFileName(directoryFilePath);
                    File.Copy(SrcDirectory + "\\" + fileName, DstDirectory + "\\" + fileName, true);
                    filesCopied++;
                }
            }
            catch (Exception ex)
            {
                s_logger.Error("DatabaseMisc.CopyFiles encoutered an exception.", ex);
                filesCopied = 0;
            }
            return filesCopied;
        }
    }
}

/*
 * Replaces placeholder tokens in configured paths with real folders. AdjustPath walks a fixed
 * static table of ParsedString entries in order. For each token found in the path, it calls that
 * entry's delegate to get the folder, replaces every occurrence and collapses doubled separators
 * with NormalizePath. Any exception during expansion makes AdjustPath return the input unchanged.
 */
namespace TELLERA.Components.Database
{
    using log4net;

    using TELLERA.Components.Utils;
    
    using System;

    public class DBSettingFileOperation
    {
        #region Methods
        private static readonly ILog logger = LogManager.GetLogger(typeof(DBSettingFileOperation));

        private static ParsedString[] ParsedStringWithinXml
        {
            get { return DBSettingFileOperation.parsedStrings; }
        }

        /// <summary>
        /// <para>
        /// the method parses this string ".\general.sdf" into this string "/path/general.sdf"
        /// and replaces "{BrandName}" with the tag of the desktop and mobile applications
        /// </para>
        /// <para>
        /// the string will be adjusted to account for the parameter transfer directory that is read from the config file
        /// </para>
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string AdjustPath(string path)
        {
            // Expansion builds on normalizedPath while path keeps the input for the fallback in
            // the catch block.
            var normalizedPath = string.Copy(path);
            
            try
            {
                // Entries are applied in table order, so a folder inserted by an earlier token is
                // itself searched for later tokens.
                foreach (var obj in DBSettingFileOperation.ParsedStringWithinXml)
                {
                    int i = normalizedPath.IndexOf(obj.ParsedValue, StringComparison.Ordinal);
                    if ( -1 != i )
                    {
                        // The provider runs only when its token is present, so folders are
                        // resolved on each call rather than cached.
                        string folder = obj.ParseValueProvider();
                        normalizedPath = normalizedPath.Replace(obj.ParsedValue, folder);
                        // For example, "{M1.TransferDirectory}\general.sdf" with a provider folder
                        // that ends in a backslash yields two backslashes before "general.sdf",
                        // which NormalizePath reduces to one.
                        normalizedPath = DBSettingFileOperation.NormalizePath(normalizedPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, in a provider or in normalization, discards the partial
                // replacements and returns the input as given.
                normalizedPath = string.Copy(path);
                DBSettingFileOperation.logger.Error("Exception occurred in AdjustPath. Here are the details:", ex);
            }

            return normalizedPath;
        }

        /// <summary>
        /// Each test looks at the original path while each replacement works on the running result
        /// s, so a replacement happens only when the original contained the pattern.
        /// </summary>
        private static string NormalizePath(string path)
        {
            string s = path;
            try
            {
                if ( -1 != path.IndexOf("\\\\", StringComparison.Ordinal) )
                {
                    // The literal here is two backslash characters; every pair is replaced left to
                    // right with one, so a\\b becomes a\b.
                    s = s.Replace("\\\\", "\\");
                }

                if ( -1 != path.IndexOf("\\\\\\", StringComparison.Ordinal) )
                {
                    s = s.Replace("\\\\\\", "\\");
                }

                if ( -1 != path.IndexOf("//", StringComparison.Ordinal) )
                {
                    // Forward slashes get the same pairwise collapse, so a//b becomes a/b.
                    s = s.Replace("//", "/");
                }

                if ( -1 != path.IndexOf("///", StringComparison.Ordinal) )
                {
                    s = s.Replace("///", "/");
                }
            }
            catch(Exception ex )
            {
                DBSettingFileOperation.logger.Error("Exception occurred in NormalizePath. Here are the details:", ex);
            }

            return s;
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// Pairs a literal token with the delegate that supplies its replacement folder at
        /// expansion time.
        /// </summary>
        public class ParsedString
        { 
            public string ParsedValue { get; set; }
        
            public DBSettingFileOperation.GetFolderMethodType ParseValueProvider { get; set; }

            public ParsedString(string parsedstring, DBSettingFileOperation.GetFolderMethodType param) 
                    { 
                        this.ParsedValue = parsedstring; 
                        this.ParseValueProvider = param; 
                    }
	    }

        /// <summary>
        /// A parameterless provider that returns the folder text to substitute for a token.
        /// </summary>
        public delegate string GetFolderMethodType();
        #endregion

        #region Fields

        /// <summary>
        /// This is the expansion table. Order matters because AdjustPath applies entries from first
        /// to last, and the ".\" entry is tested before the braced tokens.
        /// </summary>
        private static readonly ParsedString[] parsedStrings = new ParsedString[] 
                                                                        { new ParsedString(".\\", new GetFolderMethodType(FileUtils.GetAssemblyFolder)), 
                                                                            new ParsedString("{BrandName}", new GetFolderMethodType(FileUtils.GetBrandNameFolder)), 
                                                                            new ParsedString("{TELLERASyncServiceBinFolder}", new GetFolderMethodType(FileUtils.GetAssemblyFolder)), 
                                                                            new ParsedString("{OutlookAuthSettingsBinFolder}", new GetFolderMethodType(FileUtils.GetAssemblyFolder)), 
                                                                            new ParsedString("{M1.TransferDirectory}", new GetFolderMethodType(FileUtils.GetTransferDirectory)), 
                                                                            new ParsedString("{SpecialFolder.CommonApplicationData}", new GetFolderMethodType(FileUtils.GetCommonApplicationData))
                                                                        };
        #endregion
    }
}

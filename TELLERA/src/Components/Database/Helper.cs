/*
 * Converts configuration text into flags, booleans and integers, falling back to a default and
 * logging when the text cannot be parsed. It also builds token-expanded database file paths.
 */
namespace TELLERA.Components.Database
{
    using System;

    using log4net; 
    using System.IO;

    public static class Helper
    {
        /// <summary>
        /// The logger is created for DatabaseSettingLoader, so messages from here are logged under
        /// that name.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(DatabaseSettingLoader));
        
        public static ExecuteCondition ExtractFlagFromString(string extract, ExecuteCondition defaultflag)
        {
            ExecuteCondition xmap = defaultflag;
            try
            {
                if (!string.IsNullOrEmpty(extract))
                {
                    var target = extract.Trim();
                    // The trimmed text must be a decimal integer. It is cast to ExecuteCondition
                    // without checking that it names a defined member, so " 3 " yields
                    // (ExecuteCondition)3.
                    int uival = Convert.ToInt32(target);
                    xmap = (ExecuteCondition)uival;
                }
            }
            catch (Exception exception)
            {
                Helper.logger.Error("Exception occurred in TableScript.ExtractFlagFromString:", exception);
            }
            return xmap;
        }

        public static bool ExtractBooleanFromString(string val)
        {
            bool result = false;

            if (!String.IsNullOrEmpty(val))
            {
                try
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case; other text such as
                    // "1" is logged and yields false.
                    result = Convert.ToBoolean(val);
                }
                catch (Exception ex)
                {
                    Helper.logger.Error("Helper.ExtractBooleanFromString has failed", ex);
                }
            }

            return result;
        }

        public static int ExtractIntFromString(string val)
        {
            int result = 0;

            if (!String.IsNullOrEmpty(val))
            {
                try
                {
                    // Text that is not an integer, or that exceeds the int range, is logged and
                    // yields 0.
                    result = Convert.ToInt32(val);
                }
                catch (Exception ex)
                {
                    Helper.logger.Error("Helper.ExtractIntFromString has failed", ex);
                }
            }

            return result;
        }

        public static string GetDatabaseFullPath(string databaselocation, string databasefilename)
        {
            // The parts are combined first and expanded afterwards, so tokens in both parts are
            // handled in one pass. If databasefilename is rooted, Path.Combine returns it alone.
            return DBSettingFileOperation.AdjustPath(Path.Combine(databaselocation, databasefilename));
        }
    }
}

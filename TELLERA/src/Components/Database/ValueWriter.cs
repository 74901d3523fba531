/*
 * Holds two helpers that log errors instead of throwing: one converts a time span to whole
 * milliseconds, the other overwrites a file with one line of text.
 */
using System;
using System.IO;
using log4net;


namespace TELLERA.Components.Database
{
    public sealed  class ValueWriter
    {
        private static readonly ILog logger = log4net.LogManager.GetLogger(typeof(ValueWriter));

        private static ILog Logger
        {
            get { return logger; }
        }

        public static int ConvertValue(TimeSpan span)
        {
            try
            {
                // Rounds to the nearest int, so 1.5 s gives 1500; spans past int range, about 24.8
                // days, overflow and return 0.
                return Convert.ToInt32(span.TotalMilliseconds);
            }
            catch (Exception e)
            {
                Logger.Error("ValueWriter.ConvertValue", e);
            }
            return 0;
        }

        public static void WriteValue(string filename, string newvalue)
        {
            try
            {
                // Creates or truncates the file, so earlier content is replaced by the new value
                // and a line break.
                using (StreamWriter writer = new StreamWriter(filename))
                {
                    writer.WriteLine(newvalue);
                }
            }
            catch (Exception e)
            {
                Logger.Error("ValueWriter.WriteValue", e);
            }
   
        }
       
    }
}

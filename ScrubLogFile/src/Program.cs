/*
 * Copies a log file named on the command line, line by line, into a sibling file, passing each
 * line through StringUtils.ScrubLine with a fixed search string and delimiter set.
 */
using System;
using System.IO;
using TELLERA.Components.Utils;

namespace ScrubLogFile
{
    class Program
    {
        static void Main(string[] args)
        {
            string searchExpressions = "[TELLERA_ROOT|SERVICE|ADMINISTRATOR]_PASSWORD[ to|=]";
            char[] delimiters = { '"', ';' };

            // With no argument or a missing file, the program prints a message and returns without
            // creating any output.
            if (args.Length == 0)
            {
                Console.WriteLine("Specify a log file on the command line.");
                return;
            }

            string fileName = args[0];
            if (!File.Exists(fileName))
            {
                Console.WriteLine("{0} could not be found", fileName);
                return;
            }
            FileInfo fileInfo = new FileInfo(fileName);
            // For example, "app.log" in C:\logs becomes "C:\logs\app (scrubbed).log"; an existing
            // file with that name is overwritten.
            var outputFileName = Path.GetFileNameWithoutExtension(fileInfo.Name) + " (scrubbed)" + fileInfo.Extension;
            outputFileName = Path.Combine(fileInfo.DirectoryName, outputFileName);
            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    String line;
                    using (StreamWriter sw = new StreamWriter(outputFileName))
                    {
                        // Read lines from the file until we reach the end and write each one scrubbed
                        while ((line = sr.ReadLine()) != null)
                        {
                            // ScrubLine receives one line at a time, so text spanning a line break
                            // is never seen in one call.
                            var scrubbed = StringUtils.ScrubLine(line, searchExpressions, delimiters);
                            sw.WriteLine(scrubbed);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure only prints its message; lines already written stay in the output
                // file.
                Console.WriteLine(e.Message);
            }
        }


    }
}

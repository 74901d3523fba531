/*
 * Console entry point that loads stored settings, starts logging, then takes port, name, version
 * and key either from four arguments or, with none, from freshly loaded settings and the build's
 * version stamp. It then runs a MessageCenter until the user quits, then stops it. Settings sit in
 * a static field shared by Main, parseArgs and go, so parseArgs must succeed before go runs.
 */
using System;
using TELLERA.Components.Valdera;

namespace SinkMessaging
{
    /// <summary>
    /// This program assumes the following arguments: {port} {name} {version} {regKey}
    /// </summary>
    public class CommandLine
    {
        private const string VALDERA_SERVICE_LOGGING_ENTRY = "VALDERAService";
        /// <summary>
        /// Main loads this before parseArgs. With four arguments, parseArgs only overwrites Port,
        /// Name and RegistrationKey on that loaded object.
        /// </summary>
        private static ValderaSettings m_valderaSettings = new ValderaSettings();
        private string m_version;

        public CommandLine()
        {
        }

        public bool parseArgs(string[] args)
        {
            if (args.Length == 4)
            {
                // Int32.Parse throws on text such as "abc". That exception reaches Main's catch
                // and is printed instead of the usage line. A port of 99 returns false, so Main
                // prints the usage line.
                m_valderaSettings.Port = System.Int32.Parse(args[0]);
                if (m_valderaSettings.Port < 100)
                {
                    System.Console.WriteLine("{port} argument must be >= 100");
                    return false;
                }
                else
                {
                    m_version = args[2];
                    m_valderaSettings.RegistrationKey = args[3];
                    m_valderaSettings.Name = args[1];

                    return true;
                }
            }
            else if (args.Length == 0)
            {
                // With no arguments, the settings are replaced by a new instance and loaded again.
                m_valderaSettings = new ValderaSettings();
                m_valderaSettings.Load();
                m_version = TELLERA.Components.VersionStamp.thisVersion;

                return true;
            }

            // Any other count, such as two or three arguments, fails, so Main prints the usage
            // line.
            return false;
        }

        public void go()
        {
            MessageCenter mc = new MessageCenter(m_valderaSettings.Port, m_valderaSettings.Name, m_version, m_valderaSettings.RegistrationKey);
            mc.Start();

            System.Console.WriteLine("Started command-line VALDERA." + "  Press q to quit.");
            String str;
            do
            {
                str = System.Console.ReadLine(); // provide user a way to quit app
            } while (str != null && !str.Equals("q"));
            System.Console.WriteLine("Shutting down VALDERA...");
            try
            {
                mc.Stop();
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Exception in msg.stop(): {0}", e);
            }
        }

        private static void printUsage()
        {
            System.Console.WriteLine("Usage: CommandLine {port} {name} {version} {regKey}");
        }

        [MTAThread]
        private static void Main(string[] args)
        {
            try
            {
                m_valderaSettings.Load();
                // Start logging
                TELLERA.Components.Logging.InitializeLog4Net.InitializeFromRegistry(VALDERA_SERVICE_LOGGING_ENTRY);

                CommandLine ms = new CommandLine();

                if (!ms.parseArgs(args)) // if incorrect program args
                {
                    printUsage();
                }
                else
                {
                    ms.go();
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Exception in main: {0}", e);
            }
        }
    }
}

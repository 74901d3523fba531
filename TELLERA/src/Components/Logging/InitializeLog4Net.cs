/*
 * Sets up log4net either from an XML config file that log4net watches for changes, or from a
 * console appender built in code. The file path comes first from the ConfigManager value under
 * "LOGGING_COMPONENT" for the given key, and is used only if that file exists. Otherwise a file of
 * the given name (default "log4net.config") in the application base directory is used. Every
 * InitializeFromRegistry overload passes through to the three-argument string version, supplying a
 * file name and an assembly label for the first info message. Verbose and InitializeConsoleLogging
 * both read or set the default repository threshold, Debug versus Info.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Config;
using log4net.Repository;
using log4net.Util;
using System.IO;
using System.Diagnostics;

using TELLERA.Components.Config;

namespace TELLERA.Components.Logging
{
    /// <summary>
    /// This serves as a simple bridge to the configurator of log4net.
    /// </summary>
    public class InitializeLog4Net
    {
        /// <summary>
        /// Builds a label for the startup log line by trying the entry, calling and executing
        /// assemblies in that order and tagging which one supplied the name. It returns "(Unknown
        /// assembly)" only when all three are null.
        /// </summary>
        private static string GetBestAssemblyName()
        {
            string assemblyName = "(Unknown assembly)";
            
            System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                assemblyName = entryAssembly.FullName + " (EntryAssembly)";
            }
            else
            {
                entryAssembly = System.Reflection.Assembly.GetCallingAssembly();
                if (entryAssembly != null)
                {
                    assemblyName = entryAssembly.FullName + " (CallingAssembly)";
                }
                else
                {
                    entryAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    if (entryAssembly != null)
                    {
                        assemblyName = entryAssembly.FullName + " (ExecutingAssembly)";
                    }
                }
            }

            return assemblyName;
        }

        /// <summary>
        /// Uses the default file name "log4net.config" and a label from GetBestAssemblyName.
        /// </summary>
        public static bool InitializeFromRegistry(string fromRegistryKey)
        {
            return InitializeFromRegistry(fromRegistryKey, "log4net.config", GetBestAssemblyName());
        }

        /// <summary>
        /// executingAssembly must not be null, because its FullName is read directly; the label is
        /// tagged "(PassedInAssembly)".
        /// </summary>
        public static bool InitializeFromRegistry(string fromRegistryKey, System.Reflection.Assembly executingAssembly)
        {
            return InitializeFromRegistry(fromRegistryKey, "log4net.config", executingAssembly.FullName + " (PassedInAssembly)");
        }

        public static bool InitializeFromRegistry(string fromRegistryKey, string log4netConfigFileName)
        {
            return InitializeFromRegistry(fromRegistryKey, log4netConfigFileName, GetBestAssemblyName());
        }

        public static bool InitializeFromRegistry(string fromRegistryKey, string log4netConfigFileName, System.Reflection.Assembly executingAssembly)
        {
            return InitializeFromRegistry(fromRegistryKey, log4netConfigFileName, executingAssembly.FullName + " (PassedInAssembly)");
        }

        /// <summary>
        /// initSuccessful is set right after ConfigureAndWatch returns, so an exception from the
        /// later log call is reported through LoggingComponent.error but still yields true.
        /// </summary>
        public static bool InitializeFromRegistry(string fromRegistryKey, string log4netConfigFileName, string assemblyName)
        {
            bool initSuccessful = false;
            FileInfo configFile = null;

            // Check for processor Log4Net location

            string fromConfig = ConfigManager.Instance.GetValue<string>("LOGGING_COMPONENT", fromRegistryKey);
            // A null value, or a path to a file that does not exist, leaves configFile null, which
            // selects the local fallback below. This lookup sits outside the try, so its
            // exceptions reach the caller.
            if (fromConfig != null)
            {
                configFile = new FileInfo(fromConfig);
                if (!configFile.Exists)
                {
                    configFile = null;
                }
            }

            // Still Not Found, so use local directory Log4Net file

            try
            {
                if (configFile == null)
                {
                    // Joins the application base directory with log4netConfigFileName; this path
                    // is not checked for existence here.
                    XmlConfigurator.ConfigureAndWatch(new System.IO.FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, log4netConfigFileName)));
                    initSuccessful = true;
                }
                else
                {
                    XmlConfigurator.ConfigureAndWatch(configFile);
                    initSuccessful = true;
                }

                // Logged after configuration, so the message goes through the appenders just
                // loaded.
                ILog logger = LogManager.GetLogger(typeof(InitializeLog4Net));
                if (logger != null) logger.InfoFormat("Initializing logging of {0}", assemblyName);
            }
            catch (System.Exception ex)
            {
                LoggingComponent.error(ex.Message + ":" + ex.StackTrace);
            }

            return initSuccessful;
        }

        /// <summary>
        /// Adds a console appender to the root logger with a pattern of date, level padded to five
        /// characters and message. verbose lowers the threshold to Debug; otherwise it is Info.
        /// </summary>
        public static void InitializeConsoleLogging(bool verbose)
        {
            ConsoleAppender appender = new ConsoleAppender();
            appender.Layout = new PatternLayout("%d{DATE} [%-5p] %m%n");

            BasicConfigurator.Configure(appender);

            ILoggerRepository rep = LogManager.GetRepository();
            rep.Threshold = verbose ? log4net.Core.Level.Debug : log4net.Core.Level.Info;
        }

        /// <summary>
        /// The getter is true only when the threshold is exactly Debug, so a threshold such as All
        /// or Warn reads as false. Setting false always gives Info, not the level in force before.
        /// </summary>
        public static Boolean Verbose
        {
            get
            {
                ILoggerRepository rep = LogManager.GetRepository();
                return rep.Threshold == log4net.Core.Level.Debug;
            }
            set
            {
                ILoggerRepository rep = LogManager.GetRepository();
                rep.Threshold = value ? log4net.Core.Level.Debug : log4net.Core.Level.Info;
            }
        }
    }
}

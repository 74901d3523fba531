using System;
using System.Diagnostics;
using System.Reflection;

using log4net;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Static class to ease version identification for dual customers using TELLERA platfrom
    /// </summary>
    public static class ApplicationVersion
    {
        static readonly ILog logger = LogManager.GetLogger(typeof(ApplicationVersion));

        /// <summary>
        /// Gets version of current execution environment.
        /// </summary>
        /// <returns>Current AM version</returns>
        public static string GetExecutionVersion()
        {
            string executionVersion = null;
            Version currentProcessVersion = ApplicationVersion.GetCurrentProcessVersion();

            if (null != currentProcessVersion)
            {
                executionVersion = currentProcessVersion.ToString();
            }

            return executionVersion;
        }

        /// <summary>
        /// Gets version of the installed Active Mailbox by reading its stored configuration parameters.
        /// </summary>
        /// <returns>Activemailbox version</returns>
        public static string GetActiveMailboxVersion()
        {
            string activemailboxVersion = null;

            try
            {
                // A missing or empty stored version falls back to the built-in VersionStamp value.
                Replication.VaultBoxParameters vaultBoxParameters = Components.Replication.VaultBoxParameters.LoadVaultBoxConfigurationData();

                if (vaultBoxParameters == null || String.IsNullOrEmpty(vaultBoxParameters.Version))
                {
                    activemailboxVersion = VersionStamp.thisVersion;
                }
                else
                {
                    activemailboxVersion = vaultBoxParameters.Version;
                }
            }
            catch (Exception e)
            {
                // On failure the result stays null, so callers must handle a null version.
                logger.Error("Error has occurred getting activemailbox version", e);
            }

            return activemailboxVersion;
        }

        /// <summary>
        /// Gets the version info from current executing process
        /// </summary>
        /// <returns>Version of current process</returns>
        public static Version GetCurrentProcessVersion()
        {
            return ApplicationVersion.GetProcessVersion(Process.GetCurrentProcess());
        }

        /// <summary>
        /// Gets version of specified process handle
        /// </summary>
        /// <param name="process">Process handle which we want to get the version number</param>
        /// <returns>Verison of specified process</returns>
        public static Version GetProcessVersion(Process process)
        {
            Version retVal = new Version(0, 0, 0, 0);

            try
            {
                if (null != process)
                {

                    // Uses the product version parts rather than the file version parts.
                    retVal = new Version(process.MainModule.FileVersionInfo.ProductMajorPart,
                        process.MainModule.FileVersionInfo.ProductMinorPart,
                        process.MainModule.FileVersionInfo.ProductBuildPart,
                        process.MainModule.FileVersionInfo.ProductPrivatePart);
                }
                else
                {
                    logger.Error("Getting process Version is not possible with an invalid process handle");
                }
            }
            catch (Exception ex)
            {
                logger.Error("Getting Process Module has produced an error", ex);
            }

            return retVal;
        }
    }
}

/*
 * Looks up an application's display name and uninstall command in its InstallShield uninstall
 * entry under the local-machine registry, and treats a product as installed when its uninstall
 * command is found. Both lookups build the same subkey from the product code, open it read-only,
 * and return null with a debug message when the key or the value is missing.
 */
using log4net;
using Microsoft.Win32;
using System.Diagnostics;
using System.ServiceProcess;

namespace TELLERA.Customer.Installation
{
    public class InstallShield
    {
        /// <summary>
        /// The product code is appended as written, so "X" gives the subkey ending
        /// "Uninstall\InstallShield_X".
        /// </summary>
        private const string INSTALLSHIELD_PRODUCT_REG = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InstallShield_{0}";
        protected static readonly ILog m_logger;

        /// <summary>
        /// The private constructor stops instances being created, so every member is used
        /// statically.
        /// </summary>
        private InstallShield()
        {
        }

        static InstallShield()
        {
            InstallShield.m_logger = LogManager.GetLogger(typeof(Capabilities));
        }

        public static string GetApplicationDisplayName(string ProductCode)
        {
            string subkey = string.Format(INSTALLSHIELD_PRODUCT_REG, ProductCode);

            RegistryKey pKey = Registry.LocalMachine.OpenSubKey(subkey, false);

            if (pKey == null)
            {
                m_logger.Debug(string.Format("Unable to locate InstallShield specific install key for application with Product Code: {0}.", ProductCode));
                return null;
            }

            // A value stored with a non-string registry type makes this cast throw
            // InvalidCastException instead of returning null.
            string DisplayName = (string)pKey.GetValue("DisplayName", null);
            if (DisplayName == null)
            {
                m_logger.Debug(string.Format("Could not locate DisplayName registry value under key {0}", subkey));
                return null;
            }
            else
            {
                return DisplayName;
            }
        }

        public static string GetApplicationUninstallString(string ProductCode)
        {
            string subkey = string.Format(INSTALLSHIELD_PRODUCT_REG, ProductCode);

            RegistryKey pKey = Registry.LocalMachine.OpenSubKey(subkey, false);

            if (pKey == null)
            {
                m_logger.Debug(string.Format("Unable to locate InstallShield specific install key for application with Product Code: {0}.", ProductCode));
                return null;
            }

            string UninstallString = (string)pKey.GetValue("UninstallString", null);
            if (UninstallString == null)
            {
                m_logger.Debug(string.Format("Could not locate UninstallString registry value under key {0}", subkey));
                return null;
            }
            else
            {
                return UninstallString;
            }
        }

        public static bool IsApplicationInstalled(string ProductCode)
        {
            // This is true only when both the key and its UninstallString value exist; a missing
            // DisplayName does not affect the result.
            return (InstallShield.GetApplicationUninstallString(ProductCode) != null);
        }

    }

}

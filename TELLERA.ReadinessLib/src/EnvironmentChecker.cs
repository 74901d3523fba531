using System;
using System.DirectoryServices.ActiveDirectory;
using System.Net.NetworkInformation;
using System.Security.Principal;
using Microsoft.Win32;
using TELLERA.Components.Utils;

namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Facts about the machine and the account the readiness tests run under.
    /// </summary>
    public static class EnvironmentChecker
    {
        /// <summary>
        /// Name of a domain controller of the computer's domain; throws when the machine is in no
        /// domain.
        /// </summary>
        public static string GetDCName()
        {
            return Domain.GetComputerDomain().FindDomainController().Name;
        }

        public static string GetMachineName()
        {
            return Environment.MachineName;
        }

        public static string GetCurrentUsername()
        {
            return WindowsIdentity.GetCurrent().Name;
        }

        /// <summary>
        /// DNS domain the machine belongs to; empty when it is in none.
        /// </summary>
        public static string GetDomainName()
        {
            return IPGlobalProperties.GetIPGlobalProperties().DomainName;
        }

        /// <summary>
        /// The client software is installed when its registry root
        /// (Software[\Wow6432Node]\company\product under HKLM) exists.
        /// </summary>
        public static bool IsTELLERAInstalled()
        {
            string root = string.Format(Environment.Is64BitProcess ? @"Software\Wow6432Node\{0}\{1}" : @"Software\{0}\{1}",
                Brander.GetBrandCompanyName(), Brander.GetBrandProductName());
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(root))
            {
                return key != null;
            }
        }
    }
}

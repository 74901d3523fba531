using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Which MAPI is installed, read from the mail clients registered under
    /// HKLM\SOFTWARE\Clients\Mail.
    /// </summary>
    public static class MapiInfo
    {
        private const string MAIL_CLIENTS_KEY = @"SOFTWARE\Clients\Mail";
        private const string EXCHANGE_MAPI_CLIENT = "ExchangeMAPI";
        private const string OUTLOOK_CLIENT = "Microsoft Outlook";

        /// <summary>
        /// OutlookMAPI when Outlook is registered as a mail client, ExchangeMAPI when only Exchange
        /// MAPI is, else Unknown.
        /// </summary>
        public static MAPIType GetMapiType()
        {
            using (RegistryKey clients = Registry.LocalMachine.OpenSubKey(MAIL_CLIENTS_KEY))
            {
                if (clients == null) return MAPIType.Unknown;
                using (RegistryKey outlook = clients.OpenSubKey(OUTLOOK_CLIENT))
                    if (outlook != null) return MAPIType.OutlookMAPI;
                using (RegistryKey exchange = clients.OpenSubKey(EXCHANGE_MAPI_CLIENT))
                    return exchange != null ? MAPIType.ExchangeMAPI : MAPIType.Unknown;
            }
        }

        /// <summary>
        /// Version of exmapi32.dll at the path in the ExchangeMAPI client's DLLPathEx value; null
        /// when the value or the file is missing.
        /// </summary>
        public static FileVersionInfo GetVersionInfo()
        {
            using (RegistryKey exchange = Registry.LocalMachine.OpenSubKey(MAIL_CLIENTS_KEY + "\\" + EXCHANGE_MAPI_CLIENT))
            {
                string path = exchange == null ? null : exchange.GetValue("DLLPathEx") as string;
                return path != null && File.Exists(path) ? FileVersionInfo.GetVersionInfo(path) : null;
            }
        }
    }
}

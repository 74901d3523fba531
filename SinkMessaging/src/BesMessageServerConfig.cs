/*
 * Reads the push retry quiet-time bounds and the HTTP connection timeout, all in milliseconds,
 * once from a LocalMachine registry subkey when the object is built, then serves them through
 * read-only getters. A missing subkey is logged and every value takes its default. A missing value
 * takes its default without a log entry. A value that cannot be converted takes its default with a
 * warning.
 */
using System;

using log4net;
using Microsoft.Win32;

using TELLERA.Components.Utils;

namespace SinkMessaging
{
    public class BesMessageServerConfig : IBesMessageServerConfig
    {
        // Registry key is LocalMachine/SOFTWARE/<company>/<product>/VALDERA.
        private static readonly string VALDERA_SUBKEY
            = String.Format(@"SOFTWARE\{0}\{1}\VALDERA", Brander.GetBrandCompanyName(), Brander.GetBrandProductName());

        private static readonly log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(BesMessageServerConfig));

        private readonly int m_besPushMinQuiet;
        private readonly int m_besPushMaxQuiet;
        private readonly int m_besConnTimeout;

        // From registry.
        public BesMessageServerConfig()
        {
            RegistryKey r1 = Registry.LocalMachine;
            RegistryKey r2 = r1.OpenSubKey(VALDERA_SUBKEY);
            if (r2 == null) {
                s_logger.Warn("Registry subkey not found:  " + VALDERA_SUBKEY);
            }

            // Defaults are a 3 s minimum quiet time, a 60 s maximum and a 30 s connection timeout.
            // r2 may be null here, and GetIntValue then returns each default.
            m_besPushMinQuiet = GetIntValue(r2, "BesPushMinQuiet", 3000);
            m_besPushMaxQuiet = GetIntValue(r2, "BesPushMaxQuiet", 60000);
            m_besConnTimeout  = GetIntValue(r2, "BesConnTimeout",  30000);
        }

        public int GetMinQuietTimeMs()
        {
            return m_besPushMinQuiet;
        }

        public int GetMaxQuietTimeMs()
        {
            return m_besPushMaxQuiet;
        }


        public int GetConnectionTimeoutMs()
        {
            return m_besConnTimeout;
        }


        private int GetIntValue(RegistryKey regValdera, string name, int defalt)
        {
            int res = defalt;
            if (regValdera != null) {
                object value = regValdera.GetValue(name);
                if (value != null) {
                    try {
                        // Convert.ToInt32 accepts a DWORD or a numeric string: a REG_SZ "5000"
                        // yields 5000, while "abc" throws FormatException and res keeps the
                        // default.
                        res = Convert.ToInt32(value);
                    } catch (Exception e) {
                        s_logger.Warn("Error reading "
                            + regValdera.ToString() + '\\' + name + " [" + value + "] Using default [" + defalt
                            + "] [" + e.Message + "]");
                    }
                }
            }

            if (s_logger.IsDebugEnabled) {
                s_logger.Debug("Config property " + name + ":  " + res);
            }

            return res;
        }

    }
}

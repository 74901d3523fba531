/*
 * Builds a config update message from per-component values held by ConfigManager, and writes such
 * a message back to the same store. The VALDERA server list is stored as one string of
 * "name,address:port" entries, each followed by ';'. SaveToRegistry writes that format and
 * ParseValderaAddresses reads it, so the two must change together. The RawMessage constructor
 * instead decodes a received message through the base class.
 */
using System.Collections.Generic;
using System.Text;

using log4net;
using TELLERA.Components.Config;
using SinkMessaging.ValderaMessages;

namespace SinkMessaging.Client
{
    public class ClientConfigData : ConfigUpdateMessage
    {
        private const string REG_VALUE_VALDERA_ADDRESSES    = "valderaAddresses";
        private const string REG_VALUE_REWRITE_SUFFIX    = "rewriteSuffix";
        private const string REG_VALUE_VERSION = "version";

        public ClientConfigData(string component)
        {
            TELLERA.Components.Config.ConfigManager cm = TELLERA.Components.Config.ConfigManager.Instance;
            int version = cm.GetValue<int>(component, REG_VALUE_VERSION);
            string suffix = cm.GetValue<string>(component, REG_VALUE_REWRITE_SUFFIX);
            string value = cm.GetValue<string>(component, REG_VALUE_VALDERA_ADDRESSES);
            List<ValderaInfo> uspslist = ParseValderaAddresses(value);
            ConfigVersion = version;
            RewriteSuffix = suffix;
            ValderaList = uspslist;
        }

        public ClientConfigData(RawMessage msg) : base(msg) {}

        /// <summary>
        /// Reads only the stored version, without parsing the address list.
        /// </summary>
        public static int GetVersionFromRegistry(string component)
        {
            TELLERA.Components.Config.ConfigManager cm = TELLERA.Components.Config.ConfigManager.Instance;
            return cm.GetValue<int>(component, REG_VALUE_VERSION);
        }

        static readonly private char[] ADDRESS_SEPARATOR = new char[]{';'};
        static readonly private char[] NAME_TERMINATOR   = new char[]{','};
        static readonly private char[] PORT_PREFIX       = new char[]{':'};

        private static List<ValderaInfo> ParseValderaAddresses(string valderaRegString)
        {
            List<ValderaInfo> res = new List<ValderaInfo>();

            string[] valderaAddrs = valderaRegString.Split(ADDRESS_SEPARATOR);
            foreach (string valderaAddr in valderaAddrs) {
                if (valderaAddr.Trim().Length == 0) {
                    continue;
                }
                string[] nameAddr = valderaAddr.Split(NAME_TERMINATOR);
                string name = nameAddr[0];
                string[] addrPort = nameAddr[1].Split(PORT_PREFIX);
                string addr = addrPort[0];
                int    port = int.Parse(addrPort[1]);

                res.Add(new ValderaInfo(name, addr, port));
            }

            return res;
        }
        
        public void SaveToRegistry(string component)
        {
            StringBuilder valderaString = new StringBuilder();
            foreach (ValderaInfo valderaInfo in ValderaList) {
                // For the parser to read an entry back, names and addresses must not contain ',',
                // ';' or ':'.
                valderaString.AppendFormat("{0},{1}:{2};", valderaInfo.name, valderaInfo.address, valderaInfo.port);
            }
            
            TELLERA.Components.Config.ConfigManager cm = TELLERA.Components.Config.ConfigManager.Instance;
            cm.SetValue(component, REG_VALUE_VALDERA_ADDRESSES, valderaString.ToString());
            cm.SetValue(component, REG_VALUE_REWRITE_SUFFIX, RewriteSuffix);
            cm.SetValue(component, REG_VALUE_VERSION, ConfigVersion);
        }
    }
}

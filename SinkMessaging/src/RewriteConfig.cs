/*
 * Copies backend rewrite and replication settings into local collections, logging each entry, and
 * turns them into XML strings. RewriteConfig keeps a version and an ordered address list.
 * ReplicationConfig keeps a version, a list of enabled users and a table from server internal name
 * to vault box address. Both expose read-only views of their lists, and ToXml builds the document
 * from those views. The rewrite suffix and the sink machine name are supplied by the caller at
 * serialization time rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;

using TELLERA.Components.Logging;

namespace SinkMessaging
{
    public class RewriteConfig
    {
        /// <summary>
        /// Addresses are copied in backend order and duplicates are kept, so the XML lists them
        /// exactly as received.
        /// </summary>
        public RewriteConfig(TELLERA.Datacenter.Legacy.ValderaService.EventSinkConfig cfg)
        {
            m_version = cfg.versionNumber;
            logMessage(string.Format("RewriteConfig version {0} contains {1} addresses", m_version, cfg.rewriteAddrs.Length.ToString()));
            foreach (string addr in cfg.rewriteAddrs)
            {
                m_rewriteAddrs.Add(addr);
                logMessage(string.Format("   {0}", addr));
            }
        }
        internal void logMessage(string s)
        {
            LoggingComponent.debug(s);
        }
        public int version
        {
            get { return m_version; }
        }

        /// <summary>
        /// The wrapper is a live read-only view over the private list, so callers cannot add or
        /// remove entries but see the same contents.
        /// </summary>
        public IList rewriteAddrs
        {
            get { return ArrayList.ReadOnly(m_rewriteAddrs); }
        }

        /// <summary>
        /// Produces &lt;RewriteConfiguration Version=".."
        /// RewriteSuffix=".."&gt;&lt;RewriteAddresses&gt;&lt;Address&gt;a&lt;/Address&gt;...&lt;/RewriteAddresses&gt;&lt;/RewriteConfiguration&gt;.
        /// An empty list still yields an empty RewriteAddresses element.
        /// </summary>
        public string ToXml(string rewriteSuffix)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("RewriteConfiguration");
            doc.AppendChild(root);

            XmlAttribute attrVersion =  doc.CreateAttribute("Version");
            attrVersion.Value = this.version.ToString();
            root.Attributes.Append(attrVersion);
            XmlAttribute attrSuffix =  doc.CreateAttribute("RewriteSuffix");
            attrSuffix.Value = rewriteSuffix;
            root.Attributes.Append(attrSuffix);

            XmlElement rewriteAddressElement = doc.CreateElement("RewriteAddresses");
            root.AppendChild(rewriteAddressElement);
            foreach (string addr in this.rewriteAddrs)
            {
                XmlElement addrElement = doc.CreateElement("Address");
                addrElement.InnerText = addr;
                rewriteAddressElement.AppendChild(addrElement);
            }

            // No XML declaration was appended, so the string starts directly at the root element.
            return doc.OuterXml;
        }


        private int m_version;
        private IList m_rewriteAddrs = new ArrayList();
    } // end of RewriteConfig class

    public class ReplicationConfig
    {
        public ReplicationConfig(TELLERA.Datacenter.Legacy.ValderaService.ReplicationConfig cfg)
        {
            m_version = cfg.versionNumber;
            logMessage(string.Format("ReplicationConfig version {0} contains {1} addresses and {2} replication servers",
                    m_version,
                    (cfg.enabledUsers == null ? 0: cfg.enabledUsers.Length),
                    (cfg.replicationServers == null ? 0: cfg.replicationServers.Length)));

            // A null enabledUsers or replicationServers array is treated as empty, matching the
            // zero counts logged above.
            if (cfg.enabledUsers != null)
            {
                foreach (string addr in cfg.enabledUsers)
                {
                    m_replicationUsers.Add(addr);
                    logMessage(string.Format("   {0}", addr));
                }
            }


            if (cfg.replicationServers != null)
            {
                foreach (TELLERA.Datacenter.Legacy.ValderaService.ReplicationServer rs in cfg.replicationServers)
                {
                    logMessage("ReplicationConfig received in transport. VaultBoxAddress: " + rs.vaultBoxAddress + ", ServerInternalName: " + rs.serverInternalName);
                    // The indexer assignment overwrites, so if two servers share an internal name
                    // the later address wins instead of throwing.
                    m_serversToVaultBox[rs.serverInternalName] = rs.vaultBoxAddress;
                }
            }
        }

        internal void logMessage(string s)
        {
            LoggingComponent.debug(s);
        }
        public int version
        {
            get { return m_version; }
        }

        public IList replicationUsers
        {
            get
            {
                return ArrayList.ReadOnly(m_replicationUsers);
            }
        }

        /// <summary>
        /// Hashtable returns null for an unknown key, so an unlisted server name gives a null
        /// address.
        /// </summary>
        public String getAddressForServer(string serverInternalName)
        {
            return (string)m_serversToVaultBox[serverInternalName];
        }

        /// <summary>
        /// Produces &lt;ReplicationConfiguration Version=".."
        /// VaultBoxAddress=".."&gt;&lt;ReplicationUsers&gt;&lt;User
        /// UserName=".."/&gt;...&lt;/ReplicationUsers&gt;&lt;/ReplicationConfiguration&gt;, where
        /// the vault box address is looked up by the given machine name.
        /// </summary>
        public string ToXml(string SinkMachineName)
        {
            string logPrefix = "Inside ToXml for SinkMachineName:" + SinkMachineName;
            XmlDocument doc = new XmlDocument();

            XmlElement root = doc.CreateElement("ReplicationConfiguration");
            doc.AppendChild(root);

            XmlAttribute attrVersion = doc.CreateAttribute("Version");
            attrVersion.Value = this.version.ToString();
            logMessage(logPrefix + ", Version : " + attrVersion.Value);
            root.Attributes.Append(attrVersion);
            XmlAttribute attr = doc.CreateAttribute("VaultBoxAddress");
            attr.Value = getAddressForServer(SinkMachineName);
            logMessage(logPrefix + ", VaultBoxAddress : " + attr.Value);
            root.Attributes.Append(attr);
            XmlElement replicationUsersElement = doc.CreateElement("ReplicationUsers");
            root.AppendChild(replicationUsersElement);
            foreach (string replicationUser in this.replicationUsers)
            {
                XmlElement userElement = doc.CreateElement("User");
                XmlAttribute attrUser = doc.CreateAttribute("UserName");
                userElement.Attributes.Append(attrUser);
                // The value is set after the attribute is attached; both refer to the same
                // attribute object, so the order does not matter.
                attrUser.Value = replicationUser;
                replicationUsersElement.AppendChild(userElement);

            }
            return doc.OuterXml;
        }

        private readonly int m_version;
        private readonly IList m_replicationUsers = new ArrayList();
        private readonly Hashtable m_serversToVaultBox = new Hashtable();
    } // end of ReplicationConfig class
} // end namespace

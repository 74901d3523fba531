/*
 * Copies the backend's general configuration, made of a version, a rewrite suffix and parallel
 * name, address and port arrays, into a list of ValderaInfo entries. That list is serialized as a
 * GeneralConfiguration XML string. ValderaInfo orders entries by name, then address, then port.
 * Its nested equality comparer treats two entries as equal when that ordering returns zero.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using TELLERA.Components.Logging;

namespace SinkMessaging
{
    public class ValderaConfig
    {
        public ValderaConfig(TELLERA.Datacenter.Legacy.ValderaService.ValderaConfig cfg)
        {
            m_version = cfg.versionNumber;
            m_rewriteSuffix = cfg.rewriteSuffix;
            // Only pairs present in both arrays are kept, e.g. 3 addresses and 2 names give 2
            // entries. The ports array is read with the same index and must have at least count
            // items.
            int count = Math.Min(cfg.addrs.Length, cfg.names.Length);

            logMessage(string.Format("VALDERAConfig version {0}, Rewrite Suffix: {1}", m_version, m_rewriteSuffix));
            for (int i = 0; i < count; i++)
            {
                ValderaInfo info = new ValderaInfo(cfg.names[i], cfg.addrs[i], cfg.ports[i]);
                m_valderaList.Add(info);
                logMessage(string.Format("   VALDERA Name: {0}, Address: {1}, Port: {2}",
                    info.name, info.address, info.port));
            }
        }

        public int version
        {
            get { return m_version; }
        }

        public string rewriteSuffix
        {
            get { return m_rewriteSuffix; }
        }

        internal void logMessage(string s)
        {
            LoggingComponent.debug(s);
        }

        /// <summary>
        /// A read-only wrapper over the live list, so callers cannot change the entries.
        /// </summary>
        internal IList<ValderaInfo> valderaList
        {
            get { return m_valderaList.AsReadOnly(); }
        }

        /// <summary>
        /// Produces &lt;GeneralConfiguration Version=".." RewriteSuffix=".."&gt; followed by one
        /// &lt;KnownValdera Address=".." Port=".." Name=".."/&gt; per entry, in list order,
        /// directly under the root.
        /// </summary>
        public string ToXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("GeneralConfiguration");
            doc.AppendChild(root);

            XmlAttribute attrVersion =  doc.CreateAttribute("Version");
            attrVersion.Value = this.version.ToString();
            root.Attributes.Append(attrVersion);
            XmlAttribute attrRewriteSuffix =  doc.CreateAttribute("RewriteSuffix");
            attrRewriteSuffix.Value = this.rewriteSuffix;
            root.Attributes.Append(attrRewriteSuffix);

            // With no entries the root element is left empty; there is no wrapper element around
            // the entries.
            foreach (ValderaInfo valderaInfo in this.valderaList)
            {
                XmlElement knownValderaElement = doc.CreateElement("KnownValdera");

                XmlAttribute attrAddress =  doc.CreateAttribute("Address");
                knownValderaElement.Attributes.Append(attrAddress);
                attrAddress.Value = valderaInfo.address;
                XmlAttribute attrPort =  doc.CreateAttribute("Port");
                knownValderaElement.Attributes.Append(attrPort);
                attrPort.Value = valderaInfo.port.ToString();
                XmlAttribute attrName =  doc.CreateAttribute("Name");
                knownValderaElement.Attributes.Append(attrName);
                attrName.Value = valderaInfo.name;   

                root.AppendChild(knownValderaElement);
            }
            return doc.OuterXml;
        }

        private int m_version;
        private string m_rewriteSuffix;
        private List<ValderaInfo> m_valderaList = new List<ValderaInfo>();
    }

    public class ValderaInfo : IComparable<ValderaInfo>
    {
        /// <summary>
        /// The hash uses the name alone, which stays consistent with equality because entries that
        /// compare equal have equal names.
        /// </summary>
        internal class ValderaInfoComparer : IEqualityComparer<ValderaInfo>
        {
            #region IEqualityComparer implementation

            public bool Equals(ValderaInfo ui1, ValderaInfo ui2)
            {
                return ui1.CompareTo(ui2) == 0;
            }

            public int GetHashCode(ValderaInfo u)
            {
                return u.name.GetHashCode();
            }

            #endregion IEqualityComparer implementation
        }

        internal ValderaInfo(string name, string addr, int port)
        {
            m_address = addr;
            m_port = port;
            m_name = name;
        }

        internal string address
        {
            get { return m_address; }
        }

        internal int port
        {
            get { return m_port; }
        }

        internal string name
        {
            get { return m_name; }
        }

        public override string ToString()
        {
            return string.Format("'{0}' ({1}:{2})", name, address, port);
        }

        #region IComparable implementation

        /// <summary>
        /// Compares names, then addresses (both culture-sensitive, with null before non-null), then
        /// ports numerically; for the same name and address, port 80 sorts before port 443.
        /// </summary>
        public int CompareTo(ValderaInfo other)
        {
            int val;

            val = string.Compare(m_name, other.m_name, StringComparison.CurrentCulture);
            if (val != 0)
            {
                return val;
            }
            val = string.Compare(m_address, other.m_address, StringComparison.CurrentCulture);
            if (val != 0)
            {
                return val;
            }
            return m_port.CompareTo(other.m_port);
        }

        #endregion IComparable implementation

        private string m_address;
        private int m_port;
        private string m_name;
    }
}

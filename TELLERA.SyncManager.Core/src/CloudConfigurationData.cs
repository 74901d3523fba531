/*
 * Holds the Office 365 settings as a serializable object whose two properties are mapped by
 * RegistryElement to named registry values.
 */
using System;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
    [Serializable]
    public class CloudConfigurationData
    {
        private bool m_office365Enabled = false;


        [RegistryElement("IsOffice365Enabled")]
        public bool IsOffice365Enabled
        {
            get
            {
                return m_office365Enabled;
            }
            set
            {
                m_office365Enabled = value;
            }
        }


        [RegistryElement("Office365UserCustomLDAPQuery")]
        public string Office365UserCustomLDAPQuery
        {
            get { return m_office365UserCustomLDAPQuery; }
            set { m_office365UserCustomLDAPQuery = value; }
        }

        /// <summary>
        /// Starts empty rather than null, so a fresh instance always has a usable query string.
        /// </summary>
        private string m_office365UserCustomLDAPQuery = string.Empty;

    }
}

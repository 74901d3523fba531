namespace TELLERA.SyncManager.Core
{
    using System;
    using TELLERA.Utils.Registry.Serialization;

    /// <summary>
    /// Contact sync settings, each read from the registry element named in its attribute.
    /// </summary>
    [Serializable]
    public class ContactTaskParameters : MailboxSyncTaskParameters
    {
        /// <summary>
        /// Defaults: queueing on, 1000 contacts per send and 15 minutes of clock skew.
        /// </summary>
        private int m_queueContacts = 1;
        private int m_contactSendThreshold = ContactTaskParameters.CONTACT_SEND_THRESHOLD;
        private int m_clockSkewMinutes = 15;
        private int m_syncPDLS;
        private const int CONTACT_SEND_THRESHOLD = 1000;

        /// <summary>
        /// Gets or sets a flag that determines whether contacts are queued and sent in batches.
        /// 1 for ON and 0 for OFF
        /// </summary>
        [RegistryElement("QueueContacts")]
        public int QueueContacts
        {
            get
            {
                return m_queueContacts;
            }

            set
            {
                m_queueContacts = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of contacts that should be stored in a bucket before sending out to the back end.
        /// </summary>
        [RegistryElement("ContactSendThreshold")]
        public int ContactSendThreshold
        {
            get
            {
                return m_contactSendThreshold;
            }

            set
            {
                m_contactSendThreshold = value;
            }
        }

        /// <summary>
        /// Gets or sets the clock skew to compensate for timing issues between Exchange and the Datacenter.
        /// </summary>
        [RegistryElement("ClockSkewMinutes")]
        public int ClockSkewMinutes
        {
        get
        {
        return m_clockSkewMinutes;
        }

        set
        {
        m_clockSkewMinutes = value;
        }
        }

        /// <summary>
        /// Gets or sets a flag that determines whether the back end should sync Public Distribution Groups.
        /// </summary>
        [RegistryElement("SyncPDLS")]
        public int SyncPDLS
        {
            get
            {
                return m_syncPDLS;
            }

            set
            {
                m_syncPDLS = value;
            }
        }
    }
}

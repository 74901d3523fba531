/*
 * Holds the Outlook authentication task settings. The two integer options are stored in the
 * registry under the named elements, and the task reads them on every run.
 */
using System;

using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.SyncManager.Core
{
    [Serializable]
    public class OutlookAuthTaskParameters : MailboxSyncTaskParameters
    {
        private const string OUTLOOK_TASK_DEFAULT_NAME = "Default OutlookAuth";

        private int m_overwriteTokenAuthentication;
        private int m_updateMode;

        /// <summary>
        /// The task treats only the value 1 as enabling overwrite.
        /// </summary>
        [RegistryElement("OverwriteTokenAuthentication")]
        public int OverwriteTokenAuthentication
        {
            get { return m_overwriteTokenAuthentication; }
            set { m_overwriteTokenAuthentication = value; }
        }

        [RegistryElement("ManualRunUpdateMode")]
        public int ManualRunUpdateMode
        {
            get { return m_updateMode; }
            set { m_updateMode = value; }
        }

        /// <summary>
        /// Carries no RegistryElement attribute, unlike the two integer options.
        /// </summary>
        public string ManualRunUserSMTPEmailAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Always returns the same constant, whatever the task's actual name is.
        /// </summary>
        public string OutlookTaskName
        {
            get { return OUTLOOK_TASK_DEFAULT_NAME; }
        }
    }
}

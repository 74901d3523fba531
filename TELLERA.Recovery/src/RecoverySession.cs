using System.Collections;
using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery
{
    /// <summary>
    /// The choices of one recovery, made on the wizard's pages and read by the import.
    /// </summary>
    public class RecoverySession
    {
        /// <summary>
        /// In the order of the summary page's Outlook recovery choices (its SelectedIndex is cast to this).
        /// </summary>
        public enum RecoveryModes
        {
            NOT_RETRIEVED_BY_OUTLOOK_CLIENT,
            RETRIEVED_BY_OUTLOOK_CLIENT,
            ALL_MESSAGES
        }

        private readonly IList m_recoverySetSelection = new ArrayList();
        private readonly Log m_recoveryLog = new Log();

        public RecoverySession()
        {
            RecoveryMode = RecoveryModes.ALL_MESSAGES;
        }

        public RecoveryModes RecoveryMode { get; set; }
        public IList RecoverySetSelection { get { return m_recoverySetSelection; } }
        public MailUser TargetUser { get; set; }
        public string AlternateRecoveryFolder { get; set; }
        public bool IsActiveRecovery { get; set; }
        public bool PromptForMailboxes { get; set; }
        public Log RecoveryLog { get { return m_recoveryLog; } }
    }
}

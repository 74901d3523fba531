/*
 * Run settings: provider IDs and credentials, the system IDs of the mailboxes to process, and one
 * flag per report. CountAllMail and CountStubbedMail both start the CountMail report.
 */
using System.Collections.Generic;

namespace TELLERA.StorageManagementUtil
{
    public class Options
    {
        public Options()
        {
            SelectedMailboxes = new List<string>();
        }

        public string DirectoryProviderID { get; set; }
        public string MailboxProviderID { get; set; }
        public string Username { get; set; }
		public string Password { get; set; }
        /// <summary>
        /// Created in the constructor and with no public setter, so it is never null.
        /// </summary>
        public List<string> SelectedMailboxes { get; private set; }
        public bool CountAllMail { get; set; }
        public bool CountStubbedMail { get; set; }
        public bool CollectUnstubbedMail { get; set; }
        public bool CountClassifiedMail { get; set; }
        public bool CollectStubbingMailWithWrongDates { get; set; }
    }
}

/*
 * Counts every message in the given folders and how many of them report STUBBED status, adding
 * each folder's counts to one CountMailResult. ProcessAccounts runs it when either count option is
 * set, and CountMailResult decides which count to print.
 */
using System;
using TELLERA.Components;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.StorageManagementUtil
{
    public class CountMail : BaseMailboxReport
    {
        private MailMessageFilter _allMailFilter = new MailMessageFilter(new Range<DateTime>(DateTime.MinValue, DateTime.MaxValue), 0, int.MaxValue, false, false);
        private CountMailResult _result = new CountMailResult();

        public override void Execute()
        {
            foreach (var folder in _folders)
            {
                int mailCount = 0;
                int stubCount = 0;

                // A folder's counts reach the totals only after its loop ends, so an exception
                // from a message drops that folder's counts and passes to the caller.
                var messageFolder = Folder.CreateUniqueIdFolder(folder.EntryId);
                foreach (var msg in _mailboxSession.GetMessages(messageFolder, _allMailFilter))
                {
                    try
                    {
                        mailCount++;

                        var stubbable = (IMailMessageStubbable)msg.GetService(typeof(IMailMessageStubbable));
                        if (stubbable.StubbingStatus == StubStatus.STUBBED)
                            stubCount++;
                    }
                    finally
                    {
                        msg.Dispose();
                    }
                }

                _result.MailCount += mailCount;
                _result.StubbedCount += stubCount;
            }
        }

        override public object Result
        {
            get { return _result; }
        }
    }
}

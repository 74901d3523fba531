/*
 * Records a hash for every message that the account's stubbing policy filter returns from the
 * given folders, collected in an UnstubbedMailResult. No stub status is read here, so the list
 * rests wholly on what the filter selects.
 */
using System;
using TELLERA.Components.Synchronization.Mailbox;
using log4net;

namespace TELLERA.StorageManagementUtil
{
	public class CollectUnstubbedMail : BaseMailboxReport 
    {
        UnstubbedMailResult _result = new UnstubbedMailResult();
        private static ILog _logger = LogManager.GetLogger(typeof(CollectUnstubbedMail));

        public override void Execute()
        {
            _result.Policy = StubbingPolicyInfo.GetStubbingPolicy(_userAccountSystemID);

            // With no policy, Policy stays null, which ToString reports as no storage policy.
            if (_result.Policy == null)
                return;

            foreach (var folder in _folders)
            {
                var messageFolder = Folder.CreateUniqueIdFolder(folder.EntryId);

                foreach (var msg in _mailboxSession.GetMessages(messageFolder, _result.Policy.Filter))
                {
                    try
                    {
                        _result.NotStubbedMessages.Add(msg.CalculateHash());
                    }
                    catch (Exception ex)
                    {
                        // An error on one message is logged and the loop moves on; the finally
                        // still disposes the message.
                        _logger.Error(string.Empty, ex);
                    }
                    finally
                    {
                        msg.Dispose();
                    }
                }
            }
        }

        override public object Result
        {
            get { return _result; }
        }
    }
}

/*
 * Finds messages that the account's stubbing policy filter returns even though their received time
 * lies outside that filter's own date range. Execute loads the policy and reads each folder
 * through that filter. For each such message it stores a hash and the received time in the
 * WrongStubMailDateResult that Result returns.
 */
using System;
using TELLERA.Components.Synchronization.Mailbox;
using log4net;

namespace TELLERA.StorageManagementUtil
{
    public class CollectStubbingMailWithWrongDates : BaseMailboxReport
    {
        WrongStubMailDateResult _result = new WrongStubMailDateResult();
        private static ILog _logger = LogManager.GetLogger(typeof(CollectStubbingMailWithWrongDates));

        public override void Execute()
        {
            _result.Policy = StubbingPolicyInfo.GetStubbingPolicy(_userAccountSystemID);

            // With no policy, Policy stays null and the result prints that the user had no storage
            // policy.
            if (_result.Policy == null)
                return;

            foreach (var folder in _folders)
            {
                var messageFolder = Folder.CreateUniqueIdFolder(folder.EntryId);

                foreach (var msg in _mailboxSession.GetMessages(messageFolder, _result.Policy.Filter))
                {
                    try 
                    {
                        // Both bounds are exclusive, so a message received exactly at Minimum or
                        // Maximum counts as in range and is not listed.
                        if (msg.TimeReceived < _result.Policy.Filter.DateRange.Minimum || msg.TimeReceived > _result.Policy.Filter.DateRange.Maximum)
                            _result.WrongDateMessages.Add(new System.Collections.Generic.KeyValuePair<MessageHashCriteria, DateTime>(msg.CalculateHash(), msg.TimeReceived));
                    }
                    catch (Exception ex)
                    {
                        // A failure on one message is logged. The message is still disposed and
                        // the loop goes on to the next one.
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

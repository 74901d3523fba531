/*
 * Formats CollectStubbingMailWithWrongDates's findings: the policy name, age threshold and filter
 * date range, then each message found outside that range. Each entry pairs a message hash with its
 * received time.
 */
using System;
using System.Text;
using System.Collections.Generic;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.StorageManagementUtil 
{
    public class WrongStubMailDateResult
    {
        public WrongStubMailDateResult()
        {
            WrongDateMessages = new List<KeyValuePair<MessageHashCriteria, DateTime>>();
        }

        public StubbingPolicyInfo Policy { get; set; }
        public List<KeyValuePair<MessageHashCriteria, DateTime>> WrongDateMessages { get; private set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Null when no policy was found; no messages are collected in that case.
            if (Policy == null)
            {
                sb.AppendLine("User had no storage policy");
            }
            else
            {
                sb.AppendFormat("Storage Policy: {0}", Policy.StubbingPolicy.policyName);
                sb.AppendLine();
                sb.AppendFormat("Storage Policy Age Threshold: {0}", Policy.StubbingPolicy.ageThreshold);
                sb.AppendLine();
                // This is the same range Execute compared each received time against, so every
                // listed time lies outside it.
                sb.AppendFormat("Filter Date Range: {0} to {1}", Policy.Filter.DateRange.Minimum, Policy.Filter.DateRange.Maximum);
                sb.AppendLine();
                sb.AppendFormat("Total outside date range message count: {0}", WrongDateMessages.Count);
                sb.AppendLine();
                if(WrongDateMessages.Count > 0)
                {
                    sb.AppendLine("Messages selected outside the date range: ");
                    foreach(KeyValuePair<MessageHashCriteria, DateTime> hash in WrongDateMessages)
                    {
                        // The arguments are placed out of order: {2} is the received time from
                        // Value, {0} is the hash's SentDate and {1} is the hash text, shown as the
                        // message ID.
                        sb.AppendFormat("    Received Date {2} Sent Date: {0}  Message Id: {1}", hash.Key.SentDate, hash.Key.ToString(), hash.Value);
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }
    }
}

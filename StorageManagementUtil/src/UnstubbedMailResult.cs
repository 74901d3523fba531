/*
 * Formats CollectUnstubbedMail's findings: the policy name, the number of messages it recorded
 * and, when there are any, one hash per line. A null Policy means the account had no storage
 * policy.
 */
using System.Text;
using System.Collections.Generic;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.StorageManagementUtil
{
	public class UnstubbedMailResult 
    {
        public UnstubbedMailResult()
        {
            NotStubbedMessages = new List<MessageHashCriteria>();
        }

        public StubbingPolicyInfo Policy { get; set; }
        public List<MessageHashCriteria> NotStubbedMessages { get; private set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Policy stays null when Execute found no stubbing policy, and NotStubbedMessages is
            // then empty.
            if (Policy == null)
            {
                sb.AppendLine("User had no storage policy");
            }
            else
            {
                sb.AppendFormat("Storage Policy: {0}", Policy.StubbingPolicy.policyName);
                sb.AppendLine();
                sb.AppendFormat("Total not stored message count: {0}", NotStubbedMessages.Count);
                sb.AppendLine();
                if (NotStubbedMessages.Count > 0)
                {
                    sb.AppendLine("Eligible messages that are not stored: ");
                    foreach (MessageHashCriteria hash in NotStubbedMessages)
                    {
                        // Each hash prints through its own ToString, indented four spaces.
                        sb.AppendLine("    " + hash.ToString());
                    }
                }
            }

            return sb.ToString();
        }
    }
}

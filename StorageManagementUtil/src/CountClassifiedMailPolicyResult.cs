/*
 * One policy's tally, filled by CountClassifiedMail. Messages tagged with the policy's current
 * version are only counted, while untagged and old-version messages are kept as hashes so that the
 * report can list them.
 */
using System.Collections.Generic;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Components.Synchronization.Mailbox;

namespace TELLERA.StorageManagementUtil
{
    public class CountClassifiedMailPolicyResult
    {
        public CountClassifiedMailPolicyResult()
        {
            NotTaggedMessages = new List<MessageHashCriteria>();
            OldVersionMessages = new List<MessageHashCriteria>();
        }
        public ManualClassificationPolicyResponse Policy { get; set; }
        public List<MessageHashCriteria> NotTaggedMessages { get; private set; }
        public List<MessageHashCriteria> OldVersionMessages { get; private set; }
        public int TaggedCount { get; set; }
    }
}

using System;
using System.Linq;
using TELLERA.Components.Replication;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Harvester.HarvesterCore.MessageMatch;

namespace TELLERA.StorageManagementUtil
{
    /// <summary>
    /// The storage (stubbing) policy of one mailbox, as the Datacenter's message service gives it
    /// to the vault box, and the filter of the messages it selects: those older than its age
    /// threshold.
    /// </summary>
    public class StubbingPolicyInfo
    {
        public StubbingPolicyInfo(StubbingPolicyUserInfoResponse policy)
        {
            StubbingPolicy = policy;
            Filter = new MailMessageFilter(new Range<DateTime>(DateTime.MinValue, DateTime.UtcNow.AddDays(-policy.ageThreshold)), 0, int.MaxValue, false, true);
        }

        public StubbingPolicyUserInfoResponse StubbingPolicy { get; private set; }
        public MailMessageFilter Filter { get; private set; }

        /// <summary>
        /// Null when the user is in no storage policy (policy id 0, as the unstub task reads it).
        /// </summary>
        public static StubbingPolicyInfo GetStubbingPolicy(string systemID)
        {
            VaultBoxParameters vaultBox = VaultBoxParameters.LoadVaultBoxConfigurationData();
            var messages = new MessageComponent(StorageManagementUtilApp.Context.registrationComponent, vaultBox.VBRegistration);
            var policies = messages.GetStubbingPoliciesForUsers(vaultBox.VBRegistration, new[] { systemID });
            var policy = policies == null ? null : policies.FirstOrDefault(p => p.policyID != 0);
            return policy == null ? null : new StubbingPolicyInfo(policy);
        }
    }
}

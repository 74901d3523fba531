/*
 * Wraps a stubbing policy response so that responses can be sorted by policyID and their users
 * listed. CompareTo orders by the difference of the two policy IDs. GetPolicyUsers lazily pairs
 * userIDs and systemIDs by position into MailScanUser objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Datacenter.Legacy.MessageService;

namespace TELLERA.Components.MessageService
{
    public class StubbingPolicyUserInfoResponseComparable : System.IComparable<StubbingPolicyUserInfoResponseComparable>
    {

        public StubbingPolicyUserInfoResponse StubbingPolicyUserInfoResponse { get; set; }
        
        public StubbingPolicyUserInfoResponseComparable(StubbingPolicyUserInfoResponse response)
        {
            this.StubbingPolicyUserInfoResponse = response;
        }

        public int CompareTo(StubbingPolicyUserInfoResponseComparable other)
        {
            return this.StubbingPolicyUserInfoResponse.policyID - other.StubbingPolicyUserInfoResponse.policyID;
        }

        public IEnumerable<MailScanUser> GetPolicyUsers()
        {
            // The loop count comes from userIDs, and each index i reads the same position in
            // systemIDs. Nothing runs until the sequence is enumerated.
            for (int i = 0; i < this.StubbingPolicyUserInfoResponse.userIDs.Length; i++)
            {
                string systemid = this.StubbingPolicyUserInfoResponse.systemIDs[i];
                yield return new MailScanUser(systemid, this.StubbingPolicyUserInfoResponse.userIDs[i]);
            }
        }

    }

}

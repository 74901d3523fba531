/*
 * Holds user records as public fields: LyncUserInfo with archiving, pool and address details, and
 * LyncADUserInfo with directory identity, SMTP and SIP data.
 */
using TELLERA.Powershell;

namespace TELLERA.Powershell.Lync
{
    public class LyncUserInfo : BaseCmdletResult
    {
        public string ArchivingPolicy;
        public string DisplayName;
        public string DistinguishedName;
        public bool Enabled;
        public string ExchangeArchivingPolicy;
        /// <summary>
        /// Nothing here keeps this field in step with ExchangeArchivingPolicy.
        /// LyncPowershellHelper.GetExchangeArchivingPolicyType derives it from that string only
        /// when a caller invokes it.
        /// </summary>
        public ExchangeArchivingPolicyEnum ExchangeArchivingPolicyEnum;
        public string HomeServer;
        public string SamAccountName;
        public string RegistrarPool;
        public string SipAddress;
        public string Identity;
    }

    public class LyncADUserInfo : BaseCmdletResult
    {
        public string DisplayName;
        public string DistinguishedName;
        public string PrimarySmtpEmailAddress;
        public string SipAddress;
        public string Sid;



    }
}

/*
 * Holds site, pool and computer records as public fields, linked by name strings: a pool names its
 * Site and a computer names its Pool. Services, Pools and Computers are non-generic lists whose
 * element type is not fixed.
 */
using System.Collections;
using TELLERA.Powershell;

namespace TELLERA.Powershell.Lync
{
    public class LyncSiteInfo : BaseCmdletResult
    {
        public string Identity;
        public string SiteId;
        public string DisplayName;
        public string SiteType;
        public string Description;
        public string DefaultPersistentChatPool;
        public IList Services;
        public IList Pools;
    }

    public class LyncPoolInfo : BaseCmdletResult
    {
        public string Identity;
        public string Fqdn;
        public string BackupPoolFqdn;
        public string Site;
        public IList Services;
        public IList Computers;
    }

    public class LyncComputerInfo : BaseCmdletResult
    {
        public string Identity;
        public string Pool;
        public string Fqdn;
    }
 
}

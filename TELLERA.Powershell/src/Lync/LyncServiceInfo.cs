/*
 * Carries a service's identity, SQL instance, site, pool and role strings, plus its dependent
 * services in an IList whose element type is not fixed.
 */
using System.Collections;
using TELLERA.Powershell;

namespace TELLERA.Powershell.Lync
{
    public class LyncServiceInfo : BaseCmdletResult
    {
        public string Identity;
        public string SqlInstanceName;
        public string ServiceId;
        public string SiteId;
        public string PoolFqdn;
        public string Role;
        public IList DependentServiceList;
    }
}

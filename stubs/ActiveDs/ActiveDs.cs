// Stand-in for ActiveDs (the ADSI COM interop assembly): ADSystemInfo, the directory facts of
// the local machine, taken from the machine's own network settings.
using System.Net.NetworkInformation;

namespace ActiveDs
{
    public interface ADSystemInfo
    {
        object GetTrees();
    }

    public class ADSystemInfoClass : ADSystemInfo
    {
        /// <summary>The DNS names of the domain trees of the forest: here the machine's own domain, if it has one.</summary>
        public object GetTrees()
        {
            string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            return string.IsNullOrEmpty(domain) || domain == "(none)" ? new string[0] : new[] { domain };
        }
    }
}

// Part of the Datacenter stand-in: the directory service's getServerInfoForOrgByKey, the Exchange
// servers the back end knows for an organisation of the installation's customer (see
// Soap.Versions.cs for the key), from accounts.xml:
//   <Org name="Example"><Server displayName="EX1" internalName="ex1" e2k="true" sinkEnabled="false" /></Org>
// An organisation the customer does not have is BadOrgName (2), one without servers NoTopology (3).
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        // Legacy.DirectoryService.ServerInfoStatus
        private const int ServerInfoOk = 1, BadOrgName = 2, NoTopology = 3;

        private static XElement ServerInfo(XElement customer, string orgName)
        {
            XElement org = customer?.Elements("Org").FirstOrDefault(o => (string) o.Attribute("name") == orgName);
            if (org == null || !org.Elements("Server").Any())
            {
                return Result(new XElement("status", org == null ? BadOrgName : NoTopology));
            }
            var servers = org.Elements("Server").Select(s => new XElement("item",
                new[] { "displayName", "internalName", "e2k", "sinkEnabled" }.Select(n => new XElement(n, (string) s.Attribute(n) ?? (n == "e2k" || n == "sinkEnabled" ? "false" : ""))))).ToList();
            return Result(new XElement("status", ServerInfoOk), new XElement("servers",
                new XAttribute(XNamespace.Xmlns + "d", "http://vendor.example/types/DirectoryService"),
                new XAttribute(XNamespace.Get("http://schemas.xmlsoap.org/soap/encoding/") + "arrayType", "d:ExchServer[" + servers.Count + "]"), servers));
        }
    }
}

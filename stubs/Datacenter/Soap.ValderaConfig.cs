// Part of the Datacenter stand-in: the VALDERA service's getValderaConfigByKey, which the Redirector
// Manager (018) asks for the VALDERA controllers its sinks send to.
//
// The key is a registered VALDERA's (valderas.xml); the answer lists its customer's registered
// VALDERAs, with the version and rewrite suffix of the customer's <ValderaConfig version="1"
// rewriteSuffix="-ex" /> in accounts.xml (0 and none without it). An unknown key gets
// StatusBadRegistration.
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        // Legacy.ValderaService.ValderaStatus
        private const int ValderaStatusOk = 1, ValderaStatusBadRegistration = 2;

        private static XElement ValderaConfig(Store store, string key)
        {
            var valderas = store.Update("valderas", v => v.Elements("Valdera").ToList());
            string customerId = valderas.Where(v => (string) v.Attribute("key") == key).Select(v => (string) v.Attribute("customer")).FirstOrDefault();
            if (customerId == null)
            {
                return Result(new XElement("status", ValderaStatusBadRegistration));
            }
            XElement config = store.Accounts.Elements("Customer").Where(c => (string) c.Attribute("id") == customerId)
                .Select(c => c.Element("ValderaConfig")).FirstOrDefault() ?? new XElement("ValderaConfig");
            var registered = valderas.Where(v => (string) v.Attribute("customer") == customerId).ToList();
            return Result(new XElement("status", ValderaStatusOk), new XElement("valderaConfig",
                new XElement("versionNumber", (string) config.Attribute("version") ?? "0"),
                new XElement("rewriteSuffix", (string) config.Attribute("rewriteSuffix") ?? ""),
                Array("addrs", "xsd:string", registered.Select(v => new XElement("item", (string) v.Attribute("address"))).ToList()),
                Array("names", "xsd:string", registered.Select(v => new XElement("item", (string) v.Attribute("name"))).ToList()),
                Array("ports", "xsd:int", registered.Select(v => new XElement("item", (string) v.Attribute("port"))).ToList())));
        }
    }
}
